/*
 * A search box with a text field, a search button and, when built with TextSearch, previous/next
 * arrows and an "index/total" counter. Enter or the search button raises OnSearch, whose return
 * value becomes the match count, and repeating the same query steps to the next match instead.
 * Stepping wraps between 1 and the total and raises OnShowSearch with the 1-based index. Host
 * rendering is paused around each update so the changes appear together.
 */
namespace ZalneMex.Controls {
    using System.Drawing;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System.Media;
    using ZalneMex.Languages;

    internal class Search : RenderControl {
        private TextBoxPlus MyText = new TextBoxPlus();
        private PushButton MySearch = new PushButton();
        /// <summary>
        /// MyPrevious and MyNext exist only in text-search mode, so null checks on MyNext elsewhere
        /// decide which mode is active.
        /// </summary>
        private PushButton MyPrevious;
        private PushButton MyNext;

        private int MyIndex = 0;
        private int MyTotal = 0;
        /// <summary>
        /// True while the field shows the localized placeholder; once cleared, focus and language
        /// changes stop overwriting the text.
        /// </summary>
        private bool IsWaiting = true;
        /// <summary>
        /// Null at first, so the first Enter always runs OnSearch rather than stepping.
        /// </summary>
        private string MyLastSearchText;

        public Search(bool TextSearch) {
            Controls.Add(MyText);
            MyText.AllowClear = true;
            Controls.Add(MySearch);
            if (TextSearch) {
                MyNext = new PushButton();
                MyPrevious = new PushButton();
                Controls.Add(MyPrevious);
                Controls.Add(MyNext);
                MyPrevious.Arrangement = ButtonArrangements.Symbol;
                MyNext.Arrangement = ButtonArrangements.Symbol;
                MyNext.Symbol = Symbols.Right;
                MyPrevious.Symbol = Symbols.Left;
                MyPrevious.Enabled = false;
                MyNext.Enabled = false;

                MyPrevious.Click += new VObject(MyPrevious_Click);
                MyNext.Click += new VObject(MyNext_Click);
            }
            MySearch.Arrangement = ButtonArrangements.Symbol;
            MySearch.Symbol = Symbols.Search;
            MySearch.Click += new VObject(MySearch_Click);
            MyText.OnEnterPressed += new VObject(MyText_OnEnterPressed);
            MyText.Text = Lang.Get("Search");
            MyText.GotFocus += new VObject(MyText_GotFocus);
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            this.Size = new Size(300, Art.PropertyMediumHeight);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public event IntObjectString OnSearch;

        public event VObjectInt OnShowSearch;

        /// <summary>
        /// Clearing IsWaiting first keeps a later focus from erasing the query, and reusing the
        /// Enter path means repeating the last query advances to the next match.
        /// </summary>
        public void RunSearch(string Query) {
            IsWaiting = false;
            MyText.Text = Query;
            MyText.SelectAll();
            MyText_OnEnterPressed(null);
        }

        private void Art_OnInterfaceSizeChanged() {
            this.Size = new Size(300, Art.PropertyLargeHeight);
        }

        private void MyText_GotFocus(object sender) {
            if (IsWaiting) {
                IsWaiting = false;
                MyText.Text = "";
            }
        }

        public void Focus() {
            MyText.Focus();
        }

        private void DalreTo_OnLanguageChanged() {
            if (IsWaiting) {
                MyText.Text = Lang.Get("Search");
            }
        }

        private void MySearch_Click(object Value) {
            MyText_OnEnterPressed(null);
        }
       
        public override void OnMouseDown(RenderMouseEvent e) {
            MyText.Focus();
            base.OnMouseDown (e);
        }

        private void MyNext_Click(object Value) {
            this.Controls.HostControl.Rendering = false;
            MyIndex += 1;
            // Wraps past the end: with MyTotal 3, index 3 becomes 4 and then 1. The arrows are
            // disabled when there are no matches, and NextSearch checks that state.
            if (MyIndex > MyTotal) MyIndex = 1;
            this.Invalidate();
            ShowSearch(MyIndex);
            this.Controls.HostControl.Rendering = true;
        }

        private void MyPrevious_Click(object Value) {
            this.Controls.HostControl.Rendering = false;
            MyIndex -= 1;
            // Wraps before the start: with MyTotal 3, index 1 becomes 0 and then 3.
            if (MyIndex < 1) MyIndex = MyTotal;
            this.Invalidate();
            ShowSearch(MyIndex);
            this.Controls.HostControl.Rendering = true;
        }

        private void MyText_OnEnterPressed(object Value) {
            Tools.WriteLine(MyLastSearchText + " " + MyText.Text);
            // Only text-search mode treats a repeated query as "next"; with no arrows, every Enter
            // searches again.
            if ((MyNext != null) && (MyLastSearchText == MyText.Text)) {
                if (MyTotal > 0) MyNext_Click(MyNext);
                return;
            }

            IntObjectString Handler = OnSearch;
            if (Handler != null) {
                // The handler's result is taken as the match count; a positive count selects match
                // 1, otherwise index 0 and the system Hand sound plays.
                MyTotal = Handler(this, MyText.Text);
                if (MyTotal > 0) {
                    MyIndex = 1;                    
                } else {
                    MyIndex = 0;
                    SystemSounds.Hand.Play();
                }
            } else {
                MyTotal = 0;
                MyIndex = 0;
            }
            this.Controls.HostControl.Rendering = false;
            if (MyPrevious != null) {
                MyPrevious.Enabled = MyTotal > 0;
                MyNext.Enabled = MyTotal > 0;
            }

            this.Invalidate();
            MyLastSearchText = MyText.Text;
            // OnShowSearch is raised only when a fresh search found at least one match.
            if (MyIndex == 1) ShowSearch(MyIndex);
            this.Controls.HostControl.Rendering = true;
        }

        private void ShowSearch(int NewIndex) {
            VObjectInt Handler = OnShowSearch;
            // Does nothing without arrows, so the basic mode never reports match positions.
            if ((MyNext != null) && (Handler != null)) {
                Handler(this, NewIndex);
            }
        }

        public void NextSearch() {
            if ((MyNext != null) && MyNext.Enabled) {
                MyNext_Click(MyNext);
            }
        }

        protected override void OnResize() {
            // Example with Width 300 and Height 26: MyH is 24, next sits at x 276, previous at
            // 216, search at 188, and the text spans x 4 to 185. The counter, drawn at x 240 with
            // width 36, fits between previous and next.
            int MyH = (this.Height - 2);
            if (MyNext != null) {
                MyNext.Bounds = new Rectangle(Width - MyH, 1, MyH, MyH);
                MySearch.Bounds = new Rectangle(Width - (int)(MyH*4.5) - 4, 1, MyH, MyH);
                MyPrevious.Bounds = new Rectangle(Width - (int)(MyH*3.5), 1, MyH, MyH);
                MyText.Bounds = new Rectangle(4, 1, Width - 11 - (int)(MyH*4.5), MyH);
            } else {
                MySearch.Bounds = new Rectangle(Width - MyH, 1, MyH, MyH);
                MyText.Bounds = new Rectangle(4, 1, Width - 11 - MyH, MyH);
            }
        }

        public override void OnRender(RenderEvent e) {
            // Without matches the counter reads "0/0" in the disabled brush.
            if (MyNext != null) {
                int MyH = (this.Height - 2);
                if (MyTotal > 0) {
                    Art.DrawTextInCenter(e.Graphics, MyIndex + @"/" + MyTotal, Art.TextHeight, ArtColors.TextBrush, new Rectangle(Width - (int)(MyH * 2.5), 1, (int)(MyH * 1.5), MyH));
                } else {
                    Art.DrawTextInCenter(e.Graphics, MyIndex + @"/" + MyTotal, Art.TextHeight, ArtColors.DisabledTextBrush, new Rectangle(Width - (int)(MyH * 2.5), 1, (int)(MyH * 1.5), MyH));
                }
            }
            base.OnRender (e);
        }
    }
}
