using System;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Forms
{
    /// <summary>
    /// The library's message box. It shows a message beside
    /// an ImageManager icon, one dialog button per answer, and an optional text prompt, and returns
    /// the DialogResult of the button that was clicked.
    /// </summary>
    public class MessageForm : RenderForm
    {
        private static string MyPromptValue;
        /// <summary>
        /// The pending flag is kept apart from the value. After Show writes the answer back,
        /// PromptValue can be read without turning the next message into a prompt.
        /// </summary>
        private static bool MyPromptPending;
        private string MyMessage;
        private RenderImage MyImage;
        private TextBoxPlus MyPrompt;
        private int MyTextHeight;

        /// <summary>
        /// A value set before Show turns the next message into a prompt with a text box prefilled
        /// with it; after an OK the edited text is read back from here.
        /// </summary>
        public static string PromptValue
        {
            get { return MyPromptValue; }
            set
            {
                MyPromptValue = value;
                // Setting null cancels a prompt that has not been shown yet.
                MyPromptPending = value != null;
            }
        }

        public static DialogResult Show(string Message, string Title, string Icon, MessageBoxButtons Buttons)
        {
            return Show((RenderForm)null, Message, Title, Icon, Buttons);
        }

        public static DialogResult Show(RenderForm Parent, string Message, string Title, string Icon)
        {
            return Show(Parent, Message, Title, Icon, MessageBoxButtons.OK);
        }

        public static DialogResult Show(RenderControl Parent, string Message, string Title, string Icon)
        {
            // The parent control's form owns the dialog.
            return Show(Parent.FindForm(), Message, Title, Icon, MessageBoxButtons.OK);
        }

        public static DialogResult Show(RenderControl Parent, string Message, string Title, string Icon, MessageBoxButtons Buttons)
        {
            return Show(Parent.FindForm(), Message, Title, Icon, Buttons);
        }

        public static DialogResult Show(RenderForm Parent, string Message, string Title, string Icon, MessageBoxButtons Buttons)
        {
            string Prompt = null;
            if (MyPromptPending)
            {
                Prompt = MyPromptValue;
                // Cleared before the dialog opens, so only this message uses the prompt, and a
                // message opened from inside it is a plain one.
                MyPromptPending = false;
            }
            MessageForm Form = new MessageForm(Message, Title, Icon, Buttons, Prompt);
            DialogResult Result = Form.ShowDialog(Parent);
            // The edited text is kept only on OK. After any other answer, PromptValue still holds
            // the value that was set.
            if (Prompt != null && Result == DialogResult.OK)
            {
                // Read before Dispose, since the text box goes with the form.
                MyPromptValue = Form.MyPrompt.Text;
            }
            Form.Dispose();
            return Result;
        }

        public MessageForm(string NewMessage, string NewTitle, string NewIcon, MessageBoxButtons NewButtons, string NewPrompt)
            : base(false, false)
        {
            MyMessage = NewMessage;
            Text = NewTitle;
            if (NewIcon != null)
            {
                // An unknown icon name gives no image and keeps the default window icon.
                MyImage = ImageManager.Get(NewIcon);
                if (MyImage != null)
                {
                    Icon = ImageManager.GetIconFromImage(NewIcon);
                }
            }

            // The first button added is the default and sits rightmost.
            switch (NewButtons)
            {
                case MessageBoxButtons.OKCancel:
                    AddDefaultDialogButton(DialogButtonTypes.AutoOK);
                    AddDialogButton(DialogButtonTypes.AutoCancel);
                    break;
                case MessageBoxButtons.YesNo:
                    AddDefaultDialogButton(DialogButtonTypes.AutoYes);
                    AddDialogButton(DialogButtonTypes.AutoNo);
                    break;
                case MessageBoxButtons.YesNoCancel:
                    AddDefaultDialogButton(DialogButtonTypes.AutoYes);
                    AddDialogButton(DialogButtonTypes.AutoNo);
                    AddDialogButton(DialogButtonTypes.AutoCancel);
                    break;
                default:
                    AddDefaultDialogButton(DialogButtonTypes.AutoOK);
                    break;
            }

            RenderGraphics Canvas = CreateGraphics();
            // Measured with the same font, width and format used to draw it. The +1 covers the
            // fraction lost by the int cast, so 41.6 becomes 42.
            MyTextHeight = (int)Canvas.MeasureString(MyMessage, Art.GetFont(Art.TextHeight), TextWidth, Art.SFormat).Height + 1;
            Canvas.Dispose();

            // A one-line message is shorter than the icon, so the height is three text heights
            // plus two gaps.
            int Height = Math.Max(MyTextHeight, IconSize) + Art.Gap * 2;
            if (NewPrompt != null)
            {
                MyPrompt = new TextBoxPlus();
                Controls.Add(MyPrompt);
                MyPrompt.Text = NewPrompt;
                Height += MyPrompt.Height + Art.Gap;
            }

            // Width = gap + icon + gap + text column + gap.
            SetInnerSize(new Size(IconSize + TextWidth + Art.Gap * 3, Height));
            CenterParent();
        }

        private int IconSize
        {
            get { return (int)(Art.TextHeight * 3); }
        }

        private int TextWidth
        {
            get { return (int)(Art.TextHeight * 30); }
        }

        protected override void OnShown(EventArgs e)
        {
            if (MyPrompt != null)
            {
                // The prompt takes focus so the user can type at once.
                MyPrompt.Focus();
            }
            base.OnShown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            Rendering = false;
            // Reading InnerBounds also places the dialog buttons.
            Rectangle B = InnerBounds;
            if (MyPrompt != null)
            {
                // The prompt sits at the bottom, aligned with the text column.
                MyPrompt.Bounds = new Rectangle(B.Left + IconSize + Art.Gap * 2, B.Bottom - Art.Gap - MyPrompt.Height, TextWidth, MyPrompt.Height);
            }
            base.OnResize(e);
            Rendering = true;
        }

        protected override void OnRender(RenderEvent e)
        {
            base.OnRender(e);
            Rectangle B = InnerBounds;
            if (MyImage != null)
            {
                Art.DrawImageInCentre(e.Graphics, MyImage, new Rectangle(B.Left + Art.Gap, B.Top + Art.Gap, IconSize, IconSize));
            }
            Art.DrawTextLeft(e.Graphics, MyMessage, Art.TextHeight, ArtColors.TextBrush, new Rectangle(B.Left + IconSize + Art.Gap * 2, B.Top + Art.Gap, TextWidth, MyTextHeight));
        }
    }
}
