/*
 * Shows a choice list in a popup: the popup's control is a holder that wraps a combo list, and the
 * holder's string selection is raised again as OnSelect with this popup as sender. Choice, IsFont
 * and CurrentSelected read and write the list directly.
 */
namespace ZalneMex.Controls
{
    using ZalneMex.Languages;
    using ZalneMex.Render;
    using System;
    using System.Drawing;
    
    public class PopupCombo : RenderPopup
    {
        private RenderComboList MyList = new RenderComboList();
        private PopupControlHolder MyHolder = new PopupControlHolder();
        public event VObjectString OnSelect;
        
        public PopupCombo()
        {
            this.Control = this.MyHolder;
            this.MyHolder.Control = this.MyList;
            this.MyHolder.OnSelect += new VString(this.MyHolder_OnSelect);
        }
        private void MyHolder_OnSelect(string Value1)
        {
            // The null check matters because raising an event with no subscribers would throw a
            // NullReferenceException.
            if (this.OnSelect != null)
            {
                this.OnSelect(this, Value1);
            }
        }
        public LangText[] Choice
        {
            get
            {
                return this.MyList.Choice;
            }
            set
            {
                this.MyList.Choice = value;
                this.MyHolder.Arrange();
            }
        }
        public bool IsFont
        {
            get
            {
                return this.MyList.IsFont;
            }
            set
            {
                this.MyList.IsFont = value;
            }
        }
        public int CurrentSelected
        {
            get
            {
                return this.MyList.CurrentSelected;
            }
            set
            {
                this.MyList.CurrentSelected = value;
                this.Invalidate();
            }
        }
        public override int PreferredHeight
        {
            get
            {
                // The holder's height at the preferred width gets 19 pixels of padding, capped at
                // 220. For example, 150 gives 169, and 250 gives 220.
                return Math.Min(220, (this.MyHolder.GetPreferredHeight(this.PreferredWidth) + 2) + 2 + 3 + 12);
            }
        }
        protected override void OnResize()
        {
            // The holder is inset 5 pixels from the top-left and made 19 pixels smaller on each
            // axis, the same padding PreferredHeight adds. For example, a width of 200 gives a
            // holder 181 wide.
            this.MyHolder.Bounds = new Rectangle(5, 5, ((this.Width - 3) - 12) - 2 - 2, ((this.Height - 3) - 12) - 2 - 2);
        }
    }
}
