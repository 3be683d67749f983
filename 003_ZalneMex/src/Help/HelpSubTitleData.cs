/*
 * Holds one sub heading of a help page, read from XML with optional version, maxversion and icon
 * attributes and a localisable text. It supplies its text for search indexing and matching. It
 * draws itself centred, with an optional icon and a "New" marker. On click it offers a popup menu
 * to copy the text or open the language editor for it. Measure gives a fixed height, while Render
 * measures the text on every call to centre it.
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
    // Help sub title data

    class HelpSubTitleData : IHelpPageItem
    {
        private string MyIcon;
        private int MyHeight;
        private int MyPrintHeight;

        private PopupMenu MyMenu;
        private RenderControl MyParent;

        private LangText MyText = new LangText();

        private Version MyVersion = new Version(1, 0);
        /// <summary>
        /// Used when maxversion is absent, so in effect there is no upper bound.
        /// </summary>
        private Version MyMaxVersion = new Version(Int32.MaxValue, 0);

        /// <summary>
        /// new Version throws when an attribute is not a valid version string.
        /// </summary>
        public HelpSubTitleData(System.Xml.XmlNode N)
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

        public void GetSearchWords(Dictionary<String, int> NewWords)
        {
            HelpData.ParseSearchWords(NewWords, MyText);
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

        /// <summary>
        /// The menu is built once and reused. The Translation entry, index 1 as the second item
        /// added, is checked again on every click. It shows for any language other than US English,
        /// and always on a debug PC.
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
        /// Copy skips empty text. Translation opens the editor keyed by the text's raw Value, then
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

        /// <summary>
        /// Only the text is lower-cased, so Words must already be lower case. Returns true on the
        /// first word found anywhere in the text, and false for an empty list.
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
        /// Height is fixed at 30 scaled pixels for both screen and print, whatever the text length
        /// or Width.
        /// </summary>
        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            MyHeight = (int)(30 * Scale);
            MyPrintHeight = MyHeight;
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            // Build and revision are dropped from Tools.Version, so a sub title at the current
            // major.minor or later counts as new. The marker sits in the left margin, its width
            // plus 2 pixels before Left.
            if (Version >= new Version(Tools.Version.Major, Tools.Version.Minor))
            {
                Art.DrawAddition(Canvas, Additions.New, new System.Drawing.Rectangle(Left - (int)(14 * Scale) - 2, Top, (int)(14 * Scale), (int)(14 * Scale)));
            }

            RenderFont Font = Art.GetFontBold(20 * Scale);

            int x = 0;
            int y = 0;

            // Measured from 0,0 only to get its width and height. Height is the measured y plus
            // one font height, centred within a 20 scaled pixel band.
            HelpArt.MeasureText(Canvas, Text, Font, 0, Width, ref x, ref y);

            int Height = y + (int)Font.Size;
            int NewWidth = x;

            if (string.IsNullOrEmpty(Icon))
            {
                // No icon so render text at centre

                x = Left + (Width - NewWidth) / 2;
                // Centring example: with Width 600 and text width 200, x is Left + 200.
                y = Top + (int)((20 * Scale - Height) / 2);

                HelpArt.DrawText(Canvas, Text, Font, ArtColors.InputTextBrush, Left, Left + Width, ref x, ref y, Print, Search);
            }
            else
            {
                // Build out the icon and render text at centre accordingly

                int Offset = Left + (int)((Width - NewWidth - (22 * Scale)) / 2);

                // Icon and text are centred as one block: a 20 scaled pixel icon plus a 2 pixel
                // gap. With Scale 1, Width 600 and text width 200, Offset is Left + 189 and the
                // text starts at Left + 211.
                Art.DrawImageInCentre(Canvas, ImageManager.Get(Icon), new System.Drawing.Rectangle(Offset, Top, (int)(20 * Scale), (int)(20 * Scale)));

                x = (int)(Offset + (22 * Scale));
                y = Top + (int)((20 * Scale - Height) / 2);

                HelpArt.DrawText(Canvas, Text, Font, ArtColors.InputTextBrush, Left, Left + Width, ref x, ref y, Print, Search);
            }
        }
    }
}
