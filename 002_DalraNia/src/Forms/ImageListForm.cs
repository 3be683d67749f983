/*
 * Edits a copy of an image list against a library and hands the edited copy back through
 * FinalList. The Browse button opens the shared ImageChooserForm on the same library and appends
 * the ids it returns when it closes with OK. Create keeps one instance until disposal and, on
 * reuse, SetList swaps in the new library and a fresh copy of the list.
 */
using System;
using ZalneMex.Render;
using ZalneMex.Languages;
using ZalneMex.Utilities;
using ZalneMex.Controls;

namespace DalraNia.Forms
{
  class ImageListForm : ZalneMex.Render.RenderForm
  {
    public ZalneMex.CustomValues.ImageList MyImageList;
    public static ImageListForm Create(DalraNia.Animation.Library NewLibrary, ZalneMex.CustomValues.ImageList NewImageList)
    {
      if (MyForm == null)
      {
        MyForm = new ImageListForm(NewLibrary, NewImageList);
        MyForm.Disposed += new EventHandler(MyForm_Disposed);
      }
      else
      {
        MyForm.SetList(NewLibrary, NewImageList);
        MyForm.LoadMax();
      }
      return MyForm;
    }

    private static void MyForm_Disposed(object sender, EventArgs e)
    {
      MyForm = null;
    }

    public void SetList(DalraNia.Animation.Library NewLibrary, ZalneMex.CustomValues.ImageList NewImageList)
    {
      MyChooser.Library = NewLibrary;
      // Duplicate makes the viewer work on a copy, so the caller's list stays as it was and the
      // caller takes the result from FinalList.
      MyChooser.ImageList = NewImageList.Duplicate();
    }

    private static ImageListForm MyForm;
    private ZalneMex.Controls.ScrollControl MyScroll = new ZalneMex.Controls.ScrollControl();
    private DalraNia.Controls.ImageListViewer MyChooser = new DalraNia.Controls.ImageListViewer();

    public ImageListForm(DalraNia.Animation.Library NewLibrary, ZalneMex.CustomValues.ImageList NewImageList)
      : base(false, false)
    {
      Text = ZalneMex.Languages.Lang.Get("ImageList");
      this.Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("ImageSequence");
      Controls.Add(MyScroll);
      MyScroll.Control = MyChooser;

      MyChooser.Library = NewLibrary;
      MyChooser.ImageList = NewImageList.Duplicate();

      this.AddDialogButton(ZalneMex.Controls.DialogButtonTypes.AutoOK);
      this.AddDefaultDialogButton(ZalneMex.Controls.DialogButtonTypes.Browse);
      this.SetInnerSize(new System.Drawing.Size(300, 300));
      this.CenterParent();
      this.LoadMax(true);

      ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
      // Unhooks the static interface size event on disposal so it no longer reaches this form.
      this.Disposed += new EventHandler(ImageListForm_Disposed);
    }

    private void ImageListForm_Disposed(object sender, EventArgs e)
    {
      ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
    }

    private void Art_OnInterfaceSizeChanged()
    {
      OnResize(null);
    }

    public override void OnDialogButton(string Id)
    {
      // Create may return a chooser instance already in use, which it first points at this
      // library; the chooser is then shown modally over this form.
      ImageChooserForm Form = ImageChooserForm.Create(MyChooser.Library);
      ZalneMex.Render.DialogResult RetVal = Form.ShowDialog(this);
      if (RetVal == ZalneMex.Render.DialogResult.OK)
      {
        // Any result other than OK adds nothing to the list.
        MyChooser.Add(Form.Values);
      }
    }

    public ZalneMex.CustomValues.ImageList FinalList
    {
      get
      {
        return MyChooser.ImageList;
      }
    }

    protected override void OnResize(EventArgs e)
    {
      Rendering = false;
      MyScroll.Bounds = InnerBounds;
      Rendering = true;
      base.OnResize(e);
    }
  }
}
