/*
 * Shows a library's images in a scrollable multi-select chooser and, when a dialog button is
 * pressed, returns the ids of the chosen items through Values. Create keeps one instance alive
 * until it is disposed and, on reuse, points it at the new library through SetList.
 */
using System;
using System.Collections.Generic;

namespace DalraNia.Forms
{
  class ImageChooserForm : ZalneMex.Render.RenderForm
  {
    public static ImageChooserForm Create(DalraNia.Animation.Library NewLibrary)
    {
      if (MyForm == null)
      {
        MyForm = new ImageChooserForm(NewLibrary);
        MyForm.Disposed += new EventHandler(MyForm_Disposed);
      }
      else
      {
        MyForm.SetList(NewLibrary);
        MyForm.LoadMax();
      }
      return MyForm;
    }

    private static void MyForm_Disposed(object sender, EventArgs e)
    {
      MyForm = null;
    }

    public void SetList(DalraNia.Animation.Library NewLibrary)
    {
      MyChooser.Library = NewLibrary;
      // Refresh after swapping the library so the chooser rebuilds its items from the new one.
      MyChooser.Refresh();
    }

    private static ImageChooserForm MyForm;
    private ZalneMex.Controls.ScrollControl MyScroll = new ZalneMex.Controls.ScrollControl();
    private DalraNia.Controls.LibraryChooser MyChooser = new DalraNia.Controls.LibraryChooser();
    /// <summary>
    /// Id from the previous select event, empty ones included; it is passed to ToggleChosen as the
    /// first id alongside the newly selected one.
    /// </summary>
    private string LastPressed;

    public ImageChooserForm(DalraNia.Animation.Library NewLibrary)
      : base(false, false)
    {
      Text = ZalneMex.Languages.Lang.Get("Add");
      this.Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("Image");
      Controls.Add(MyScroll);
      MyScroll.Control = MyChooser;

      MyChooser.AllowMulti = true;
      MyChooser.IsImage = true;

      MyChooser.Library = NewLibrary;
      MyChooser.Refresh();
      MyChooser.OnSelectItem += new ZalneMex.VString(MyChooser_OnSelect);

      this.AddDefaultDialogButton(ZalneMex.Controls.DialogButtonTypes.Select);
      this.AddDialogButton(ZalneMex.Controls.DialogButtonTypes.Cancel);
      this.SetInnerSize(new System.Drawing.Size(300, 300));
      this.CenterParent();
      this.LoadMax(true);

      ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
      this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged); };
    }

    private void Art_OnInterfaceSizeChanged()
    {
      // Passing null through OnResize refits the scroll area to the new inner bounds.
      OnResize(null);
    }


    private void MyChooser_OnSelect(string Value1)
    {
      // With the add key held, the previous and current ids go to ToggleChosen with true; with the
      // remove key held, with false; with neither key, or an empty id, nothing toggles, yet
      // LastPressed is still updated below.
      if (ZalneMex.Utilities.KeyboardInfo.IsAddPressed && !string.IsNullOrEmpty(Value1))
      {
        MyChooser.ToggleChosen(LastPressed, Value1, true);
      }
      else if (ZalneMex.Utilities.KeyboardInfo.IsRemovePressed && !string.IsNullOrEmpty(Value1))
      {
        MyChooser.ToggleChosen(LastPressed, Value1, false);
      }
      LastPressed = Value1;
    }


    public List<string> MyValues = new List<string>();

    public List<string> Values
    {
      get
      {
        return MyValues;
      }
    }

    public override void OnDialogButton(string Id)
    {
      DialogResult = ZalneMex.Render.DialogResult.OK;
      // Clearing first matters because the instance is reused: otherwise ids from an earlier use
      // would stay in Values. Ids are copied in the order GetChosen returns them.
      MyValues.Clear();
      List<ZalneMex.Controls.NestItem> NewList = MyChooser.GetChosen();
      for (int Scan = 0; Scan < NewList.Count; Scan++)
      {
        MyValues.Add(NewList[Scan].Id);
      }
      Close();
    }

    protected override void OnResize(EventArgs e)
    {
      Rendering = false;
      MyScroll.Bounds = InnerBounds;
      base.OnResize(e);
      Rendering = true;
    }
  }
}
