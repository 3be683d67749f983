/*
 * Shows the layers of a vector drawing as a renamable, draggable list with the topmost layer
 * first, and edits the drawing's layer order through a popup menu, keyboard shortcuts and drag and
 * drop. Reload builds one list item per layer in reverse data order, so list position p maps to
 * data index Data.Count - 1 - p, which ShowMenu, RunMenuId and NI_DragDrop all compute. Each edit
 * records an undo step in LocalChange.DrawingUndo before changing Data, then rebuilds the items
 * with Refresh and raises OnStyle with the affected layer. Index is shared state: ShowMenu sets it
 * and OnMenuPress reads it, so a popup command acts on the layer the menu was last opened for.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DalraNia.Controls
{
    class DrawingLayers : ZalneMex.Controls.Nest
    {
        /// <summary>
        /// Routes focus and click to the same selection handler, and fills MyMenu in a fixed order:
        /// ShowMenu toggles items by position, so BringToFront, MoveForward, MoveBackward and
        /// SendToBack must stay at positions 0 to 3. The second argument of each item is the
        /// command id that OnMenuPress switches on.
        /// </summary>
        public DrawingLayers()
        {
            OnFocusItem += new ZalneMex.Controls.VNestItem(DrawingLayers_OnSelect);
            OnClickItem += new ZalneMex.Controls.VNestItem(DrawingLayers_OnSelect);
            OnMenu += new ZalneMex.Controls.VNestItem(DrawingLayers_OnMenu);
            OnRightClick += new ZalneMex.Controls.VNestItemXY(DrawingLayers_OnRightClick);
            OnRenamed += new ZalneMex.Controls.StringNestItemString(DrawingLayers_OnRenamed);
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~BringToFront",
                "BringToFront", ZalneMex.Utilities.ImageManager.Get("Top"), new ZalneMex.VObjectString(OnMenuPress)));
            // Ctrl+Plus and Ctrl+Minus step a layer one place up or down in the stack.
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~MoveForward",
                "MoveForward", ZalneMex.Utilities.ImageManager.Get("Up"),
                new ZalneMex.VObjectString(OnMenuPress),
                new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.Control,
                    ZalneMex.Render.Keys.Oemplus)));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~MoveBackward",
                "MoveBackward", ZalneMex.Utilities.ImageManager.Get("Down"),
                new ZalneMex.VObjectString(OnMenuPress),
                new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.Control,
                    ZalneMex.Render.Keys.OemMinus)));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~SendToBack",
                "SendToBack", ZalneMex.Utilities.ImageManager.Get("Bottom"), new ZalneMex.VObjectString(OnMenuPress)));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~Duplicate",
                "Duplicate", ZalneMex.Utilities.ImageManager.Get("Copy"), new ZalneMex.VObjectString(OnMenuPress),
                new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.Control,
                    ZalneMex.Render.Keys.D)));
            // Rename answers both F2 and Ctrl+R.
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~Rename", "Rename",
                ZalneMex.Utilities.ImageManager.Get("InputText"),
                new ZalneMex.VObjectString(OnMenuPress), new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.F2),
                new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.Control,
                    ZalneMex.Render.Keys.R)));
            // Delete answers both the Delete and Backspace keys.
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~Delete", "Delete",
                ZalneMex.Utilities.ImageManager.Get("Delete"),
                new ZalneMex.VObjectString(OnMenuPress), new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.Delete),
                new ZalneMex.Menus.ShortcutKey(ZalneMex.Render.Keys.Back)));
        }
        
        /// <summary>
        /// One popup menu is reused for every item; ShowMenu resets which of its entries are
        /// visible each time it opens.
        /// </summary>
        private ZalneMex.Controls.PopupMenu MyMenu = new ZalneMex.Controls.PopupMenu();
        /// <summary>
        /// Data index, not list position, of the layer the menu was last opened for; -1 until
        /// ShowMenu or RunMenuId first sets it.
        /// </summary>
        private int Index = -1;
        private List<ZalneMex.Controls.NestItem> DragItems = new List<ZalneMex.Controls.NestItem>();
        /// <summary>
        /// Item the menu was last opened for, used by the Rename command to start inline editing.
        /// </summary>
        private ZalneMex.Controls.NestItem CurrentNestItem;

        #region Events

        /// <summary>
        /// Raised with the layer that became active and its name after a selection, rename, delete,
        /// duplicate or move; raised with (null, null) when a delete leaves no layers.
        /// </summary>
        public event ZalneMex.VObjectString OnStyle;

        /// <summary>
        /// Cleans a typed name and applies it to the layer; the returned string is the name the
        /// item keeps, which is the old text whenever the value is empty, cleans down to nothing,
        /// or is rejected by Data.RenameItem. Only the first 50 characters of the input are
        /// scanned, and file-name-unsafe characters are dropped rather than replaced, so "a/b:c"
        /// becomes "abc".
        /// </summary>
        string DrawingLayers_OnRenamed(ZalneMex.Controls.NestItem Item, string Value)
        {
            if (String.IsNullOrEmpty(Value)) return Item.Text;
            string NewName = "";
            char[] Bad = new char[] {'\\','/',':','*','?','"','<','>','|'};
            char C; bool Remove = false;
            for (int i = 0; i < Value.Length && i < 50; i++)
            {
                C = Value[i]; Remove = false;
                for (int j = 0; j < Bad.Length; j++)
                    if (Value[i] == Bad[j]) { Remove = true; break; }
                if (!Remove) NewName += C;
            }
            if (String.IsNullOrEmpty(NewName))
                return Item.Text;

            // The undo step and the Saved flag are touched only after Data accepts the rename; the
            // undo records the item's current text as the old name.
            if (Data.RenameItem(Item.Text, NewName))
            {
                Item.Id = NewName;
                LocalChange.DrawingUndo.RenameItem(Data, Item.Text, NewName);
                LocalChange.Saved = false;
                if (OnStyle != null) OnStyle.Invoke(Item.Object, NewName);
                return NewName;
            }
            return Item.Text;
        }

        void DrawingLayers_OnRightClick(ZalneMex.Controls.NestItem Item, int X, int Y)
        {
            ShowMenu(Item, X, Y);
        }

        void DrawingLayers_OnMenu(ZalneMex.Controls.NestItem Item)
        {
            // A menu opened from the keyboard has no mouse position, so it is shown at a fixed
            // offset from the item.
            ShowMenu(Item, 14, 16);
        }

        void ShowMenu(ZalneMex.Controls.NestItem Item, int X, int Y)
        {
            // FindIndexFromText gives the list position; flipping it gives the data index, e.g.
            // with 5 layers the top list item (position 0) is data index 4.
            Index = FindIndexFromText(Item.Text.Value);
            Index = Data.Count - 1 - Index;
            CurrentNestItem = Item;
            // Upward moves are hidden for the topmost layer and downward moves for the bottom one,
            // so a drawing with a single layer shows neither.
            MyMenu[0].Visible = Index < Data.Count - 1;
            MyMenu[1].Visible = Index < Data.Count - 1;
            MyMenu[2].Visible = Index > 0;
            MyMenu[3].Visible = Index > 0;
            Controls.HostControl.ShowPopup(MyMenu, Item, new System.Drawing.Point(X, Y));
        }

        /// <summary>
        /// Executes a popup command against the layer at Index as set by ShowMenu; CurrentNestItem
        /// is used only for Rename.
        /// </summary>
        void OnMenuPress(object Sender, string NewId)
        {
            // for some reason the index is sometimes out of range
            if (Index < 0 || Index >= Data.Count)
                ZalneMex.Tools.Track("Temp Exception Drawing Layers " + NewId + " " + MyData.Count + " " + Index);
            // Any failure inside the switch is rethrown as a new Exception whose message carries
            // Index, Data.Count and the command id; the original exception is not attached.
            try
            {
                switch (NewId)
                {
                    case "Delete":
                        if (Index < Data.Count)
                        {
                            // The undo step is recorded before removal, while Data[Index] still
                            // refers to the layer being deleted.
                            LocalChange.DrawingUndo.RemoveItem(Data, Index, Data[Index]);
                            Data.Remove(Index);
                            Refresh();
                            if (OnStyle != null)
                            {
                                if (Data.Count == 0)
                                    OnStyle(null, null);
                                else
                                {
                                    // After a delete the layer just below becomes active, clamped
                                    // to the bottom: deleting index 0 of three layers leaves Index
                                    // -1, reset to 0, which is the former index 1.
                                    Index--;
                                    if (Index < 0) Index = 0;
                                    OnStyle(Data[Index], Data[Index].Name);
                                }
                            }
                        }
                        break;
                    case "Duplicate":
                        // The copy gets a fresh name from Data.FindName and is appended at the
                        // end, making it the topmost layer; the undo position Data.Count - 1 is
                        // read after the Add so it points at the copy.
                        DalraNia.VectorDrawing.DrawingLayer N = Data[Index].Duplicate();
                        N.Name = Data.FindName(N.IsClosed);
                        N.Refresh();
                        Data.Add(N);
                        LocalChange.DrawingUndo.AddItem(Data, Data.Count - 1, N);
                        Refresh();
                        if (OnStyle != null) OnStyle(N, N.Name);
                        break;
                    case "Rename":
                        if (CurrentNestItem != null) CurrentNestItem.StartRename();
                        break;
                    case "MoveBackward":
                        if (Index > 0)
                        {
                            DalraNia.VectorDrawing.DrawingLayer L = Data[Index];
                            // Each move records its undo step with source and target indexes
                            // before the layer is removed and reinserted.
                            LocalChange.DrawingUndo.MoveItem(Data, Index, Index - 1, L); Data.Remove(Index);
                            Data.Add(Index - 1, L);
                            Refresh();
                            if (OnStyle != null) OnStyle(L, L.Name);
                        }
                        break;
                    case "MoveForward":
                        if (Index < Data.Count - 1)
                        {
                            DalraNia.VectorDrawing.DrawingLayer L = Data[Index];
                            LocalChange.DrawingUndo.MoveItem(Data, Index, Index + 1, L); Data.Remove(Index);
                            Data.Add(Index + 1, L);
                            Refresh();
                            if (OnStyle != null) OnStyle(L, L.Name);
                        }
                        break;
                    case "SendToBack":
                        if (Index > 0)
                        {
                            DalraNia.VectorDrawing.DrawingLayer L = Data[Index];
                            // SendToBack reinserts at index 0, the bottom of the stack and the
                            // last item in the list.
                            LocalChange.DrawingUndo.MoveItem(Data, Index, 0, L); Data.Remove(Index);
                            Data.Add(0, L);
                            Refresh();
                            if (OnStyle != null) OnStyle(L, L.Name);
                        }
                        break;
                    case "BringToFront":
                        if (Index < Data.Count - 1)
                        {
                            DalraNia.VectorDrawing.DrawingLayer L = Data[Index];
                            // The target Data.Count - 1 is read before the Remove; after removal
                            // Data.Count equals that value, so Add(Data.Count, L) appends. With 4
                            // layers and Index 1: undo target 3, Count drops to 3, the layer is
                            // inserted at 3.
                            LocalChange.DrawingUndo.MoveItem(Data, Index, Data.Count - 1, L); Data.Remove(Index);
                            Data.Add(Data.Count, L);
                            Refresh();
                            if (OnStyle != null) OnStyle(L, L.Name);
                        }
                        break;
                }
            }
            catch
            {
                throw new Exception("Drawing Layers error? " + Index + " " + Data.Count + " " + NewId);
            }
        }

        /// <summary>
        /// Focus and click both make the item's layer active by passing its Object and text through
        /// OnStyle.
        /// </summary>
        void DrawingLayers_OnSelect(ZalneMex.Controls.NestItem Item)
        {
            if (OnStyle != null) OnStyle(Item.Object, Item.Text);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Data with the drawing's layer collection; setting it does not rebuild the
        /// items, so Refresh must follow for the list to show the new drawing.
        /// </summary>
        public new  DalraNia.VectorDrawing.DrawingData Data
        {
            get { return MyData; }
            set
            {
                if (MyData != value)
                {
                    MyData = value;
                }
            }
        }
        DalraNia.VectorDrawing.DrawingData MyData;

        #endregion

        /// <summary>
        /// Rebuilds all items from Data and then lays them out; the edit handlers here call it
        /// after changing Data instead of updating items in place.
        /// </summary>
        public override void Refresh()
        {
            Reload(); Arrange();
        }

        private void ClearDrag()
        {
            for (int i = 0; i < DragItems.Count; i++)
            {
                DragItems[i].DragEnter -= new ZalneMex.VObjectDrag(NI_DragEnter);
                DragItems[i].DragDrop -= new ZalneMex.VObjectDrag(NI_DragDrop);
                DragItems[i].DragLeave -= new ZalneMex.VObject(NI_DragLeave);
            }
            DragItems.Clear();
        }

        /// <summary>
        /// Iterates from the last data index down to 0 so the topmost layer becomes the first item;
        /// each item holds its layer in Object, which selection and drag and drop read back. A null
        /// Data leaves the list empty.
        /// </summary>
        private void Reload()
        {
            ClearDrag();
            Clear();
            if (Data == null) return;
            ZalneMex.Controls.NestItem NI = null;
            DalraNia.VectorDrawing.DrawingLayer L;
            for (int i = Data.Count - 1; i >= 0; i--)
            {
                L = Data[i];
                NI = new ZalneMex.Controls.NestItem((string)null, new ZalneMex.Languages.LangText(L.Name));
                NI.Menu = true;
                NI.RenameAdjust = -32;
                NI.AllowedKeyTypes = ZalneMex.Controls.KeyControlTypes.Text | ZalneMex.Controls.KeyControlTypes.SymbolsNoSpace;

                // Every item is both a drag source and a drop target, so layers are reordered by
                // dropping one item onto another.
                NI.AllowDrop = true;
                NI.AllowDrag = true;
                NI.DragEnter += new ZalneMex.VObjectDrag(NI_DragEnter);
                NI.DragDrop += new ZalneMex.VObjectDrag(NI_DragDrop);
                NI.DragLeave += new ZalneMex.VObject(NI_DragLeave);
                NI.Object = L;
                Add(NI);
            }
        }

        /// <summary>
        /// Clears the drop highlight set by NI_DragEnter when the pointer leaves without dropping.
        /// </summary>
        void NI_DragLeave(object sender)
        {
            ((ZalneMex.Controls.NestItem)sender).ShowDrop = false;
        }

        /// <summary>
        /// Moves the dragged layer so it lands directly below the target layer in data order, that
        /// is, just under the target in the list.
        /// </summary>
        void NI_DragDrop(object sender, ZalneMex.Render.RenderDragEvent drgevent)
        {
            ((ZalneMex.Controls.NestItem)sender).ShowDrop = false;
            string[] A = drgevent.GetFormats();
            var O = drgevent.GetData(A[0]);
            object Obj = null;
            if (O is ZalneMex.CustomValues.NamedObject) Obj = ((ZalneMex.CustomValues.NamedObject)O).Object;
            if (Obj is DalraNia.VectorDrawing.DrawingLayer)
            {
                DalraNia.VectorDrawing.DrawingLayer S = ((DalraNia.VectorDrawing.DrawingLayer)Obj);
                int Start = 0;
                // Start stays 0 if the dragged layer is not found in Data.
                for (int i = 0; i < Data.Count; i++) if (Data[i] == S) { Start = i; break; }
                int End = Data.Count - 1 - FindIndexFromText(((ZalneMex.Controls.NestItem)sender).Text.Value);

                if (Start != End)
                {
                    // Shifting End for downward drags makes End - 1 the slot under the target
                    // after removal. With layers 0-4: dragging 3 onto 1 gives End 2, the layer
                    // goes to index 1 and the old layer 1 moves to 2; dragging 1 onto 3 inserts at
                    // 2, beneath the old layer 3.
                    if (End < Start) End++;

                    LocalChange.DrawingUndo.MoveItem(Data, Start, End - 1, S);
                    Data.Remove(Start);
                    Data.Add(End - 1, S);
                    
                    Refresh();
                    // Selection is restored by object because Refresh recreated every item.
                    Select(Obj, false);
                    if (OnStyle != null) OnStyle(S, S.Name);
                }
                // Runs for any layer drop, including a drop that leaves the order unchanged.
                OnResize();
            }
        }

        /// <summary>
        /// Accepts only payloads whose first format holds a NamedObject wrapping a DrawingLayer;
        /// for other data the effect is left unchanged and no highlight is shown.
        /// </summary>
        void NI_DragEnter(object sender, ZalneMex.Render.RenderDragEvent drgevent)
        {
            string[] A = drgevent.GetFormats();
            var O = drgevent.GetData(A[0]);
            object Obj = null;
            if (O is ZalneMex.CustomValues.NamedObject) Obj = ((ZalneMex.CustomValues.NamedObject)O).Object;
            if (Obj is DalraNia.VectorDrawing.DrawingLayer)
            {
                drgevent.Effect = ZalneMex.Render.DragDropEffects.Move;
                ((ZalneMex.Controls.NestItem)sender).ShowDrop = true;
            }
        }

        /// <summary>
        /// Handles menu ids arriving through the base control for Delete, Duplicate and Rename,
        /// computing Index from the given item rather than relying on ShowMenu; move commands are
        /// not handled here. Base processing runs afterwards and its result is returned.
        /// </summary>
        public override bool RunMenuId(ZalneMex.Controls.NestItem Item, string Value)
        {
            Index = FindIndexFromText(Item.Text.Value);
            Index = Data.Count - 1 - Index;
            switch (Value)
            {
                case "Delete":
                    if (Index < Data.Count)
                    {
                        LocalChange.DrawingUndo.RemoveItem(Data, Index, Data[Index]);
                        Data.Remove(Index);
                        Refresh();
                        if (OnStyle != null)
                        {
                            if (Data.Count == 0)
                                OnStyle(null, null);
                            else
                            {
                                Index--;
                                if (Index < 0) Index = 0;
                                OnStyle(Data[Index], Data[Index].Name);
                            }
                        }
                    }
                    break;
                case "Duplicate":
                    DalraNia.VectorDrawing.DrawingLayer N = Data[Index].Duplicate();
                    N.Name = Data.FindName(N.IsClosed);
                    N.Refresh();
                    Data.Add(N);
                    LocalChange.DrawingUndo.AddItem(Data, Data.Count - 1, N);
                    Refresh();
                    if (OnStyle != null) OnStyle(N, N.Name);
                    break;
                case "Rename":
                    if (Item != null) Item.StartRename();
                    break;
            }
            return base.RunMenuId(Item, Value);
        }
    }
}
