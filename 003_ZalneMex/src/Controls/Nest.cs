/*
 * Shows a tree of NestItem controls as one scrolling list. Top-level items live in MyItems and
 * their children hang under each item, but every item, nested or not, is also added straight to
 * this control's Controls so it can be placed and drawn. Refresh and MeasureFolder lay the tree
 * out depth-first into pixel bounds, indenting by depth and hiding the children of closed items.
 * Item events pass through private handlers to the Nest's own events, and an open or close change
 * re-runs the layout before it is reported. Most other methods walk the tree depth-first to find,
 * focus, choose or unchoose items by reference, by Object or by text.
 */
using System;
using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Utilities;
using System.Windows.Forms;
using ZalneMex.Render;
using System.Drawing;
using ZalneMex.Languages;

namespace ZalneMex.Controls
{
    public class Nest :
        RenderControl,
        IScrollControl
    {
        /// <summary>
        /// Holds only the top-level items; deeper ones are reached through each item's indexer and
        /// Count.
        /// </summary>
        List<NestItem> MyItems = new List<NestItem>();
        /// <summary>
        /// Set by ToggleChosenFolder when the range ends inside a folder, so every level of the
        /// recursion and ToggleChosen itself stop; ToggleChosen resets it before each walk.
        /// </summary>
        private bool ToggleClosed = false;
        public event VNestItem OnShow;
        public event VNestItem OnFocusItem;
        public event VNestItem OnClickItem;
        public event VNestItem OnMenu;
        public event VNestItem OnOpenChanged;
        public event VNestItemXY OnRightClick;
        public event StringNestItemString OnRenamed;

        public Nest()
        {
            IsSolid = true;
            // A language change re-reads every item's text, and an interface size change redoes
            // the layout.
            DalreTo.OnLanguageChanged += new ZalneMex.VEmpty(DalreTo_OnLanguageChanged);
            Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
        }

        /// <summary>
        /// Sets Chosen to Choose on the leaves between the first item whose text equals Start or
        /// End and the next such item, in depth-first order. Either string can open the range; the
        /// opening item is inside it and the closing item is not. Example with flat items A(Start),
        /// B, C(End), D: A turns the flag on and is set, B is set, C turns it off and the walk
        /// returns, so C and D are untouched. Items with children are never set themselves, only
        /// walked.
        /// </summary>
        public void ToggleChosen(string Start, string End, bool Choose)
        {
            // True while the walk is inside the range; it is passed by reference into the folder
            // walk so the state carries across folder boundaries.
            bool MakeDecision = false;
            ToggleClosed = false;
            for (int i = 0; i < MyItems.Count; i++)
            {
                if ((string)MyItems[i].Text == Start || (string)MyItems[i].Text == End)
                {
                    MakeDecision = !MakeDecision;
                    // The second marker was reached at top level, so the range is closed and the
                    // walk stops.
                    if (MakeDecision == false)
                        return;
                }
                if (MyItems[i].Count > 0)
                {
                    ToggleChosenFolder(MyItems[i], Start, End, Choose, ref MakeDecision);
                    // A folder closed the range somewhere below, so nothing after it may be
                    // changed.
                    if (ToggleClosed)
                        return;
                }
                else
                {
                    if (MakeDecision)
                        MyItems[i].Chosen = Choose;
                }
            }
        }

        /// <summary>
        /// Recursive part of ToggleChosen. When it returns early because the range closed, the
        /// callers stop walking as well.
        /// </summary>
        private void ToggleChosenFolder(NestItem I, string Start, string End, bool Choose, ref bool Inside)
        {
            for (int i = 0; i < I.Count; i++)
            {
                if ((string)I[i].Text == Start || (string)I[i].Text == End)
                {
                    // Same toggle as in ToggleChosen; closing here also sets ToggleClosed so every
                    // caller above unwinds.
                    Inside = !Inside;
                    if (Inside == false)
                    {
                        ToggleClosed = true;
                        return;
                    }
                }
                if (I[i].Count > 0)
                {
                    ToggleChosenFolder(I[i], Start, End, Choose, ref Inside);
                    if (ToggleClosed)
                        return;
                }
                else
                {
                    // Only leaves inside the range change; a folder passes the flag on to its own
                    // children.
                    if (Inside)
                        I[i].Chosen = Choose;
                }
            }
        }

        void Art_OnInterfaceSizeChanged()
        {
            Refresh();
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            // Clicking the tree's background gives the control focus if it does not already have
            // it.
            if (!Focused)
                SelectAnyControl();
        }


        /// <summary>
        /// Re-reads every item's display text after a language switch, recursing through
        /// RefreshFolderItems, then repaints once.
        /// </summary>
        void DalreTo_OnLanguageChanged()
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                MyItems[i].Refresh();
                if (MyItems[i].Count > 0)
                    RefreshFolderItems(MyItems[i]);
            }
            Invalidate();
        }

        private void RefreshFolderItems(NestItem Folder)
        {
            for (int i = 0; i < Folder.Count; i++)
            {
                Folder[i].Refresh();
                if (Folder[i].Count > 0)
                    RefreshFolderItems(Folder[i]);
            }
        }


        /// <summary>
        /// Focuses the first top-level item; returns null and focuses nothing when the list is
        /// empty.
        /// </summary>
        public NestItem SelectFirst()
        {
            if (MyItems.Count > 0)
            {
                MyItems[0].Focus();
                return MyItems[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Focuses the top-level item at Index, clamping an index past the end to the last item,
        /// e.g. Index 5 with three items picks index 2. With no items it reports null through
        /// OnShow so listeners can clear what they show.
        /// </summary>
        public NestItem SelectNearest(int Index)
        {
            if (MyItems.Count > 0)
            {
                if (Index >= MyItems.Count)
                    Index = MyItems.Count - 1;
                MyItems[Index].Focus();
                return MyItems[Index];
            }
            else
            {
                if (OnShow != null)
                    OnShow.Invoke(null);
                return null;
            }
        }

        /// <summary>
        /// Unchooses the first item found in depth-first order that is chosen and is not Choice,
        /// then stops, so at most one item changes per call. Choice itself is skipped but its
        /// children are still searched.
        /// </summary>
        public void NewChoice(NestItem Choice)
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i] != Choice)
                {
                    if (MyItems[i].Chosen == true)
                    {
                        MyItems[i].Chosen = false;
                        return;
                    }
                }
                if (MyItems[i].Count > 0)
                {
                    // The nested overload returns true once it has cleared an item, which ends
                    // this loop too.
                    if (NewChoice(MyItems[i], Choice))
                        return;
                }
            }
        }

        /// <summary>
        /// Same walk as the NestItem overload, but matches Choice against each item's Object by
        /// reference.
        /// </summary>
        public void NewChoice(object Choice)
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].Object != Choice)
                {
                    if (MyItems[i].Chosen == true)
                    {
                        MyItems[i].Chosen = false;
                        return;
                    }
                }
                if (MyItems[i].Count > 0)
                {
                    if (NewChoice(MyItems[i], Choice))
                        return;
                }
            }
        }

        /// <summary>
        /// Recursive part of NewChoice; true means an item below Parent was unchosen and the search
        /// is over.
        /// </summary>
        public bool NewChoice(NestItem Parent, NestItem Choice)
        {
            for (int i = 0; i < Parent.Count; i++)
            {
                if (Parent[i] != Choice)
                {
                    if (Parent[i].Chosen == true)
                    {
                        Parent[i].Chosen = false;
                        return true;
                    }
                }
                if (Parent[i].Count > 0)
                {
                    if (NewChoice(Parent[i], Choice))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recursive part of the Object overload of NewChoice, with the same meaning of true.
        /// </summary>
        public bool NewChoice(NestItem Parent, object Choice)
        {
            for (int i = 0; i < Parent.Count; i++)
            {
                if (Parent[i].Object != Choice)
                {
                    if (Parent[i].Chosen == true)
                    {
                        Parent[i].Chosen = false;
                        return true;
                    }
                }
                if (Parent[i].Count > 0)
                {
                    if (NewChoice(Parent[i], Choice))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Focuses and returns the first item, depth-first, whose Object is NewObject, or null when
        /// none matches. A top-level match is focused directly; nested matches are found by the
        /// private overload.
        /// </summary>
        public NestItem SelectObject(object NewObject)
        {
            NestItem Temp;
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].Object == NewObject)
                {
                    MyItems[i].Focus();
                    return MyItems[i];
                }
                if (MyItems[i].Count > 0)
                {
                    Temp = SelectObject(MyItems[i], NewObject);
                    if (Temp != null)
                        return Temp;
                }
            }
            return null;
        }

        private NestItem SelectObject(NestItem Parent, object NewObject)
        {
            NestItem Temp;
            for (int i = 0; i < Parent.Count; i++)
            {
                if (Parent[i].Object == NewObject)
                {
                    // Opens the match's direct parent if it is closed, reports the open change and
                    // lays the tree out again so the item has its place before it takes focus.
                    if (!Parent.Open)
                    {
                        Parent.Open = true;
                        Nest_OnOpenChanged(Parent);
                        Arrange();
                    }
                    Parent[i].Focus();
                    return Parent[i];
                }
                if (Parent[i].Count > 0)
                {
                    Temp = SelectObject(Parent[i], NewObject);
                    if (Temp != null)
                        return Temp;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every chosen item, folders included, in depth-first pre-order: a parent comes
        /// before its children.
        /// </summary>
        public List<NestItem> GetChosen()
        {
            List<NestItem> ChosenItems = new List<NestItem>();
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].Chosen == true)
                    ChosenItems.Add(MyItems[i]);
                if (MyItems[i].Count > 0)
                    GetChosen(MyItems[i], ChosenItems);
            }
            return ChosenItems;
        }
        private void GetChosen(NestItem Parent, List<NestItem> ChosenItems)
        {
            for (int i = 0; i < Parent.Count; i++)
            {
                if (Parent[i].Chosen == true)
                    ChosenItems.Add(Parent[i]);
                if (Parent[i].Count > 0)
                    GetChosen(Parent[i], ChosenItems);
            }
        }

        /// <summary>
        /// Unhooks this control's handlers from each top-level item and disposes it, then empties
        /// both the item list and Controls. A fresh delegate for the same method unsubscribes
        /// because delegates compare by target and method.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                MyItems[i].OnFocus -= new VNestItem(NewItem_OnFocus);
                MyItems[i].OnClick -= new VNestItem(NewItem_OnClick);
                MyItems[i].OnOpenChanged -= new VNestItem(Nest_OnOpenChanged);
                MyItems[i].OnMenu -= new VNestItem(NewItem_OnMenu);
                MyItems[i].OnRightClick -= new VNestItemXY(NewItem_OnRightClick);
                MyItems[i].OnRenamed -= new StringNestItemString(NewItem_OnRenamed);
                MyItems[i].GotFocus -= new ZalneMex.VObject(NewItem_GotFocus);
                MyItems[i].OnMenuId -= new BoolNestItemString(NewItem_OnMenuId);
                MyItems[i].Dispose();
            }
            MyItems.Clear();
            // Controls also holds the nested items added through Add(Parent, NewItem), so this
            // removes them from the control too.
            Controls.Clear();
        }

        /// <summary>
        /// Appends a top-level item, makes it a child control and routes its events to this Nest.
        /// The item gets its bounds only at the next Refresh or Arrange.
        /// </summary>
        public void Add(NestItem NewItem)
        {
            MyItems.Add(NewItem);
            Controls.Add(NewItem);
            NewItem.OnFocus += new VNestItem(NewItem_OnFocus);
            NewItem.OnClick += new VNestItem(NewItem_OnClick);
            NewItem.OnOpenChanged += new VNestItem(Nest_OnOpenChanged);
            NewItem.OnMenu += new VNestItem(NewItem_OnMenu);
            NewItem.OnRightClick += new VNestItemXY(NewItem_OnRightClick);
            NewItem.OnRenamed += new StringNestItemString(NewItem_OnRenamed);
            NewItem.GotFocus += new ZalneMex.VObject(NewItem_GotFocus);
            NewItem.OnMenuId += new BoolNestItemString(NewItem_OnMenuId);
        }

        /// <summary>
        /// Appends NewItem under Parent, but still adds it to this control's Controls: the tree is
        /// drawn as a flat set of controls positioned by Refresh.
        /// </summary>
        public void Add(NestItem Parent, NestItem NewItem)
        {
            Parent.Add(NewItem);
            Controls.Add(NewItem);
            NewItem.OnFocus += new VNestItem(NewItem_OnFocus);
            NewItem.OnClick += new VNestItem(NewItem_OnClick);
            NewItem.OnOpenChanged += new VNestItem(Nest_OnOpenChanged);
            NewItem.OnMenu += new VNestItem(NewItem_OnMenu);
            NewItem.OnRightClick += new VNestItemXY(NewItem_OnRightClick);
            NewItem.OnRenamed += new StringNestItemString(NewItem_OnRenamed);
            NewItem.GotFocus += new ZalneMex.VObject(NewItem_GotFocus);
            NewItem.OnMenuId += new BoolNestItemString(NewItem_OnMenuId);
        }

        /// <summary>
        /// Hands an item's menu command to RunMenuId and passes the bool result back to the item.
        /// </summary>
        bool NewItem_OnMenuId(NestItem Item, string Value)
        {
            return RunMenuId(Item, Value);
        }

        /// <summary>
        /// Override point for menu commands; the base handles none and returns false.
        /// </summary>
        public virtual bool RunMenuId(NestItem Item, string Value)
        {
            return false;
        }


        /// <summary>
        /// Passes the item that received focus to OnShow.
        /// </summary>
        void NewItem_GotFocus(object sender)
        {
            if (OnShow != null)
                OnShow.Invoke((NestItem)sender);
        }

        /// <summary>
        /// A subscriber to OnRenamed may replace the new name; with none the proposed Value is
        /// returned unchanged.
        /// </summary>
        string NewItem_OnRenamed(NestItem Item, string Value)
        {
            if (OnRenamed != null)
                return OnRenamed.Invoke(Item, Value);
            return Value;
        }

        private void NewItem_OnRightClick(NestItem Item, int X, int Y)
        {
            if (OnRightClick != null)
                OnRightClick.Invoke(Item, X, Y);
        }

        private void NewItem_OnMenu(NestItem Item)
        {
            if (OnMenu != null)
                OnMenu.Invoke(Item);
        }

        /// <summary>
        /// Layout comes first so listeners to OnOpenChanged see the tree already rearranged.
        /// </summary>
        void Nest_OnOpenChanged(NestItem Item)
        {
            Arrange();
            if (OnOpenChanged != null)
                OnOpenChanged.Invoke(Item);
        }

        void NewItem_OnFocus(NestItem Value)
        {
            if (OnFocusItem != null)
                OnFocusItem.Invoke(Value);
        }

        void NewItem_OnClick(NestItem Value)
        {
            if (OnClickItem != null)
                OnClickItem.Invoke(Value);
        }


        /// <summary>
        /// Finds, opens and focuses the item whose Object is Value through SelectObject, marks it
        /// chosen, optionally starts renaming it and reports it through OnShow. When no item
        /// matches, no item changes.
        /// </summary>
        public void Select(object Value, bool Rename)
        {
            // Host rendering is paused while focus, open state and layout change, and turned back
            // on afterwards.
            if (Controls.HostControl != null)
                Controls.HostControl.Rendering = false;
            NestItem a = SelectObject(Value);
            if (a != null)
            {
                a.Chosen = true;
                if (Rename)
                    a.StartRename();
                if (OnShow != null)
                    OnShow(a);
            }
            if (Controls.HostControl != null)
                Controls.HostControl.Rendering = true;
        }

        public void Select(object Value)
        {
            Select(Value, false);
        }

        /// <summary>
        /// Searches top-level items only, by reference; -1 when absent.
        /// </summary>
        public int FindIndex(NestItem Value)
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i] == Value)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Compares each top-level item's Text.Value with Value; nested items are not searched.
        /// </summary>
        public int FindIndexFromText(string Value)
        {
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].Text.Value == Value)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Depth-first lookup by Object reference; unlike SelectObject it neither focuses nor opens
        /// anything.
        /// </summary>
        public NestItem FindObject(object Value)
        {
            NestItem o = null;
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].Object == Value)
                    return MyItems[i];
                if (MyItems[i].Count > 0)
                {
                    o = FindObject(Value, MyItems[i]);
                    if (o != null)
                        return o;
                }
            }
            return null;
        }

        private NestItem FindObject(object Value, NestItem Parent)
        {
            NestItem o = null;
            for (int i = 0; i < Parent.Count; i++)
            {
                if (Parent[i].Object == Value)
                    return Parent[i];
                if (Parent[i].Count > 0)
                {
                    o = FindObject(Value, Parent[i]);
                    if (o != null)
                        return o;
                }
            }
            return null;
        }

        public override void OnRender(ZalneMex.Render.RenderEvent e)
        {
            // Fills the whole control with the window colour before the base draws the child
            // items.
            e.Graphics.FillFlatRectangle(ArtColors.WindowBrush, new Rectangle(0, 0, Width, Height));
            base.OnRender(e);
        }

        /// <summary>
        /// Lays out against the parent's current size; nothing happens without a parent or when the
        /// parent is no wider than two gaps.
        /// </summary>
        public void Arrange()
        {
            if (Parent != null && Parent.Width > Art.Gap + Art.Gap)
                Refresh(Parent.Width, Parent.Height);
        }

        public override void Refresh()
        {
            if (Parent != null && Parent.Width > Art.Gap + Art.Gap)
                Refresh(Parent.Width, Parent.Height);
        }

        /// <summary>
        /// Lays out all items top to bottom from y = Gap and sizes the Nest to fit them. Widths
        /// under 200 are raised to 200, so a parent 150 wide still gets a Nest 200 wide. Top-level
        /// items span the width minus a gap on each side, with folder height for items that have
        /// children and item height otherwise; nested items are placed by MeasureFolder.
        /// </summary>
        public void Refresh(int NewParentWidth, int NewParentHeight)
        {
            if (Parent != null && NewParentWidth > Art.Gap + Art.Gap)
            {
                int Position = Art.Gap;
                if (NewParentWidth < 200)
                    NewParentWidth = 200;

                for (int i = 0; i < MyItems.Count; i++)
                {
                    NestItem c = MyItems[i];
                    if (MyItems[i].Count > 0)
                    {
                        MyItems[i].Bounds = new Rectangle(Art.Gap, Position, NewParentWidth - Art.Gap - Art.Gap, Art.NestFolderHeight);
                        Position += Art.NestFolderHeight;
                    }
                    else
                    {
                        MyItems[i].Bounds = new Rectangle(Art.Gap, Position, NewParentWidth - Art.Gap - Art.Gap, Art.NestItemHeight);
                        Position += Art.NestItemHeight;
                    }
                    if (c.Count > 0)
                        MeasureFolder(c, c.Open, ref Position, 1, NewParentWidth);
                }
                // Height is the running position plus a bottom gap, so the scroll area covers
                // every placed item.
                Size = new Size(NewParentWidth, Position + Art.Gap);
            }
        }
        /// <summary>
        /// Places Parent's children below the running position Pos, indented by two gaps per level:
        /// at Tab 1 the x is 3 gaps and the width is NewParentWidth minus 4 gaps. Children of a
        /// closed branch are hidden and take no height.
        /// </summary>
        private void MeasureFolder(NestItem Parent, bool ParentOpen, ref int Pos, int Tab, int NewParentWidth)
        {
            for (int i = 0; i < Parent.Count; i++)
            {
                NestItem c = Parent[i];

                c.Visible = ParentOpen;
                if (ParentOpen)
                {
                    c.Bounds = new Rectangle(Art.Gap + (Art.Gap + Art.Gap) * Tab, Pos,
                        NewParentWidth - (Art.Gap + Art.Gap) - (Art.Gap + Art.Gap) * Tab, Art.NestItemHeight);
                    Pos = Pos + Art.NestItemHeight;
                }
                if (c.Count > 0)
                    MeasureFolder(c, ParentOpen && c.Open, ref Pos, Tab + 1, NewParentWidth);
            }
        }
    }
}
