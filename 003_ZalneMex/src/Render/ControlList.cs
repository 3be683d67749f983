/*
 * Holds the children of one RenderControl in two lists. BaseControl instances are also placed in
 * the host form's Controls so the form shows them, while nested RenderControl instances each keep
 * their own ControlList. Setting HostControl moves the BaseControls from the old form to the new
 * one and passes the form down to every nested list, so a whole tree follows its host.
 * Hit-testing, containment and focus searches recurse through the nested lists in list order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ZalneMex.Render
{
    public class ControlList
    {
        /// <summary>
        /// The form whose Controls collection receives the BaseControls. It may be null, in which
        /// case they are only tracked until a host is set.
        /// </summary>
        private RenderForm MyHost = null;
        private RenderControl MyOwner = null;
        private List<RenderControl> MyRenderControls = new List<RenderControl>();
        private List<BaseControl> MyControls = new List<BaseControl>();

        public ControlList(RenderForm NewHost, RenderControl NewOwner)
        {
            this.MyHost = NewHost;
            this.MyOwner = NewOwner;
        }

        /// <summary>
        /// Box is in the owner's coordinates. The owner is chosen if the box fits inside its size;
        /// then the first visible, solid child whose bounds contain the box takes over the search,
        /// with the box shifted into the child's coordinates. E.g. a box at (30, 40) and a child at
        /// (20, 30) gives (10, 10). The child's answer replaces the owner, and null is returned
        /// when there is no owner and no child matches.
        /// </summary>
        public RenderControl FindRenderControl(Rectangle Box)
        {
            RenderControl Result = null;
            if (MyOwner != null)
            {
                if (Box.Left >= 0 && Box.Top >= 0 && Box.Right <= MyOwner.Width && Box.Bottom <= MyOwner.Height)
                {
                    Result = MyOwner;
                }
            }
            for (int i = 0; i < MyRenderControls.Count; i++)
            {
                RenderControl C = MyRenderControls[i];
                if (C.Visible && C.IsSolid)
                {
                    if (C.Bounds.Contains(Box))
                    {
                        Result = C.Controls.FindRenderControl(new Rectangle(Box.Left - C.Left, Box.Top - C.Top, Box.Width, Box.Height));
                        break;
                    }
                }
            }
            return Result;
        }

        public RenderForm HostControl
        {
            get
            {
                return MyHost;
            }
            set
            {
                // Assigning the same host does nothing. Otherwise the steps run in order: remove
                // from the old form, store the new host, pass it to the nested lists, then add to
                // the new form.
                if (MyHost != value)
                {
                    if (MyHost != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        {
                            ((Control)MyHost).Controls.Remove(MyControls[i]);
                        }
                    }
                    MyHost = value;
                    for (int i = 0; i < MyRenderControls.Count; i++)
                    {
                        MyRenderControls[i].Controls.HostControl = value;
                    }
                    if (MyHost != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        {
                            ((Control)value).Controls.Add(MyControls[i]);
                        }
                    }
                }
            }
        }

        public RenderControl Owner
        {
            get
            {
                return MyOwner;
            }
            // Only stores the owner; children already added keep the parent they were given.
            set
            {
                MyOwner = value;
            }
        }

        /// <summary>
        /// Without a host the control is only tracked, and HostControl adds it to the form later.
        /// </summary>
        public void Add(BaseControl NewControl)
        {
            MyControls.Add(NewControl);
            if (MyHost != null)
            {
                ((Control)MyHost).Controls.Add(NewControl);
            }
        }

        /// <summary>
        /// Removes and disposes every BaseControl, then empties each nested RenderControl's list
        /// before removing and disposing that control. Both loops run backwards because items are
        /// removed while iterating.
        /// </summary>
        public void Clear()
        {
            for (int i = MyControls.Count - 1; i >= 0; i--)
            {
                BaseControl C = MyControls[i];
                MyControls.Remove(C);
                if (MyHost != null)
                {
                    ((Control)MyHost).Controls.Remove(C);
                }
                C.Dispose();
            }
            for (int i = MyRenderControls.Count - 1; i >= 0; i--)
            {
                RenderControl C = MyRenderControls[i];
                C.Controls.Clear();
                MyRenderControls.Remove(C);
                C.Dispose();
            }
        }

        /// <summary>
        /// Unlike Clear, this removes the BaseControls from the list and the form without disposing
        /// them, and leaves the RenderControls in place.
        /// </summary>
        public void ClearControls()
        {
            for (int i = MyControls.Count - 1; i >= 0; i--)
            {
                BaseControl C = MyControls[i];
                MyControls.Remove(C);
                if (MyHost != null)
                {
                    ((Control)MyHost).Controls.Remove(C);
                }
            }
        }

        public void Remove(BaseControl NewControl)
        {
            MyControls.Remove(NewControl);
            if (MyHost != null)
            {
                ((Control)MyHost).Controls.Remove(NewControl);
            }
        }

        /// <summary>
        /// The child gets this list's current host and owner as its parent; Remove below detaches
        /// it by passing nulls.
        /// </summary>
        public void Add(RenderControl NewControl)
        {
            MyRenderControls.Add(NewControl);
            NewControl.SetParent(MyHost, MyOwner);
        }

        public void Remove(RenderControl NewControl)
        {
            MyRenderControls.Remove(NewControl);
            NewControl.SetParent(null, null);
        }

        /// <summary>
        /// Searches the whole subtree, not just the direct children.
        /// </summary>
        public bool Contains(RenderControl NewControl)
        {
            for (int i = 0; i < MyRenderControls.Count; i++)
            {
                if (MyRenderControls[i] == NewControl)
                {
                    return true;
                }
                if (MyRenderControls[i].Contains(NewControl))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsFocus()
        {
            for (int i = 0; i < MyRenderControls.Count; i++)
            {
                if (MyRenderControls[i].Focused)
                {
                    return true;
                }
                if (MyRenderControls[i].ContainsFocus())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true at once if focus is already inside the subtree. Otherwise it focuses the
        /// first enabled, visible, selectable child, going depth-first into children that are not
        /// selectable themselves.
        /// </summary>
        public bool SelectAnyControl()
        {
            if (ContainsFocus())
            {
                return true;
            }
            for (int i = 0; i < MyRenderControls.Count; i++)
            {
                if (MyRenderControls[i].Enabled && MyRenderControls[i].Visible)
                {
                    if (MyRenderControls[i].Selectable)
                    {
                        MyRenderControls[i].Focus();
                        return true;
                    }
                    else if (MyRenderControls[i].SelectAnyControl())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts only the RenderControls; the indexer reads the same list.
        /// </summary>
        public int Count
        {
            get
            {
                return MyRenderControls.Count;
            }
        }

        public RenderControl this[int Index]
        {
            get
            {
                return (MyRenderControls[Index]);
            }
        }

        /// <summary>
        /// Removes and disposes the BaseControls, disposes each RenderControl, and then empties
        /// both lists.
        /// </summary>
        public void Dispose()
        {
            if (MyControls.Count > 0)
            {
                for (int i = 0; i < MyControls.Count; i++)
                {
                    BaseControl C = MyControls[i];
                    if (MyHost != null)
                    {
                        ((Control)MyHost).Controls.Remove(C);
                    }
                    C.Dispose();
                }
                MyControls.Clear();
            }
            for (int i = 0; i < MyRenderControls.Count; i++)
            {
                MyRenderControls[i].Dispose();
            }
            MyRenderControls.Clear();
        }
    }
}
