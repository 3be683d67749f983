namespace ZalneMex.Help
{
    using ZalneMex.Controls;

    /// <summary>
    /// The contents tree of the help window: one NestItem per help folder and page, with the help
    /// item as its Object.
    /// </summary>
    internal class Contents : Nest
    {
        public HelpData Data
        {
            set
            {
                // Setting Data rebuilds the whole tree; the old items are removed first.
                Clear();
                for (int i = 0; i < value.Count; i++)
                {
                    AddItem(null, value[i]);
                }
                // The tree is arranged once, after every item is in, not once per item.
                Arrange();
            }
        }

        private void AddItem(NestItem Parent, IHelpItem Item)
        {
            NestItem NewItem = new NestItem(Item.Icon, Item.Text);
            // SelectPage finds the node by this object.
            NewItem.Object = Item;
            if (Item.ContainsNew)
            {
                NewItem.Addition = Additions.ContainsNew;
            }
            if (Parent == null)
            {
                Add(NewItem);
            }
            else
            {
                Add(Parent, NewItem);
            }
            // Folders recurse, so the tree nesting follows the folder nesting.
            if (Item is HelpFolderData)
            {
                HelpFolderData Folder = (HelpFolderData) Item;
                for (int i = 0; i < Folder.Count; i++)
                {
                    AddItem(NewItem, Folder[i]);
                }
            }
        }

        public void SelectPage(HelpPageData Page)
        {
            Select(Page, false);
        }
    }
}
