/*
 * Represents one hit in a help search: either an item of a HelpPageData chosen by index, or a "did
 * you mean" row holding suggested alternative words. The constructors set a Weight that favours
 * titles and sub titles. A hit renders as a bold heading taken from the page's first item, then a
 * preview built from the page's first text item, the hit item and any items added through
 * AddItems. Measure and Render walk the same layout, so the stored heights match what is drawn.
 * Click forwards to the OnClick event.
 */
using System;
using System.Collections.Generic;

using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Forms;
using ZalneMex.Menus;
using ZalneMex.Utilities;

namespace ZalneMex.Help
{
    // Search result

    class HelpSearchResult : IHelpPageItem
    {
        public HelpPageData Page;
        public int Index;

        private int MyHeight;
        private int MyPrintHeight;
        private bool MyIsVideo;
        private List<string> MyAlternative;

        public event VObject OnClick;

        /// <summary>
        /// Base weight of a hit; the constructors adjust it.
        /// </summary>
        private int MyWeight = 1;
        private List<IHelpPageItem> MyItems = new List<IHelpPageItem>();

        public HelpSearchResult(List<string> NewAlternative)
        {
            // Suggestion rows get a weight far above anything the other constructor can produce,
            // whose largest value is 51.
            MyWeight = 1000000;
            MyAlternative = NewAlternative;
        }

        /// <summary>
        /// Weight trace: a title hit is 1 + 50 = 51, a sub title 6, any other item 1. On the
        /// version information page each drops by 100, so a title there is -49. Video and video
        /// list items only set IsVideo.
        /// </summary>
        public HelpSearchResult(HelpPageData NewPage, int NewIndex)
        {
            Page = NewPage;
            Index = NewIndex;

            IHelpPageItem Item = NewPage[NewIndex];

            if (Item is HelpTitleData)
            {
                MyWeight += 50;
            }
            else if (Item is HelpSubTitleData)
            {
                MyWeight += 5;
            }
            else if (Item is HelpVideoData)
            {
                MyIsVideo = true;
            }
            else if (Item is HelpVideoListData)
            {
                MyIsVideo = true;
            }

            if (NewPage.Text.Value == "~HelpVersionInformationTitle")
            {
                MyWeight -= 100;
            }
        }

        public List<string> Alternative
        {
            get
            {
                return MyAlternative;
            }
        }

        public string BasicText
        {
            get
            {
                return null;
            }
        }

        public bool IsVideo
        {
            get
            {
                return MyIsVideo;
            }
        }

        public void AddItems(IHelpPageItem Item)
        {
            MyItems.Add(Item);
        }

        public int Weight
        {
            get
            {
                return MyWeight;
            }
            set
            {
                MyWeight = value;
            }
        }

        public Version Version
        {
            get
            {
                return new Version();
            }
        }

        public Version MaxVersion
        {
            get
            {
                return new Version();
            }
        }

        /// <summary>
        /// Flattens an item into one line of preview text. Icon items join text, sub text and note
        /// with " • ", skipping empty parts so no separator leads or doubles. For example, text
        /// "Save" with an empty sub text and note "Ctrl+S" gives "Save • Ctrl+S". The result is
        /// trimmed, and CRLF becomes a space.
        /// </summary>
        private String GetItemText(IHelpPageItem Item)
        {
            string Text = null;

            if (Item is HelpTextData)
            {
                Text = ((HelpTextData)Item).Text;
            }
            else if (Item is HelpTitleData)
            {
                Text = ((HelpTitleData)Item).Text;
            }
            else if (Item is HelpSubTitleData)
            {
                Text = ((HelpSubTitleData)Item).Text;
            }
            else if (Item is HelpCodeData)
            {
                Text = ((HelpCodeData)Item).Text;
            }
            else if (Item is HelpIconData)
            {
                HelpIconData Icon = (HelpIconData)Item;
                string Line = Icon.Text;

                if (!string.IsNullOrEmpty(Icon.SubText))
                {
                    if (!string.IsNullOrEmpty(Line))
                    {
                        Line += " • ";
                    }
                    Line += Icon.SubText;
                }

                if (!string.IsNullOrEmpty(Icon.Note))
                {
                    if (!string.IsNullOrEmpty(Line))
                    {
                        Line += " • ";
                    }
                    Line += Icon.Note;
                }

                Text = Line;
            }
            else
            {
                Text = Page[Index].ToString();
            }

            if (Text != null)
            {
                Text = Text.Trim().Replace("\r\n", " ");
            }

            return Text;
        }

        /// <summary>
        /// Preview text. For suggestions the words are joined with single spaces. For a hit it
        /// starts with the page's item 1 when that is text. It adds the hit item only when its
        /// index is above 1, so item 1 is not repeated, then each added item, each on a new line.
        /// C# concatenation treats the null starting value as empty.
        /// </summary>
        private string Text
        {
            get
            {
                string Line = null;

                if (MyAlternative != null)
                {
                    // Suggested alternative words

                    for (int i = 0; i < MyAlternative.Count; i++)
                    {
                        if (i > 0)
                        {
                            Line += " ";
                        }
                        Line += MyAlternative[i];
                    }

                    return Line;
                }

                // Normal search result

                IHelpPageItem Item = Page[Index];

                if (Page.Count > 1 && Page[1] is HelpTextData)
                {
                    Line = GetItemText(Page[1]);
                }

                if (Index > 1)
                {
                    Line += "\r\n" + GetItemText(Item);
                }

                for (int i = 0; i < MyItems.Count; i++)
                {
                    Line += "\r\n" + GetItemText(MyItems[i]);
                }

                // Previews longer than 400 characters are cut to 400 and get "...", so a preview
                // is at most 403 characters.
                if (Line != null && Line.Length > 400)
                {
                    Line = Line.Substring(0, 400) + "...";
                }

                return Line;
            }
        }

        /// <summary>
        /// Heading line: the localised "DidYouMean" text for suggestions, otherwise the page title
        /// when item 0 is a HelpTitleData. Otherwise it is null, and Measure and Render then skip
        /// the heading.
        /// </summary>
        private string Title
        {
            get
            {
                if (MyAlternative != null)
                {
                    return Languages.Lang.Get("DidYouMean");
                }

                if (Page[0] is HelpTitleData)
                {
                    return ((HelpTitleData)Page[0]).Text.ToString();
                }

                return null;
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
        /// Repeats Render's layout from origin 0,0: a dot and the bold heading, a gap of 1.3 font
        /// heights, then the wrapped preview. The Print flag chooses which height field is stored,
        /// so screen and print heights stay separate. The 10 pixel padding is not scaled.
        /// </summary>
        public void Measure(RenderGraphics Canvas, int Width, float Scale, bool Print)
        {
            RenderFont Font = Art.GetFont(16 * Scale);
            RenderFont TitleFont = Art.GetFontBold(16 * Scale);

            int x = 0;
            int y = 0;

            string Line = Text;
            string Sub = Title;

            if (!string.IsNullOrEmpty(Sub))
            {
                HelpArt.MeasureDot(0, Width, ref x, ref y, (int)(8 * Scale), (int)Font.Size);
                HelpArt.MeasureText(Canvas, Sub, TitleFont, 0, Width, ref x, ref y);
                y += (int)(TitleFont.Size * 1.3);
                x = 0;
            }

            if (!string.IsNullOrEmpty(Line))
            {
                HelpArt.MeasureText(Canvas, Line, Font, 0, Width, ref x, ref y);
            }

            int Height = y + (int)(Font.Size * 1.3);

            if (Print)
            {
                MyPrintHeight = Height + (int)(10);
            }
            else
            {
                MyHeight = Height + (int)(10);
            }
        }

        public void Render(RenderGraphics Canvas, int Left, int Top, int Width, float Scale, bool Over, bool Pressed, bool Print, List<string> Search)
        {
            RenderFont Font = Art.GetFont(16 * Scale);
            RenderFont TitleFont = Art.GetFontBold(16 * Scale);

            int x = Left;
            int y = Top;

            string Line = Text;
            string Sub = Title;

            // Hovered or pressed rows switch to white text.
            RenderBrush Brush = ArtColors.InputTextBrush;
            if (Over || Pressed)
            {
                Brush = RenderBrush.White;
            }

            if (!string.IsNullOrEmpty(Sub))
            {
                // Suggestion rows get a red dot, hits the highlight colour.
                if (MyAlternative != null)
                {
                    HelpArt.DrawDot(Canvas, IconColors.RedBrush, Left, Left + Width, ref x, ref y, (int)(8 * Scale), (int)Font.Size);
                }
                else
                {
                    HelpArt.DrawDot(Canvas, ArtColors.HighlightBrush, Left, Left + Width, ref x, ref y, (int)(8 * Scale), (int)Font.Size);
                }
                HelpArt.DrawText(Canvas, Sub, TitleFont, Brush, Left, Left + Width, ref x, ref y, Print, Search);
                y += (int)(TitleFont.Size * 1.3);
                x = Left;
            }

            if (!string.IsNullOrEmpty(Line))
            {
                HelpArt.DrawText(Canvas, Line, Font, Brush, Left, Left + Width, ref x, ref y, Print, Search);
            }
        }

        public void Refresh()
        {

        }

        /// <summary>
        /// Result rows add no search words and never match a search themselves.
        /// </summary>
        public void GetSearchWords(Dictionary<String, int> NewWords)
        {
        }

        public bool Contains(List<string> Words)
        {
            return false;
        }

        public ClickableTypes Clickable
        {
            get
            {
                return ClickableTypes.Button;
            }
        }

        /// <summary>
        /// Ignores the parent and point and raises OnClick only when a handler is attached.
        /// </summary>
        public void Click(RenderControl Parent, System.Drawing.Point P)
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
        }
    }
}
