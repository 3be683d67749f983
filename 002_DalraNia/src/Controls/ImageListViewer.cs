/*
 * Shows an image list as rows in a nested list control, one row per entry, each linked to the
 * library item with the same name. Users reorder or delete entries through a popup menu, by
 * dragging one row onto another, or with the Delete key. Every edit follows the same path: change
 * the list, report it through GlobalChange, rebuild all rows with Reload, then Refresh. Rows are
 * only built while a library is assigned. Reload also unhooks the drag handlers of the old rows
 * before it discards them.
 */
using System;
using System.Collections.Generic;

namespace DalraNia.Controls
{
    internal class ImageListViewer:ZalneMex.Controls.Nest
    {
        /// <summary>
        /// Used to look up each list name as a library item. While it is null, Reload builds no
        /// rows at all.
        /// </summary>
        Animation.Library MyLibrary;
        ZalneMex.CustomValues.ImageList MyImageList = new ZalneMex.CustomValues.ImageList();
        ZalneMex.Controls.PopupMenu MyMenu = new ZalneMex.Controls.PopupMenu();
        /// <summary>
        /// Position of the row whose menu was last opened, or that the Delete key targeted.
        /// ShowMenu and ProcessCmdKey set it and OnMenuPress reads it; it is -1 until the first of
        /// these.
        /// </summary>
        int CurrentIndex = -1;

        public ImageListViewer()
        {
            // Order matters here: ShowMenu toggles items 0–3 by position, so these four must stay
            // first and in this order. The second string is the id that OnMenuPress switches on.
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~MoveToStart", "MoveToStart", ZalneMex.Utilities.ImageManager.Get("Top"), OnMenuPress));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~MoveUp", "MoveUp", ZalneMex.Utilities.ImageManager.Get("Up"), OnMenuPress));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~MoveDown", "MoveDown", ZalneMex.Utilities.ImageManager.Get("Down"), OnMenuPress));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~MoveToEnd", "MoveToEnd", ZalneMex.Utilities.ImageManager.Get("Bottom"), OnMenuPress));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~Reverse", "Reverse", ZalneMex.Utilities.ImageManager.Get("FlipV"), OnMenuPress));
            MyMenu.AddItem(new ZalneMex.Menus.RenderMenuItem("~Delete", "Delete", ZalneMex.Utilities.ImageManager.Get("Delete"), OnMenuPress));
            OnRightClick += ImageListViewer_OnRightClick;
            OnMenu += ImageListViewer_OnMenu;
        }

        /// <summary>
        /// Applies the chosen edit to the entry at CurrentIndex (Reverse ignores the index). It
        /// then reports the change through GlobalChange, using the menu id as the change name, and
        /// rebuilds the rows.
        /// </summary>
        private void OnMenuPress(object Sender, string NewId)
        {
            switch (NewId)
            {
                case "Reverse":
                    ImageList.Reverse();
                    break;
                case "Delete":
                    ImageList.Remove(CurrentIndex);
                    break;
                case "MoveToStart":
                    ImageList.MoveToTop(CurrentIndex);
                    break;
                case "MoveToEnd":
                    ImageList.MoveToEnd(CurrentIndex);
                    break;
                case "MoveUp":
                    ImageList.MoveUp(CurrentIndex);
                    break;
                case "MoveDown":
                    ImageList.MoveDown(CurrentIndex);
                    break;
            }
            ZalneMex.GlobalChange.ChangeValue(ImageList, NewId);
            Reload();
            Refresh();
        }

        private void ImageListViewer_OnMenu(ZalneMex.Controls.NestItem Item)
        {
            // The menu event carries no pointer position, so the popup opens at a fixed offset
            // (14,16) from the item.
            ShowMenu(Item, 14, 16);
        }

        private void ImageListViewer_OnRightClick(ZalneMex.Controls.NestItem Item, int X, int Y)
        {
            ShowMenu(Item, X, Y);
        }

        /// <summary>
        /// Hides moves that cannot apply. With 3 entries, row 2 shows MoveToStart and MoveUp but
        /// not MoveDown or MoveToEnd; row 0 gets the reverse. Reverse and Delete always show.
        /// </summary>
        private void ShowMenu(ZalneMex.Controls.NestItem Item, int X, int Y)
        {
            CurrentIndex = FindIndex(Item);
            MyMenu[0].Visible = CurrentIndex>0;
            MyMenu[1].Visible = CurrentIndex > 0;
            MyMenu[2].Visible = CurrentIndex < ImageList.Count - 1;
            MyMenu[3].Visible = CurrentIndex < ImageList.Count - 1;
            Controls.HostControl.ShowPopup(MyMenu, Item, new System.Drawing.Point(X, Y));
        }

        public Animation.Library Library
        {
            get { return MyLibrary; }
            set 
            {
                // Rows are rebuilt only when the reference changes, so assigning the same library
                // again costs nothing.
                if (MyLibrary!=value)
                {
                    MyLibrary = value;
                    Reload();
                    Refresh();
                }
            }
        }

        public ZalneMex.CustomValues.ImageList ImageList
        {
            get { return MyImageList; }
            set 
            { 
                // Unlike Library, this always rebuilds, even for the same instance, so assigning
                // the list again after editing it refreshes the rows.
                MyImageList = value;
                Reload();
                Refresh();
            }
        }

        public void Add(string NewImage)
        {
            // The new entry goes to the end with a null second argument, and then the whole row
            // set is rebuilt.
            MyImageList.Value.Add(new ZalneMex.CustomValues.ImageListItem(NewImage, null));
            Reload();
            Refresh();
        }

        /// <summary>
        /// Rebuilds once after all names are appended, rather than once per name.
        /// </summary>
        public void Add(List<string> NewImage)
        {
            for (int loop=0;loop<NewImage.Count;loop++)
            { 
                MyImageList.Value.Add(new ZalneMex.CustomValues.ImageListItem(NewImage[loop], null));
            }
            Reload();
            Refresh();
        }

        /// <summary>
        /// Holds every row that Reload subscribed drag handlers on, so ClearDrag can unsubscribe
        /// them before those rows are thrown away.
        /// </summary>
        List<ZalneMex.Controls.NestItem> DragItems = new List<ZalneMex.Controls.NestItem>();

        void ClearDrag()
        {
            for (int loop = 0; loop < DragItems.Count; loop++)
            {
                DragItems[loop].DragEnter -= NI_DragEnter;
                DragItems[loop].DragDrop -= NI_DragDrop;
                DragItems[loop].DragLeave -= NI_DragLeave;
            }
            DragItems.Clear();

        }
        /// <summary>
        /// Rebuilds the rows from scratch. It unhooks the old drag handlers and empties the
        /// control. It then creates one draggable, droppable row per entry, using the entry name as
        /// id and text and the library item found under that name as Object.
        /// </summary>
        void Reload()
        {
            ClearDrag();
            Clear();
            if (MyLibrary != null)
            {
                ZalneMex.Controls.NestItem NI;
                Animation.ILibraryItem It;
                string TmpName = null;
                for (int loop = 0; loop < MyImageList.Count; loop++)
                {
                    TmpName = MyImageList[loop].Name;
                    It = MyLibrary[TmpName];
                    NI = new ZalneMex.Controls.NestItem(null, new ZalneMex.Languages.LangText(TmpName));
                    NI.Id = TmpName;
                    NI.Object = It;
                    NI.AllowDrag = true;
                    NI.AllowDrop = true;
                    NI.DragEnter += NI_DragEnter;
                    NI.DragDrop += NI_DragDrop;
                    NI.DragLeave += NI_DragLeave;
                    NI.Menu = true;
                    // NI is a NestItem, so this call resolves to the inherited overload, not to
                    // this class's string or list Add.
                    Add(NI);
                    DragItems.Add(NI);
                }
            }
        }


        /// <summary>
        /// When a row is focused, the Delete key removes that row's entry, reports it as a "Delete"
        /// change and consumes the key. Any other key goes to the base class.
        /// </summary>
        public override bool ProcessCmdKey(ZalneMex.Menus.ShortcutKey keyData)
        {
            if (ZalneMex.Tools.ActiveControl is ZalneMex.Controls.NestItem && keyData.IsDelete)
            {
                CurrentIndex = FindIndex((ZalneMex.Controls.NestItem)ZalneMex.Tools.ActiveControl);
                ImageList.Remove(CurrentIndex);
                ZalneMex.GlobalChange.ChangeValue(ImageList, "Delete");
                Reload();
                Refresh();
                return true;
            }
            return base.ProcessCmdKey(keyData);
        }


        /// <summary>
        /// Clears the drop highlight that NI_DragEnter set.
        /// </summary>
        void NI_DragLeave(object sender)
        {
            ((ZalneMex.Controls.NestItem)sender).ShowDrop = false;
        }


        /// <summary>
        /// Handles a row dropped onto another row. The data under the first format must be a
        /// NamedObject wrapping a library item, and its Spare is the dragged row. The entry moves
        /// from the dragged row's index to the target's. After the rebuild the moved item is
        /// selected again, because the old rows no longer exist.
        /// </summary>
        void NI_DragDrop(object sender, ZalneMex.Render.RenderDragEvent drgevent)
        {
            ((ZalneMex.Controls.NestItem)sender).ShowDrop = false;
            string[] Formats = drgevent.GetFormats();
            object od = drgevent.GetData(Formats[0]);
            object o = null;
            if (od is ZalneMex.CustomValues.NamedObject)
                o = ((ZalneMex.CustomValues.NamedObject)od).Object;
            if (o is Animation.ILibraryItem)
            {
                int Index = FindIndex((ZalneMex.Controls.NestItem)sender);
                int From = FindIndex((ZalneMex.Controls.NestItem)((ZalneMex.CustomValues.NamedObject)od).Spare);
                ImageList.Move(From, Index);
                ZalneMex.GlobalChange.ChangeValue(ImageList, "Move");
                Reload();
                Refresh();
                Select(o, false);
                OnResize();
            }
        }

        /// <summary>
        /// Accepts only the payload that NI_DragDrop can move, and highlights the target row as a
        /// drop spot. Any other data leaves the effect unchanged.
        /// </summary>
        void NI_DragEnter(object sender, ZalneMex.Render.RenderDragEvent drgevent)
        {
            string[] Formats = drgevent.GetFormats();
            object od = drgevent.GetData(Formats[0]);
            object o = null;
            if (od is ZalneMex.CustomValues.NamedObject)
                o = ((ZalneMex.CustomValues.NamedObject)od).Object;
            if (o is Animation.ILibraryItem)
            {
                drgevent.Effect = ZalneMex.Render.DragDropEffects.Move;
                ((ZalneMex.Controls.NestItem)sender).ShowDrop = true;
            }
        }

    }
}
