/*
 * Handles autosave timing and rolling backup copies for one form. A SafeTimer periodically calls
 * OnTick, which raises OnSave when the form is the active one, the AutoSave setting is on, Move
 * has not been called for over 3 seconds and the configured number of minutes has passed since the
 * last autosave. Callers report user activity through Move and call Dispose to stop the timer.
 * SaveBackups is separate and shifts numbered copies of a file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace ZalneMex.Utilities
{
    public class SaveManager
    {
        public event VEmpty OnSave;

        /// <summary>
        /// Starts at construction time, so the first autosave comes at least AutoSaveMinutes after
        /// the manager is created.
        /// </summary>
        DateTime MyLastSave = DateTime.Now;
        DateTime MyLastMove = DateTime.Now;
        SafeTimer MyTimer;
        BaseForm MyForm;

        public SaveManager(BaseForm NewForm)
        {
            this.MyForm = NewForm;
            MyTimer = new SafeTimer(new VObject(OnTick), 5000, 5000);
        }

        public void Dispose()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }


        public void Move()
        {
            MyLastMove = DateTime.Now;
        }

        private void OnTick(object State)
        {
            if (MyForm == Form.ActiveForm)
            {
                bool AutoSave = SoftwareSettings.GetBoolean("AutoSave", false);

                DateTime MyLast = DateTime.Now;
                if (AutoSave)
                {
                    TimeSpan TS = MyLast - MyLastMove;
                    if (TS.TotalSeconds > 3)
                    {
                        //ok, havn't touched that mouse or keyboard in a sec, see if we should save
                        int AutoSaveFreq = SoftwareSettings.GetInteger("AutoSaveMinutes", 5);
                        if (AutoSave)
                        {
                            // E.g. with AutoSaveMinutes at 5, a tick 4.9 minutes after the last
                            // save does nothing and the first tick at 5 or more saves.
                            if ((MyLast - MyLastSave).TotalMinutes >= AutoSaveFreq)
                            {
                                // The time is stored before the handler runs, so a handler that
                                // throws isn't retried on the next tick.
                                MyLastSave = MyLast;
                                if (OnSave != null) OnSave();
                            }
                        }
                    }
                }
            }
        }

        public void SaveBackups(string Filename)
        {
            bool AutoBackup = SoftwareSettings.GetBoolean("AutoBackup", false);
            if (AutoBackup)
            {
                int Revisions = SoftwareSettings.GetInteger("AutoBackupRevisions", 3);
                bool AutoBackupQuickMovie = SoftwareSettings.GetBoolean("AutoBackupMovieFolder", false);
                string BackupFolder = SoftwareSettings.GetString("AutoBackupFolder", ZalneMex.Render.SystemInformation.MyDocumentsFolder + Path.DirectorySeparatorChar + SoftwareSettings.FullSoftwareName + " Backup" + Path.DirectorySeparatorChar);

                string Copy = Lang.Get("Copy");

                string Root = Path.GetFileNameWithoutExtension(Filename);

                // Strips a trailing " Copy(n)" in the current language from the name, so backing
                // up a backup reuses the original's root instead of growing the name.
                int FoundCopy = Root.IndexOf(" " + Copy + "(");
                if (FoundCopy > -1 && Root.EndsWith(")"))
                {
                    Root = Root.Substring(0, FoundCopy);
                }

                string RootFolder = Path.GetDirectoryName(Filename) + Path.DirectorySeparatorChar;
                if (AutoBackupQuickMovie)
                {
                    BackupFolder = RootFolder;
                }

                string Extension = Path.GetExtension(Filename);
                if (!Directory.Exists(BackupFolder)) Directory.CreateDirectory(BackupFolder);

                // Runs from the highest revision down so each copy is moved up before it is
                // overwritten; e.g. with 3 revisions Copy(1) goes to Copy(2), then the file itself
                // goes to Copy(1). With 1 or fewer revisions nothing is copied.
                for (int I = Revisions - 1; I > 0; I--)
                {
                    string NewFilename = BackupFolder + Root + " " + Copy + "(" + I + ")" + Extension;
                    string BackupFilename;
                    if (I == 1)
                    {
                        BackupFilename = Filename;
                    }
                    else
                    {
                        BackupFilename = BackupFolder + Root + " " + Copy + "(" + (I - 1) + ")" + Extension;
                    }

                    try
                    {
                        if (File.Exists(BackupFilename))
                        {
                            File.Copy(BackupFilename, NewFilename, true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
