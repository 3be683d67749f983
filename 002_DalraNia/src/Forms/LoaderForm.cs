/*
 * Edits a loader's properties on the left and draws a live preview of it on the right over the
 * movie's background colour. The property editor sits in a scroll area 260 wide; the preview fills
 * the rest of the inner bounds past a gap and is repainted when the loader raises OnChanged or the
 * form resizes. Create keeps one instance until disposal, and SetLoader moves the change
 * subscription and the background brush to a new loader and colour. The custom choice callback
 * offers the property editor the names of the movie library's bitmap items.
 */
using System;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using System.Windows.Forms;
using ZalneMex.Languages;
using ZalneMex.CustomValues;

namespace DalraNia.Forms
{
  class LoaderForm : RenderForm
  {
    private DalraNia.Animation.Loader MyLoader;
    private DalraNia.Animation.Movie MyMovie;
    private static LoaderForm MyForm;
    public static LoaderForm Create(DalraNia.Animation.Movie NewMovie, DalraNia.Animation.Loader NewLoader, System.Drawing.Color NewMovieBackColor)
    {
      if (MyForm == null)
      {
        MyForm = new LoaderForm(NewMovie, NewLoader, NewMovieBackColor);
        MyForm.Disposed += new EventHandler(MyForm_Disposed);
      }
      else
      {
        MyForm.SetLoader(NewMovie, NewLoader, NewMovieBackColor);
        MyForm.LoadMax();
      }
      return MyForm;
    }

    private static void MyForm_Disposed(object sender, EventArgs e)
    {
      MyForm = null;
    }

    public void SetLoader(DalraNia.Animation.Movie NewMovie, DalraNia.Animation.Loader NewLoader, System.Drawing.Color NewMovieBackColor)
    {
      MyMovie = NewMovie;
      // Detach from the old loader before replacing it so its later changes no longer invalidate
      // this form.
      MyLoader.OnChanged -= new ZalneMex.VObject(MyLoader_OnChanged);
      MyLoader = NewLoader;
      MyLoader.OnChanged += new ZalneMex.VObject(MyLoader_OnChanged);
      MyMovieBackColor = NewMovieBackColor;
      // The form creates this brush itself, so the old one is disposed before a brush for the new
      // colour replaces it.
      MyMovieBackBrush.Dispose();
      MyMovieBackBrush = new RenderBrush(NewMovieBackColor);
      MyProperties.SetObject(MyLoader, null);
    }

    PropertyEditor MyProperties = new PropertyEditor();

    public LoaderForm(DalraNia.Animation.Movie NewMovie, DalraNia.Animation.Loader NewLoader, System.Drawing.Color NewMovieBackColor)
      : base(true, false)
    {
      MyMovie = NewMovie;
      MyLoader = NewLoader;
      MyMovieBackColor = NewMovieBackColor;
      MyMovieBackBrush = new RenderBrush(NewMovieBackColor);
      MyLoader.OnChanged += new ZalneMex.VObject(MyLoader_OnChanged);
      this.Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("Loader");
      MyProperties.OnCustomChoice += new ZalneMex.StringArrayString(MyProperties_OnCustomChoice);
      CenterParent();

      Text = ZalneMex.Languages.Lang.Get("Loader");
      ZalneMex.DalreTo.OnLanguageChanged += new ZalneMex.VEmpty(DalreTo_OnLanguageChanged);

      this.AddDefaultDialogButton(DialogButtonTypes.OK);
      this.AddDialogButton(DialogButtonTypes.Cancel);
      MyScroll.Bars = ZalneMex.Controls.ScrollControlBars.Both;
      Controls.Add(MyScroll);
      MyScroll.Control = MyProperties;

      MyProperties.SetObject(MyLoader, null);

      SetInnerSize(new System.Drawing.Size(534, 430));
      MinimumSize = new System.Drawing.Size(400, 300);
      LoadMax(true);
      ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
      this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged); };
    }

    /// <summary>
    /// Starting values only; the constructor replaces both with the colour it is given.
    /// </summary>
    RenderBrush MyMovieBackBrush = RenderBrush.White;
    System.Drawing.Color MyMovieBackColor = ZalneMex.RenderColors.White;
    string[] MyProperties_OnCustomChoice(string Value1)
    {
      DalraNia.Animation.Library Library = MyMovie.Library;
      List<string> Items = new List<string>();
      // Library[Scan] yields a name and Library[name] the item for it; only names whose item is a
      // BitmapItem are kept.
      for ( int Scan = 0; Scan < Library.Count; Scan++ )
      {
        if (Library[Library[Scan]] is DalraNia.Animation.BitmapItem)
        {
          Items.Add(Library[Scan]);
        }
      }
      // Slot 0 is left null and the names fill from slot 1, so two bitmaps give an array of three:
      // null, first name, second name.
      string[] ReturnValue = new string[1 + Items.Count];
      for ( int Scan = 0; Scan < Items.Count; Scan++ )
      {
        ReturnValue[Scan + 1] = Items[Scan];
      }
      return ReturnValue;
    }

    private void Art_OnInterfaceSizeChanged()
    {
      OnResize(null);
    }


    public DalraNia.Animation.Loader Loader
    {
      get
      {
        return MyLoader;
      }
      set
      {
        MyLoader = value;
        MyProperties.SetObject(value, null);
        Invalidate();
      }
    }

    void MyLoader_OnChanged(object Value)
    {
      Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    private void DalreTo_OnLanguageChanged()
    {
      Text = ZalneMex.Languages.Lang.Get("Loader");
    }

    ZalneMex.Controls.ScrollControl MyScroll = new ZalneMex.Controls.ScrollControl();
    protected override void OnResize(EventArgs e)
    {
      // The scroll area keeps a fixed width of 260 and OnRender places the preview from the same
      // figure, so the two must change together.
      MyScroll.Bounds = new System.Drawing.Rectangle(InnerBounds.Left, InnerBounds.Top, 260, InnerBounds.Height );
      base.OnResize(e);
      // Invalidate so the preview is redrawn at its new size.
      Invalidate();
    }

    protected override void OnRender(RenderEvent e)
    {
      base.OnRender(e);

      // With InnerBounds at Left 0 and Width 534 and a gap of g, the preview starts at 260 + g and
      // is 274 - g wide, over the full inner height.
      System.Drawing.Rectangle MovieBounds = new System.Drawing.Rectangle(InnerBounds.Left + 260 + ZalneMex.Utilities.Art.Gap, InnerBounds.Top, InnerBounds.Width - 260 - ZalneMex.Utilities.Art.Gap, InnerBounds.Height);
      e.Graphics.FillFlatRectangle(MyMovieBackBrush, MovieBounds);
      e.Graphics.DrawRectangle(ZalneMex.Utilities.ArtColors.ControlDarkPen, MovieBounds);

      RenderPath ShadowPath = new RenderPath();
      ShadowPath.AddLine(MovieBounds.Left, MovieBounds.Top, MovieBounds.Right, MovieBounds.Top);
      // With the closing edge back to the top-left corner, these lines outline an L-shaped band
      // ShadowOffset thick along the inside of the top and left edges.
      ShadowPath.AddLine(MovieBounds.Right, MovieBounds.Top + ZalneMex.Utilities.Art.ShadowOffset, MovieBounds.Left + ZalneMex.Utilities.Art.ShadowOffset, MovieBounds.Top + ZalneMex.Utilities.Art.ShadowOffset);
      ShadowPath.AddLine(MovieBounds.Left + ZalneMex.Utilities.Art.ShadowOffset, MovieBounds.Bottom, MovieBounds.Left, MovieBounds.Bottom);
      e.Graphics.FillPath(ZalneMex.Utilities.ArtColors.ShadowBrush, ShadowPath);

      // Saving the state lets RestoreState undo the clip set next, so it does not reach later
      // drawing.
      e.Graphics.SaveState();
      e.Graphics.ClipRectangle(MovieBounds, GraphicsClipTypes.Replace);
      // Inset by 5 on each side, so a 300 by 200 area leaves 290 by 190 for the loader itself.
      MovieBounds = new System.Drawing.Rectangle(MovieBounds.Left + 5, MovieBounds.Top + 5, MovieBounds.Width - 10, MovieBounds.Height - 10);

      MyLoader.Render(e.Graphics, MovieBounds, MyMovieBackColor, MyMovie.Library);
      
      e.Graphics.RestoreState();
    }
  }
}
