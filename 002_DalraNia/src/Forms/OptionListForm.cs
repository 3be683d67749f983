/*
 * Window for editing an option list, with the list on one side of a PanelManager and a
 * PropertyEditor showing the selected item on the other, each inside a ScrollControl within an
 * EditPanel. Create keeps the single live form in the static MyForm and refills it through SetList
 * on reuse. The chooser is given NewOptionList.Duplicate(), edits are made on what the chooser
 * holds, and callers read the result from FinalList. Selecting an entry goes through
 * MyChooser_OnShow, which scrolls the entry into view and loads it into the editor. OnDialogButton
 * appends a new entry under the first free numbered name.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZalneMex;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Controls;
using ZalneMex.Menus;
using ZalneMex.CustomValues;
using DalraNia.Forms;

namespace DalraNia.Forms
{
    class OptionListForm : RenderForm
    {
        public static OptionListForm Create(Animation.Library NewLibrary,OptionList NewOptionList)
        {
            if (MyForm == null)
            {
                MyForm = new OptionListForm(NewLibrary, NewOptionList);
                MyForm.Disposed += new EventHandler(MyForm_Disposed);
            }
            else
            {
                MyForm.SetList(NewLibrary, NewOptionList);
                MyForm.LoadMax();
            }
            return MyForm;
        }
        private static void MyForm_Disposed(object sender, EventArgs e)
        {
            MyForm = null;
        }
        static OptionListForm MyForm = null;
        /// <summary>
        /// The editor opens on the first item of the list passed in when it has one, and is cleared
        /// for an empty list.
        /// </summary>
        public void SetList(Animation.Library NewLibrary,OptionList NewOptionList)
        {
            MyChooser.Library = NewLibrary;
            MyChooser.OptionList = NewOptionList.Duplicate();
            if (NewOptionList.Count > 0)
            {
                MyPropertyEditor.SetObject(NewOptionList[0], null);
            }
            else
            {
                MyPropertyEditor.SetObject(null);
            }
        }
        public OptionListForm(Animation.Library NewLibrary, OptionList NewOptionList)
            : base(true, false)
        {
            Text = ZalneMex.Languages.Lang.Get("OptionList");

            Icon = ImageManager.GetIconFromImage("OptionList");

            Controls.Add(MyPanelManager);
            // Only two panels are handed to the manager; the remaining slots are passed as null.
            MyPanelManager.SetControls(MyListPanel, MyPropertiesPanel, null, null);
            MyListPanel.Control = MyListScroll;
            MyPropertiesPanel.Control = MyPropertiesScroll;
            MyListScroll.Control = MyChooser;
            MyPropertiesScroll.Control = MyPropertyEditor;

            MyChooser.Library = NewLibrary;
            MyChooser.OptionList = NewOptionList.Duplicate();

            MyChooser.OnRenamed += new ZalneMex.Controls.StringNestItemString(MyChooser_OnRenamed);
            MyChooser.OnShow += new ZalneMex.Controls.VNestItem(MyChooser_OnShow);

            SetList(NewLibrary, NewOptionList);
            if (NewOptionList.Count > 0)
            {
                MyPropertyEditor.SetObject(NewOptionList[0]);
            }
            else
            {
                MyPropertyEditor.SetObject(null);
            }

            AddDialogButton(DialogButtonTypes.Add);
            AddDefaultDialogButton(DialogButtonTypes.Close);


            SetInnerSize(new Size(500, 330));
            CenterParent();

            LoadMax(true);

            ZalneMex.Utilities.Art.OnInterfaceSizeChanged += new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged);
            this.Disposed += delegate { ZalneMex.Utilities.Art.OnInterfaceSizeChanged -= new ZalneMex.VEmpty(Art_OnInterfaceSizeChanged); };

        }
        #region Vars
        private PanelManager MyPanelManager = new PanelManager("OptionList", 0.5);
        private EditPanel MyListPanel = new EditPanel();
        private EditPanel MyPropertiesPanel = new EditPanel();
        private ScrollControl MyListScroll = new ScrollControl();
        private PropertyEditor MyPropertyEditor = new PropertyEditor();
        private ScrollControl MyPropertiesScroll = new ScrollControl();
        private Controls.OptionListViewer MyChooser = new DalraNia.Controls.OptionListViewer();
        #endregion
        #region Events
        /// <summary>
        /// Renaming a node whose object is an OptionListItem copies the new text into its
        /// OptionText; in every case the value is returned as given.
        /// </summary>
        private string MyChooser_OnRenamed(NestItem Item, string Value)
        {
            if (Item.Object is OptionListItem)
            {
                ((OptionListItem)Item.Object).OptionText = Value;
            }
            return Value;
        }
        /// <summary>
        /// A null item clears the editor; otherwise the item's bounds are scrolled into view and
        /// its object is loaded for editing.
        /// </summary>
        private void MyChooser_OnShow(NestItem Item)
        {
            if (Item != null)
            {
                MyListScroll.ShowBox(Item.Bounds);
                MyPropertyEditor.SetObject(Item.Object);
            }
            else
            {
                MyPropertyEditor.SetObject(null);
            }
        }
        private void Art_OnInterfaceSizeChanged()
        {
            // Reruns the resize layout, which gives MyPanelManager the current InnerBounds.
            this.OnResize(null);
        }
        #endregion
        #region Functions
        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            // Toolbar shortcuts are tried only when the focused control is not a TextBoxPlus, so
            // keys typed into a text box fall through to the base handling.
            if (!(Tools.ActiveControl is TextBoxPlus) && ToolBar.RunShortcut(keyData)) return true;
            return base.OnBaseCmdKeyPressed(keyData);
        }
        #endregion
        #region Core
        /// <summary>
        /// Id is not checked, so every call adds one entry. Taking the localized word as Option,
        /// the loop tests Option 1, Option 2 and so on against every OptionText until a name is
        /// unused. With Option 1 and Option 2 present it stops at Counter 3 and adds Option 3; with
        /// only Option 2 present it takes Option 1.
        /// </summary>
        public override void OnDialogButton(string Id)
        {
            string OptionName = ZalneMex.Languages.Lang.Get("Option") + " ";

            int Counter = 0;
            bool HasName;
            do
            {
                Counter++;
                HasName = false;
                for (int i = 0; i < MyChooser.OptionList.Count; i++)
                {
                    if (MyChooser.OptionList[i].OptionText == OptionName + Counter)
                    {
                        HasName = true;
                        break;
                    }
                }
            }
            while (HasName);
            // The new entry is selected and loaded into the editor straight away.
            OptionListItem NewItem = MyChooser.Add(OptionName + Counter);
            MyChooser.Select(NewItem, true);
            MyPropertyEditor.SetObject(NewItem);
        }
        /// <summary>
        /// Reads back the chooser's list, which started as NewOptionList.Duplicate() and carries
        /// the edits made in the window.
        /// </summary>
        public ZalneMex.CustomValues.OptionList FinalList
        {
            get
            {
                return MyChooser.OptionList;
            }
        }
        protected override void OnResize(EventArgs e)
        {
            MyPanelManager.Bounds = InnerBounds;
            base.OnResize(e);
        }
    }
        #endregion
}
