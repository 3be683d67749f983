/*
 * Shows a scrollable list of a scene holder's scenes in a reusable single-instance dialog. The
 * edited list is read back through SceneList or FinalList, which both return the viewer's current
 * list. Dialog buttons routed to OnDialogButton append a new scene that has one layer and a unique
 * localized name.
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
using DalraNia.AudioVideo;
using DalraNia.Animation;
using DalraNia.Controls;

namespace DalraNia.Forms {
 class SceneListForm : RenderForm {
  /// <summary>
  /// Shared instance reused by Create; SetList swaps in a new holder and list instead of building
  /// another form.
  /// </summary>
  static SceneListForm MyForm;

  ISceneHolder MyMovie;

  public static SceneListForm Create(ISceneHolder NewMovie, SceneList NewList) {
   if (MyForm == null) {
    MyForm = new SceneListForm(NewMovie, NewList);
    MyForm.Disposed+=MyForm_Disposed;
   } else {
    MyForm.SetList(NewMovie, NewList);
    MyForm.LoadMax();
   }
   return MyForm;
  }

  static void MyForm_Disposed(object sender, EventArgs e) {
   MyForm = null;
  }

  public void SetList(ISceneHolder NewMovie, SceneList NewList) {
   MyMovie = NewMovie;
   MyChooser.SceneList = NewList;
  }

  ScrollControl MyScroll = new ScrollControl();
  SceneListViewer MyChooser = new SceneListViewer();
  public SceneListForm(ISceneHolder NewMovie, SceneList NewList)
    : base(false, false)
  {
   MyMovie = NewMovie;
   Text = Lang.Get("Scenes");
   Icon = ImageManager.GetIconFromImage("Scene");

   CenterParent();
   MyChooser.SceneList = NewList;
   MyChooser.OnShow += MyChooser_OnShow;

   Controls.Add(MyScroll);
   MyScroll.Control = MyChooser;

   AddDefaultDialogButton(DialogButtonTypes.Cancel);
   AddDialogButton(DialogButtonTypes.AutoOK);
   AddDialogButton(DialogButtonTypes.ShowList);
   SetInnerSize(new Size(300, 300));
   LoadMax(true);
   Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
   this.Disposed += delegate { Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged; };
  }

  void MyChooser_OnShow(NestItem Item) {
   // Scrolls the viewer so the shown item's bounds become visible; the cast throws if the item is
   // not a RenderControl.
   MyScroll.ShowBox(((RenderControl)Item).Bounds);
  }

  void Art_OnInterfaceSizeChanged() {
   SetInnerSize(new Size(300, 300));
  }

  public SceneList SceneList {
   get {
    return MyChooser.SceneList;
   }
  }

  public override void OnDialogButton(string Id) {
   // The button Id is not inspected. The loop finds the smallest index n from 1 upward for which
   // no scene is named the localized word plus n. With Scene1 and Scene3 present it stops at 2,
   // giving Scene2.
   int index = 0;
   bool exists;
   string value = Lang.Get("Scene");
   do {
    exists = false;
    index++;
    for (int i=0; i<MyChooser.SceneList.Count; i++) {
     if (MyChooser.SceneList[i].Name==value+index) {
      exists=true; break;
     }
    }
   } while (exists);
   // The scene is bound to the current holder and gets one layer before the viewer adds it.
   Scene NewScene = new Scene(MyMovie);
   NewScene.Name = value+index;
   NewScene.AddLayer();

   MyChooser.Add(NewScene);
  }

  public SceneList FinalList {
   get {
    return MyChooser.SceneList;
   }
  }

  protected override void OnResize(EventArgs e) {
   Rendering = false;
   // The scroll container fills the whole inner area, and the viewer scrolls inside it.
   MyScroll.Bounds = InnerBounds;
   base.OnResize(e);
   Rendering = true;
  }
 }
}
