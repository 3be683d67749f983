/*
 * Represents a keyboard shortcut as an ordered array of key codes, built from key values, from
 * comma-separated text such as "ctrl,shift,s", or from one combined key value through Parse. Both
 * constructors store Shift as ShiftKey and, on a Mac, turn the first Control into LWin, so a
 * shortcut read from text and one parsed from a key press can hold the same array and compare
 * equal. Equality and the hash code depend on key order. The Is* properties test the array for
 * particular single keys or for two-key Shift combinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalneMex.Render;
using Keys = ZalneMex.Render.Keys;

namespace ZalneMex.Menus
{
    /// <summary>
    /// Each struct copy holds its own reference to the key array. Remove and RemoveModifiers
    /// replace that reference only on the copy they are called on, so other copies keep their
    /// arrays as they were.
    /// </summary>
    public struct ShortcutKey
    {
        /// <summary>
        /// These presets are built through the params constructor when the type is first used, so
        /// on a Mac their Control entry is already LWin. IsRename compares against ControlR in that
        /// form.
        /// </summary>
        public static ShortcutKey ControlAltRight = new ShortcutKey(Keys.Control, Keys.Alt, Keys.Right);
        public static ShortcutKey ControlAltLeft = new ShortcutKey(Keys.Control, Keys.Alt, Keys.Left);
        public static ShortcutKey ControlV = new ShortcutKey(Keys.Control, Keys.V);
        public static ShortcutKey ControlC = new ShortcutKey(Keys.Control, Keys.C);
        public static ShortcutKey ControlX = new ShortcutKey(Keys.Control, Keys.X);
        public static ShortcutKey ControlD = new ShortcutKey(Keys.Control, Keys.D);
        public static ShortcutKey ControlR = new ShortcutKey(Keys.Control, Keys.R);
        public static ShortcutKey ControlRight = new ShortcutKey(Keys.Control, Keys.Right);
        public static ShortcutKey ControlH = new ShortcutKey(Keys.Control, Keys.H);
        public static ShortcutKey ControlLeft = new ShortcutKey(Keys.Control, Keys.Left);
        public static ShortcutKey ControlPlus = new ShortcutKey(Keys.Control, Keys.Oemplus);
        public static ShortcutKey ControlMinus = new ShortcutKey(Keys.Control, Keys.OemMinus);

        /// <summary>
        /// Null when built from a null or empty string, or as default(ShortcutKey). Only
        /// Contains(string) and IsEmpty check for null; the other members read Key.Length directly
        /// and expect an array.
        /// </summary>
        private Keys[] MyKeys;

        /// <summary>
        /// When an existing array is passed, it is stored itself rather than copied, so the
        /// replacements below are written into that array. Only the first Control and the first
        /// Shift are replaced; e.g. on a Mac, (Control, Shift, S) becomes (LWin, ShiftKey, S).
        /// </summary>
        public ShortcutKey(params Keys[] NewKeys)
        {
            MyKeys = NewKeys;
            if (Tools.IsRunningOnMac && MyKeys != null)
            {
                for (int i = 0; i < MyKeys.Length; i++)
                {
                    if (MyKeys[i] == Keys.Control)
                    {
                        MyKeys[i] = Keys.LWin;
                        break;
                    }
                }
            }
            // Shift becomes ShiftKey on every platform, the form the text constructor produces and
            // the IsShift* checks test for.
            if (MyKeys != null)
            {
                for (int i = 0; i < MyKeys.Length; i++)
                {
                    if (MyKeys[i] == Keys.Shift)
                    {
                        MyKeys[i] = Keys.ShiftKey;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the current array back through the params constructor, which applies the Mac and
        /// Shift replacements again. A null array gives a shortcut with a null array.
        /// </summary>
        public ShortcutKey Duplicate()
        {
            return new ShortcutKey(Key);
        }

        /// <summary>
        /// Parses comma-separated key names in the order given, ignoring case. E.g. "Ctrl,Shift,S"
        /// is lowercased to "ctrl,shift,s" and yields (Control, ShiftKey, S), or (LWin, ShiftKey,
        /// S) on a Mac.
        /// </summary>
        public ShortcutKey(string NewKey)
        {
            if (!string.IsNullOrEmpty(NewKey))
            {
                NewKey = Tools.StringToLower(NewKey);
                // Spaces are not trimmed, so "ctrl, s" gives the part " s", which matches no case
                // below.
                string[] parts = NewKey.Split(',');
                MyKeys = new Keys[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    // A single character from 'a' to 'z' is parsed as the letter key of that name.
                    // Other single characters go to the switch, which knows only "?", "+", "-",
                    // "<", ">", ":" and the four arrows.
                    if (parts[i].Length == 1 && parts[i][0] > '`' && parts[i][0] < '{')
                    {
                        MyKeys[i] = (Keys)Enum.Parse(typeof(Keys), parts[i], true);
                        continue;
                    }
                    switch (parts[i])
                    {
                        // The function keys f1 to f10 and home/end are parsed by their enum name,
                        // ignoring case.
                        case "f1":
                        case "f2":
                        case "f3":
                        case "f4":
                        case "f5":
                        case "f6":
                        case "f7":
                        case "f8":
                        case "f9":
                        case "f10":
                        case "home":
                        case "end":
                            MyKeys[i] = (Keys)Enum.Parse(typeof(Keys), parts[i], true);
                            break;
                        case "ctrl":
                            MyKeys[i] = Keys.Control;
                            break;
                        case "shift":
                            MyKeys[i] = Keys.ShiftKey;
                            break;
                        case "alt":
                            MyKeys[i] = Keys.Alt;
                            break;
                        case "win":
                            MyKeys[i] = Keys.LWin;
                            break;
                        case "del":
                            MyKeys[i] = Keys.Delete;
                            break;
                        case "?":
                            MyKeys[i] = Keys.OemQuestion;
                            break;
                        case "+":
                            MyKeys[i] = Keys.Oemplus;
                            break;
                        case "-":
                            MyKeys[i] = Keys.OemMinus;
                            break;
                        case "←":
                            MyKeys[i] = Keys.Left;
                            break;
                        case "→":
                            MyKeys[i] = Keys.Right;
                            break;
                        case "↑":
                            MyKeys[i] = Keys.Up;
                            break;
                        case "↓":
                            MyKeys[i] = Keys.Down;
                            break;
                        case "<":
                            MyKeys[i] = Keys.Oemcomma;
                            break;
                        case ">":
                            MyKeys[i] = Keys.OemPeriod;
                            break;
                        case ":":
                            MyKeys[i] = Keys.Add;
                            break;
                        // An unknown name is only logged and its slot keeps the enum's zero
                        // default, so the array length always equals the number of parts.
                        default:
                            Tools.WriteLine("Unknown Key: " + parts[i]);
                            break;
                    }
                }
                // Text "shift" is read directly as ShiftKey, matching the Keys constructor, so
                // the Is-Shift* checks and equality with parsed key presses match it.
                if (Tools.IsRunningOnMac && MyKeys != null)
                {
                    for (int i = 0; i < MyKeys.Length; i++)
                    {
                        if (MyKeys[i] == Keys.Control)
                        {
                            MyKeys[i] = Keys.LWin;
                            break;
                        }
                    }
                }
            }
            else
            {
                MyKeys = null;
            }
        }

        /// <summary>
        /// Looks for Word inside each key's lowercased enum name with a case-sensitive IndexOf, so
        /// Word must be lowercase. E.g. "shift" matches ShiftKey, and "f1" also matches F10.
        /// </summary>
        public bool Contains(string Word)
        {
            if (MyKeys == null)
            {
                return false;
            }
            for (int i = 0; i < MyKeys.Length; i++)
            {
                if (Tools.StringToLower(MyKeys[i].ToString()).IndexOf(Word) > -1)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsEmpty
        {
            get
            {
                return ((MyKeys == null) || (MyKeys.Length == 0));
            }
        }

        /// <summary>
        /// The setter stores the array without the Mac or Shift replacements that the constructors
        /// apply.
        /// </summary>
        public Keys[] Key
        {
            get { return MyKeys; }
            set { MyKeys = value; }
        }

        /// <summary>
        /// Maps each distinct key-sequence string to a small integer, handed out in order of first
        /// use and shared by all instances for the life of the process.
        /// </summary>
        static Dictionary<string, int> HashCodes = new Dictionary<string, int>();
        /// <summary>
        /// Builds a string from the first key's integer value, then for each later key its name, a
        /// comma and its integer value, so equal arrays give equal strings and the same code. Codes
        /// run 0, 1, 2 in the order sequences are first hashed, so they differ between runs; an
        /// empty array also returns 0.
        /// </summary>
        public override int GetHashCode()
        {
            string H = "";
            for (int i = 0; i < Key.Length; i++)
            {
                if (i > 0)
                {
                    H += Key[i] + ",";
                }
                H += (int)Key[i];
            }
            if (string.IsNullOrEmpty(H))
            {
                return 0;
            }
            if (HashCodes.ContainsKey(H))
            {
                return HashCodes[H];
            }
            int NewCode = HashCodes.Count;
            HashCodes.Add(H, NewCode);
            return NewCode;
        }

        /// <summary>
        /// True only for a shortcut of exactly this one key, so a modifier held together with K
        /// does not match.
        /// </summary>
        public bool EqualsKey(Keys K)
        {
            return Key.Length == 1 && Key[0] == K;
        }

        /// <summary>
        /// Like EqualsKey, these single-key checks fail when any other key, such as a modifier, is
        /// also in the array.
        /// </summary>
        public bool IsReturn
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Return;
            }
        }

        public bool IsRight
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Right;
            }
        }

        public bool IsLeft
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Left;
            }
        }

        public bool IsDown
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Down;
            }
        }

        public bool IsUp
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Up;
            }
        }

        public bool IsEscape
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Escape;
            }
        }

        public bool IsApps
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Apps;
            }
        }

        /// <summary>
        /// Unlike the single-key checks, Home anywhere in the array counts, so Shift+Home is also
        /// true. On a Mac, LWin and Left together anywhere also count, and that includes
        /// ControlLeft, whose Control was turned into LWin.
        /// </summary>
        public bool IsHome
        {
            get
            {
                bool MacWin = false;
                bool MacLeft = false;
                for (int i = 0; i < Key.Length; i++)
                {
                    if (Key[i] == Keys.Home)
                    {
                        return true;
                    }
                    if (Tools.IsRunningOnMac)
                    {
                        if (Key[i] == Keys.LWin)
                        {
                            MacWin = true;
                        }
                        if (Key[i] == Keys.Left)
                        {
                            MacLeft = true;
                        }
                    }
                }
                //Mac Home = Win-left
                if (MacWin && MacLeft)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Mirrors IsHome with End, and on a Mac with LWin plus Right, which includes ControlRight.
        /// </summary>
        public bool IsEnd
        {
            get
            {
                bool MacWin = false;
                bool MacRight = false;
                for (int i = 0; i < Key.Length; i++)
                {
                    if (Key[i] == Keys.End)
                    {
                        return true;
                    }
                    if (Tools.IsRunningOnMac)
                    {
                        if (Key[i] == Keys.LWin)
                        {
                            MacWin = true;
                        }
                        if (Key[i] == Keys.Right)
                        {
                            MacRight = true;
                        }
                    }
                }
                //Mac End = Win-right
                if (MacWin && MacRight)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// On a Mac, rename is the ControlR preset, that is (LWin, R) in that exact order;
        /// elsewhere it is F2 alone.
        /// </summary>
        public bool IsRename
        {
            get
            {
                if (Tools.IsRunningOnMac)
                {
                    return this == ControlR;
                }
                return Key.Length == 1 && Key[0] == Keys.F2;
            }
        }

        public bool IsF11
        {
            get
            {
                return (Key.Length == 1 && Key[0] == Keys.F11);
            }
        }

        public bool IsDelete
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Delete;
            }
        }

        public bool IsTab
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Tab;
            }
        }

        /// <summary>
        /// Needs exactly two keys, ShiftKey and Tab, in either order. A plain Shift entry would not
        /// match; the constructors store ShiftKey, so shortcuts built by them do.
        /// </summary>
        public bool IsShiftTab
        {
            get
            {
                return (Key.Length == 2) && ((Key[0] == Keys.Tab && Key[1] == Keys.ShiftKey) || (Key[0] == Keys.ShiftKey && Key[1] == Keys.Tab));
            }
        }

        /// <summary>
        /// The same two-key, either-order test as IsShiftTab, here with Left; Up, Down and Right
        /// below follow the same pattern.
        /// </summary>
        public bool IsShiftLeft
        {
            get
            {
                return (Key.Length == 2) && ((Key[0] == Keys.Left && Key[1] == Keys.ShiftKey) || (Key[0] == Keys.ShiftKey && Key[1] == Keys.Left));
            }
        }

        public bool IsShiftUp
        {
            get
            {
                return (Key.Length == 2) && ((Key[0] == Keys.Up && Key[1] == Keys.ShiftKey) || (Key[0] == Keys.ShiftKey && Key[1] == Keys.Up));
            }
        }

        public bool IsShiftDown
        {
            get
            {
                return (Key.Length == 2) && ((Key[0] == Keys.Down && Key[1] == Keys.ShiftKey) || (Key[0] == Keys.ShiftKey && Key[1] == Keys.Down));
            }
        }

        public bool IsShiftRight
        {
            get
            {
                return (Key.Length == 2) && ((Key[0] == Keys.Right && Key[1] == Keys.ShiftKey) || (Key[0] == Keys.ShiftKey && Key[1] == Keys.Right));
            }
        }

        /// <summary>
        /// Returns Keys.None for an empty array instead of indexing past its end.
        /// </summary>
        public Keys GetFirstKey()
        {
            if (Key.Length == 0)
            {
                return Keys.None;
            }
            return Key[0];
        }

        public bool Contains(Keys K)
        {
            for (int i = 0; i < Key.Length; i++)
            {
                if(Key[i] == K)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an array one shorter from the keys that are not K and assigns it to Key,
        /// replacing the old array rather than editing it. Nothing changes if K is absent.
        /// </summary>
        public void Remove(Keys K)
        {
            if (Contains(K))
            {
                Keys[] Result = new Keys[Key.Length - 1];
                int N = 0;
                for (int i = 0; i < Key.Length; i++)
                {
                    if (Key[i] != K)
                    {
                        Result[N] = Key[i];
                        N++;
                    }
                }
                Key = Result;
            }
        }

        /// <summary>
        /// Keeps only the non-modifier keys, in their original order, and assigns a new array. E.g.
        /// (LWin, ShiftKey, S) becomes (S), and a shortcut made only of modifiers becomes empty.
        /// </summary>
        public void RemoveModifiers()
        {
            List<Keys> NewKeys = new List<Keys>();
            Keys[] ModifierKeys = new Keys[] { Keys.Control, Keys.Shift, Keys.Alt, Keys.ShiftKey, Keys.ControlKey, Keys.LWin };
            bool Ok = false;
            for (int i = 0; i < Key.Length; i++)
            {
                Ok = false;
                for(int j=0; j<ModifierKeys.Length; j++)
                {
                    if (Key[i] == ModifierKeys[j])
                    {
                        Ok = true;
                        break;
                    }
                }
                if (!Ok)
                {
                    NewKeys.Add(Key[i]);
                }
            }
            Keys[] Result = new Keys[NewKeys.Count];
            for (int i = 0; i < NewKeys.Count; i++)
            {
                Result[i] = NewKeys[i];
            }
            this.Key = Result;
        }

        /// <summary>
        /// Delegates to Equals, which boxes B. Two shortcuts are equal only when they have the same
        /// keys in the same order.
        /// </summary>
        public static bool operator ==(ShortcutKey A, ShortcutKey B)
        {
            return A.Equals(B);
        }

        public static bool operator !=(ShortcutKey A, ShortcutKey B)
        {
            return !(A == B);
        }

        /// <summary>
        /// Order matters: "ctrl,shift,s" equals what Parse builds (modifiers first, in Control,
        /// Shift, Alt order), but "shift,ctrl,s" does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ShortcutKey))
            {
                return false;
            }
            ShortcutKey B = (ShortcutKey)obj;
            if (B.Key.Length != this.Key.Length)
            {
                return false;
            }
            for (int i = 0; i < B.Key.Length; i++)
            {
                if (B.Key[i] != this.Key[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parse scans this list in order and takes the first entry whose bits are all set in the
        /// combined value. An earlier entry therefore wins over any later one whose bits are also
        /// present, so the order has to be kept.
        /// </summary>
        static Keys[] NormalKeys = new Keys[]
        {
            Keys.OemBackslash,Keys.OemBackslash,
            Keys.Oem8,
            Keys.Oem7,Keys.Oem7,
            Keys.Oem6,Keys.Oem6,
            Keys.Oem5,Keys.Oem5,
            Keys.OemOpenBrackets,Keys.OemOpenBrackets,
            Keys.Oemtilde,Keys.Oemtilde,
            Keys.OemQuestion,Keys.OemQuestion,
            Keys.OemPeriod,
            Keys.OemMinus,
            Keys.Oemcomma,
            Keys.Oemplus,
            Keys.Oem1,Keys.Oem1,
            Keys.F12, Keys.F11, Keys.F10, Keys.F9, Keys.F8, Keys.F7, Keys.F6, Keys.F5, Keys.F4, Keys.F3, Keys.F2, Keys.F1,
            Keys.NumPad9, Keys.NumPad8, Keys.NumPad7, Keys.NumPad6, Keys.NumPad5, Keys.NumPad4, Keys.NumPad3, Keys.NumPad2, Keys.NumPad1, Keys.NumPad0,
            Keys.Z, Keys.Y, Keys.X, Keys.W, Keys.V, Keys.U, Keys.T, Keys.S, Keys.R, Keys.Q, Keys.P, Keys.O, Keys.N, Keys.M, Keys.L, Keys.K, Keys.J, Keys.I, Keys.H, Keys.G, Keys.F, Keys.E, Keys.D, Keys.C, Keys.B, Keys.A,
            Keys.D9, Keys.D8, Keys.D7, Keys.D6, Keys.D5, Keys.D4, Keys.D3, Keys.D2, Keys.D1, Keys.D0,
            Keys.Return, Keys.Delete, Keys.Down, Keys.Right, Keys.Up, Keys.Left, Keys.Home,
            Keys.End,Keys.Tab
        };

        /// <summary>
        /// Values below 255 are taken as one plain key. Larger values are read as a key with
        /// modifier flags: Control, Shift and Alt are added in that order when all their bits are
        /// set, then the first matching NormalKeys entry. The params constructor then turns Shift
        /// into ShiftKey and, on a Mac, Control into LWin, so a combined Control, Shift and S value
        /// on that path gives (Control, ShiftKey, S).
        /// </summary>
        public static ShortcutKey Parse(Keys Key)
        {
            int KeyCode = (int)Key;
            if (KeyCode < 255)
            {
                return new ShortcutKey(Key);
            }
            List<Keys> NewKeys = new List<Keys>();
            Keys[] SpecialKeys = new Keys[] { Keys.Control, Keys.Shift,Keys.Alt,  };
            for (int i = 0; i < SpecialKeys.Length; i++)
            {
                if ((SpecialKeys[i] & Key) == SpecialKeys[i])
                {
                    NewKeys.Add(SpecialKeys[i]);
                }
            }
            // Only one normal key is taken; the loop stops at the first match.
            for (int i = 0; i < NormalKeys.Length; i++)
            {
                if ((NormalKeys[i] & Key) == NormalKeys[i])
                {
                    NewKeys.Add(NormalKeys[i]);
                    break;
                }
            }
            Keys[] Result = new Keys[NewKeys.Count];
            for (int i = 0; i < NewKeys.Count; i++)
            {
                Result[i] = NewKeys[i];
            }
            return new ShortcutKey(Result);
        }

        /// <summary>
        /// Produces e.g. "Shortcut(Control,S)" from the enum names, in array order.
        /// </summary>
        public override string ToString()
        {
            StringBuilder Result = new StringBuilder();
            Result.Append("Shortcut(");
            for (int i = 0; i < Key.Length; i++)
            {
                if (i > 0)
                {
                    Result.Append(",");
                }
                Result.Append(Key[i]);
            }
            Result.Append(")");
            return Result.ToString();
        }
    }
}
