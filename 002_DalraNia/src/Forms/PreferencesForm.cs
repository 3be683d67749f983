/*
 * Runs the preferences window: one shared instance holds a scrolling panel of typed inputs, most
 * filled from SoftwareSettings with a default and each wired to a handler that applies the new
 * value. Create hands out that one instance, and the Disposed handler clears it so a later call
 * builds a fresh window. Most handlers write the setting and save at once. Some also push the
 * change into live state (Art, ArtColors, DalreTo.Language) or announce it through GlobalChange
 * under the setting's name. Handlers that show or hide dependent inputs call OnResize, which sizes
 * the panel from LayoutManager, to rebuild the layout.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.Languages;
using SystemInformation = ZalneMex.Render.SystemInformation;

namespace DalraNia.Forms
{
    /// <summary>
    /// Holds one field per setting, all created with the instance; the constructor decides which of
    /// them are added to the panel and registered for layout.
    /// </summary>
    class PreferencesForm : RenderForm
    {
        /// <summary>
        /// The single live instance, or null before the first Create and after that instance has
        /// been disposed.
        /// </summary>
        private static PreferencesForm MyForm = null;

        /// <summary>
        /// Builds the form on first use and returns it. Later calls return the same object and call
        /// LoadMax() on it instead of running the constructor again, so settings are read into the
        /// inputs only once per instance.
        /// </summary>
        public static PreferencesForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new PreferencesForm();
                // Without this hook MyForm would keep pointing at a disposed form, and Create
                // would keep returning it instead of building a new one.
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.LoadMax();
            }
            return MyForm;
        }

        /// <summary>
        /// Resets the shared reference so the next Create call constructs a fresh form.
        /// </summary>
        static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        /// <summary>
        /// Receives every input that is also added to MyBox; OnResize asks it for the total height
        /// at a given width and then has it place the inputs.
        /// </summary>
        LayoutManager LM = new LayoutManager();

        PropertyChoice MyLanguages = new PropertyChoice();
        PropertyChoice MyInterface = new PropertyChoice();
        PropertyChoice MyToolbar = new PropertyChoice();
        PropertyChoice MyIcons = new PropertyChoice();
        PropertyChoice MyUpdates = new PropertyChoice();

        PropertyBoolean MyShowMovieControls = new PropertyBoolean();
        PropertyBoolean MyShowVideoPlayer = new PropertyBoolean();
        PropertyBoolean MyShowWebBrowser = new PropertyBoolean();
        PropertyBoolean MyAllowIndividualOutput = new PropertyBoolean();
        PropertyBoolean MyCleanMediaFolder = new PropertyBoolean();
        PropertyBoolean MyAllowTab = new PropertyBoolean();

        PropertyBoolean MyRestart = new PropertyBoolean();

        PropertyBoolean MyAutoSave = new PropertyBoolean();
        PropertyBoolean MyAutoBackup = new PropertyBoolean();
        PropertyBoolean MyAutoBackupMovieFolder = new PropertyBoolean();

        PropertyPercent MyInterfaceSize = new PropertyPercent();

        PropertyInteger MyAutoSaveMinutes = new PropertyInteger();
        PropertyInteger MyAutoBackupRevisions = new PropertyInteger();
        PropertyFolder MyAutoBackupFolder = new PropertyFolder();
        PropertyBoolean MyOverrideProxy = new PropertyBoolean();
        PropertyString MyProxyAddress = new PropertyString();
        PropertyInteger MyProxyPort = new PropertyInteger();
        PropertyBoolean MyOverrideAuth = new PropertyBoolean();
        PropertyString MyAuthUsername = new PropertyString();
        PropertyString MyAuthPassword = new PropertyString();
        PropertyInteger MyMaxBase64Size = new PropertyInteger();

        /// <summary>
        /// MyScroll fills the form and scrolls MyBox, the panel every input and gap is added to;
        /// MyBox itself is sized in OnResize.
        /// </summary>
        ScrollControl MyScroll = new ScrollControl();
        RenderControl MyBox = new RenderControl();


        /// <summary>
        /// Each input follows the same steps: label and help text, initial value, add to MyBox,
        /// register with LM, then attach the change handler. Because the handler is attached after
        /// Value is set, loading the stored value does not run the handler and write it straight
        /// back.
        /// </summary>
        public PreferencesForm()
            : base(true, false)
        {
            Text = Lang.Get("Preferences");
            CenterParent();

            Controls.Add(MyScroll);
            MyScroll.Control = MyBox;

            MyLanguages.Sort = true;
            // The choices are the names of the loaded languages, sorted; the handler maps the
            // chosen name back to the LanguageNames enum.
            MyLanguages.Choice = Lang.GetLoadedNames();
            MyLanguages.Name = new LangText("~Language");
            MyLanguages.Help = new LangText("~LanguageHelp");
            MyLanguages.Value = DalreTo.Language.ToString();

            Icon = ImageManager.GetIconFromImage("Edit");

            MyBox.Controls.Add(MyLanguages);
            LM.AddInput(MyLanguages);
            MyLanguages.OnChanged += new VObject(MyLanguages_OnChanged);

            MyUpdates.Choice = new LangText[] { "~CheckDaily", "~CheckWeekly", "~CheckMonthly", "~CheckNever" };
            MyUpdates.Name = new LangText("~CheckForUpdates");
            MyUpdates.Help = new LangText("~CheckForUpdatesHelp");
            // Stored values lack the "Check" prefix that the choices carry, so it is added here:
            // with no stored value the default "Monthly" becomes "CheckMonthly", matching the
            // "~CheckMonthly" choice.
            MyUpdates.Value = "Check" + SoftwareSettings.GetString("CheckForUpdates", "Monthly");
            MyBox.Controls.Add(MyUpdates);
            LM.AddInput(MyUpdates);
            MyUpdates.OnChanged += new VObject(MyUpdates_OnChanged);




            MyInterface.Sort = true;
            MyInterface.Choice = new LangText[] { "~LightInterface", "~DarkInterface" };
            MyInterface.Name = new LangText("~Interface");
            MyInterface.Help = new LangText("~InterfaceHelp");
            // The choice is built from ArtColors.Interface plus "Interface"; if that yields
            // "Dark", the value is "DarkInterface". The handler strips the suffix again.
            MyInterface.Value = ArtColors.Interface + "Interface";
            MyBox.Controls.Add(MyInterface);
            LM.AddInput(MyInterface);
            MyInterface.OnChanged += new VObject(MyInterface_OnChanged);

            MyIcons.Sort = true;
            MyIcons.Choice = new LangText[] { "~IconsBigText", "~IconsBigNoText", "~IconsSmallNoText" };
            MyIcons.Name = new LangText("~ToolbarIcons");
            MyIcons.Help = new LangText("~ToolbarIconsHelp");
            MyIcons.Value = ArtColors.ToolbarIcons.ToString();
            MyBox.Controls.Add(MyIcons);
            LM.AddInput(MyIcons);
            MyIcons.OnChanged += new VObject(MyIcons_OnChanged);


            MyToolbar.Sort = true;
            MyToolbar.Choice = new LangText[] { "~Left", "~Right", "~Top", "~Bottom" };
            MyToolbar.Name = new LangText("~ToolbarPosition");
            MyToolbar.Help = new LangText("~ToolbarPositionHelp");
            // Read from Art rather than SoftwareSettings; the handler writes it back to Art.
            MyToolbar.Value = Art.ToolbarPosition;
            MyBox.Controls.Add(MyToolbar);
            LM.AddInput(MyToolbar);
            MyToolbar.OnChanged += new VObject(MyToolbar_OnChanged);

            MyInterfaceSize.Name = new LangText("~InterfaceSize");
            MyInterfaceSize.Help = new LangText("~InterfaceSizeHelp");
            // Range 1 to 10 with IsPercent false; the start value is taken from Art.InterfaceSize,
            // not from SoftwareSettings.
            MyInterfaceSize.Min = 1;
            MyInterfaceSize.Max = 10;
            MyInterfaceSize.IsPercent = false;
            MyInterfaceSize.Value = new ZalneMex.CustomValues.Percent(Art.InterfaceSize);
            MyInterfaceSize.NotifyOnRelease = true;
            MyBox.Controls.Add(MyInterfaceSize);
            LM.AddInput(MyInterfaceSize);
            MyInterfaceSize.OnChanged += new VObject(MyInterfaceSize_OnChanged);





            MyShowMovieControls.Name = new LangText("~ShowMovieControls");
            MyShowMovieControls.Help = new LangText("~ShowMovieControlsHelp");
            MyShowMovieControls.Value = SoftwareSettings.GetBoolean("ShowMovieControls", true);
            MyBox.Controls.Add(MyShowMovieControls);
            LM.AddInput(MyShowMovieControls);
            MyShowMovieControls.OnChanged += new VObject(MyShowMovieControls_OnChanged);


            // This option is added to the panel and wired only when a video player is present;
            // otherwise the field exists but is never shown or registered.
            if (ZalneMex.Tools.HasVideoPlayer)
            {
                MyShowVideoPlayer.Name = new LangText("~ShowVideoPlayer");
                MyShowVideoPlayer.Help = new LangText("~ShowVideoPlayerHelp");
                MyShowVideoPlayer.Value = SoftwareSettings.GetBoolean("ShowVideoPlayer", false);
                MyBox.Controls.Add(MyShowVideoPlayer);
                LM.AddInput(MyShowVideoPlayer);
                MyShowVideoPlayer.OnChanged += new VObject(MyShowVideoPlayer_OnChanged);
            }

            MyShowWebBrowser.Name = new LangText("~ShowWebBrowser");
            MyShowWebBrowser.Help = new LangText("~ShowWebBrowserHelp");
            MyShowWebBrowser.Value = SoftwareSettings.GetBoolean("ShowWebBrowser", false);
            MyBox.Controls.Add(MyShowWebBrowser);
            LM.AddInput(MyShowWebBrowser);
            MyShowWebBrowser.OnChanged += new VObject(MyShowWebBrowser_OnChanged);



            MyAllowIndividualOutput.Name = new LangText("~AllowIndividualOutput");
            MyAllowIndividualOutput.Help = new LangText("~AllowIndividualOutputHelp");
            MyAllowIndividualOutput.Value = SoftwareSettings.GetBoolean("AllowIndividualOutput", false);
            MyBox.Controls.Add(MyAllowIndividualOutput);
            LM.AddInput(MyAllowIndividualOutput);
            MyAllowIndividualOutput.OnChanged += new VObject(MyAllowIndividualOutput_OnChanged);

            MyCleanMediaFolder.Name = new LangText("~CleanMediaFolder");
            MyCleanMediaFolder.Help = new LangText("~CleanMediaFolderHelp");
            MyCleanMediaFolder.Value = SoftwareSettings.GetBoolean("CleanMediaFolder", false);
            MyBox.Controls.Add(MyCleanMediaFolder);
            LM.AddInput(MyCleanMediaFolder);
            MyCleanMediaFolder.OnChanged += new VObject(MyCleanMediaFolder_OnChanged);






            MyMaxBase64Size.Name = new LangText("~MaxBase64Size");
            MyMaxBase64Size.Help = new LangText("~MaxBase64SizeHelp");
            // Stored as an integer with a default of 48 when no setting exists.
            MyMaxBase64Size.Value = SoftwareSettings.GetInteger("MaxBase64Size", 48);
            MyBox.Controls.Add(MyMaxBase64Size);
            LM.AddInput(MyMaxBase64Size);
            MyMaxBase64Size.OnChanged += new VObject(MyMaxBase64Size_OnChanged);





            MyAllowTab.Name = new LangText("~AllowTab");
            MyAllowTab.Help = new LangText("~AllowTabHelp");
            MyAllowTab.Value = SoftwareSettings.GetBoolean("AllowTab", true);
            MyBox.Controls.Add(MyAllowTab);
            LM.AddInput(MyAllowTab);
            MyAllowTab.OnChanged += new VObject(MyAllowTab_OnChanged);

            MyRestart.Name = new LangText("~RestartOnFatalError");
            MyRestart.Help = new LangText("~RestartOnFatalErrorHelp");
            MyRestart.Value = SoftwareSettings.GetBoolean("RestartOnFatalError", true);
            MyBox.Controls.Add(MyRestart);
            LM.AddInput(MyRestart);
            MyRestart.OnChanged += new VObject(MyRestart_OnChanged);



            // Gaps created by LM split the list into groups: general options, auto-save,
            // auto-backup, then proxy and authentication.
            MyBox.Controls.Add(LM.CreateGap());
            MyAutoSave.Name = new LangText("~AutoSave");
            MyAutoSave.Help = new LangText("~AutoSaveHelp");
            MyAutoSave.Value = SoftwareSettings.GetBoolean("AutoSave", false);
            MyBox.Controls.Add(MyAutoSave);
            LM.AddInput(MyAutoSave);
            MyAutoSave.OnChanged += new VObject(MyAutoSave_OnChanged);

            MyAutoSaveMinutes.Name = new LangText("~AutoSaveMinutes");
            MyAutoSaveMinutes.Help = new LangText("~AutoSaveMinutesHelp");
            MyAutoSaveMinutes.Min = 1;
            // At least 1, default 5 minutes. The handler also raises values under 1.
            MyAutoSaveMinutes.Value = SoftwareSettings.GetInteger("AutoSaveMinutes", 5);
            MyBox.Controls.Add(MyAutoSaveMinutes);
            LM.AddInput(MyAutoSaveMinutes);
            MyAutoSaveMinutes.OnChanged += new VObject(MyAutoSaveMinutes_OnChanged);
            // Shown only while auto-save is on; MyAutoSave_OnChanged keeps this rule in step when
            // the toggle changes.
            MyAutoSaveMinutes.Visible = MyAutoSave.Value;


            MyBox.Controls.Add(LM.CreateGap());
            MyAutoBackup.Name = new LangText("~AutoBackup");
            MyAutoBackup.Help = new LangText("~AutoBackupHelp");
            MyAutoBackup.Value = SoftwareSettings.GetBoolean("AutoBackup", false);
            MyBox.Controls.Add(MyAutoBackup);
            LM.AddInput(MyAutoBackup);
            MyAutoBackup.OnChanged += new VObject(MyAutoBackup_OnChanged);

            MyAutoBackupRevisions.Name = new LangText("~AutoBackupRevisions");
            MyAutoBackupRevisions.Help = new LangText("~AutoBackupRevisionsHelp");
            MyAutoBackupRevisions.Min = 2;
            MyAutoBackupRevisions.Max = 100;
            // Range 2 to 100 with a default of 3; the handler also raises values under 2.
            MyAutoBackupRevisions.Value = SoftwareSettings.GetInteger("AutoBackupRevisions", 3);
            MyBox.Controls.Add(MyAutoBackupRevisions);
            LM.AddInput(MyAutoBackupRevisions);
            MyAutoBackupRevisions.OnChanged += new VObject(MyAutoBackupRevisions_OnChanged);
            MyAutoBackupRevisions.Visible = MyAutoBackup.Value;

            // Like the revisions input, shown only while auto-backup is on.
            MyAutoBackupMovieFolder.Visible = MyAutoBackup.Value;
            MyAutoBackupMovieFolder.Name = new LangText("~AutoBackupMovieFolder");
            MyAutoBackupMovieFolder.Help = new LangText("~AutoBackupMovieFolderHelp");
            MyAutoBackupMovieFolder.Value = SoftwareSettings.GetBoolean("AutoBackupMovieFolder", false);
            MyBox.Controls.Add(MyAutoBackupMovieFolder);
            LM.AddInput(MyAutoBackupMovieFolder);
            MyAutoBackupMovieFolder.OnChanged += new VObject(MyAutoBackupMovieFolder_OnChanged);


            // The folder input matters only when backups are on and are not kept with the movie,
            // so it is hidden in every other case. The same rule is repeated in both backup
            // handlers.
            MyAutoBackupFolder.Visible = MyAutoBackup.Value && !MyAutoBackupMovieFolder.Value;
            MyAutoBackupFolder.Name = new LangText("~AutoBackupFolder");
            MyAutoBackupFolder.Help = new LangText("~AutoBackupFolderHelp");
            // Default is a folder under the user's documents, named after the software plus "
            // Backup", ending in a separator; for a name "App" that is Documents/App Backup/.
            MyAutoBackupFolder.Value = SoftwareSettings.GetString("AutoBackupFolder", SystemInformation.MyDocumentsFolder + Path.DirectorySeparatorChar + SoftwareSettings.FullSoftwareName + " Backup" + Path.DirectorySeparatorChar);
            MyBox.Controls.Add(MyAutoBackupFolder);
            LM.AddInput(MyAutoBackupFolder);
            MyAutoBackupFolder.OnChanged += new VObject(MyAutoBackupFolder_OnChanged);


            MyBox.Controls.Add(LM.CreateGap());

            MyOverrideProxy.Name = new LangText("~OverrideProxy");
            MyOverrideProxy.Help = new LangText("~OverrideProxyHelp");
            MyOverrideProxy.Value = SoftwareSettings.GetBoolean("OverrideProxy", false);
            MyBox.Controls.Add(MyOverrideProxy);
            LM.AddInput(MyOverrideProxy);
            MyOverrideProxy.OnChanged += new VObject(MyOverrideProxy_OnChanged);

            MyProxyAddress.Name = new LangText("~ProxyAddress");
            MyProxyAddress.Help = new LangText("~ProxyAddressHelp");
            // Address, username and password default to null when no value has been saved.
            MyProxyAddress.Value = SoftwareSettings.GetString("ProxyAddress", null);
            MyBox.Controls.Add(MyProxyAddress);
            LM.AddInput(MyProxyAddress);
            MyProxyAddress.OnChanged += new VObject(MyProxyAddress_OnChanged);

            MyProxyPort.Name = new LangText("~ProxyPort");
            MyProxyPort.Help = new LangText("~ProxyPortHelp");
            MyProxyPort.Value = SoftwareSettings.GetInteger("ProxyPort", 80);
            MyBox.Controls.Add(MyProxyPort);
            LM.AddInput(MyProxyPort);
            MyProxyPort.OnChanged += new VObject(MyProxyPort_OnChanged);


            MyOverrideAuth.Name = new LangText("~OverrideAuth");
            MyOverrideAuth.Help = new LangText("~OverrideAuthHelp");
            MyOverrideAuth.Value = SoftwareSettings.GetBoolean("OverrideAuth", false);
            MyBox.Controls.Add(MyOverrideAuth);
            LM.AddInput(MyOverrideAuth);
            MyOverrideAuth.OnChanged += new VObject(MyOverrideAuth_OnChanged);


            MyAuthUsername.Name = new LangText("~AuthUsername");
            MyAuthUsername.Help = new LangText("~AuthUsernameHelp");
            MyAuthUsername.Value = SoftwareSettings.GetString("AuthUsername", null);
            MyBox.Controls.Add(MyAuthUsername);
            LM.AddInput(MyAuthUsername);
            MyAuthUsername.OnChanged += new VObject(MyAuthUsername_OnChanged);

            MyAuthPassword.Name = new LangText("~AuthPassword");
            MyAuthPassword.Help = new LangText("~AuthPasswordHelp");
            // The stored password passes through Tools.UnMix on load, and the handler stores it
            // through Tools.Mix, so the two calls must stay paired or the saved value will not
            // read back.
            MyAuthPassword.Value = Tools.UnMix(SoftwareSettings.GetString("AuthPassword", null));
            MyBox.Controls.Add(MyAuthPassword);
            LM.AddInput(MyAuthPassword);
            MyAuthPassword.OnChanged += new VObject(MyAuthPassword_OnChanged);
            MyAuthPassword.Password = true;

            // Visibility of the network fields is set once here, after all four exist; the two
            // Override handlers apply the same rules when a toggle changes.
            MyAuthUsername.Visible = MyOverrideAuth.Value;
            MyAuthPassword.Visible = MyOverrideAuth.Value;
            MyProxyAddress.Visible = MyOverrideProxy.Value;
            MyProxyPort.Visible = MyOverrideProxy.Value;

            // Starting inner size, set before LoadMax(true) runs.
            SetInnerSize(new Size(300, 300));

            LoadMax(true);
            // Language changes repaint the form so the LangText labels are drawn again.
            ZalneMex.DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            // A new delegate built from the same method and target compares equal, so this removes
            // the handler and the event no longer calls into a disposed form.
            this.Disposed += delegate { Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged); };
        }

        void MyAuthPassword_OnChanged(object Value)
        {
            // The typed password goes through Tools.Mix before it is written, mirroring the UnMix
            // in the constructor.
            SoftwareSettings.SetString("AuthPassword", Tools.Mix(MyAuthPassword.Value));
            SoftwareSettings.Save();
        }

        void MyAuthUsername_OnChanged(object Value)
        {
            SoftwareSettings.SetString("AuthUsername", MyAuthUsername.Value);
            SoftwareSettings.Save();
        }

        void MyProxyPort_OnChanged(object Value)
        {
            SoftwareSettings.SetInteger("ProxyPort", MyProxyPort.Value);
            SoftwareSettings.Save();
        }

        void MyProxyAddress_OnChanged(object Value)
        {
            SoftwareSettings.SetString("ProxyAddress", MyProxyAddress.Value);
            SoftwareSettings.Save();
        }

        void MyOverrideAuth_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("OverrideAuth", MyOverrideAuth.Value);
            SoftwareSettings.Save();
            MyAuthUsername.Visible = MyOverrideAuth.Value;
            MyAuthPassword.Visible = MyOverrideAuth.Value;
            // Showing or hiding inputs changes the panel height, so the layout is rebuilt here.
            OnResize(null);
        }

        void MyOverrideProxy_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("OverrideProxy", MyOverrideProxy.Value);
            SoftwareSettings.Save();
            MyProxyAddress.Visible = MyOverrideProxy.Value;
            MyProxyPort.Visible = MyOverrideProxy.Value;
            OnResize(null);
        }

        protected override void OnShown(EventArgs e)
        {
            // Re-reads the current toolbar icon mode each time the form appears, so the choice
            // matches ArtColors even if the reused form was last shown with another mode.
            MyIcons.Value = ArtColors.ToolbarIcons.ToString();
        }

        void MyUpdates_OnChanged(object Value)
        {
            // Removes the "Check" prefix before storing: "CheckWeekly" is saved as "Weekly",
            // "CheckNever" as "Never". Replace removes every occurrence of "Check" in the value.
            SoftwareSettings.SetString("CheckForUpdates", MyUpdates.Value.Replace("Check",""));
            SoftwareSettings.Save();
        }

        void Art_OnInterfaceSizeChanged()
        {
            // Any interface size change, including one made by this form, rebuilds the layout
            // because input heights can change.
            OnResize(null);
        }

        void MyInterfaceSize_OnChanged(object Value)
        {
            // The Percent value is cast to int and given to Art, which holds the live size; the
            // settings file is then saved.
            Art.InterfaceSize = (int)MyInterfaceSize.Value;
            SoftwareSettings.Save();
        }

        void DalreTo_OnLanguageChanged()
        {
            // Only repaints; the input texts are LangText values resolved again when drawn.
            this.Invalidate();
        }

        void MyRestart_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("RestartOnFatalError", MyRestart.Value);
            SoftwareSettings.Save();
        }

        void MyIcons_OnChanged(object Value)
        {
            // StartRender and EndRender bracket the change. The empty catch means an unparseable
            // name changes neither ArtColors nor the stored setting, and EndRender still runs.
            DalreTo.StartRender();
            string Name = MyIcons.Value;
            try
            {
                // Parsed ignoring case, so "iconsbigtext" and "IconsBigText" give the same enum
                // value.
                ArtColors.ToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons), Name, true);
                SoftwareSettings.SetString("ToolbarIcons", Name);
                SoftwareSettings.Save();
            }
            catch
            {
            }
            DalreTo.EndRender();
        }

        void MyToolbar_OnChanged(object Value)
        {
            DalreTo.StartRender();
            string Pos = MyToolbar.Value;
            // The position string goes into Art unchanged, and ResizeInterface then applies it,
            // inside the same render bracket.
            Art.ToolbarPosition = Pos;
            Art.ResizeInterface();
            DalreTo.EndRender();
        }

        void MyLanguages_OnChanged(object Value)
        {
            try {
                // Spaces are removed before a case-sensitive parse, so a loaded name "Foo Bar"
                // must match the enum member FooBar. If parsing fails the exception is swallowed
                // and the language stays as it was.
                DalreTo.Language = (LanguageNames)Enum.Parse(typeof(LanguageNames), MyLanguages.Value.Replace(" ", ""));
                Tools.WriteLine("New Language "+DalreTo.Language);
            } catch { }
        }

        void MyAutoSaveMinutes_OnChanged(object Value)
        {
            // Enforces the minimum again before saving: an entered 0 is set to 1 and then stored
            // as 1.
            if (MyAutoSaveMinutes.Value < 1) {
                MyAutoSaveMinutes.Value = 1;
            }

            SoftwareSettings.SetInteger("AutoSaveMinutes", MyAutoSaveMinutes.Value);
            SoftwareSettings.Save();
            // Uses the same "AutoSave" key as the on/off toggle, so listeners see interval and
            // toggle changes alike.
            ZalneMex.GlobalChange.ChangeValue(null, "AutoSave");
        }

        void MyAutoBackupRevisions_OnChanged(object Value)
        {
            // Values under 2 are raised: 1 becomes 2 before it is written. The upper limit of 100
            // is not checked here.
            if (MyAutoBackupRevisions.Value < 2)
            {
                MyAutoBackupRevisions.Value = 2;
            }

            SoftwareSettings.SetInteger("AutoBackupRevisions", MyAutoBackupRevisions.Value);
            SoftwareSettings.Save();
            // Revision, toggle, movie-folder and folder changes all announce under the
            // "AutoBackup" key.
            ZalneMex.GlobalChange.ChangeValue(null, "AutoBackup");
        }

        void MyAutoSave_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("AutoSave", MyAutoSave.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "AutoSave");
            // Setting is saved and announced before the minutes input is shown or hidden and the
            // layout rebuilt.
            MyAutoSaveMinutes.Visible = MyAutoSave.Value;
            OnResize(null);
        }

        void MyAutoBackup_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("AutoBackup", MyAutoBackup.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "AutoBackup");
            MyAutoBackupRevisions.Visible = MyAutoBackup.Value;
            MyAutoBackupMovieFolder.Visible = MyAutoBackup.Value;
            // The folder input follows both toggles: visible only when backups are on and the
            // movie-folder option is off.
            MyAutoBackupFolder.Visible = MyAutoBackup.Value && !MyAutoBackupMovieFolder.Value;
            OnResize(null);
        }

        void MyAutoBackupMovieFolder_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("AutoBackupMovieFolder", MyAutoBackupMovieFolder.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "AutoBackup");
            MyAutoBackupFolder.Visible = MyAutoBackup.Value && !MyAutoBackupMovieFolder.Value;
            // When backups go to the separate folder, it is created if missing so that backups
            // have a target.
            if (MyAutoBackupFolder.Visible)
            {
                try
                {
                    // Any error from the check or the creation is ignored, so the setting is still
                    // saved and the layout still rebuilt.
                    if (!Directory.Exists(MyAutoBackupFolder.Value))
                    {
                        Directory.CreateDirectory(MyAutoBackupFolder.Value);
                    }
                }
                catch { }
            }

            OnResize(null);
        }

        void MyAutoBackupFolder_OnChanged(object Value)
        {
            // The folder path is stored as typed; it is not created here, only when the
            // movie-folder option is switched off.
            SoftwareSettings.SetString("AutoBackupFolder", MyAutoBackupFolder.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "AutoBackup");
        }

        void MyAllowIndividualOutput_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("AllowIndividualOutput", MyAllowIndividualOutput.Value);
            SoftwareSettings.Save();
            // Each of these handlers announces under the same name it uses as the settings key.
            ZalneMex.GlobalChange.ChangeValue(null, "AllowIndividualOutput");
        }

        void MyCleanMediaFolder_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("CleanMediaFolder", MyCleanMediaFolder.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "CleanMediaFolder");
        }

        void MyMaxBase64Size_OnChanged(object Value)
        {
            SoftwareSettings.SetInteger("MaxBase64Size", MyMaxBase64Size.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "MaxBase64Size");
        }

        void MyAllowTab_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("AllowTab", MyAllowTab.Value);
            SoftwareSettings.Save();
            ZalneMex.GlobalChange.ChangeValue(null, "AllowTab");
        }

        void MyShowMovieControls_OnChanged(object Value)
        {
            // These viewer toggles are only stored and saved; unlike the handlers above they make
            // no GlobalChange call.
            SoftwareSettings.SetBoolean("ShowMovieControls", MyShowMovieControls.Value);
            SoftwareSettings.Save();
        }

        void MyShowWebBrowser_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("ShowWebBrowser", MyShowWebBrowser.Value);
            SoftwareSettings.Save();
        }

        void MyShowVideoPlayer_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("ShowVideoPlayer", MyShowVideoPlayer.Value);
            SoftwareSettings.Save();
        }

        void MyInterface_OnChanged(object Value)
        {
            // Strips the suffix added in the constructor: "LightInterface" becomes "Light", which
            // is both applied through ArtColors and stored under "Interface".
            string Interface = MyInterface.Value.Replace("Interface", "");

            ArtColors.SetInterfaceFromName(Interface);

            SoftwareSettings.SetString("Interface", Interface);
            SoftwareSettings.Save();
        }

        protected override void OnResize(EventArgs e)
        {
            // Rendering is off while bounds and sizes change and back on once base.OnResize has
            // run.
            Rendering = false;

            MyScroll.Bounds = InnerBounds;

            // The panel is never narrower than 225 pixels: with a 300-pixel inner width and a
            // 17-pixel scroll bar it is 283; with a 200-pixel inner width it stays at 225 and
            // MyScroll scrolls the rest.
            int Width = Math.Max(225, InnerBounds.Width - SystemInformation.VerticalScrollBarWidth);
            // The height depends on the width and on which inputs are currently visible, so every
            // handler that toggles Visible calls OnResize afterwards to rebuild this layout.
            int Height = LM.GetFormHeight(Width);
            MyBox.Size = new Size(Width, Height);
            // Inputs are placed from the panel's own origin, since MyScroll moves MyBox as a
            // whole.
            LM.Arrange(new Rectangle(0, 0, Width, Height));

            base.OnResize(e);

            Rendering = true;
        }        
    }
}
