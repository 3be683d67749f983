using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Help
{
    /// <summary>
    /// An ImageManager icon (the "icon" attribute) with
    /// its name (inner text) in bold and an optional line below it ("subtext"). A "note" is read
    /// too; the page shows it as a code block of its own.
    /// </summary>
    class HelpIconData : IHelpPageItem
    {
        private string MyIcon;
        private LangText MyText;
        private LangText MySubText;
        private LangText MyNote;
        private int MyHeight;
        private int MyPrintHeight;

        /// <summary>
        /// These are the defaults when the node has no "version" or "maxversion".
        /// </summary>
        private Version MyVersion = new Version(1, 0);
        private Version MyMaxVersion = new Version(int.MaxValue, 0);

        public HelpIconData(XmlNode N)
        {
            if (N.Attributes["maxversion"] != null)
            {
                // Version(string) needs at least "major.minor"; a value such as "2" throws.
                MyMaxVersion = new Version(N.Attributes["maxversion"].Value);
            }
            if (N.Attributes["version"] != null)
            {
                MyVersion = new Version(N.Attributes["version"].Value);
            }
            if (N.Attributes["icon"] != null)
            {
                MyIcon = N.Attributes["icon"].Value;
            }
            if (N.Attributes["subtext"] != null)
            {
                MySubText = new LangText(N.Attributes["subtext"].Value);
            }
            if (N.Attributes["note"] != null)
            {
                MyNote = new LangText(N.Attributes["note"].Value);
            }
            // InnerText joins the text of all child nodes.
            MyText = new LangText(N.InnerText);
        }

        public LangText Text
        {
            get { return MyText; }
        }

        public LangText SubText
        {
            get { return MySubText; }
        }

        public LangText Note
        {
            get { return MyNote; }
            set { MyNote = value; }
        }

        public Version Version
        {
            get { return MyVersion; }
        }

        public Version MaxVersion
        {
            get { return MyMaxVersion; }
        }

        public string BasicText
        {
            // Text and subtext go on two lines; Contains searches this string.
            get { return MyText.Text + "\r\n" + MySubText.Text; }
        }

        public ClickableTypes Clickable
        {
            get { return ClickableTypes.None; }
        }

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
            // The note is not indexed for search.
            HelpData.ParseSearchWords(NewWords, MyText);
            HelpData.ParseSearchWords(NewWords, MySubText);
        }

        public bool Contains(List<string> Words)
        {
            // The text is lower-cased, so Words must be lower case; one matching word is enough.
            string S = Tools.StringToLower(BasicText);
            for (int I = 0; I < Words.Count; I++)
            {
                if (S.IndexOf(Words[I]) > -1)
                {
                    return true;
                }
            }
            return false;
        }

        public void Click(RenderControl Parent, Point P)
        {
        }

        public void Refresh()
        {
            MyText.Refresh();
            MySubText.Refresh();
            MyNote.Refresh();
        }

        public int Height
        {
            get { return MyHeight; }
        }

        public int PrintHeight
        {
            get { return MyPrintHeight; }
        }

        /// <summary>
        /// The text runs beside the 32-unit icon; the item is at least as high as the icon.
        /// </summary>
        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            // The icon is 32 units scaled, e.g. 48 at Scale 1.5.
            int IconSize = (int)(32 * Scale);
            int x = 0;
            int y = 0;
            // A null brush only measures. With Top 0, the y that comes back is the text height.
            Layout(Canvas, null, 0, 0, Width, Scale, ref x, ref y, false, null);
            // This leaves ten units of space below. For example, text 40 high beside a 48-unit
            // icon gives 58.
            int Height = Math.Max(y, IconSize) + 10;
            // Screen and print heights are kept apart, since their width and scale differ.
            if (Print)
            {
                MyPrintHeight = Height;
            }
            else
            {
                MyHeight = Height;
            }
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            int IconSize = (int)(32 * Scale);
            Art.DrawImageInCentre(Canvas, ImageManager.Get(MyIcon), new Rectangle(Left, Top, IconSize, IconSize));
            int x = 0;
            int y = 0;
            Layout(Canvas, ArtColors.InputTextBrush, Left, Top, Width, Scale, ref x, ref y, Print, Search);
        }

        /// <summary>
        /// Measures when Brush is null; afterwards y is the bottom of the text.
        /// </summary>
        private void Layout(RenderGraphics Canvas, RenderBrush Brush, int Left, int Top, int Width, float Scale, ref int x, ref int y, bool Print, List<string> Search)
        {
            // The text starts 40 scaled units right of Left, which is 8 past the icon.
            int TextLeft = Left + (int)(40 * Scale);
            RenderFont Bold = Art.GetFontBold(16 * Scale);
            RenderFont Font = Art.GetFont(16 * Scale);
            x = TextLeft;
            y = Top;
            if (Brush == null)
            {
                HelpArt.MeasureText(Canvas, MyText, Bold, TextLeft, Left + Width, ref x, ref y);
            }
            else
            {
                HelpArt.DrawText(Canvas, MyText, Bold, Brush, TextLeft, Left + Width, ref x, ref y, Print, Search);
            }
            // Flow leaves y at the top of the last line; one line height more reaches its bottom,
            // e.g. 20 for a 16-unit font.
            y += (int)(Bold.Size * 1.3);
            if (!MySubText.IsEmpty)
            {
                // The subtext starts on a new line at TextLeft.
                x = TextLeft;
                if (Brush == null)
                {
                    HelpArt.MeasureText(Canvas, MySubText, Font, TextLeft, Left + Width, ref x, ref y);
                }
                else
                {
                    HelpArt.DrawText(Canvas, MySubText, Font, Brush, TextLeft, Left + Width, ref x, ref y, Print, Search);
                }
                y += (int)(Font.Size * 1.3);
            }
            // Subtracting Top makes y a height, whatever Top was.
            y -= Top;
        }
    }
}
