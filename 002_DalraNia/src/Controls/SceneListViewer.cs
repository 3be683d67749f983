/*
 * Shows the scenes of a SceneList as a list of NestItems and lets the user reorder, duplicate,
 * rename and delete them through a popup menu, keyboard shortcuts and drag and drop. Each menu,
 * key or drag change follows the same path. The change is applied to the SceneList and recorded
 * with GlobalChange under an action name. Reload then rebuilds every item from the list, and the
 * chosen scene is selected again. The menu handler acts on the stored CurrentIndex, so ShowMenu
 * must run before it. Renames change only the list's temporary name for a scene and mark local
 * changes unsaved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ZalneMex;
using ZalneMex.Languages;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.Forms;
using ZalneMex.CustomValues;

using DalraNia;
using DalraNia.Animation;

namespace DalraNia.Controls
{
    internal class SceneListViewer : Nest
    {
        public SceneListViewer()
        {
            MySceneList = new SceneList();

            MyMenu = new PopupMenu();
            // The order of these items matters: ShowMenu hides entries 0 to 3 by index, so the
            // four move items must stay first.
            MyMenu.AddItem(new RenderMenuItem("~MoveToStart", "MoveToStart", ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new RenderMenuItem("~MoveUp", "MoveUp", ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new RenderMenuItem("~MoveDown", "MoveDown", ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new RenderMenuItem("~MoveToEnd", "MoveToEnd", ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new RenderMenuItem("~Duplicate", "Duplicate", ImageManager.Get("Copy"), OnMenuPress, new ShortcutKey(Keys.Control, Keys.D)));
            MyMenu.AddItem(new RenderMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), OnMenuPress, new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new RenderMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), OnMenuPress));

            // The base Nest raises these for a right click, for a menu request from the keyboard,
            // and when an inline rename is committed.
            base.OnRightClick += new VNestItemXY(SceneListViewer_OnRightClick);
            base.OnMenu += new VNestItem(SceneListViewer_OnMenu);
            base.OnRenamed += new StringNestItemString(SceneListViewer_OnRenamed);
        }

        private SceneList MySceneList;
        private PopupMenu MyMenu;
        /// <summary>
        /// CurrentNestItem and CurrentIndex are set by ShowMenu and read by OnMenuPress.
        /// CurrentIndex stays -1 until a menu is shown or a key is handled.
        /// </summary>
        private NestItem CurrentNestItem;
        private int CurrentIndex = -1;

        /// <summary>
        /// Returns the text the item should keep. Returning Item.Text rejects the rename.
        /// </summary>
        private string SceneListViewer_OnRenamed(NestItem Item, string Value)
        {
            if (string.IsNullOrEmpty(Value)) { return (string)Item.Text; }

            string v = "";
            char[] b = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

            char c;
            bool e = false;

            // Only the first 50 input characters are examined, and banned characters are dropped,
            // so "a/b:c" becomes "abc".
            for (int i = 0; i < Value.Length && i < 50; i++)
            {
                c = Value[i];
                e = false;
                for (int k = 0; k < b.Length; k++) { if (Value[i] == b[k]) { e = true; break; } }
                if (!e) { v += c; }
            }

            if (string.IsNullOrEmpty(v)) { return (string)Item.Text; }

            e = false;
            // The match is exact and case-sensitive. Any scene already named v, including the
            // renamed one, rejects the rename.
            for (int a = 0; a < MySceneList.Count; a++) { if (MySceneList[a].Name == v) { e = true; break; } }
            // Item.Id is updated along with the temporary name so it matches what Reload would
            // assign.
            if (!e) { MySceneList.SetTempName((Scene)Item.Object, v); Item.Id = v; LocalChange.Saved = false; return v; }

            return (string)Item.Text;
        }

        private void OnMenuPress(Object Sender, string NewId)
        {
            Scene s = null;
            int e;

            switch (NewId)
            {
                case "Duplicate":
                    // Rendering is switched off so the duplicate and its selection appear in one
                    // repaint.
                    Controls.HostControl.Rendering = false;
                    s = SceneList.Duplicate(CurrentIndex);
                    s.Chosen = true;
                    base.NewChoice(s);
                    Controls.HostControl.Rendering = true;
                    break;
                case "Delete":
                    SceneList.Remove(CurrentIndex);
                    break;

                case "MoveToStart": SceneList.MoveToTop(CurrentIndex); break;
                case "MoveToEnd": SceneList.MoveToEnd(CurrentIndex); break;
                case "MoveUp": SceneList.MoveUp(CurrentIndex); break;
                case "MoveDown": SceneList.MoveDown(CurrentIndex); break;

                case "Rename":
                    if (CurrentNestItem != null) { CurrentNestItem.StartRename(); }
                    break;
            }

            // Rename edits inline and is handled by OnRenamed, so only structural actions are
            // recorded and rebuilt here. NewId doubles as the change name given to GlobalChange.
            if (NewId != "Rename")
            {
                Controls.HostControl.Rendering = false;
                GlobalChange.ChangeValue(SceneList, NewId);
                Reload();
                this.Refresh();
                // After a duplicate, the copy is selected. Otherwise the first scene flagged
                // Chosen is selected again, because Reload discarded the old items.
                if (s != null)
                {
                    base.Select(s, true);
                }
                else
                {
                    for (e = 0; e < MySceneList.Count; e++)
                    {
                        if (MySceneList[e].Chosen) { base.SelectObject(MySceneList[e]); break; }
                    }
                }
                Controls.HostControl.Rendering = true;
            }
        }

        private void SceneListViewer_OnMenu(NestItem Item)
        {
            // The keyboard menu has no pointer position, so it opens at a fixed offset inside the
            // item.
            ShowMenu(Item, 14, 16);
        }

        private void SceneListViewer_OnRightClick(NestItem Item, int X, int Y)
        {
            ShowMenu(Item, X, Y);
        }

        private void ShowMenu(NestItem Item, int X, int Y)
        {
            CurrentNestItem = Item;
            CurrentIndex = FindIndex(Item);

            // The first scene can't move up and the last can't move down. For example, with 3
            // scenes and index 2, MoveDown and MoveToEnd are hidden.
            MyMenu[0].Visible = CurrentIndex > 0;
            MyMenu[1].Visible = CurrentIndex > 0;
            MyMenu[2].Visible = CurrentIndex < SceneList.Count - 1;
            MyMenu[3].Visible = CurrentIndex < SceneList.Count - 1;

            Controls.HostControl.ShowPopup(MyMenu, Item, new Point(X, Y));
        }

        public override bool ProcessCmdKey(ShortcutKey keyData)
        {
            // Shortcuts act only when a list item has focus. Other keys fall through to the base
            // handler.
            if (Tools.ActiveControl is NestItem)
            {
                if (keyData.IsRename) { ((NestItem)Tools.ActiveControl).StartRename(); return true; }
                if (keyData.IsDelete)
                {
                    CurrentIndex = FindIndex((NestItem)Tools.ActiveControl);
                    if (CurrentIndex > -1)
                    {
                        SceneList.Remove(CurrentIndex);
                        GlobalChange.ChangeValue((object)SceneList, "Delete");
                        Reload();
                        this.Refresh();
                        for (int i = 0; i < MySceneList.Count; i++)
                        {
                            if (MySceneList[i].Chosen) { base.SelectObject(MySceneList[i]); break; }
                        }
                    }
                    // Delete and Ctrl+D are consumed even when the item isn't found, so the base
                    // never sees them.
                    return true;
                }
                if (keyData == ShortcutKey.ControlD)
                {
                    CurrentIndex = FindIndex((NestItem)Tools.ActiveControl);
                    if (CurrentIndex > -1)
                    {
                        Scene s1 = SceneList.Duplicate(CurrentIndex);
                        s1.Chosen = true;
                        base.NewChoice(s1);
                        GlobalChange.ChangeValue((object)SceneList, "Duplicate");
                        Reload();
                        this.Refresh();
                        Select(s1, true);
                    }
                    return true;
                }
            }

            return base.ProcessCmdKey(keyData);
        }

        public SceneList SceneList
        {
            get { return MySceneList; }
            // Replacing the list rebuilds the items at once.
            set { MySceneList = value; Reload(); this.Refresh(); }
        }

        public void Add(Scene NewScene)
        {
            // The scene goes straight into the underlying collection, and no GlobalChange is
            // recorded for it.
            MySceneList.Value.Add(NewScene);
            Reload();
            this.Refresh();
            Select(NewScene, true);
        }

        /// <summary>
        /// Items whose drag handlers are attached, so ClearDrag can detach them before the items
        /// are discarded.
        /// </summary>
        private List<NestItem> DragItems = new List<NestItem>();

        private void ClearDrag()
        {
            for (int i = 0; i < DragItems.Count; i++)
            {
                DragItems[i].DragEnter -= NI_DragEnter;
                DragItems[i].DragDrop -= NI_DragDrop;
                DragItems[i].DragLeave -= NI_DragLeave;
            }
            DragItems.Clear();
        }

        private void Reload()
        {
            // The handlers are detached before Clear, so the dropped items hold no subscriptions
            // to this viewer.
            ClearDrag();

            this.Clear();

            NestItem b;
            string v = null;

            for (int i = 0; i < MySceneList.Count; i++)
            {
                // Items show the list's temporary name, so unsaved renames survive a rebuild.
                v = MySceneList.GetTempName(MySceneList[i]);
                b = new NestItem(null, new LangText(v));
                b.Id = v;
                b.Object = MySceneList[i];
                b.AllowDrag = true;
                b.AllowDrop = true;
                b.Menu = true;

                b.DragEnter += NI_DragEnter;
                b.DragDrop += NI_DragDrop;
                b.DragLeave += NI_DragLeave;

                b.RenameAdjust = 12;

                Add(b);
                DragItems.Add(b);
            }
        }

        private void NI_DragLeave(object sender)
        {
            ((NestItem)sender).ShowDrop = false;
        }

        private void NI_DragDrop(object sender, RenderDragEvent drgevent)
        {
            ((NestItem)sender).ShowDrop = false;

            // Only the first data format is read. A drop counts only when it is a NamedObject
            // wrapping a Scene.
            string[] formats = drgevent.GetFormats();
            object v = drgevent.GetData(formats[0]);

            object ov = null;
            if (v is NamedObject) { ov = ((NamedObject)v).Object; }
            if (ov is Scene)
            {
                int NewIndex = FindIndex((NestItem)sender);
                // Spare carries the dragged NestItem, which gives the source index. The item
                // dropped on gives the target index.
                int OldIndex = FindIndex((NestItem)((NamedObject)v).Spare);

                SceneList.Move(OldIndex, NewIndex);

                GlobalChange.ChangeValue(SceneList, "Move");
                Reload();
                this.Refresh();
                // Reload recreated the items, so the moved scene is found again by its object.
                Select(ov, false);
                this.OnResize();
            }
        }

        /// <summary>
        /// Only scene drags are accepted and highlighted. Anything else keeps the default effect
        /// and shows no drop marker.
        /// </summary>
        private void NI_DragEnter(object sender, RenderDragEvent drgevent)
        {
            string[] formats = drgevent.GetFormats();
            object v = drgevent.GetData(formats[0]);

            object ov = null;
            if (v is NamedObject) { ov = ((NamedObject)v).Object; }
            if (ov is Scene)
            {
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }
    }
}
