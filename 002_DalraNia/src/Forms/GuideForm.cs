/*
 * Runs one reusable dialog that edits four guide settings of a scene holder: show, snap, lock and
 * colour. Create builds the form once and, while it lives, hands later scene holders to the same
 * instance through the Movie setter, which copies their values into the inputs. Each input's
 * change handler writes its value straight back to the held scene holder and clears
 * LocalChange.Saved, so edits apply without waiting for OK. The form height comes from the layout
 * manager and is recomputed when the shared interface size changes.
 */
using System;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.Languages;

namespace DalraNia.Forms
{
  class GuideForm : RenderForm
  {
    private DalraNia.Animation.ISceneHolder MyMovie;
    /// <summary>
    /// Shared instance returned by Create; it is set back to null on disposal so the next Create
    /// builds a fresh form instead of reusing a disposed one.
    /// </summary>
    private static GuideForm MyForm;
    public static GuideForm Create(DalraNia.Animation.ISceneHolder NewMovie)
    {
      if (MyForm == null)
      {
        MyForm = new GuideForm(NewMovie);
        MyForm.Disposed += new EventHandler(MyForm_Disposed);
      }
      else
      {
        // Reuse path: the setter refreshes all four inputs from the new scene holder, then LoadMax
        // is called without the true argument the constructor passes.
        MyForm.Movie = NewMovie;
        MyForm.LoadMax();
      }
      return MyForm;
    }

    private static void MyForm_Disposed(object sender, EventArgs e)
    {
      MyForm = null;
    }

    private PropertyBoolean MyShowGuide = new PropertyBoolean();
    private PropertyBoolean MySnapToGuide = new PropertyBoolean();
    private PropertyBoolean MyLockGuide = new PropertyBoolean();
    private PropertyColor MyGuideColor = new PropertyColor();

    private LayoutManager LM = new LayoutManager();

    public DalraNia.Animation.ISceneHolder Movie
    {
      get
      {
        return MyMovie;
      }
      set
      {
        MyMovie = value;
        MyShowGuide.Value = value.ShowGuide;
        MySnapToGuide.Value = value.SnapToGuide;
        MyLockGuide.Value = value.LockGuide;
        MyGuideColor.Value = value.GuideColor;
      }
    }


    public GuideForm(DalraNia.Animation.ISceneHolder NewMovie)
      : base(false, false)
    {
      this.Icon = ZalneMex.Utilities.ImageManager.GetIconFromImage("Guides");
      MyMovie = NewMovie;
      Text = ZalneMex.Languages.Lang.Get("Guides");
      CenterParent();

      Controls.Add(MyShowGuide);
      LM.AddInput(MyShowGuide);
      MyShowGuide.Name = new LangText("~ShowGuide");
      MyShowGuide.Help = new LangText("~ShowGuideHelp");
      MyShowGuide.Value = NewMovie.ShowGuide;
      MyShowGuide.OnChanged += new ZalneMex.VObject(MyShowGuide_OnChanged);


      Controls.Add(MySnapToGuide);
      LM.AddInput(MySnapToGuide);
      MySnapToGuide.Name = new LangText("~SnapToGuide");
      MySnapToGuide.Help = new LangText("~SnapToGuideHelp");
      MySnapToGuide.Value = NewMovie.SnapToGuide;
      MySnapToGuide.OnChanged += new ZalneMex.VObject(MySnapToGuide_OnChanged);

      Controls.Add(MyLockGuide);
      LM.AddInput(MyLockGuide);
      MyLockGuide.Name = new LangText("~LockGuide");
      MyLockGuide.Help = new LangText("~LockGuideHelp");
      MyLockGuide.Value = NewMovie.LockGuide;
      MyLockGuide.OnChanged += new ZalneMex.VObject(MyLockGuide_OnChanged);

      Controls.Add(MyGuideColor);
      LM.AddInput(MyGuideColor);
      MyGuideColor.Name = new LangText("~GuideColor");
      MyGuideColor.Help = new LangText("~GuideColorHelp");
      MyGuideColor.Value = NewMovie.GuideColor;
      MyGuideColor.OnChanged += new ZalneMex.VObject(MyGuideColor_OnChanged);

      this.AddDefaultDialogButton(DialogButtonTypes.OK);
      // Width is fixed at 300 and the layout manager gives the height needed at that width, so the
      // form grows with the number and size of its inputs.
      SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));
      LoadMax(true);
      ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
      // Removing the handler on disposal stops the static event from keeping this form reachable
      // and calling into it afterwards; a new delegate on the same method compares equal, so it
      // matches the one added above.
      this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged); };
    }

    private void Art_OnInterfaceSizeChanged()
    {
      this.SetInnerSize(new System.Drawing.Size(300, LM.GetFormHeight(300)));
    }



    private void MyGuideColor_OnChanged(object Value)
    {
      // Only the colour and visibility handlers broadcast through GlobalChange under "Guide"; the
      // snap and lock handlers just update the scene holder and the saved flag.
      MyMovie.GuideColor = MyGuideColor.Value;
      LocalChange.Saved = false;
      ZalneMex.GlobalChange.ChangeValue(MyMovie, "Guide");
    }

    private void MySnapToGuide_OnChanged(object Value)
    {
      MyMovie.SnapToGuide = MySnapToGuide.Value;
      LocalChange.Saved = false;
    }

    private void MyLockGuide_OnChanged(object Value)
    {
      MyMovie.LockGuide = MyLockGuide.Value;
      LocalChange.Saved = false;
    }

    private void MyShowGuide_OnChanged(object Value)
    {
      MyMovie.ShowGuide = MyShowGuide.Value;
      LocalChange.Saved = false;
      ZalneMex.GlobalChange.ChangeValue(MyMovie, "Guide");
    }

    protected override void OnResize(EventArgs e)
    {
      // Rendering is off while the inputs are moved and the base resize runs, and switched back on
      // afterwards.
      Rendering = false;
      LM.Arrange(InnerBounds);
      base.OnResize(e);
      Rendering = true;
    }

  }
}
