/*
 * Holds the main heading of a help page, taken either from XML with optional version, maxversion
 * and icon attributes or from an icon name and a LangText. It supplies its text for search
 * indexing and matching. It draws the text in bold 32 point scaled by Scale, centred with an
 * optional icon and a "New" marker. On click it shows a copy and translation popup menu. Measure
 * and Render use the same font, and HelpSearchResult reads a page's item 0 as its title.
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
    // Help title data

    class HelpTitleData : IHelpPageItem
    {
        private string MyIcon;

        private int MyHeight;
        private int MyPrintHeight;

        private PopupMenu MyMenu;
        private RenderControl MyParent;

        private LangText MyText = new LangText();

        private Version MyVersion = new Version(1, 0);
        private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

        /// <summary>
        /// Versions keep their defaults here: 1.0 and an unlimited maximum.
        /// </summary>
        public HelpTitleData(string NewIcon, LangText NewText)
        {
            MyIcon = NewIcon;
            MyText = NewText;
        }

        /// <summary>
        /// new Version throws when an attribute is not a valid version string.
        /// </summary>
        public HelpTitleData(System.Xml.XmlNode N)
        {
            if (N.Attributes["maxversion"] != null)
            {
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

            MyText = new LangText(N.InnerText);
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

        public ClickableTypes Clickable
        {
            get
            {
                return ClickableTypes.Text;
            }
        }

        public void GetSearchWords(Dictionary<String, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
        }

        /// <summary>
        /// The menu is built once. The Translation item, index 1, is updated on every click to show
        /// for any language but US English, and always on a debug PC.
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
        /// Copy skips empty text. Translation opens the editor on the raw Value and then refreshes
        /// MyText.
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

        /// <summary>
        /// Only the text is lower-cased, so Words must already be lower case. The first word found
        /// returns true, and an empty list returns false.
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

        public void Refresh()
        {
            MyText.Refresh();
        }

        public string Icon
        {
            get
            {
                return MyIcon;
            }
            set
            {
                MyIcon = value;
            }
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
        /// Unlike the text and search items, the 10 pixel padding is scaled here. The same height
        /// serves screen and print, so Print is ignored.
        /// </summary>
        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            RenderFont Font = Art.GetFontBold(32 * Scale);

            int x = 0;
            int y = 0;

            HelpArt.MeasureText(Canvas, Text, Font, 0, Width, ref x, ref y);

            int Height = y + (int)Font.Size;

            MyHeight = Height + (int)(10 * Scale);
            MyPrintHeight = MyHeight;
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            RenderFont Font = Art.GetFontBold(32 * Scale);

            int x = 0;
            int y = 0;

            // Measured only for its width; the text is drawn from Top with no vertical centring.
            HelpArt.MeasureText(Canvas, Text, Font, 0, Width, ref x, ref y);

            int NewWidth = x;

            if (string.IsNullOrEmpty(Icon))
            {
                // No icon so render text at centre

                x = Left + (Width - NewWidth) / 2;
                y = Top;

                HelpArt.DrawText(Canvas, Text, Font, ArtColors.InputTextBrush, Left, Left + Width, ref x, ref y, Print, Search);
            }
            else
            {
                // Build out the icon and render text at centre accordingly

                int Offset = Left + (int)((Width - NewWidth - (34 * Scale)) / 2);

                // The icon is 32 scaled pixels plus a 2 pixel gap, centred with the text as one
                // block. With Scale 1, Width 600 and text width 200, Offset is Left + 183 and the
                // text starts at Left + 217.
                Art.DrawImageInCentre(Canvas, ImageManager.Get(Icon), new System.Drawing.Rectangle(Offset, Top, (int)(32 * Scale), (int)(32 * Scale)));

                x = (int)(Offset + (34 * Scale));
                y = Top;

                HelpArt.DrawText(Canvas, Text, Font, ArtColors.InputTextBrush, Left, Left + Width, ref x, ref y, Print, Search);
            }

            // Drawn after the text. Build and revision are dropped from Tools.Version, so a title
            // at the current major.minor or later counts as new. The marker is 20 scaled pixels
            // square but is placed at Left minus 14 scaled pixels minus 2.
            if (Version >= new Version(Tools.Version.Major, Tools.Version.Minor))
            {
                Art.DrawAddition(Canvas, Additions.New, new System.Drawing.Rectangle(Left - (int)(14 * Scale) - 2, Top, (int)(20 * Scale), (int)(20 * Scale)));
            }
        }
    }
}
