using System;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// The last dialog before the program ends on an
    /// unhandled error. It shows the message and the details, lets the user send them as
    /// feedback, and then gives the open document a last chance to be saved.
    /// </summary>
    public class ErrorForm : RenderForm
    {
        /// <summary>
        /// Raised by LastChance, so the main form can offer to save before the program exits.
        /// </summary>
        public static event VEmpty OnError;
        private static bool MyShowing;
        private Exception MyError;
        private TextBoxPlus MyDetails = new TextBoxPlus();
        private PushButton MyFeedback = new PushButton();

        /// <summary>
        /// Shows the error modally. Returns true (fatal) once the user has seen it; false when an
        /// error dialog is already open or could not be shown.
        /// </summary>
        public static bool ShowError(Exception Error)
        {
            if (MyShowing || Error == null)
            {
                return false;
            }
            MyShowing = true;
            try
            {
                ErrorForm Form = new ErrorForm(Error);
                Form.ShowDialog();
                Form.Dispose();
                return true;
            }
            catch (Exception Again)
            {
                Tools.WriteLine(Again);
                return false;
            }
            finally
            {
                MyShowing = false;
            }
        }

        /// <summary>
        /// Lets the handlers of OnError save the work, then restarts the program after a fatal
        /// error when the preferences ask for it.
        /// </summary>
        public static void LastChance(bool Fatal)
        {
            try
            {
                if (OnError != null)
                {
                    OnError();
                }
            }
            catch (Exception Again)
            {
                Tools.WriteLine(Again);
            }
            if (Fatal && SoftwareSettings.RestartOnFatalError)
            {
                Tools.Restart();
            }
        }

        public ErrorForm(Exception NewError)
            : base(true, false)
        {
            MyError = NewError;
            Text = Lang.Get("Error");
            Icon = ImageManager.GetIconFromImage("Error");

            Controls.Add(MyDetails);
            MyDetails.Multiline = true;
            MyDetails.ReadOnly = true;
            MyDetails.Text = NewError.ToString();

            Controls.Add(MyFeedback);
            MyFeedback.Text = new LangText("~Feedback");
            MyFeedback.Click += new VObject(MyFeedback_Click);

            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            MinimumSize = new Size(300, 250);
            SetInnerSize(new Size(500, 350));
            CenterParent();
        }

        private void MyFeedback_Click(object Value)
        {
            if (Tools.Feedback(this, MyError.Message, MyError.ToString()))
            {
                MyFeedback.Enabled = false;
            }
        }

        private int MessageHeight
        {
            get { return (int)(Art.TextHeight * 4); }
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            Rectangle B = InnerBounds;
            MyDetails.Bounds = new Rectangle(B.Left + Art.Gap, B.Top + MessageHeight, B.Width - Art.Gap * 2, B.Height - MessageHeight - Art.DialogButtonHeight - Art.Gap * 2);
            MyFeedback.Bounds = new Rectangle(B.Left + Art.Gap, B.Bottom - Art.DialogButtonHeight - Art.Gap, Art.DialogButtonWidth, Art.DialogButtonHeight);
            base.OnResize(e);
            Rendering = true;
        }

        protected override void OnRender(RenderEvent e)
        {
            base.OnRender(e);
            Rectangle B = InnerBounds;
            Art.DrawImageInCentre(e.Graphics, ImageManager.Get("Error"), new Rectangle(B.Left + Art.Gap, B.Top + Art.Gap, MessageHeight - Art.Gap * 2, MessageHeight - Art.Gap * 2));
            Art.DrawTextLeft(e.Graphics, Lang.Get("ErrorUnexpected", MyError.GetType().Name) + "\r\n" + MyError.Message, Art.TextHeight, ArtColors.TextBrush, new Rectangle(B.Left + MessageHeight, B.Top + Art.Gap, B.Width - MessageHeight - Art.Gap, MessageHeight - Art.Gap * 2));
        }
    }
}
