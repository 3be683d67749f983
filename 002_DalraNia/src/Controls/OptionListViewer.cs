/*
 * Lists the items of an option list as nest rows that can be renamed, reordered, reversed or
 * deleted through a popup menu, shortcut keys or drag and drop. Every edit changes the OptionList
 * first, and then Reload discards all rows and builds them again from the list. Structural edits
 * are announced through GlobalChange. The same channel is listened to so that only one item keeps
 * the selection tick. Rows appear only while a Library is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DalraNia.Animation;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Controls {
    internal class OptionListViewer : Nest {

        public OptionListViewer() {
            MyOptionList = new OptionList();
            MyMenu = new PopupMenu();
            CurrentIndex = -1;
            // Menu positions are fixed: 0 Rename, 1 MoveToStart, 2 MoveUp, 3 MoveDown, 4
            // MoveToEnd, 5 Reverse, 6 Delete. ShowMenu relies on these indices when it hides
            // moves.
            MyMenu.AddItem(new RenderMenuItem("~Rename", "Rename", ImageManager.Get("InputText"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R)));
            MyMenu.AddItem(new RenderMenuItem("~MoveToStart", "MoveToStart", ImageManager.Get("Top"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~MoveUp", "MoveUp", ImageManager.Get("Up"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~MoveDown", "MoveDown", ImageManager.Get("Down"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~MoveToEnd", "MoveToEnd", ImageManager.Get("Bottom"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Reverse", "Reverse", ImageManager.Get("FlipV"), new VObjectString(OnMenuPress)));
            MyMenu.AddItem(new RenderMenuItem("~Delete", "Delete", ImageManager.Get("Delete"), new VObjectString(OnMenuPress), new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back)));
            OnRightClick += OptionListViewer_OnRightClick;
            OnMenu += OptionListViewer_OnMenu;
            GlobalChange.OnValueChanged += GlobalChange_OnValueChanged;
        }

        private OptionList MyOptionList;
        private PopupMenu MyMenu;
        /// <summary>
        /// Holds the index of the row the menu was last opened on, or -1 before that. Menu commands
        /// act on this index.
        /// </summary>
        private int CurrentIndex;
        /// <summary>
        /// Tracks the rows whose drag handlers are attached, so the handlers can be detached before
        /// the rows are rebuilt.
        /// </summary>
        private List<NestItem> DragItems = new List<NestItem>();
        private NestItem CurrentNestItem;
        private Library MyLibrary;

        private void GlobalChange_OnValueChanged(object Value1, string Value2) {
            if (Value1 is OptionListItem) {
                OptionListItem N = (OptionListItem)Value1;
                // Only a newly selected item that has a row here is handled. It gets the tick, and
                // every other item is unselected and loses its tick; for example, selecting the
                // second of three clears the first and the third.
                if (N.OptionSelected) {
                    NestItem NI = FindObject(N);
                    if (NI != null) {
                        NI.Addition = Additions.ActiveTick;
                        for (int i1 = 0; i1 < MyOptionList.Count; i1++) {
                            if (MyOptionList[i1] != N) {
                                MyOptionList[i1].OptionSelected = false;
                                NI = FindObject(MyOptionList[i1]);
                                if (NI != null) {
                                    NI.Addition = Additions.None;
                                }
                            }
                        }
                    }
                }
            }
        }

        public override bool ProcessCmdKey(ShortcutKey keyData) {
            if (keyData.IsRename) {
                // The focused row wins, and otherwise the row the menu was last shown for is used.
                if (Tools.ActiveControl is NestItem) { CurrentNestItem = (NestItem)Tools.ActiveControl; }
                if (CurrentNestItem != null) {
                    CurrentNestItem.StartRename();
                    return true;
                }
            }
            if (keyData.IsDelete) {
                if (Tools.ActiveControl is NestItem) { CurrentNestItem = (NestItem)Tools.ActiveControl; }
                if (CurrentNestItem != null) {
                    CurrentIndex = FindIndex(CurrentNestItem);
                    if (CurrentIndex > -1) {
                        OptionList.Remove(CurrentIndex);
                        Reload();
                        Refresh();
                        // The old index is passed on so the selection lands next to the deleted
                        // row.
                        SelectNearest(CurrentIndex);
                        return true;
                    }
                }
            }
            return base.ProcessCmdKey(keyData);
        }

        private void OnMenuPress(object Sender, string NewId) {
            switch (NewId) {
                // Rename edits the row in place, so it returns without a broadcast or rebuild.
                // With no row known, it breaks and falls through to them.
                case "Rename":
                    if (CurrentNestItem == null) { break; }
                    CurrentNestItem.StartRename();
                    return;
                case "Reverse":
                    OptionList.Reverse();
                    break;
                case "Delete":
                    OptionList.Remove(CurrentIndex);
                    SelectNearest(CurrentIndex);
                    break;
                case "MoveToStart":
                    OptionList.MoveToTop(CurrentIndex);
                    break;
                case "MoveToEnd":
                    OptionList.MoveToEnd(CurrentIndex);
                    break;
                case "MoveUp":
                    OptionList.MoveUp(CurrentIndex);
                    break;
                case "MoveDown":
                    OptionList.MoveDown(CurrentIndex);
                    break;
            }
            // Every other command announces the changed list with the command id as the change
            // name, and then rebuilds the rows.
            GlobalChange.ChangeValue(OptionList, NewId);
            Reload();
            Refresh();
        }

        private void OptionListViewer_OnMenu(NestItem Item) {
            // A menu opened from the keyboard appears at a fixed offset from the row.
            ShowMenu(Item, 14, 16);
        }

        private void OptionListViewer_OnRightClick(NestItem Item, int X, int Y) {
            ShowMenu(Item, X, Y);
        }

        private void ShowMenu(NestItem Item, int X, int Y) {
            CurrentNestItem = Item;
            CurrentIndex = FindIndex(Item);
            // Moves toward the start are hidden on the first row and moves toward the end on the
            // last. With three rows, index 0 hides items 1 and 2, and index 2 hides items 3 and 4.
            MyMenu[1].Visible = (CurrentIndex > 0);
            MyMenu[2].Visible = (CurrentIndex > 0);
            MyMenu[3].Visible = (CurrentIndex < OptionList.Count - 1);
            MyMenu[4].Visible = (CurrentIndex < OptionList.Count - 1);
            Controls.HostControl.ShowPopup(MyMenu, Item, new Point(X, Y));
        }

        public Library Library {
            get { return MyLibrary; }
            set {
                // Rows are rebuilt only when the library changes. A null library leaves the view
                // empty after Reload.
                if (MyLibrary != value) {
                    MyLibrary = value;
                    Reload();
                    Refresh();
                }
            }
        }

        public OptionList OptionList {
            get { return MyOptionList; }
            set {
                // Any assignment rebuilds the rows, even if the same list is assigned again.
                MyOptionList = value;
                Reload();
                Refresh();
            }
        }

        public OptionListItem Add(string NewText) {
            // The new item has no id and goes at the end of the list.
            OptionListItem Var = new OptionListItem(NewText, null);
            MyOptionList.Value.Add(Var);
            Reload();
            Refresh();
            return Var;
        }

        private void ClearDrag() {
            // Handlers are removed before the rows are cleared, so discarded rows no longer call
            // back into this viewer.
            for (int i1 = 0; i1 < DragItems.Count; i1++) {
                DragItems[i1].DragEnter -= NI_DragEnter;
                DragItems[i1].DragDrop -= NI_DragDrop;
                DragItems[i1].DragLeave -= NI_DragLeave;
            }
            DragItems.Clear();
        }

        private void Reload() {
			ClearDrag();
			Clear();
            if(MyLibrary != null) {
                for(int i1 = 0; i1 < MyOptionList.Count; i1++) {
                    OptionListItem Var = MyOptionList[i1];
                    NestItem NI = new NestItem(null, new LangText(Var.OptionText));
                    NI.Id = Var.OptionId;
                    // The row keeps its item as Object, which FindObject and Select match on after
                    // every rebuild.
                    NI.Object = Var;
                    NI.AllowDrag = true;
                    NI.AllowDrop = true;
                    NI.AllowedKeyTypes = KeyControlTypes.Basic | KeyControlTypes.YesNo | KeyControlTypes.Move;
                    if(Var.OptionSelected) { NI.Addition = Additions.ActiveTick; }
                    NI.DragEnter += new VObjectDrag(NI_DragEnter);
                    NI.DragDrop += new VObjectDrag(NI_DragDrop);
                    NI.DragLeave += new VObject(NI_DragLeave);
                    NI.Menu = true;
                    NI.RenameAdjust = -(Art.NestItemHeight * 2) + 2;
                    Add(NI);
                    DragItems.Add(NI);
                }
            }
        }

        private void NI_DragLeave(object sender) {
            ((NestItem)sender).ShowDrop = false;
        }

        private void NI_DragDrop(object sender, RenderDragEvent drgevent) {
            ((NestItem)sender).ShowDrop = false;
            string[] frm = drgevent.GetFormats();
            // Only the first offered data format is read. The payload must be a NamedObject whose
            // Object is an option item and whose Spare is the source row.
            object Ob = drgevent.GetData(frm[0]);
            object Ob2 = null;
            if(Ob is NamedObject) { Ob2 = ((NamedObject)Ob).Object; }
            if(Ob2 is OptionListItem) {
                int destNum = FindIndex((NestItem)sender), sourceNum = FindIndex((NestItem)((NamedObject)Ob).Spare);
                // The item moves from the source row's index to the target row's index. Afterwards
                // it is reselected by item, because the rebuild replaced every row.
                OptionList.Move(sourceNum, destNum);
                GlobalChange.ChangeValue(OptionList, "Move");
                Reload();
                Refresh();
                Select(Ob2, false);
                OnResize();
            }
        }

        private void NI_DragEnter(object sender, RenderDragEvent drgevent) {
            string[] frm = drgevent.GetFormats();
            object Ob = drgevent.GetData(frm[0]);
            object Ob2 = null;
            if(Ob is NamedObject) { Ob2 = ((NamedObject)Ob).Object; }
            // Only option-item payloads are accepted, as moves, and they mark the row as a drop
            // target. DragLeave and DragDrop clear the mark.
            if(Ob2 is OptionListItem) {
                drgevent.Effect = DragDropEffects.Move;
                ((NestItem)sender).ShowDrop = true;
            }
        }

    }

}
