/*
 * Asks for a new pixel width and height for an image, starting from its current size, with an
 * option to keep the two in proportion. The inputs range from 1 up to the image's own width and
 * height; with the lock on, changing either one sets the other to the same fraction of its own
 * maximum. The lock flag is written to the scene holder immediately, while the chosen size is read
 * afterwards through NewImageWidth and NewImageHeight. Create reuses one instance until disposal,
 * and SetMovie resets ranges and values for a new image.
 */
using System;

namespace DalraNia.Forms
{
  class ResizeImageForm : ZalneMex.Render.RenderForm
  {
    public static ResizeImageForm Create(DalraNia.Animation.ISceneHolder NewMovie, ZalneMex.Render.RenderImage NewImage)
    {
      if (MyForm == null)
      {
        MyForm = new ResizeImageForm(NewMovie, NewImage);
        MyForm.Disposed += new EventHandler(MyForm_Disposed);
      }
      else
      {
        MyForm.SetMovie(NewMovie, NewImage);
        MyForm.LoadMax();
      }
      return MyForm;
    }

    private static void MyForm_Disposed(object sender, EventArgs e)
    {
      MyForm = null;
    }

    public void SetMovie(DalraNia.Animation.ISceneHolder NewMovie, ZalneMex.Render.RenderImage NewImage)
    {
      MyMovie = NewMovie;
      // Resets both inputs to the full size of the new image; Min stays at 1 as set in the
      // constructor.
      MyWidth.Max = NewImage.Width;
      MyWidth.Value = new ZalneMex.CustomValues.Percent(NewImage.Width);
      MyHeight.Max = NewImage.Height;
      MyHeight.Value = new ZalneMex.CustomValues.Percent(NewImage.Height);
      MyLockRatio.Value = NewMovie.LockRatio;

    }

    private DalraNia.Animation.ISceneHolder MyMovie;
    private static ResizeImageForm MyForm;
    private ZalneMex.Controls.PropertyBoolean MyLockRatio = new ZalneMex.Controls.PropertyBoolean();
    private ZalneMex.Controls.PropertyInteger MyWidth = new ZalneMex.Controls.PropertyInteger();
    private ZalneMex.Controls.PropertyInteger MyHeight = new ZalneMex.Controls.PropertyInteger();

    private ZalneMex.Utilities.LayoutManager LM = new ZalneMex.Utilities.LayoutManager();

    public ResizeImageForm(DalraNia.Animation.ISceneHolder NewMovie, ZalneMex.Render.RenderImage NewImage)
      : base(false, false)
    {
      MyMovie = NewMovie;

      Text = ZalneMex.Languages.Lang.Get("Resize");
      this.Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("ResizeImage");

      Controls.Add(MyWidth);
      LM.AddInput(MyWidth);
      MyWidth.Name = new ZalneMex.Languages.LangText("~Width");
      MyWidth.Help = new ZalneMex.Languages.LangText("~ImageWidthHelp");
      MyWidth.Value = new ZalneMex.CustomValues.Percent(100);
      MyWidth.Min = 1;
      MyWidth.Max = NewImage.Width;
      MyWidth.Value = new ZalneMex.CustomValues.Percent(NewImage.Width);
      MyWidth.OnChanged += new ZalneMex.VObject(MyWidth_OnChanged);

      Controls.Add(MyHeight);
      LM.AddInput(MyHeight);
      MyHeight.Name = new ZalneMex.Languages.LangText("~Height");
      MyHeight.Help = new ZalneMex.Languages.LangText("~ImageHeightHelp");
      MyHeight.Value = new ZalneMex.CustomValues.Percent(100);
      MyHeight.Min = 1;
      MyHeight.Max = NewImage.Height;
      MyHeight.Value = new ZalneMex.CustomValues.Percent(NewImage.Height);
      MyHeight.OnChanged += new ZalneMex.VObject(MyHeight_OnChanged);

      Controls.Add(MyLockRatio);
      LM.AddInput(MyLockRatio);
      MyLockRatio.Name = new ZalneMex.Languages.LangText("~LockRatio");
      MyLockRatio.Help = new ZalneMex.Languages.LangText("~LockRatioHelp");
      MyLockRatio.Value = NewMovie.LockRatio;
      MyLockRatio.OnChanged += new ZalneMex.VObject(MyLockRatio_OnChanged);

      this.AddDefaultDialogButton(ZalneMex.Controls.DialogButtonTypes.OK);
      this.AddDialogButton(ZalneMex.Controls.DialogButtonTypes.Cancel);
      this.SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));

      this.CenterParent();
      this.LoadMax(true);

      ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
      this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged); };
    }

    private void Art_OnInterfaceSizeChanged()
    {
      SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));
    }


    /// <summary>
    /// Read by the caller after the dialog closes to get the chosen size.
    /// </summary>
    public int NewImageWidth
    {
      get
      {
        return MyWidth.Value;
      }
    }

    public int NewImageHeight
    {
      get
      {
        return MyHeight.Value;
      }
    }

    private void MyWidth_OnChanged(object Value)
    {
      Rendering = false;
      if (MyLockRatio.Value)
      {
        // Height takes the same fraction of its maximum as width has of its own: for a 200 by 100
        // image, width 150 gives 100 * 0.75 = 75, and width 3 gives 1.5, rounded up to 2, so any
        // positive width yields a height of at least 1.
        int NewValue = (int)Math.Ceiling((double)(MyHeight.Max * ((float)MyWidth.Value / (float)MyWidth.Max)));
        if (MyHeight.Value != NewValue)
        {
          // The height handler is detached during this assignment so any change event it raises
          // does not run MyHeight_OnChanged, which would recompute the width from the rounded
          // height and feed back into this handler.
          MyHeight.OnChanged -= MyHeight_OnChanged;
          MyHeight.Value = new ZalneMex.CustomValues.Percent(NewValue);
          MyHeight.OnChanged += new ZalneMex.VObject(MyHeight_OnChanged);
        }
      }
      Rendering = true;
    }
    private void MyHeight_OnChanged(object Value)
    {
      Rendering = false;
      if (MyLockRatio.Value)
      {
        // Mirror of the width case: for a 200 by 100 image, height 40 gives width 200 * 0.4 = 80.
        int NewValue = (int)Math.Ceiling((double)(MyWidth.Max * ((float)MyHeight.Value / (float)MyHeight.Max)));
        if (MyWidth.Value != NewValue)
        {
          MyWidth.OnChanged -= MyWidth_OnChanged;
          MyWidth.Value = new ZalneMex.CustomValues.Percent(NewValue);
          MyWidth.OnChanged += new ZalneMex.VObject(MyWidth_OnChanged);
        }
      }
      Rendering = true;
    }

    private void MyLockRatio_OnChanged(object Value)
    {
      MyMovie.LockRatio = MyLockRatio.Value;

      // Reusing the width handler brings the height into proportion with the current width as soon
      // as the lock is turned on; with the lock off, that handler changes nothing.
      MyWidth_OnChanged(Value);
      LocalChange.Saved = false;
      ZalneMex.GlobalChange.ChangeValue(MyMovie, "LockRatio");
    }


    protected override void OnResize(EventArgs e)
    {
      Rendering = false;
      LM.Arrange(InnerBounds);
      base.OnResize(e);
      Rendering = true;
    }
  }
}
