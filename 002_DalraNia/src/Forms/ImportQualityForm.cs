/*
 * Shows a one-field dialog for a drawing-quality percentage between 1 and 100, stored in the
 * persisted "DrawingQuality" software setting. Only one instance exists at a time. Create builds
 * it, or, if one is alive, gives it the new scene holder and calls LoadMax on it again. Disposal
 * clears the static reference, so the next Create builds a fresh form. The value is read through
 * NewQuality and saved only when the form closes with an OK result.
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
using DalraNia.Exporters;
using DalraNia.Controls;
using DalraNia.AudioVideo;
using DalraNia.Animation;

namespace DalraNia.Forms {
 class ImportQualityForm: RenderForm {
  /// <summary>
  /// Shared instance reused by Create and set back to null by MyForm_Disposed.
  /// </summary>
  static ImportQualityForm MyForm;

  ISceneHolder MyMovie;

  public static ImportQualityForm Create(ISceneHolder NewMovie) {
   if (MyForm == null) {
    MyForm = new ImportQualityForm(NewMovie);
    MyForm.Disposed+=MyForm_Disposed;
   } else {
    MyForm.SetMovie(NewMovie);
    MyForm.LoadMax();
   }
   return MyForm;
  }

  static void MyForm_Disposed(object sender, EventArgs e) {
   MyForm = null;
  }

  public void SetMovie(ISceneHolder NewMovie) {
   MyMovie = NewMovie;
  }

  PropertyPercent MyWidth = new PropertyPercent();
  LayoutManager LM = new LayoutManager();
  public ImportQualityForm(ISceneHolder NewMovie)
    : base(false, false)
  {
   MyMovie = NewMovie;
   Text = Lang.Get("Drawing");
   Icon = ImageManager.GetIconFromImage("Drawing");

   this.Controls.Add(MyWidth);
   LM.AddInput(MyWidth);
   MyWidth.Name = new LangText("~DrawingQuality");
   MyWidth.Help = new LangText("~DrawingQualityHelp");
   MyWidth.Value = new Percent(100);
   MyWidth.IsPercent = true;
   MyWidth.Min = 1;
   MyWidth.Max = 100;

   // Starts from the stored setting, or 50 when none is saved, replacing the 100 set just above.
   MyWidth.Value=new Percent(SoftwareSettings.GetInteger("DrawingQuality", 50));


   AddDefaultDialogButton(DialogButtonTypes.Close);
   AddDialogButton(DialogButtonTypes.OK);
   SetInnerSize(new Size(300, LM.GetFormHeight(300)));
   CenterParent();
   LoadMax(true);
   Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
   // Unhooks the interface-size handler on disposal so the event stops calling into this form.
   this.Disposed += delegate { Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged; };
  }

  void Art_OnInterfaceSizeChanged() {
   SetInnerSize(new Size(300, LM.GetFormHeight(300)));
  }

  public int NewQuality {
   get {
    return (int)MyWidth.Value;
   }
  }

  /// <summary>
  /// RenderForm closes the form with OK for both dialog buttons; the value is saved then.
  /// </summary>
  protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
   if (DialogResult == ZalneMex.Render.DialogResult.OK) {
    // Saved at once so the next opening of the dialog starts from this value.
    SoftwareSettings.SetInteger("DrawingQuality", (int)MyWidth.Value);
    SoftwareSettings.Save();
   }
   base.OnClosing(e);
  }

  protected override void OnResize(EventArgs e) {
   // Rendering is off while the layout manager places the input inside InnerBounds, and back on
   // after the base resize.
   Rendering = false;
   LM.Arrange(InnerBounds);
   base.OnResize(e);
   Rendering = true;
  }
 }
}
