/*
 * Lets the user rescale a drawing by width and height percentages, optionally linked through the
 * scene holder's lock-ratio flag. The upper limit of both inputs comes from how many times the
 * drawing's bounding box fits into the scene, so small drawings are offered larger scales. While
 * the ratio is locked, the two change handlers keep the values in proportion, each detaching the
 * other's handler while it writes. A single static instance is reused by Create and reset through
 * SetMovie.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalneMex;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Utilities;
using DalraNia.Animation;
using DalraNia.VectorDrawing;

namespace DalraNia.Forms {
 class ResizeDrawingForm: RenderForm {
  static ResizeDrawingForm MyForm;

  ISceneHolder MyMovie;

  public static ResizeDrawingForm Create(ISceneHolder NewMovie, DrawingData NewImage) {
   if (MyForm == null) {
    MyForm = new ResizeDrawingForm(NewMovie, NewImage);
    MyForm.Disposed+=MyForm_Disposed;
   } else {
    MyForm.SetMovie(NewMovie, NewImage);
    MyForm.LoadMax();
   }
   return MyForm;
  }

  static void MyForm_Disposed(object sender, EventArgs e) {
   MyForm = null;
  }

  public void SetMovie(ISceneHolder NewMovie, DrawingData NewImage) {
   MyMovie = NewMovie;

   Rectangle bounds = NewImage.GetBounds();

   // Fit factor is the smaller whole-number quotient of scene size over drawing size, with each
   // drawing dimension raised to at least 1 to avoid dividing by zero. Example: scene 800×600 and
   // drawing 100×200 give min(8, 3) = 3, raised to 4, so both inputs allow up to 400%.
   int max = Math.Min(NewMovie.Width/Math.Max(1, bounds.Width), NewMovie.Height/Math.Max(1, bounds.Height));
   if (max<4) max=4;
   if (max>20) max=20;
   MyWidth.Max = max*100;
   // Both fields go back to 100%, dropping values left from the previous use of this instance.
   MyWidth.Value = new Percent(100);
   MyHeight.Max = max*100;
   MyHeight.Value = new Percent(100);

   MyLockRatio.Value = NewMovie.LockRatio;
  }

  PropertyBoolean MyLockRatio = new PropertyBoolean();
  PropertyInteger MyWidth = new PropertyInteger();
  PropertyInteger MyHeight = new PropertyInteger();
  LayoutManager LM = new LayoutManager();
  public ResizeDrawingForm(ISceneHolder NewMovie, DrawingData NewImage)
    : base(false, false)
  {
   MyMovie = NewMovie;
   Text = Lang.Get("Resize");
   Icon = ImageManager.GetIconFromImage("ResizeDrawing");

   Rectangle bounds = NewImage.GetBounds();

   // Same fit factor as in SetMovie, with only the lower bound of 4 applied here.
   int max = Math.Min(NewMovie.Width/Math.Max(1, bounds.Width), NewMovie.Height/Math.Max(1, bounds.Height));
   if (max<4) max=4;

   this.Controls.Add(MyWidth);
   LM.AddInput(MyWidth);
   MyWidth.Name = new LangText("~Width");
   MyWidth.Help = new LangText("~ImageWidthHelp");
   MyWidth.IsPercent = true;
   MyWidth.Min = 1;
   MyWidth.Max = max*100;
   MyWidth.Value = new Percent(100);
   MyWidth.OnChanged += MyWidth_OnChanged;

   Controls.Add(MyHeight);
   LM.AddInput(MyHeight);
   MyHeight.Name = new LangText("~Height");
   MyHeight.Help = new LangText("~ImageHeightHelp");
   MyHeight.IsPercent = true;
   MyHeight.Min = 1;
   MyHeight.Max = MyWidth.Max;
   MyHeight.Value = new Percent(100);
   MyHeight.OnChanged += MyHeight_OnChanged;

   this.Controls.Add(MyLockRatio);
   LM.AddInput(MyLockRatio);
   MyLockRatio.Name = new LangText("~LockRatio");
   MyLockRatio.Help = new LangText("~LockRatioHelp");
   MyLockRatio.Value = NewMovie.LockRatio;
   MyLockRatio.OnChanged += MyLockRatio_OnChanged;

   AddDefaultDialogButton(DialogButtonTypes.Cancel);
   AddDialogButton(DialogButtonTypes.OK);
   SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));
   CenterParent();
   LoadMax(true);
   Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
   this.Disposed += delegate { Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged; };
  }

  void Art_OnInterfaceSizeChanged() {
   SetInnerSize(new Size(300, LM.GetFormHeight(300)));
  }

  public int NewImageWidth {
   get {
    return (int)MyWidth.Value;
   }
  }

  public int NewImageHeight {
   get {
    return (int)MyHeight.Value;
   }
  }

  void MyWidth_OnChanged(object Value) {
   Rendering = false;
   if (MyLockRatio.Value) {
    // Maps the width's fraction of its maximum onto the height's range, rounding up. Both maxima
    // are equal here, so a width of 250 out of 400 gives ceil(400 × 0.625) = 250.
    int newvalue = (int)Math.Ceiling(MyHeight.Max*(MyWidth.Value/(float)MyWidth.Max));
    if (MyHeight.Value!=newvalue) {
     // The height handler is detached during the write so it does not recompute the width from
     // this height and fire this handler again.
     MyHeight.OnChanged -= MyHeight_OnChanged;
     MyHeight.Value = new Percent(newvalue);
     MyHeight.OnChanged += MyHeight_OnChanged;
    }
   }
   Rendering = true;
  }

  void MyHeight_OnChanged(object Value) {
   Rendering = false;
   if (MyLockRatio.Value) {
    int newvalue = (int)Math.Ceiling(MyWidth.Max*(MyHeight.Value/(float)MyHeight.Max));
    if (MyWidth.Value!=newvalue) {
     MyWidth.OnChanged -= MyWidth_OnChanged;
     MyWidth.Value = new Percent(newvalue);
     MyWidth.OnChanged += MyWidth_OnChanged;
    }
   }
   Rendering = true;
  }

  void MyLockRatio_OnChanged(object Value) {
   // Stores the flag on the scene holder, then runs the width handler so a newly locked ratio
   // pulls the height back to match the width. It then marks the document unsaved and broadcasts
   // the LockRatio change.
   MyMovie.LockRatio = MyLockRatio.Value;
   MyWidth_OnChanged(Value);
   LocalChange.Saved = false;
   GlobalChange.ChangeValue(MyMovie, "LockRatio");
  }

  protected override void OnResize(EventArgs e) {
   Rendering = false;
   LM.Arrange(InnerBounds);
   base.OnResize(e);
   Rendering = true;
  }
 }
}
