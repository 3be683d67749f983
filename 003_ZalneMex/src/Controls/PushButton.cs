/*
 * A focusable button drawn through the render framework that lays out text, sub text and an icon
 * or vector symbol according to its arrangement, and raises Click from the mouse or the Return
 * key. It has two modes: normally Pressed is set on press and, for the mouse, Click fires on
 * release inside the bounds, while in Hold mode each press toggles a latched HoldValue and Click
 * fires straight away. Mouse, focus, key and language handlers set flags and call Invalidate, and
 * OnRender reads those flags to pick the drawn state and text brush. The language handler hooked
 * in the constructor is removed in Dispose, so the event stops refreshing a disposed button.
 */
namespace ZalneMex.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
    using ZalneMex.Menus;
    using ZalneMex.Render;
    using ZalneMex.Languages;
    using ZalneMex.Utilities;

    public class PushButton : RenderControl
    {
        private string MyTextValue;
        /// <summary>
        /// Drives the sunken look; in Hold mode it stays set while HoldValue is latched on.
        /// </summary>
        private bool MyPressed;
        private ButtonArrangements MyArrangement;
        private Symbols MySymbol;
        private string MySubText;
        private string MyId;
        /// <summary>
        /// Turns the button into a toggle whose on/off state lives in MyHoldValue.
        /// </summary>
        private bool MyHold;
        private bool MyHoldValue;
        /// <summary>
        /// Hover flag, set and cleared by the mouse enter and leave handlers.
        /// </summary>
        private bool MyOver;
        private LangText MyText;
        private LangText MyHelp;
        private RenderImage MyIcon;

        public event VObject Click;

        public PushButton()
        {
            this.Selectable = true;
            this.Cursor = RenderCursor.Hand;

            this.IsSolid = true;

            DalreTo.OnLanguageChanged += new VEmpty(this.DalreTo_OnLanguageChanged);
        }

        public override void Dispose()
        {
            // A fresh delegate over the same target and method compares equal, so this removes the
            // handler added in the constructor.
            DalreTo.OnLanguageChanged -= new VEmpty(this.DalreTo_OnLanguageChanged);
            base.Dispose();
        }

        public RenderImage Icon
        {
            get { return this.MyIcon; }
            set { this.MyIcon = value; }
        }

        public override void OnMouseEnter()
        {
            this.MyOver = true;
            this.Invalidate();
        }

        public override void OnMouseLeave()
        {
            this.MyOver = false;
            this.Invalidate();
        }

        private void DalreTo_OnLanguageChanged()
        {
            this.MyText.Refresh();
            this.Invalidate();
        }

        public LangText Help
        {
            get { return this.MyHelp; }
            set
            {
                // Only non-empty help text creates a tooltip; empty help leaves Tip as it was.
                if(value != this.MyHelp)
                {
                    this.MyHelp = value;
                    if(!this.MyHelp.IsEmpty)
                        this.Tip = new RenderTooltip(this.MyHelp);
                }
            }
        }

        public LangText Text
        {
            get { return this.MyText; }
            set
            {
                // The new value is compared by its string form against MyTextValue, and MyText is
                // replaced only when they differ.
                if((string)value != this.MyTextValue)
                    this.MyText = value;
            }
        }

        public string Id
        {
            get { return this.MyId; }
            set { this.MyId = value; }
        }

        public bool HoldValue
        {
            get { return this.MyHoldValue; }
            set
            {
                this.MyHoldValue = value;
                // Releasing the latch also lifts the button, so a toggle switched off in code no
                // longer draws pressed.
                if(!value)
                    this.MyPressed = false;
            }
        }

        public bool Hold
        {
            get { return this.MyHold; }
            set { this.MyHold = value; }
        }

        protected override void OnGotFocus()
        {
            this.Invalidate();
        }

        protected override void OnLostFocus()
        {
            this.Invalidate();
        }

        public override void OnKeyDown(RenderKeyEvent e)
        {
            // Return only shows the press here; the toggle and Click happen on key up, and other
            // keys go to the base handler.
            if(e.Key.IsReturn)
            {
                this.Pressed = true;
                this.Invalidate();
            }
            else
                base.OnKeyDown(e);
        }

        public override void OnKeyUp(RenderKeyEvent e)
        {
            if(e.Key.IsReturn)
            {
                // In Hold mode the key down already set Pressed; toggling HoldValue to false
                // clears it through the setter, while toggling to true leaves the button pressed.
                if(Hold)
                    this.HoldValue = !HoldValue;
                else
                    this.Pressed = false;

                if(Click != null)
                    this.Click(this);

                this.Invalidate();
            }
        }

        public string SubText
        {
            get { return this.MySubText; }
            set { this.MySubText = value; }
        }

        public Symbols Symbol
        {
            get { return this.MySymbol; }
            set { this.MySymbol = value; }
        }

        public ButtonArrangements Arrangement
        {
            get { return this.MyArrangement; }
            set { this.MyArrangement = value; }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            if(!Hold)
                this.Pressed = true;
            else
            {
                // The field is written directly so the setter's release of Pressed does not run;
                // Pressed is set below only when the latch turns on.
                this.MyHoldValue = !HoldValue;
                if(HoldValue)
                    this.Pressed = true;
            }

            Focus();

            this.Invalidate();

            // Toggle buttons report the change on press, unlike normal buttons, which wait for
            // release.
            if(Hold && Click != null)
                this.Click(this);
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            // A latched toggle stays pressed after the mouse is released.
            if(!Hold || !HoldValue)
                this.Pressed = false;

            this.Invalidate();

            // Releasing outside the button's own bounds cancels the click for normal buttons.
            if(new Rectangle(0, 0, Width, Height).Contains(e.Location) && !Hold && Click != null)
                this.Click(this);
        }

        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Return raises Click here and returns true so the key counts as handled; other keys
            // go to the base class.
            if(keyData.IsReturn)
            {
                if(Click != null)
                    this.Click(this);

                return true;
            }
            else
                return base.ProcessCmdKey(keyData);
        }

        private bool Pressed
        {
            get { return this.MyPressed; }
            set { this.MyPressed = value; }
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle Total = new Rectangle(0, 0, Width, Height);

            Rectangle TextRect = new Rectangle();
            Rectangle SubTextRect = new Rectangle();
            Rectangle AdBitmap = new Rectangle();

            int SymbolWidth = 0;
            // The control area is inset 2 on the left and top and 4 on the right and bottom, e.g.
            // 100x40 gives a 94x34 area at (2,2).
            int Border = 2;

            Rectangle ControlRect = new Rectangle(Border, Border,
                Total.Width - Border - Border - 2,
                Total.Height - Border - Border - 2);

            // With text the symbol is 80% of the smaller of 40% of the width and the height: for
            // 94x34 that is min(37.6, 34) * 0.8 = 27.2, cut to 27; Symbol-only uses the smaller of
            // the width and 80% of the height.
            if(Arrangement != ButtonArrangements.Symbol)
                SymbolWidth = (int)(Math.Min((double)(ControlRect.Width * 0.4), ControlRect.Height) * 0.8);
            else
                SymbolWidth = (int)Math.Min((double)(ControlRect.Width), (double)ControlRect.Height * 0.8);

            // Rectangles left unset by an arrangement keep zero size, and the sub text and
            // icon/symbol drawing below skip zero-size boxes.
            switch(Arrangement)
            {
                case ButtonArrangements.Text:
                    TextRect = new Rectangle(ControlRect.Left, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.1f), ControlRect.Width, Tools.RoundDouble(ControlRect.Height * 0.8f));
                    break;
                case ButtonArrangements.SymbolLeftText:
                    // The symbol sits Border in from the left and is centred vertically; the text
                    // starts just past the symbol width and is 4 narrower.
                    AdBitmap = new Rectangle(ControlRect.Left + Border, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.5f) - SymbolWidth / 2, SymbolWidth, SymbolWidth);
                    TextRect = new Rectangle(ControlRect.Left + SymbolWidth + (int)(2), ControlRect.Top, ControlRect.Width - SymbolWidth - (int)(4), ControlRect.Height);
                    break;
                case ButtonArrangements.Symbol:
                    AdBitmap = new Rectangle(ControlRect.Left + Tools.RoundDouble(ControlRect.Width * 0.5) - SymbolWidth / 2, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.5f) - SymbolWidth / 2, SymbolWidth, SymbolWidth);
                    break;
                case ButtonArrangements.SubText:
                    TextRect = new Rectangle(ControlRect.Left, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.05f), ControlRect.Width, Tools.RoundDouble(ControlRect.Height * 0.6f));
                    SubTextRect = new Rectangle(ControlRect.Left, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.65f), ControlRect.Width, Tools.RoundDouble(ControlRect.Height * 0.30f));
                    break;
                case ButtonArrangements.SubTextTopLeft:
                    TextRect = new Rectangle(ControlRect.Left, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.35f), ControlRect.Width, Tools.RoundDouble(ControlRect.Height * 0.60f));
                    // The sub text box is a square with side 30% of the height in the top-left
                    // corner, and the icon box is one pixel larger on every side so the two
                    // overlap.
                    SubTextRect = new Rectangle(ControlRect.Left + Tools.RoundDouble(ControlRect.Width * 0.05f), ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.05f), Tools.RoundDouble(ControlRect.Height * 0.3f), Tools.RoundDouble(ControlRect.Height * 0.3f));
                    AdBitmap = new Rectangle(SubTextRect.Left - 1, SubTextRect.Top - 1, SubTextRect.Width + 2, SubTextRect.Height + 2);
                    break;
                case ButtonArrangements.SymbolBottom:
                    TextRect = new Rectangle(ControlRect.Left, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.05f), ControlRect.Width, Tools.RoundDouble(ControlRect.Height * 0.25f));
                    // SymbolWidth is replaced here by 65% of the height, and the square is centred
                    // horizontally below text that takes the top quarter.
                    SymbolWidth = Tools.RoundDouble(ControlRect.Height * 0.65f);
                    AdBitmap = new Rectangle(ControlRect.Left + (ControlRect.Width - SymbolWidth) / 2, ControlRect.Top + Tools.RoundDouble(ControlRect.Height * 0.30f), SymbolWidth, SymbolWidth);
                    break;
            }

            // The state is chosen in priority order: disabled, then pressed, then focused, then
            // hovered, then normal.
            if(!Enabled)
                Art.DrawButton(e.Graphics, Total, PushButtonState.Disabled);
            else if(Pressed)
                Art.DrawButton(e.Graphics, Total, PushButtonState.Pressed);
            else if(Focused)
                Art.DrawButton(e.Graphics, Total, PushButtonState.ControlFocus);
            else if(MyOver)
                Art.DrawButton(e.Graphics, Total, PushButtonState.ControlOver);
            else
                Art.DrawButton(e.Graphics, Total, PushButtonState.Normal);

            if(!string.IsNullOrEmpty((string)Text))
                Art.DrawBoldTextInCenter(e.Graphics, (string)Text, Art.TextHeight, ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled), TextRect);

            if(AdBitmap.Width > 0)
            {
                // An icon takes precedence over the symbol; either is inset 10% on each side,
                // filling the middle 80% of its box.
                if(this.Icon != null)
                    Art.DrawImageInCentre(e.Graphics, this.Icon, new Rectangle(AdBitmap.Left + (int)(AdBitmap.Width * 0.1f), AdBitmap.Top + (int)(AdBitmap.Height * 0.1f), (int)(AdBitmap.Width * 0.8f), (int)(AdBitmap.Height * 0.8f)));
                else
                {
                    if(Symbol != Symbols.None)
                        e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled),
                            ArtSymbols.Get(Symbol, new RectangleF(AdBitmap.Left + AdBitmap.Width * 0.1f, AdBitmap.Top + AdBitmap.Height * 0.1f, AdBitmap.Width * 0.8f, AdBitmap.Height * 0.8f)));
                }
            }

            // Sub text is drawn at three quarters of the normal text height, and only in
            // arrangements that gave it a non-empty box.
            if(!String.IsNullOrEmpty(this.SubText) && SubTextRect.Width > 0 && SubTextRect.Height > 0)
                Art.DrawBoldTextInCenter(e.Graphics,
                    (string)this.SubText,
                    Art.TextHeight * 0.75f,
                    ArtColors.GetControlTextBrush(MyOver, Focused, Pressed, !Enabled),
                    SubTextRect);
        }
    }
}
