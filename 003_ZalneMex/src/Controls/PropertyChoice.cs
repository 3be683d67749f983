namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    /// <summary>
    /// Property row: a name on the left and a drop-down of choices in a PopupCombo. Value is the
    /// key of the chosen entry without its leading "~".
    /// </summary>
    public class PropertyChoice : RenderControl, PropertyInput
    {
        private PropertyName MyName = new PropertyName();
        private PopupCombo MyPopup = new PopupCombo();
        /// <summary>
        /// This is never null, because the Choice setter turns null into an empty array.
        /// </summary>
        private LangText[] MyChoice = new LangText[0];
        private string MyValue;
        private bool MyOver;
        private bool MySort;
        private bool MyShowName = true;
        public bool IsEnum;
        public string CustomChoice;
        public event VObject OnChanged;

        public PropertyChoice()
        {
            Controls.Add(MyName);
            Selectable = true;
            Cursor = RenderCursor.Hand;
            Height = Art.PropertySmallHeight;
            MyPopup.OnSelect += new VObjectString(MyPopup_OnSelect);
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }

        public override void Dispose()
        {
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }

        void Art_OnInterfaceSizeChanged()
        {
            // Only the height follows the interface size; the name column stays 125 pixels wide.
            Height = Art.PropertySmallHeight;
        }

        void DalreTo_OnLanguageChanged()
        {
            MyName.Refresh();
            for (int i = 0; i < MyChoice.Length; i++)
            {
                MyChoice[i].Refresh();
            }
            // Assigning the list again sorts it by the new translations and gives it back to the
            // popup with the selection found again.
            Choice = MyChoice;
        }

        public LangText Name
        {
            get { return MyName.Text; }
            set { MyName.Text = value; }
        }

        public LangText Help
        {
            get { return MyName.Help; }
            set { MyName.Help = value; }
        }

        public bool ShowName
        {
            get { return MyShowName; }
            set
            {
                MyShowName = value;
                MyName.Visible = value;
                OnResize();
            }
        }

        /// <summary>
        /// Sorted by translated text when Sort is set.
        /// </summary>
        public LangText[] Choice
        {
            get { return MyChoice; }
            set
            {
                // The list is copied so sorting never reorders the caller's array. The copy is
                // shallow, so the LangText entries are still shared.
                MyChoice = value == null ? new LangText[0] : (LangText[]) value.Clone();
                if (MySort)
                {
                    // The sort uses the translated text in the current culture, not the keys.
                    Array.Sort(MyChoice, delegate(LangText A, LangText B) { return string.Compare((string) A, (string) B, StringComparison.CurrentCulture); });
                }
                MyPopup.Choice = MyChoice;
                // After sorting, the selection follows the same key. It becomes -1 when the value
                // is not in the list.
                MyPopup.CurrentSelected = IndexOf(MyValue);
                Invalidate();
            }
        }

        public bool Sort
        {
            get { return MySort; }
            // A new Sort setting takes effect only at the next Choice assignment.
            set { MySort = value; }
        }

        public bool IsFont
        {
            get { return MyPopup.IsFont; }
            set { MyPopup.IsFont = value; }
        }

        private static string KeyOf(LangText Text)
        {
            string Key = Text.Value;
            // A leading "~" is dropped from the key, so "~Left" and "Left" both give "Left".
            if (Key != null && Key.StartsWith("~"))
            {
                Key = Key.Substring(1);
            }
            return Key;
        }

        private int IndexOf(string Key)
        {
            for (int i = 0; i < MyChoice.Length; i++)
            {
                // With duplicate keys, the first entry wins.
                if (KeyOf(MyChoice[i]) == Key)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Set in code it raises nothing; a choice by the user raises OnChanged.
        /// </summary>
        public string Value
        {
            get { return MyValue; }
            set
            {
                MyValue = value;
                // A value that is not in the list leaves nothing selected in the popup. It is
                // still stored and drawn as it is.
                MyPopup.CurrentSelected = IndexOf(value);
                Invalidate();
            }
        }

        void MyPopup_OnSelect(object Sender, string Text)
        {
            int Index = MyPopup.CurrentSelected;
            // A selection outside the current list is ignored.
            if (Index < 0 || Index >= MyChoice.Length)
            {
                return;
            }
            string NewValue = KeyOf(MyChoice[Index]);
            // Picking the entry that is already current raises nothing.
            if (NewValue != MyValue)
            {
                MyValue = NewValue;
                Invalidate();
                if (OnChanged != null)
                {
                    OnChanged(this);
                }
            }
            // Focus comes back to the row once the popup has made its choice.
            Focus();
        }

        private Rectangle ValueBox
        {
            get
            {
                // The name column is 125 pixels wide. With the name hidden, the value box takes
                // the whole width.
                int Left = MyShowName ? 125 : 0;
                return new Rectangle(Left, 0, Width - Left - 1, Height - 1);
            }
        }

        public void ShowChoices()
        {
            if (Enabled && Controls.HostControl != null)
            {
                Rectangle Box = ValueBox;
                // As wide as the value box, plus the popup's 19 pixels of frame.
                MyPopup.PreferredWidth = Box.Width + 19;
                // The popup opens just under the value box, moved 3 pixels left and up.
                Controls.HostControl.ShowPopup(MyPopup, this, new Point(Box.Left - 3, Box.Bottom - 3));
            }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            Focus();
            // A press on the name column only takes focus and does not open the list.
            if (e.X >= ValueBox.Left)
            {
                ShowChoices();
            }
        }

        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            // Return and Down both open the list.
            if (keyData.IsReturn || keyData.IsDown)
            {
                ShowChoices();
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }

        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }

        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }

        protected override void OnGotFocus()
        {
            Invalidate();
        }

        protected override void OnLostFocus()
        {
            Invalidate();
        }

        protected override void OnResize()
        {
            // The name keeps its bounds even when hidden, since ShowName only toggles its
            // visibility.
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle R = ValueBox;
            Art.FillRoundRectangle(e.Graphics, MyOver ? ArtColors.OverBrush : ArtColors.InputBrush, R, 0.1f);
            if (Focused)
            {
                Art.DrawRoundRectangle(e.Graphics, ArtColors.InputFocusEdgePen, R, 0.1f);
            }
            int Index = IndexOf(MyValue);
            // The translated text of the matching entry is shown. Without a match, the raw value
            // is shown instead.
            string Shown = Index >= 0 ? (string) MyChoice[Index] : MyValue;
            RenderBrush Brush = Enabled ? ArtColors.InputTextBrush : ArtColors.DisabledTextBrush;
            // The text stops one square short of the right edge, leaving room for the arrow.
            Art.DrawTextInCenterLeft(e.Graphics, Shown, Art.TextHeight, Brush, new Rectangle(R.Left + 4, R.Top, R.Width - R.Height - 4, R.Height));
            // The arrow is a third of the box height, rounded down. A 23-pixel box gives a 7 x 7
            // arrow starting 16 pixels from the right edge.
            int Side = R.Height / 3;
            e.Graphics.FillPath(Brush, ArtSymbols.Get(Symbols.DownDelta, new Rectangle(R.Right - R.Height + Side, R.Top + Side, Side, Side)));
            base.OnRender(e);
        }
    }
}
