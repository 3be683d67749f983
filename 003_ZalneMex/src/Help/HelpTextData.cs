/*
 * Holds one paragraph of help text. It is built either from a LangText directly or from an XML
 * element, where the inner text becomes the text and the version and maxversion attributes bound
 * the versions it belongs to. It passes its text to search indexing and matching, and measures and
 * draws it as wrapped 16 point text scaled by Scale. On click it shows a popup menu to copy the
 * text or open the language editor on it.
 */
using System;
using System.Collections.Generic;

using ZalneMex.Controls;
using ZalneMex.Forms;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Help
{
    // Help text data

    class HelpTextData : IHelpPageItem
    {
        private int MyHeight;
        private int MyPrintHeight;

        private PopupMenu MyMenu;
        private RenderControl MyParent;

        private LangText MyText = new LangText();

        private Version MyVersion = new Version(1, 0);
        /// <summary>
        /// Unless maxversion is given, the upper bound is in effect unlimited. The LangText
        /// constructor keeps both defaults.
        /// </summary>
        private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

        public HelpTextData(LangText NewText)
        {
            MyText = NewText;
        }

        /// <summary>
        /// new Version throws when an attribute is not a valid version string.
        /// </summary>
        public HelpTextData(System.Xml.XmlNode N)
        {
            if (N.Attributes["maxversion"] != null)
            {
                MyMaxVersion = new Version(N.Attributes["maxversion"].Value);
            }

            if (N.Attributes["version"] != null)
            {
                MyVersion = new Version(N.Attributes["version"].Value);
            }

            MyText = new LangText(N.InnerText);
        }

        public ClickableTypes Clickable
        {
            get
            {
                return ClickableTypes.Text;
            }
        }

        public Version Version
        {
            get
            {
                return MyVersion;
            }
        }

        public Version MaxVersion
        {
            get
            {
                return MyMaxVersion;
            }
        }

        /// <summary>
        /// The menu is created on the first click and reused. The Translation item, index 1, is
        /// checked again each time: it shows for languages other than US English, and always on a
        /// debug PC.
        /// </summary>
        public void Click(RenderControl Parent, System.Drawing.Point P)
        {
            MyParent = Parent;

            if (MyMenu == null)
            {
                MyMenu = new PopupMenu();
                MyMenu.AddItem(new RenderMenuItem("~Copy", "Copy", ImageManager.Get("Copy"), OnMenuPress));
                MyMenu.AddItem(new RenderMenuItem("~Translation", "Translation", ImageManager.Get("Earth"), OnMenuPress));
            }
            MyMenu[1].Visible = (DalreTo.Language != LanguageNames.USEnglish || Tools.IsDebugPC);
            Parent.Controls.HostControl.ShowPopup(MyMenu, Parent, P);
        }

        /// <summary>
        /// Empty text is not copied. Translation opens the editor by the text's raw Value and then
        /// refreshes MyText.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {
            string s;

            switch (NewId)
            {
                case "Copy":
                    s = MyText.Text;
                    if (!string.IsNullOrEmpty(s))
                    {
                        Clipboard.SetText(s);
                    }
                    break;

                case "Translation":
                    LanguageEditor Editor = LanguageEditor.Create(MyText.Value);
                    Editor.Show();
                    Editor.BringToFront();
                    MyText.Refresh();
                    break;
            }
        }

        public string BasicText
        {
            get
            {
                return MyText.Text;
            }
        }

        public void GetSearchWords(Dictionary<String, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
        }

        /// <summary>
        /// Only the text is lower-cased, so Words are expected in lower case. Any single word found
        /// makes it match, and an empty list never matches.
        /// </summary>
        public bool Contains(List<string> Words)
        {
            for (int i = 0; i < Words.Count; i++)
            {
                if (Tools.StringToLower(MyText.ToString()).IndexOf(Words[i]) > -1)
                {
                    return true;
                }
            }

            return false;
        }

        public LangText Text
        {
            get
            {
                return MyText;
            }
            set
            {
                MyText = value;
            }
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

        /// <summary>
        /// Height is the wrapped text's y extent, plus one font height, plus 10 unscaled pixels of
        /// padding. Print chooses whether the print or screen height is stored, so each needs its
        /// own Measure call.
        /// </summary>
        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            RenderFont Font = Art.GetFont(16 * Scale);

            int x = 0;
            int y = 0;

            HelpArt.MeasureText(Canvas, Text, Font, 0, Width, ref x, ref y);

            int Height = y + (int)Font.Size;

            if (Print)
            {
                MyPrintHeight = Height + (int)(10);
            }
            else
            {
                MyHeight = Height + (int)(10);
            }
        }

        /// <summary>
        /// Draws from Left,Top with wrapping bounded by Left + Width. It uses the same font as
        /// Measure, so the stored height fits what is drawn.
        /// </summary>
        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            RenderFont Font = Art.GetFont(16 * Scale);

            int x = Left;
            int y = Top;

            HelpArt.DrawText(Canvas, Text, Font, ArtColors.InputTextBrush, Left, Left + Width, ref x, ref y, Print, Search);
        }
    }
}
