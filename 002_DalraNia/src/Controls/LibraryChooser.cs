/*
 * Lists the entries of a Library as selectable items in a Nest and reports the key of whichever
 * item is clicked. Assigning the Library property builds the list: Reload clears the Nest and
 * walks the library by index, keeping only entries that match the filter flags. IsSound, IsImage,
 * IsTimeline and AllowMulti are read only during Reload, so they should be set before Library is
 * assigned; later changes take effect only when Library is assigned again. Clicks come in through
 * the base class OnClickItem event and go out as OnSelectItem with the item's Id, which is the
 * library key.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.Utilities;
using DalraNia.Animation;
using ZalneMex.Languages;

namespace DalraNia.Controls
{
    class LibraryChooser : Nest
    {
        /// <summary>
        /// Raised with the library key of the clicked item; nothing happens when no handler is
        /// attached.
        /// </summary>
        public event VString OnSelectItem;

        Library MyLibrary;
        bool MyIsSound;
        bool MyIsImage;
        bool MyAllowMulti;
        bool MyIsTimeline;

        public LibraryChooser()
            : base()
        {
            this.OnClickItem += new VNestItem(LibraryChooser_OnSelect);
        }

        public bool IsTimeline
        {
            get { return MyIsTimeline; }
            set { MyIsTimeline = value; }
        }

        /// <summary>
        /// Used only by the general branch of Reload, not for sounds or images: outside timeline
        /// mode every item passes, and in timeline mode the item's own AllowInTimeline decides.
        /// </summary>
        bool Allow(ILibraryItem Item)
        {
            if (!MyIsTimeline)
                return true;

            return Item.AllowInTimeline;
        }

        public bool AllowMulti
        {
            get { return MyAllowMulti; }
            set { MyAllowMulti = value; }
        }

        public bool IsSound
        {
            get { return MyIsSound; }
            set { MyIsSound = value; }
        }

        public bool IsImage
        {
            get { return MyIsImage; }
            set { MyIsImage = value; }
        }

        void LibraryChooser_OnSelect(NestItem Item)
        {
            if (OnSelectItem != null)
                OnSelectItem(Item.Id);
        }

        protected override void OnGotFocus()
        {
            base.OnGotFocus();
        }

        public Library Library
        {
            get
            {
                return MyLibrary;
            }

            // Any assignment rebuilds the list, even of the same library; null leaves the Nest
            // empty.
            set
            {
                MyLibrary = value;
                Reload();
            }
        }

        void Reload()
        {
            base.Clear();

            if (MyLibrary != null)
            {
                NestItem Item;
                ILibraryItem LItem;

                string Key = null;

                for (int i = 0; i < MyLibrary.Count; i++)
                {
                    // The integer indexer yields the key and the string indexer yields the item,
                    // so the list follows the library's index order.
                    Key = MyLibrary[i];
                    LItem = MyLibrary[Key];

                    // IsSound takes precedence over IsImage, so if both are set only sounds are
                    // listed.
                    if (IsSound)
                    {
                        if (LItem.Type == LibraryItemTypes.Sound ||
                            LItem.Type == LibraryItemTypes.SoundLink)
                        {
                            Item = new NestItem(null, new LangText(Key));
                            Item.Id = Key;
                            Item.Object = LItem;
                            // With AllowMulti each item handles its own choosing and lets several
                            // items be chosen at once.
                            if (AllowMulti)
                            {
                                Item.ManualChoose = true;
                                Item.ManualAllowMultiChoose = true;
                            }
                            this.Add(Item);
                        }
                    }
                    else if (IsImage)
                    {
                        if (LItem.Type == LibraryItemTypes.Image)
                        {
                            Item = new NestItem(null, new LangText(Key));
                            Item.Id = Key;
                            Item.Object = LItem;
                            if (AllowMulti)
                            {
                                Item.ManualChoose = true;
                                Item.ManualAllowMultiChoose = true;
                            }
                            this.Add(Item);
                        }
                    }
                    else if (LItem.Type != LibraryItemTypes.Sound &&
                             LItem.Type != LibraryItemTypes.SoundLink &&
                             Allow(LItem))
                    {
                        // Every non-sound type reaches this branch, images included; items that
                        // cannot be renamed get a label without the key text.
                        if (!LItem.AllowRename)
                        {
                            Item = new NestItem(null, new LangText());
                        }
                        else
                        {
                            Item = new NestItem(null, new LangText(Key));
                        }

                        if (LItem.ContainsImages)
                        {
                            Item.State = MyLibrary;
                        }

                        if (LItem is IEditableObject)
                        {
                            double Ratio = ((IEditableObject)LItem).GetEditorImageRatio();

                            // A ratio other than 1 shifts the rename area by the extra fraction of
                            // a row height. With a height of 20, a ratio of 1.5 gives 10 and a
                            // ratio of 0.5 gives -10, and the int cast truncates toward zero.
                            if (Ratio != 1)
                            {
                                Item.RenameAdjust = (int)((double)Art.NestItemHeight * (Ratio - 1));
                            }
                            
                        }

                        Item.Id = Key;
                        Item.Object = LItem;
                        if (AllowMulti)
                        {
                            Item.ManualChoose = true;
                            Item.ManualAllowMultiChoose = true;
                        }
                        this.Add(Item);
                    }
                }
            }
        }
    }
}
