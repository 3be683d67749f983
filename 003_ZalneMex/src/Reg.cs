/*
 * Gathers identifying strings for the current machine and user: the network adapters' physical
 * addresses, the subkey names under a per-user mail registry key, and a product identifier read
 * from the 64-bit registry view through direct advapi32 calls. A missing source yields a default
 * value: "Unknown", an empty array, or text built from the OS version.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
namespace ZalneMex
{
    public class Reg
    {
        /// <summary>
        /// 当键被打开以进行查询时授予的访问权限
        /// </summary>
        public const int KEY_QUERY_VALUE = 0x0001;
        /// <summary>
        /// Requests the 64-bit registry view, so a 32-bit process reads the same keys as a 64-bit
        /// one.
        /// </summary>
        public const int KEY_WOW64_64KEY = 0x0100;
        public const int KEY_ALL_ACCESS = 0x3F;

        /// <summary>
        /// Returns 0 when the key is opened; ReadM64 treats any other code as failure.
        /// </summary>
        [DllImport("Advapi32.dll")]
        private static extern uint RegOpenKeyEx(
          UIntPtr hKey,
         string lpSubKey,
         uint ulOptions,
          int samDesired,
         out IntPtr phkResult);

        [DllImport("Advapi32.dll")]
        private static extern uint RegCloseKey(IntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);

        /// <summary>
        /// This overload takes the IntPtr handle that RegOpenKeyEx returns, and it is the one
        /// ReadM64 calls.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);

        /// <summary>
        /// Each adapter's hex address is right-padded with zeros to 16 digits and split into pairs
        /// joined by hyphens, so a 12-digit address gives eight groups ending in two "00" groups.
        /// Addresses that start with four zeros, including empty ones that pad to all zeros, are
        /// skipped. The rest are joined with commas, and any exception gives "Unknown".
        /// </summary>
        public static string ReadMacAddress()
        {
            try
            {
                List<object> LocalMacAddress = new List<object>();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string MacAddress = "";
                    string RawValue = adapter.GetPhysicalAddress().ToString();
                    if (RawValue.Length < 16)
                    {
                        RawValue += new string('0', 16 - RawValue.Length);
                    }
                    if (!RawValue.StartsWith("0000"))
                    {
                        for (int i = 0; i < RawValue.Length; i += 2)
                        {
                            if (i > 0)
                            {
                                MacAddress += "-";
                            }
                            MacAddress += RawValue.Substring(i, 2);
                        }
                        LocalMacAddress.Add(MacAddress);
                    }
                }
                string FinalResult = "";
                for (int i = 0; i < LocalMacAddress.Count; i++)
                {
                    if (i > 0)
                    {
                        FinalResult += ",";
                    }
                    FinalResult += (string)LocalMacAddress[i];
                }
                return FinalResult;
            }
            catch
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Returns the names of the subkeys under a per-user mail registry key, or an empty array
        /// if the key is absent or reading fails. A key that was opened is closed afterwards.
        /// </summary>
        public static string[] ReadEMailAddress()
        {
            string[] Result = new string[0];
            RegistryKey MailKey = null;
            try
            {
                RegistryKey MainKey = Registry.CurrentUser;
                string Path = @"Software\Microsoft\Windows\CurrentVersion\UnreadMail";
                MailKey = MainKey.OpenSubKey(Path);
                if (MailKey != null)
                {
                    Result = MailKey.GetSubKeyNames();
                }
            }
            catch (Exception EE)
            {
                Tools.WriteLine(EE);
            }
            if (MailKey != null)
            {
                MailKey.Close();
            }
            return Result;
        }

        /// <summary>
        /// On a Mac the registry is not read. An empty or missing value falls back to "Windows"
        /// followed by the OS version.
        /// </summary>
        public static string ReadWindowsId()
        {
            string RawID = Tools.IsRunningOnMac ? null : ReadM64(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProductId");
            if (string.IsNullOrEmpty(RawID))
            {
                return "Windows"+ System.Environment.OSVersion.Version;
            }
            return RawID;
        }

        /// <summary>
        /// RegPath must contain a backslash: the part after the last one is the value name, and the
        /// part before it is the subkey under HKEY_LOCAL_MACHINE. The value is read as text into a
        /// buffer of capacity 1024. A key that fails to open gives "", and the handle is closed in
        /// finally.
        /// </summary>
        public static string ReadM64(string RegPath)
        {
            UIntPtr HKEY_LOCAL_MACHINE = (UIntPtr)0x80000002;
            IntPtr hKey = IntPtr.Zero;
            string subKey = RegPath;
            int pos = subKey.LastIndexOf("\\");
            string keyname = subKey.Substring(pos + 1);
            subKey = subKey.Substring(0, pos);
            try
            {
                uint returnCode = RegOpenKeyEx(HKEY_LOCAL_MACHINE, subKey, 0, 1 | KEY_WOW64_64KEY, out hKey);
                if (returnCode != 0)
                {
                    return "";
                }
                uint lpType = 1;
                uint lpcbData = 1024;
                StringBuilder data = new StringBuilder(1024);
                RegQueryValueEx(hKey, keyname, 0, ref lpType, data, ref lpcbData);
                string strValue = data.ToString();
                return strValue;
            }
            finally
            {
                if (hKey != IntPtr.Zero)
                {
                    RegCloseKey(hKey);
                }
            }
        }
    }
}
