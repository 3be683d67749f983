using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using ZalneMex.Render;
using ZalneMex.Utilities;

namespace ZalneMex.Controls
{
    /// <summary>
    /// Handles the diplay of up to four different edit panels on
    /// the same window, and dragging/swapping them.
    /// </summary>
    public class PanelManager : RenderControl
    {
        /// <summary>
        /// Key prefix for every saved setting, so each manager keeps its own divider positions and
        /// pane order.
        /// </summary>
        String MyName;
        /// <summary>
        /// Divider positions are stored as fractions of the control size, not pixels, so they
        /// survive window resizes. The drag handlers keep them between .1 and .9.
        /// </summary>
        double MyTopLeftHeight;
        double MyTopRightHeight;
        double MyLeftWidth;

        //Controls which order we use, sometimes changes
        //with swaps
        Split VSplit = new Split();
        Split HSplitLeft = new Split();
        Split HSplitRight = new Split();
        /// <summary>
        /// Order[i] names which of the four panels passed to SetControls sits in slot i. Slots are
        /// 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right, as the bounds in OnResize show.
        /// </summary>
        String[] Order = new String[4] { "A", "B", "C", "D" };
        EditPanel[] COrder = new EditPanel[4];
        /// <summary>
        /// True where the slot holds a placeholder panel created for a null argument. Arrange and
        /// OnResize collapse those slots.
        /// </summary>
        bool[] EOrder = new bool[4];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="LeftWidth"></param>
        public PanelManager(String NewName, double LeftWidth)
        {
            MyName = NewName;
            Controls.Add(VSplit);
            Controls.Add(HSplitLeft);
            Controls.Add(HSplitRight);
            //Setup from saved settings, or use defaults
            MyTopLeftHeight = SoftwareSettings.GetDouble(NewName + "SplitVLeft", .25);
            MyTopRightHeight = SoftwareSettings.GetDouble(NewName + "SplitVRight", .25);
            // The caller's LeftWidth is used only when no saved value exists.
            MyLeftWidth = SoftwareSettings.GetDouble(NewName + "SplitH", LeftWidth);
            String Test = SoftwareSettings.GetString(NewName + "Order", "A,B,C,D");

            // Seven characters is four single letters joined by three commas, e.g. "B,A,C,D". Any
            // other length keeps the default order.
            if (!String.IsNullOrEmpty(Test) && Test.Length == 7)
                Order = Test.Split(',');

            //Setup our Splits
            VSplit.OnMove += new VPoint(VSplit_OnMove);
            HSplitLeft.OnMove += new VPoint(HSplitLeft_OnMove);
            HSplitRight.OnMove += new VPoint(HSplitRight_OnMove);
            VSplit.OnComplete += new VEmpty(Split_OnComplete);
            HSplitLeft.OnComplete += new VEmpty(Split_OnComplete);
            HSplitRight.OnComplete += new VEmpty(Split_OnComplete);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="NewName"></param>
        public PanelManager(String NewName)
        {
            MyName = NewName;
            //Add our subcontrols
            Controls.Add(VSplit);
            Controls.Add(HSplitLeft);
            Controls.Add(HSplitRight);
            //Setup from saved settings, or use defaults
            MyTopLeftHeight = SoftwareSettings.GetDouble(NewName + "SplitVLeft", .25);
            MyTopRightHeight = SoftwareSettings.GetDouble(NewName + "SplitVRight", .25);
            // Without a caller width, the left column defaults to 80% of the width.
            MyLeftWidth = SoftwareSettings.GetDouble(NewName + "SplitH", .8);
            String Test = SoftwareSettings.GetString(NewName + "Order", "A,B,C,D");

            if (!String.IsNullOrEmpty(Test) && Test.Length == 7)
                Order = Test.Split(',');

            //Setup our Splits
            VSplit.OnMove += new VPoint(VSplit_OnMove);
            HSplitLeft.OnMove += new VPoint(HSplitLeft_OnMove);
            HSplitRight.OnMove += new VPoint(HSplitRight_OnMove);
            VSplit.OnComplete += new VEmpty(Split_OnComplete);
            HSplitLeft.OnComplete += new VEmpty(Split_OnComplete);
            HSplitRight.OnComplete += new VEmpty(Split_OnComplete);
        }

        /// <summary>
        /// Name of this panel
        /// </summary>
        public String Name
        {
            get { return MyName; }
        }

        /// <summary>
        /// Two panels side by side: the empty bottom slots collapse.
        /// </summary>
        public void SetControls(EditPanel ControlA, EditPanel ControlB)
        {
            SetControls(ControlA, ControlB, null, null);
        }

        /// <summary>
        /// Sets our controls to the values provided
        /// </summary>
        /// <param name="ControlA"></param>
        /// <param name="ControlB"></param>
        /// <param name="ControlC"></param>
        /// <param name="ControlD"></param>
        public void SetControls(EditPanel ControlA, EditPanel ControlB, EditPanel ControlC, EditPanel ControlD)
        {
            //Cannot leave any Panel null, instead build a new one
            bool[] EM = new bool[4];
            // Each null argument is replaced by an empty EditPanel and flagged in EM. This keeps
            // every slot filled, so swaps and layout can treat all four the same and only the
            // EOrder flags decide collapsing.
            if (ControlA == null)
            {
                ControlA = new EditPanel();
                EM[0] = true;
            }
            else
                EM[0] = false;

            if (ControlB == null)
            {
                ControlB = new EditPanel();
                EM[1] = true;
            }
            else
                EM[1] = false;
            
            if (ControlC == null)
            {
                ControlC = new EditPanel();
                EM[2] = true;
            }
            else
                EM[2] = false;

            if (ControlD == null)
            {
                ControlD = new EditPanel();
                EM[3] = true;
            }
            else
                EM[3] = false;

            //Use our "order" to decide which control goes in which location
            switch (Order[0])
            {
                case "A":
                    COrder[0] = ControlA;
                    EOrder[0] = EM[0];
                    break;
                case "B":
                    COrder[0] = ControlB;
                    EOrder[0] = EM[1];
                    break;
                case "C":
                    COrder[0] = ControlC;
                    EOrder[0] = EM[2];
                    break;
                case "D":
                    COrder[0] = ControlD;
                    EOrder[0] = EM[3];
                    break;
            }

            switch (Order[1])
            {
                case "A":
                    COrder[1] = ControlA;
                    EOrder[1] = EM[0];
                    break;
                case "B":
                    COrder[1] = ControlB;
                    EOrder[1] = EM[1];
                    break;
                case "C":
                    COrder[1] = ControlC;
                    EOrder[1] = EM[2];
                    break;
                case "D":
                    COrder[1] = ControlD;
                    EOrder[1] = EM[3];
                    break;
            }

            switch (Order[2])
            {
                case "A":
                    COrder[2] = ControlA;
                    EOrder[2] = EM[0];
                    break;
                case "B":
                    COrder[2] = ControlB;
                    EOrder[2] = EM[1];
                    break;
                case "C":
                    COrder[2] = ControlC;
                    EOrder[2] = EM[2];
                    break;
                case "D":
                    COrder[2] = ControlD;
                    EOrder[2] = EM[3];
                    break;
            }

            switch (Order[3])
            {
                case "A":
                    COrder[3] = ControlA;
                    EOrder[3] = EM[0];
                    break;
                case "B":
                    COrder[3] = ControlB;
                    EOrder[3] = EM[1];
                    break;
                case "C":
                    COrder[3] = ControlC;
                    EOrder[3] = EM[2];
                    break;
                case "D":
                    COrder[3] = ControlD;
                    EOrder[3] = EM[3];
                    break;
            }

            //Add our controls as subcontrols, and setup their drag/drop rules
            if (COrder[0] != null)
            {
                COrder[0].AllowDrag = true;
                COrder[0].AllowDrop = true;
                // Each call to SetControls adds another SwapPanel subscription to the panels it
                // receives.
                COrder[0].SwapPanel += new VObjectObject(DoSwapPanel);
                base.Controls.Add(COrder[0]);
            }
            if (COrder[1] != null)
            {
                COrder[1].AllowDrag = true;
                COrder[1].AllowDrop = true;
                COrder[1].SwapPanel += new VObjectObject(DoSwapPanel);
                base.Controls.Add(COrder[1]);
            }
            if (COrder[2] != null)
            {
                COrder[2].AllowDrag = true;
                COrder[2].AllowDrop = true;
                COrder[2].SwapPanel += new VObjectObject(DoSwapPanel);
                base.Controls.Add(COrder[2]);
            }
            if (COrder[3] != null)
            {
                COrder[3].AllowDrag = true;
                COrder[3].AllowDrop = true;
                COrder[3].SwapPanel += new VObjectObject(DoSwapPanel);
                base.Controls.Add(COrder[3]);
            }

            //Size the panels correctly
            Arrange();
        }

        /// <summary>
        /// Swaps the two given panels
        /// </summary>
        /// <param name="Value1"></param>
        /// <param name="Value2"></param>
        private void DoSwapPanel(Object Value1, Object Value2)
        {
            // Both indexes start at 0, so a panel that matches none of slots 1 to 3 is treated as
            // slot 0.
            int D1=0;
            int D2=0;
            if (Value1 == COrder[1]) D1 = 1;
            if (Value1 == COrder[2]) D1 = 2;
            if (Value1 == COrder[3]) D1 = 3;

            if (Value2 == COrder[1]) D2 = 1;
            if (Value2 == COrder[2]) D2 = 2;
            if (Value2 == COrder[3]) D2 = 3;

            // Dropping a panel onto itself gives equal indexes and changes nothing.
            if (D1 != D2)
            {
                //Exchange them
                String Temp = Order[D1];
                EditPanel TempE = COrder[D1];
                bool TempB = EOrder[D1];

                Order[D1] = Order[D2];
                COrder[D1] = COrder[D2];
                EOrder[D1] = EOrder[D2];

                Order[D2] = Temp;
                COrder[D2] = TempE;
                EOrder[D2] = TempB;

                OnResize();
                //Remove them all, and re-add them in the correct order
                for (int i = 0; i < 4; i++)
                    if (COrder[i] != null)
                        Controls.Remove(COrder[i]);

                for (int i = 0; i < 4; i++)
                    if (COrder[i] != null)
                        Controls.Add(COrder[i]);

                // The new order is saved in the same "A,B,C,D" form that the constructors parse.
                SoftwareSettings.SetString(MyName + "Order", String.Join(",", Order));

                //Save changes
                SoftwareSettings.Save();

                //Re-arrange
                Arrange();
                OnResize();
            }
        }

        /// <summary>
        /// Excecutes when they change the left/right dividing point
        /// </summary>
        /// <param name="Value">The distance that we moved, horizontally only</param>
        private void VSplit_OnMove(Point Value)
        {
            Controls.HostControl.Rendering = false;
            // The splitter's centre plus the drag offset is the new divider x. With Width 1000,
            // Left 395, splitter width 10 and a drag of 20, Middle is 420, giving .42.
            int Middle = VSplit.Left + VSplit.Width / 2 + Value.X;
            MyLeftWidth = ((double)Middle) / ((double)Width);

            //Don't allow making the edit window too small
            if (MyLeftWidth < .1) MyLeftWidth = .1;
            if (MyLeftWidth > .9) MyLeftWidth = .9;

            OnResize();
            Controls.HostControl.Rendering = true;
        }

        /// <summary>
        /// Executes when they let go of the split
        /// </summary>
        void Split_OnComplete()
        {
            //Save the drag point in the settings file
            SoftwareSettings.SetDouble(MyName + "SplitVLeft", MyTopLeftHeight);
            SoftwareSettings.SetDouble(MyName + "SplitVRight", MyTopRightHeight);
            SoftwareSettings.SetDouble(MyName + "SplitH", MyLeftWidth);
            SoftwareSettings.Save();
        }

        /// <summary>
        /// Executes when they change the top left dividing point
        /// </summary>
        /// <param name="Value">The distance that we moved, vertically only</param>
        void HSplitLeft_OnMove(Point Value)
        {
            // Same scheme as the vertical divider, but using height. With Height 600, a centre of
            // 150 and a drag of 30, the result is 180/600 = .3.
            int Middle = HSplitLeft.Top + HSplitLeft.Height / 2 + Value.Y;
            MyTopLeftHeight = ((double)Middle) / ((double)Height);

            //Don't allow making the edit window too small
            if (MyTopLeftHeight < .1) MyTopLeftHeight = .1;
            if (MyTopLeftHeight > .9) MyTopLeftHeight = .9;

            OnResize();
        }

        /// <summary>
        /// Executes when they change the top right dividing point
        /// </summary>
        /// <param name="Value">The distance that we moved, vertically only</param>
        void HSplitRight_OnMove(Point Value)
        {
            Controls.HostControl.Rendering = false;
            int Middle = HSplitRight.Top + HSplitRight.Height / 2 + Value.Y;
            MyTopRightHeight = ((double)Middle) / ((double)Height);

            //Don't allow making the edit window too small
            if (MyTopRightHeight < .1) MyTopRightHeight = .1;
            if (MyTopRightHeight > .9) MyTopRightHeight = .9;

            OnResize();
            Controls.HostControl.Rendering = true;
        }

        /// <summary>
        /// Arranges our control correctly
        /// </summary>
        void Arrange()
        {
            //Start out correct
            if (!EOrder[0] && !EOrder[2])
                HSplitLeft.Visible = true;
            else
                HSplitLeft.Visible = false;
            
            if (!EOrder[1] && !EOrder[3])
                HSplitRight.Visible = true;
            else
                HSplitRight.Visible = false;

            // The vertical divider shows only when each column has at least one real pane.
            if ((!EOrder[0] || !EOrder[2]) && (!EOrder[1] || !EOrder[3]))
                VSplit.Visible = true;
            else
                VSplit.Visible = false;
        }

        /// <summary>
        /// When we resize, we need to resize all of our children
        /// </summary>
        protected override void OnResize()
        {
            //Work with integer math (floats are "imprecise")
            if (Width > 0 && Height > 0)
            {
                Controls.HostControl.Rendering = false;
                // The fractions become pixel positions. With Height 600 and .25, SideA is 150.
                int SideA = (int)((double)Height * MyTopLeftHeight);
                int SideB = (int)((double)Height * MyTopRightHeight);
                int Middle = (int)((double)Width * MyLeftWidth);

                EditPanel Item1 = COrder[0];
                EditPanel Item2 = COrder[1];
                EditPanel Item3 = COrder[2];
                EditPanel Item4 = COrder[3];

                //Metrics
                int S = Art.SplitWidth / 2;
                int S1 = S;
                int S2 = S;
                int S3 = S;

                //Adjust for disabled controls
                if (EOrder[0] || EOrder[2])
                {
                    S1 = 0;
                    if (EOrder[0] && !EOrder[2]) SideA = 2;
                    if (EOrder[2] && !EOrder[0]) SideA = Height-2;
                }

                if (EOrder[1] || EOrder[3])
                {
                    S2 = 0;
                    if (EOrder[1] && !EOrder[3]) SideB = 2;
                    if (EOrder[3] && !EOrder[1]) SideB = Height-2;
                }

                //Hack Fudge Here
                if ((EOrder[0] && EOrder[2]) || (EOrder[1] && EOrder[3]))
                {
                    S3 = 0;
                    if (EOrder[0] && EOrder[2])
                    {
                        if (!EOrder[1] || !EOrder[3])
                            Middle = 2;
                    }
                    if (!EOrder[0] || !EOrder[2])
                    {
                        if (EOrder[1] && EOrder[3])
                            Middle = Width-2;
                    }
                }
                    

                //Set our dimensions to be right
                if (Item1 != null)
                    Item1.Bounds = new Rectangle(0, 0, Middle-S3, SideA-S1);

                if (Item2 != null)
                    Item2.Bounds = new Rectangle(Middle + S3, 0, Width - Middle-S3, SideB-S2);

                if (Item3 != null)
                    Item3.Bounds = new Rectangle(0, SideA + S1, Middle-S3, Height - SideA-S1);

                if (Item4 != null)
                    Item4.Bounds = new Rectangle(Middle + S3, SideB + S2, Width - Middle-S3, Height - SideB-S2);

                // Dividers are placed centred on the computed positions whether or not they are
                // visible, so hidden ones are already positioned when Arrange shows them.
                VSplit.Bounds = new Rectangle(Middle - S, 0, Art.SplitWidth, Height);
                HSplitLeft.Bounds = new Rectangle(0, SideA - S, Middle - S, Art.SplitWidth);
                HSplitRight.Bounds = new Rectangle(Middle + S, SideB - S, Width - Middle - S, Art.SplitWidth);
                Controls.HostControl.Rendering = true;
            }
        }
    }
}
