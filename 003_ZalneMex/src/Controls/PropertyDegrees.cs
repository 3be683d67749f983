/*
 * A property-editor row pairing a name label with a DegreeBox, showing the value as text beside
 * it. Value reads and writes pass straight to the DegreeBox, and its OnChanged is re-raised here
 * with this row as the sender. The constructor subscribes to static language and interface-size
 * events, which Dispose detaches again. Dispose must therefore be called when the row is
 * discarded.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.CustomValues;
using ZalneMex.Utilities;
using System.Drawing;

namespace ZalneMex.Controls
{
    /// <summary>
    /// PropertyDegrees
    /// </summary>
    public class PropertyDegrees : RenderControl, PropertyInput
    {
        private VObject MyOnChanged;
        /// <summary>
        /// When it changes
        /// </summary>
        public event VObject OnChanged
        {
            add
            {
                MyOnChanged = (VObject)System.Delegate.Combine(MyOnChanged, value);
            }
            remove
            {
                MyOnChanged = (VObject)System.Delegate.Remove(MyOnChanged, value);
            }
        }
        PropertyName MyName = new PropertyName();
        DegreeBox MyDegreeBox = new DegreeBox();
        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyDegrees()
        {
            Controls.Add(MyName);
            Controls.Add(MyDegreeBox);
            // The height follows the shared interface size and is reset by
            // Art_OnInterfaceSizeChanged.
            this.Height = Art.PropertyLargeHeight;
            MyDegreeBox.OnChanged += new VObject(MyDegreeBox_OnChanged);
            DalreTo.OnLanguageChanged += new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
        }
        public override void Dispose()
        {
            // Delegate removal matches on target and method, so these new delegate instances
            // detach the handlers added in the constructor.
            DalreTo.OnLanguageChanged -= new VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
            base.Dispose();
        }
        void Art_OnInterfaceSizeChanged()
        {
            this.Height = Art.PropertyLargeHeight;
        }
        /// <summary>
        /// Help
        /// </summary>
        public LangText Help
        {
            get
            {
                return MyName.Help;
            }
            set
            {
                MyName.Help = value;
            }
        }
        /// <summary>
        /// Gives the focus to the degree box
        /// </summary>
        /// <param name="e"></param>
        public override void OnMouseDown(RenderMouseEvent e)
        {
            // A click anywhere on the row focuses the dial, so keys then reach it.
            MyDegreeBox.Focus();
            base.OnMouseDown(e);
        }
        void DalreTo_OnLanguageChanged()
        {
            // Refresh re-reads the label's translated name and help for the new language.
            MyName.Refresh();
            Invalidate();
        }
        /// <summary>
        /// Gets or sets the name (will be translated with Lang.GS)
        /// </summary>
        public LangText Name
        {
            get
            {
                return MyName.Text;
            }
            set
            {
                MyName.Text = value;
            }
        }
        /// <summary>
        /// When it changes
        /// </summary>
        /// <param name="Value"></param>
        private void MyDegreeBox_OnChanged(object Value)
        {
            // Changes from mouse, keys or the Value setter all arrive here from the dial and are
            // passed on with this row as the sender.
            Invalidate();
            if (MyOnChanged != null)
                MyOnChanged(this);
        }
        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public Degrees Value
        {
            get
            {
                return MyDegreeBox.Value;
            }
            set
            {
                // The event is not raised here directly. When the value differs, the dial's own
                // OnChanged reaches MyDegreeBox_OnChanged.
                if (MyDegreeBox.Value != value)
                {
                    MyDegreeBox.Value = value;
                }
            }
        }
        /// <summary>
        /// Resize
        /// </summary>
        protected override void OnResize()
        {
            // The label is fixed at 125 px. The dial is Height+5 wide, so DegreeBox draws a 4 px
            // red dot in its spare width.
            MyName.Bounds = new Rectangle(0, 0, 125, Height);
            MyDegreeBox.Bounds = new Rectangle(125, 0, Height + 5, Height);
        }
        /// <summary>
        /// Render
        /// </summary>
        /// <param name="e"></param>
        public override void OnRender(RenderEvent e)
        {
            // The text starts at 135+Height, 5 px past the dial's right edge. For example, Height
            // 30 puts the text from x 165.
            Art.DrawTextInCenterLeft(e.Graphics, Value.ToDisplayString(), Art.TextHeight, ArtColors.TextBrush, new Rectangle(135 + Height, 0, Width - 135 - Height, Height));
            base.OnRender(e);
        }
    }
}
