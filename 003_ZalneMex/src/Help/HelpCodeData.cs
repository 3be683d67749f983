/*
 * Represents a block of code text on a help page. The text is normalised once when the item is
 * built, then it is measured and drawn in a light grey box, searched by word, and copied through a
 * context menu that is built on first use. Measure must run before Render, because Render sizes
 * the box from the height Measure stored. Screen and print heights are kept apart so that one pass
 * does not overwrite the other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Help
{
    class HelpCodeData : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;

        private LangText MyText = new LangText();
        public string Text
        {
            get
            {
                return (string)MyText;
            }
        }

        private System.Version MyVersion = new System.Version(1, 0);
        public System.Version MaxVersion
        {
            get
            {
                return MyMaxVersion;
            }
        }
        private System.Version MyMaxVersion = new System.Version(int.MaxValue, 0);

        private PopupMenu MyMenu;

        public HelpCodeData(string NewText)
        {
            MyText = new LangText(Parse(NewText));
        }

        /// <summary>
        /// The optional version and maxversion attributes must be parseable by System.Version,
        /// otherwise the constructor throws. When they are absent, the version stays 1.0 and the
        /// maximum stays unbounded.
        /// </summary>
        public HelpCodeData(XmlNode N)
        {
            if (N.Attributes["maxversion"] != null)
                MyMaxVersion = new System.Version(N.Attributes["maxversion"].Value);

            if (N.Attributes["version"] != null)
                MyVersion = new System.Version(N.Attributes["version"].Value);

            MyText = new LangText(Parse(N.InnerText));
        }

        public string BasicText
        {
            get
            {
                return MyText.Text;
            }
        }

        /// <summary>
        /// Trims the text, drops the leading whitespace of every line and puts one space before the
        /// first visible character of each line. Line-break characters are kept as they are, so a
        /// blank or whitespace-only line becomes just its break. For example "a\n   b" becomes "
        /// a\n b".
        /// </summary>
        private string Parse(string Value)
        {
            if (string.IsNullOrEmpty(Value))
                return Value;

            Value = Value.Trim();

            StringBuilder SB = new StringBuilder();
            bool Space = true;
            char C;

            for (int I = 0; I < Value.Length; I++)
            {
                C = Value[I];

                if (C == '\r' || C == '\n')
                {
                    SB.Append(C);
                    Space = true;
                }
                else if (Space)
                {
                    if (!char.IsWhiteSpace(C))
                    {
                        Space = false;
                        SB.Append(" ");
                        SB.Append(C);
                    }
                }
                else
                {
                    SB.Append(C);
                }
            }
             
            return SB.ToString();
        }

        public System.Version Version
        {
            get { return MyVersion; }
        }

        public ClickableTypes Clickable
        {
            get
            {
                return ClickableTypes.Text;
            }
        }
        
        public void Click(RenderControl Parent, Point P)
        {
            // The menu is built on the first click and reused after that, so its handler stays
            // bound to this item.
            if (MyMenu == null)
            {
                MyMenu = new PopupMenu();
                MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), new VObjectString(OnMenuPress)));
            }

            Parent.Controls.HostControl.ShowPopup(MyMenu, Parent, P);
        }

        private void OnMenuPress(object Sender, string NewId)
        {
            // Only the Copy id is handled. Copying is skipped when the text is null or empty.
            switch (NewId)
            {
                case "Copy":

                    string CopyText = MyText.Text;

                    if (!string.IsNullOrEmpty(CopyText))
                        ZalneMex.Render.Clipboard.SetText(CopyText);
                    
                    break;
            }
        }

        public void GetSearchWords(Dictionary<string, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, (string)MyText);
        }

        /// <summary>
        /// Returns true when any single word appears in either the lowercased ToString form or the
        /// lowercased Value of the text. It does not require all words.
        /// </summary>
        public bool Contains(List<string> Words)
        {
            for (int I = 0; I < Words.Count; I++)
            {
                if (Tools.StringToLower(MyText.ToString()).IndexOf(Words[I]) > -1 ||
                    Tools.StringToLower(MyText.Value).IndexOf(Words[I]) > -1)
                    return true;
            }

            return false;
        }

        public void Refresh()
        {
            MyText.Refresh();
        }

        public int Height
        {
            get
            {
                return MyHeight;
            }
        }

        public int PrintHeight
        {
            get
            {
                return MyPrintHeight;
            }
        }

        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            RenderFont CodeFont = Art.GetFont(16 * Scale);

            int X = 0;
            int Y = 0;

            HelpArt.MeasureText(Canvas, MyText.Value, CodeFont, 0, Width - 20, ref X, ref Y);

            // Adds one font size to the Y that MeasureText leaves. Print then adds 10 pixels of
            // padding and screen adds 20, and Render subtracts 10 from the screen height for its
            // box, which leaves a 10 pixel gap below. The width passed to MeasureText is Width -
            // 20, matching the 10 pixel inset on each side that Render uses.
            int H = Y + (int)CodeFont.Size;

            if (Print)
            {
                MyPrintHeight = H + 10;
            }
            else
            {
                MyHeight = H + 20;
            }
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // Back boundary

            if (!Print)
            {
                Rectangle P = new Rectangle(Left, Top, Width, MyHeight - 10);
                Canvas.FillRectangle(RenderBrush.VeryLightGray, P);
                Canvas.DrawRectangle(RenderPen.LightGray, P);
            }

            RenderFont CodeFont = Art.GetFont(16 * Scale);

            int CX = Left + 10;
            int CY = Top + 5;

            HelpArt.DrawText(Canvas, MyText.Value, CodeFont, RenderBrush.Black, Left + 10, Left + Width - 10, ref CX, ref CY, Print, Search);
        }

    }
}
