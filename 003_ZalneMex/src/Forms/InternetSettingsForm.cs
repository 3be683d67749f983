/*
 * Edits the application's proxy and authentication settings. Six property controls sit in a
 * RenderControl inside a scroll area and are stacked by a LayoutManager. Each control is loaded
 * from SoftwareSettings in the constructor, and every change is written back and saved
 * immediately, so there is no commit step or OK button. The two override switches show or hide the
 * fields that depend on them and then rerun the layout. Create keeps a single instance, and the
 * form follows language and interface size changes through static events until it is disposed.
 */
using System;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    class InternetSettingsForm : RenderForm
    {
        /// <summary>
        /// The single instance, cleared by MyForm_Disposed so Create can build a new one.
        /// </summary>
        private static InternetSettingsForm MyForm;
        /// <summary>
        /// Every input is registered here. OnResize asks it for the height needed at a given width,
        /// then has it arrange the controls.
        /// </summary>
        private LayoutManager LM = new LayoutManager();
        private ScrollControl MyScroll = new ScrollControl();
        /// <summary>
        /// The scrolled content. OnResize gives it the layout's full height, so the scroll area can
        /// scroll whatever does not fit.
        /// </summary>
        private RenderControl MyBox = new RenderControl();
        private PropertyBoolean MyOverrideProxy = new PropertyBoolean();
        private PropertyString MyProxyAddress = new PropertyString();
        private PropertyInteger MyProxyPort = new PropertyInteger();
        private PropertyBoolean MyOverrideAuth = new PropertyBoolean();
        private PropertyString MyAuthUsername = new PropertyString();
        private PropertyString MyAuthPassword = new PropertyString();

        public static InternetSettingsForm Create()
        {
            if (MyForm == null)
            {
                MyForm = new InternetSettingsForm();
                MyForm.Disposed += new System.EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.LoadMax();
            }
            return MyForm;
        }

        private static void MyForm_Disposed(object sender, System.EventArgs e)
        {
            MyForm = null;
        }
        public InternetSettingsForm()
            : base(true, false)
        {
            this.Text = Lang.Get("InternetSettings");
            CenterParent();

            this.Controls.Add(MyScroll);
            MyScroll.Control = MyBox;

            // Each property follows the same sequence: labels, an initial value from settings,
            // added to the box, registered with the layout, then its change handler. Because the
            // handler is attached after the value is set, the initial load cannot reach the
            // handler and write the setting back.
            MyOverrideProxy.Name = new LangText("~OverrideProxy");
            MyOverrideProxy.Help = new LangText("~OverrideProxyHelp");
            MyOverrideProxy.Value = SoftwareSettings.GetBoolean("OverrideProxy", false);
            MyBox.Controls.Add(MyOverrideProxy);
            LM.AddInput(MyOverrideProxy);
            MyOverrideProxy.OnChanged += new VObject(MyOverrideProxy_OnChanged);

            MyProxyAddress.Name = new LangText("~ProxyAddress");
            MyProxyAddress.Help = new LangText("~ProxyAddressHelp");
            MyProxyAddress.Value = SoftwareSettings.GetString("ProxyAddress", null);
            MyBox.Controls.Add(MyProxyAddress);
            LM.AddInput(MyProxyAddress);
            MyProxyAddress.OnChanged += new VObject(MyProxyAddress_OnChanged);

            MyProxyPort.Name = new LangText("~ProxyPort");
            MyProxyPort.Help = new LangText("~ProxyPortHelp");
            // Defaults when a key is missing: overrides off, port 80, and null for the address and
            // the credentials.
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
            // The stored password passes through Tools.UnMix before it is shown.
            // MyAuthPassword_OnChanged stores the new value through Tools.Mix.
            MyAuthPassword.Value = Tools.UnMix(SoftwareSettings.GetString("AuthPassword", null));
            MyBox.Controls.Add(MyAuthPassword);
            LM.AddInput(MyAuthPassword);
            MyAuthPassword.OnChanged += new VObject(MyAuthPassword_OnChanged);
            MyAuthPassword.Password = true;

            // The dependent fields start visible only when their switch is on. The two switch
            // handlers keep this in step later.
            MyAuthUsername.Visible = MyOverrideAuth.Value;
            MyAuthPassword.Visible = MyOverrideAuth.Value;
            MyProxyAddress.Visible = MyOverrideProxy.Value;
            MyProxyPort.Visible = MyOverrideProxy.Value;

            // Layout does not run here. It happens in OnResize once the inner size is set.
            SetInnerSize(new System.Drawing.Size(300, 250));

            LoadMax(true);

            // Static subscriptions, removed when the form is disposed.
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += new System.EventHandler(InternetSettingsForm_Disposed);
        }

        private void InternetSettingsForm_Disposed(object sender, System.EventArgs e)
        {
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Each change handler writes one key and saves the whole settings store at once. Edits
        /// persist even if the window is closed straight away.
        /// </summary>
        private void MyAuthPassword_OnChanged(object Value)
        {
            SoftwareSettings.SetString("AuthPassword", Tools.Mix(MyAuthPassword.Value));
            SoftwareSettings.Save();
        }

        private void MyAuthUsername_OnChanged(object Value)
        {
            SoftwareSettings.SetString("AuthUsername", MyAuthUsername.Value);
            SoftwareSettings.Save();
        }

        private void MyProxyPort_OnChanged(object Value)
        {
            SoftwareSettings.SetInteger("ProxyPort", MyProxyPort.Value);
            SoftwareSettings.Save();
        }

        private void MyProxyAddress_OnChanged(object Value)
        {
            SoftwareSettings.SetString("ProxyAddress", MyProxyAddress.Value);
            SoftwareSettings.Save();
        }

        /// <summary>
        /// Only visibility changes, so hidden fields keep their stored values. OnResize(null)
        /// recomputes the box height and rearranges the controls for the new visibility.
        /// </summary>
        private void MyOverrideAuth_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("OverrideAuth", MyOverrideAuth.Value);
            SoftwareSettings.Save();
            MyAuthUsername.Visible = MyOverrideAuth.Value;
            MyAuthPassword.Visible = MyOverrideAuth.Value;
            OnResize(null);
        }

        /// <summary>
        /// Same pattern as the authentication switch, applied to the proxy address and port.
        /// </summary>
        private void MyOverrideProxy_OnChanged(object Value)
        {
            SoftwareSettings.SetBoolean("OverrideProxy", MyOverrideProxy.Value);
            SoftwareSettings.Save();
            MyProxyAddress.Visible = MyOverrideProxy.Value;
            MyProxyPort.Visible = MyOverrideProxy.Value;
            OnResize(null);
        }

        private void Art_OnInterfaceSizeChanged()
        {
            OnResize(null);
        }

        /// <summary>
        /// Only invalidates the form; no control is rebuilt.
        /// </summary>
        private void DalreTo_OnLanguageChanged()
        {
            this.Invalidate();
        }

        /// <summary>
        /// The content width is the inner width minus a vertical scroll bar, but never below 225.
        /// The layout then reports the height needed at that width, and the box gets exactly that
        /// size. With a 17-pixel scroll bar, an inner width of 300 gives 283, while an inner width
        /// of 200 gives 183, which is raised to 225.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            MyScroll.Bounds = InnerBounds;
            int MyWidth = Math.Max(225, InnerBounds.Width - SystemInformation.VerticalScrollBarWidth);
            int MyHeight = LM.GetFormHeight(MyWidth);
            MyBox.Size = new Size(MyWidth, MyHeight);
            LM.Arrange(new Rectangle(0, 0, MyWidth, MyHeight));
            base.OnResize(e);
            Rendering = true;
        }
    }
}
