using System.Collections.Generic;
using System.Drawing;
using Xunit;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Languages;
using ZalneMex.Menus;
using ZalneMex.Render;
using ZalneMex.Utilities;

namespace DalraNia.Tests
{
    /// <summary>
    /// The toolbar and menus of a RenderForm, popup menus, the NestItem tree and a choice row,
    /// driven through the form's own mouse and key handlers as BaseForm calls them.
    /// </summary>
    public class ControlsMenusTests
    {
        class HostForm : RenderForm
        {
            public List<string> Selected = new List<string>();
            public HostForm() : base(true, true)
            {
                Size = new Size(640, 480);
            }
            protected internal override void OnToolBarSelect(object Value1, string NewId)
            {
                Selected.Add(NewId);
            }
            /// <summary>
            /// Editor windows offer every command key to their toolbar first, as AnimatorForm does.
            /// </summary>
            protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
            {
                if (ToolBar.RunShortcut(keyData))
                {
                    return true;
                }
                return base.OnBaseCmdKeyPressed(keyData);
            }
            public void Click(Point P)
            {
                OnBaseMouseMove(new RenderMouseEvent(P.X, P.Y, ZalneMex.Render.MouseButtons.None, 0));
                OnBaseMouseDown(new RenderMouseEvent(P.X, P.Y, ZalneMex.Render.MouseButtons.Left, 0));
                OnBaseMouseUp(new RenderMouseEvent(P.X, P.Y, ZalneMex.Render.MouseButtons.Left, 0));
            }
            public bool Command(ShortcutKey Key) { return OnBaseCmdKeyPressed(Key); }
        }

        static Point Center(RenderControl Control)
        {
            Point P = Control.PointToHost(new Point(0, 0));
            return new Point(P.X + Control.Width / 2, P.Y + Control.Height / 2);
        }

        [Fact]
        public void ToolbarButtonAndShortcutRaiseOnSelectWithTheItemId()
        {
            using (HostForm Form = new HostForm())
            {
                Form.ToolBar.Add("Play", "Play", null, new RenderImage(16, 16), "~TopMovie", new ShortcutKey(Keys.F5));
                PushToolbarButton Export = Form.ToolBar.Add("Export", "Export", null, new RenderImage(16, 16), "~TopMovie", new ShortcutKey(Keys.Control, Keys.E));
                Form.Click(Center(Export));
                Assert.True(Form.Command(new ShortcutKey(Keys.F5)));
                Assert.Equal(new[] { "Export", "Play" }, Form.Selected.ToArray());
            }
        }

        [Fact]
        public void DisabledItemIgnoresItsShortcutAndCheckedItemHoldsItsButton()
        {
            using (HostForm Form = new HostForm())
            {
                PushToolbarButton Draw = Form.ToolBar.Add("Draw", "Draw", null, new RenderImage(16, 16), "~TopEdit", new ShortcutKey(Keys.Control, Keys.D));
                Form.ToolBar.Enable("Draw", false);
                Assert.False(Form.ToolBar.RunShortcut(new ShortcutKey(Keys.Control, Keys.D)));
                Assert.False(Draw.Enabled);
                Form.ToolBar.Enable("Draw", true);
                Assert.True(Form.ToolBar.RunShortcut(new ShortcutKey(Keys.Control, Keys.D)));
                Form.ToolBar.SetCheck("Draw", true, false);
                Assert.True(Draw.Hold && Draw.HoldValue);
                Form.ToolBar.SetCheck("Draw", false, false);
                Assert.False(Draw.HoldValue);
                Assert.Equal(new[] { "Draw" }, Form.Selected.ToArray());
            }
        }

        [Fact]
        public void StandardItemsRouteToTheFocusedControlFirst()
        {
            using (HostForm Form = new HostForm())
            {
                Form.ToolBar.Add(CommonMenus.Move, "~TopEdit");
                Form.ToolBar.Add(CommonMenus.Open, "~TopFile");
                KeyProbe Probe = new KeyProbe();
                Form.Controls.Add(Probe);
                Probe.Focus();
                Assert.True(Form.ToolBar.RunShortcut(new ShortcutKey(Keys.Left)));
                Assert.True(Form.ToolBar.RunShortcut(new ShortcutKey(Keys.Control, Keys.O)));
                Assert.Equal(new[] { "MoveLeft" }, Probe.Ids.ToArray());
                Assert.Equal(new[] { "Open" }, Form.Selected.ToArray());
            }
        }

        class KeyProbe : RenderControl, IKeyControl
        {
            public List<string> Ids = new List<string>();
            public KeyProbe() { Selectable = true; Bounds = new Rectangle(300, 300, 20, 20); }
            public KeyControlTypes AllowedKeyTypes { get { return KeyControlTypes.Move; } }
            public bool RunShortcut(string NewId) { Ids.Add(NewId); return true; }
        }

        [Fact]
        public void PopupMenuOpensOnItsFormAndAClickRunsTheItem()
        {
            using (HostForm Form = new HostForm())
            {
                List<string> Run = new List<string>();
                PopupMenu Menu = new PopupMenu();
                Menu.AddItem(new RenderMenuItem("First", "First", null, (S, Id) => Run.Add(Id)));
                Menu.AddItem(new RenderMenuItem("Second", "Second", null, (S, Id) => Run.Add(Id)));
                Form.ShowPopup(Menu, new Rectangle(50, 50, 0, 0), new Point(50, 50));
                Assert.True(Form.HasPopups);
                RenderControl List = Tools.ActivePopupControl;
                Form.Click(List.PointToHost(new Point(20, Art.MenuItemHeight + Art.MenuItemHeight / 2)));
                Assert.Equal(new[] { "Second" }, Run.ToArray());
                Assert.False(Form.HasPopups);
            }
        }

        static Nest Tree(HostForm Form, out NestItem Folder, out NestItem Leaf)
        {
            RenderControl Holder = new RenderControl();
            Holder.Bounds = new Rectangle(0, 200, 300, 400);
            Nest Tree = new Nest();
            Holder.Controls.Add(Tree);
            Form.Controls.Add(Holder);
            Folder = new NestItem("Folder", new LangText("Shapes"));
            Leaf = new NestItem(null, new LangText("Box"));
            Leaf.ManualChoose = true;
            Leaf.AllowedKeyTypes = KeyControlTypes.Rename;
            Tree.Add(Folder);
            Tree.Add(Folder, Leaf);
            Tree.Arrange();
            return Tree;
        }

        [Fact]
        public void NestFolderOpensAndClosesAndAClickChoosesItsItem()
        {
            using (HostForm Form = new HostForm())
            {
                NestItem Folder, Leaf;
                Nest Nest = Tree(Form, out Folder, out Leaf);
                List<NestItem> Clicked = new List<NestItem>();
                Nest.OnClickItem += Item => Clicked.Add(Item);
                Assert.False(Leaf.Visible);
                Point Arrow = Folder.PointToHost(new Point(Folder.Height / 2, Folder.Height / 2));
                Form.Click(Arrow);
                Assert.True(Folder.Open);
                Assert.True(Leaf.Visible);
                Form.Click(Center(Leaf));
                Assert.Equal(new[] { Leaf }, Clicked.ToArray());
                Assert.Equal(new[] { Leaf }, Nest.GetChosen().ToArray());
                Form.Click(Arrow);
                Assert.False(Folder.Open);
                Assert.False(Leaf.Visible);
            }
        }

        [Fact]
        public void RenameInPlaceTakesTheNameTheListenerReturns()
        {
            using (HostForm Form = new HostForm())
            {
                NestItem Folder, Leaf;
                Nest Nest = Tree(Form, out Folder, out Leaf);
                Nest.OnRenamed += (Item, Value) => Value.Trim();
                Assert.True(Leaf.RunShortcut("Rename"));
                TextBoxPlus Box = (TextBoxPlus)Leaf.Controls[0];
                Assert.Equal("Box", Box.Text);
                Box.Text = " Circle ";
                Box.OnKeyUp(new RenderKeyEvent(new ShortcutKey(Keys.Return)));
                Assert.Equal("Circle", (string)Leaf.Text);
                Assert.Equal(0, Leaf.Controls.Count);
                Assert.False(Folder.RunShortcut("Rename"));
            }
        }

        [Fact]
        public void ChoiceRowTakesTheChosenKeyAndRaisesOnChanged()
        {
            using (HostForm Form = new HostForm())
            {
                PropertyChoice Row = new PropertyChoice();
                Row.Bounds = new Rectangle(10, 10, 400, Art.PropertySmallHeight);
                Row.Choice = new LangText[] { new LangText("~Left"), new LangText("~Right"), new LangText("12") };
                Row.Value = "Left";
                Form.Controls.Add(Row);
                int Changes = 0;
                Row.OnChanged += Sender => Changes++;
                Form.Click(new Point(300, 15));
                Assert.True(Form.HasPopups);
                RenderControl Popup = Tools.ActivePopupControl;
                Point Third = Popup.PointToHost(new Point(10, 2 * Art.MenuItemHeight + Art.MenuItemHeight / 2));
                Form.Click(Third);
                Assert.Equal("12", Row.Value);
                Assert.Equal(1, Changes);
            }
        }
    }
}
