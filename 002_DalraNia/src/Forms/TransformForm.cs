/*
 * Provides a single shared dialog that scales the ZoomX and ZoomY of the frames selected in a
 * scene holder by width and height percentages, with an optional locked ratio. Create builds the
 * form once and on later calls reuses it, loading the new holder's selection through SetMovie. The
 * Disposed handler clears the shared instance, so the next Create builds a fresh form. When the
 * selection is captured, each frame's zoom values are stored as a baseline, and every edit
 * rescales from that baseline and passes it to the undo record rather than building on the current
 * zoom.
 */
#region Using directives

using System;
using DalraNia.Animation;
using System.Drawing;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Utilities;
using ZalneMex.Languages;
using ZalneMex;
using ZalneMex.Render;

#endregion

namespace DalraNia.Forms
{
    class TransformForm : RenderForm
    {

        ISceneHolder MyMovie;
        PropertyBoolean MyLockRatio = new ZalneMex.Controls.PropertyBoolean();
        PropertyInteger MyWidth = new ZalneMex.Controls.PropertyInteger();
        PropertyInteger MyHeight = new ZalneMex.Controls.PropertyInteger();
        /// <summary>
        /// Boxed ZoomX and ZoomY values taken when the selection was captured, parallel by index to
        /// InitialFrames.
        /// </summary>
        object[] InitialWidth;
        object[] InitialHeight;
        ITimelineFrame[] InitialFrames;
        LayoutManager LM = new ZalneMex.Utilities.LayoutManager();

        private static TransformForm MyForm;
        /// <summary>
        /// Only one instance exists at a time. A later call repoints it at NewMovie and reloads it
        /// instead of opening another window.
        /// </summary>
        public static TransformForm Create(ISceneHolder NewMovie)
        {
            if (MyForm == null)
            {
                MyForm = new TransformForm(NewMovie);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetMovie(NewMovie);
                MyForm.LoadMax();
            }
            return MyForm;
        }

        /// <summary>
        /// Clearing the static reference lets the next Create build a new form instead of returning
        /// the disposed one.
        /// </summary>
        static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }

        public void SetMovie(ISceneHolder NewMovie)
        {
            MyMovie = NewMovie;
            ITimelineFrame[] Frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
            // The captured frames are kept with their starting values, so index i in the change
            // handlers always refers to the same frame even if the selection changes.
            InitialFrames = Frames;
            InitialWidth = new object[Frames.Length];
            InitialHeight = new object[Frames.Length];
            for (int i = 0; i < Frames.Length; i++)
            {
                InitialWidth[i] = Frames[i].ZoomX;
                InitialHeight[i] = Frames[i].ZoomY;
            }

            // Both boxes return to the Percent(100) value, which with the 0.01 factor in the
            // change handlers leaves each zoom at its captured baseline.
            MyWidth.Value = (int)new Percent(100);
            MyHeight.Value = (int)new Percent(100);

            MyLockRatio.Value = NewMovie.LockRatio;

        }

        public TransformForm(ISceneHolder NewMovie) : base(false, false)
        {
            MyMovie = NewMovie;
            Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("ResizeMovie");
            ITimelineFrame[] Frames = LocalChange.Get(MyMovie).GetSelectedFrames(true);
            InitialFrames = Frames;
            InitialWidth = new object[Frames.Length];
            InitialHeight = new object[Frames.Length];
            for (int i = 0; i < Frames.Length; i++)
            {
                InitialWidth[i] = Frames[i].ZoomX;
                InitialHeight[i] = Frames[i].ZoomY;
            }

            Text = Lang.Get("Transform");

            Controls.Add(MyWidth);
            LM.AddInput(MyWidth);
            MyWidth.Name = new LangText("~Width");
            MyWidth.Help = new LangText("~TransformWidthHelp");
            MyWidth.IsPercent = true;
            // The range 1 to 200 limits each scale to between one hundredth of and twice the
            // captured zoom.
            MyWidth.Min = 1;
            MyWidth.Max = 200;
            MyWidth.Value = (int)new Percent(100);
            MyWidth.OnChanged += new VObject(MyWidth_OnChanged);

            Controls.Add(MyHeight);
            LM.AddInput(MyHeight);
            MyHeight.Name = new LangText("~Height");
            MyHeight.Help = new LangText("~TransformHeightHelp");
            MyHeight.IsPercent = true;
            MyHeight.Min = 1;
            MyHeight.Max = 200;
            MyHeight.Value = (int)new Percent(100);
            MyHeight.OnChanged += new VObject(MyHeight_OnChanged);

            Controls.Add(MyLockRatio);
            LM.AddInput(MyLockRatio);
            MyLockRatio.Name = new LangText("~LockRatio");
            MyLockRatio.Help = new LangText("~LockRatioHelp");
            MyLockRatio.Value = NewMovie.LockRatio;
            MyLockRatio.OnChanged += new VObject(MyLockRatio_OnChanged);

            AddDefaultDialogButton(ZalneMex.Controls.DialogButtonTypes.OK);
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
            CenterParent();

            LoadMax(true);

            Art.OnInterfaceSizeChanged +=new VEmpty(Art_OnInterfaceSizeChanged);
            // The handler is removed on dispose so the event stops calling SetInnerSize on a
            // closed form. A new delegate over the same method and instance still matches the one
            // that was added.
            this.Disposed += delegate { Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged); };
        }

        void Art_OnInterfaceSizeChanged()
        {
            SetInnerSize(new Size(300, LM.GetFormHeight(300)));
        }

        void MyWidth_OnChanged(object Value)
        {
            DalreTo.StartRender();
            Rendering = false;
            ITimelineFrame[] Frames = InitialFrames;

            // The undo call is given the captured starting values, not the zoom values left by the
            // previous edit.
            LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(Frames, "ZoomX", InitialWidth, "ZoomY", InitialHeight);

            for (int i = 0; i < Frames.Length; i++)
            {
                // Scaling always starts from the baseline: a baseline of 1.5 with width 50 gives
                // 0.75, and a later change to 80 gives 1.2, not 0.75 times 0.8. The (double)
                // unboxing succeeds only if the stored ZoomX was boxed as a double.
                Frames[i].ZoomX = (double)InitialWidth[i] * 0.01 * MyWidth.Value;
                // With the ratio locked, height follows width for every frame. Setting the height
                // box raises no change event, so the height handler does not do it.
                if (MyLockRatio.Value)
                {
                    MyHeight.Value = MyWidth.Value;
                    Frames[i].ZoomY = (double)InitialHeight[i] * 0.01 * MyHeight.Value;
                }
            }
            Rendering = true;
            DalreTo.EndRender();
        }

        void MyHeight_OnChanged(object Value)
        {
            DalreTo.StartRender();
            Rendering = false; 
            ITimelineFrame[] Frames = InitialFrames;

            LocalChange.Get(MyMovie).Undo.ChangeTwoProperties(Frames, "ZoomX", InitialWidth, "ZoomY", InitialHeight);

            for (int i = 0; i < Frames.Length; i++)
            {
                // Mirrors the width handler: here height drives, and with the ratio locked the
                // width box and ZoomX follow it.
                Frames[i].ZoomY = (double)InitialHeight[i] * 0.01 * MyHeight.Value;
                if (MyLockRatio.Value)
                {
                    MyWidth.Value = MyHeight.Value;
                    Frames[i].ZoomX = (double)InitialWidth[i] * 0.01 * MyWidth.Value;
                }
            }
            Rendering = true;
            DalreTo.EndRender();
        }

        void MyLockRatio_OnChanged(object Value)
        {
            // The lock setting is stored on the holder, so a later SetMovie for the same holder
            // reads it back into the box.
            MyMovie.LockRatio = MyLockRatio.Value;
            // Turning the lock on copies width into the height box only, and this handler does not
            // rescale any frame zoom.
            if (MyLockRatio.Value && MyHeight.Value != MyWidth.Value)
            {
                MyHeight.Value = MyWidth.Value;
            }
      
            // The lock is a property of the holder, so changing it marks the work unsaved and
            // notifies GlobalChange.
            LocalChange.Saved = false;
            GlobalChange.ChangeValue(MyMovie, "LockRatio");
        }

        protected override void OnResize(EventArgs e)
        {
            // Rendering stays off while the layout manager moves the inputs into InnerBounds and
            // the base resize runs.
            Rendering = false;
            LM.Arrange(InnerBounds);
            base.OnResize(e);
            Rendering = true;
        }


    }
}
