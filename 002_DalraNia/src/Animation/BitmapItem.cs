/*
 * Wraps one RenderImage as a library item of type Image, together with a folder, the path it came
 * from, an export format and a JPEG quality. One constructor reads these settings from XML
 * attributes, and ToXml writes them back. ToXml leaves out any value still at its default, so a
 * save followed by a reload gives the same settings. Setters for the editable settings notify
 * GlobalChange only when the value really changes. Dispose releases the image and clears the
 * field.
 */
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Render;
using System;
using System.Text;
using System.Drawing;
using System.Xml;
using ZalneMex.Utilities;
using System.IO;

namespace DalraNia.Animation
{
    class BitmapItem : ILibraryItem, IEditableObject, IDisposable
    {
        RenderImage MyRenderImage;
        string MyFolder;
        string MySource;
        ImageExport MyExport;
        /// <summary>
        /// Quality starts at 100, the value that ToXml does not write out.
        /// </summary>
        Percent MyJpegQuality = new Percent(100);

        public BitmapItem(RenderImage NewRenderImage)
        {
            MyRenderImage = NewRenderImage;
        }

        /// <summary>
        /// Each attribute is optional; a missing one leaves its field at the default, which is a
        /// null folder and source, quality 100 and the default export.
        /// </summary>
        public BitmapItem(RenderImage NewRenderImage, XmlNode M)
        {
            MyRenderImage = NewRenderImage;
            if (M.Attributes["folder"] != null)
            {
                MyFolder = M.Attributes["folder"].Value;
            }
            if (M.Attributes["source"] != null)
            {
                MySource = M.Attributes["source"].Value;
            }
            if (M.Attributes["jpegquality"] != null)
            {
                MyJpegQuality = new Percent(Tools.ToInt(M.Attributes["jpegquality"].Value));
            }
            if (M.Attributes["export"] != null)
            {
                // An export value that Enum.Parse rejects is swallowed, so the item keeps the
                // default export instead of failing to load.
                try
                {
                    MyExport = (ImageExport)Enum.Parse(typeof(ImageExport), M.Attributes["export"].Value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The image is copied through RenderImage.Duplicate rather than shared by reference;
        /// folder, quality and export are taken over as they are.
        /// </summary>
        public BitmapItem(BitmapItem NewImage)
        {
            MyRenderImage = ((RenderImage)NewImage.Value).Duplicate();
            MyFolder = NewImage.Folder;
            MyJpegQuality = NewImage.JpegQuality;
            MyExport = NewImage.Export;
        }

        public bool AllowReload
        {
            get
            {
                // Reload needs a source path that still names an existing file.
                return !string.IsNullOrEmpty(Source) && File.Exists(Source);
            }
        }

        /// <summary>
        /// These are fixed capability answers: an image item has no script id, vertical text, web
        /// page or outer border, and no rotation steps.
        /// </summary>
        public bool HasScriptId { get { return false; } }
        public bool HasVerticalText { get { return false; } }
        public bool HasWebPage { get { return false; } }
        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 0; } }

        public bool AllowInTimeline { get { return true; } }
        public bool AllowRename { get { return true; } }
        public bool AllowSave { get { return true; } }
        public bool AllowInMovie { get { return true; } }
        public bool AllowConvertToImage { get { return false; } }
        public bool ContainsImages { get { return false; } }
        public bool ContainsImage(string Image) { return false; }
        public bool AllowFlip { get { return true; } }
        public bool AllowSkew { get { return true; } }

        [EditableAttribute(Custom = true, Icon = "Crop", Help = "~EditImageHelp")]
        public RenderImage Bitmap
        {
            get
            {
                return MyRenderImage;
            }
            set
            {
                // Both Bitmap and Size are announced, since Size is derived from the image.
                if (MyRenderImage != value)
                {
                    MyRenderImage = value;
                    GlobalChange.ChangeValue(this, "Bitmap");
                    GlobalChange.ChangeValue(this, "Size");
                }
            }
        }

        [EditableAttribute(ReadOnly = true)]
        public PixelSize Size
        {
            get
            {
                // With no image the size is 0 by 0, whereas DefaultSize falls back to 100 by 100.
                if (MyRenderImage == null)
                {
                    return new PixelSize(0, 0);
                }
                return new PixelSize(MyRenderImage.Width, MyRenderImage.Height);
            }
        }

        public bool SourceExists
        {
            get
            {
                // SourceExists is the condition named in Source's Requires list.
                return MySource != null && File.Exists(MySource);
            }
        }

        [EditableAttribute(ReadOnly = true, Requires = new string[] { "SourceExists" })]
        public string Source
        {
            get
            {
                return MySource;
            }
            set
            {
                MySource = value;
            }
        }

        [EditableAttribute(Version = 2, Help = "~ExportImageHelp")]
        public ImageExport Export
        {
            get
            {
                return MyExport;
            }
            set
            {
                if (MyExport != value)
                {
                    MyExport = value;
                    GlobalChange.ChangeValue(this, "Export");
                }
            }
        }

        public bool IsJpeg
        {
            get
            {
                // IsJpeg ties the JpegQuality editor to JPEG export through its Requires entry.
                return MyExport == ImageExport.ImageExportJPEG;
            }
        }

        [EditableAttribute(Version = 2, Requires = new string[] { "IsJpeg" }, Min = 1, Max = 100, Help = "~JpegQualityHelp")]
        public Percent JpegQuality
        {
            get
            {
                return MyJpegQuality;
            }
            set
            {
                if (MyJpegQuality != value)
                {
                    MyJpegQuality = value;
                    GlobalChange.ChangeValue(this, "JpegQuality");
                }
            }
        }

        public string Folder
        {
            get
            {
                return MyFolder;
            }
            set
            {
                MyFolder = value;
            }
        }

        public System.Drawing.Size DefaultSize
        {
            get
            {
                if (MyRenderImage != null)
                {
                    return new System.Drawing.Size(MyRenderImage.Width, MyRenderImage.Height);
                }
                return new System.Drawing.Size(100, 100);
            }
        }

        public LibraryItemTypes Type
        {
            get
            {
                return LibraryItemTypes.Image;
            }
        }

        public ILibraryItem Duplicate()
        {
            return new BitmapItem(this);
        }

        /// <summary>
        /// Value exposes the same image as Bitmap, but its setter casts without notifying
        /// GlobalChange; a value that is not a RenderImage throws InvalidCastException.
        /// </summary>
        public object Value
        {
            get
            {
                return MyRenderImage;
            }
            set
            {
                MyRenderImage = (RenderImage)value;
            }
        }

        /// <summary>
        /// Frees the image and nulls the field, so a second call does nothing; Size and DefaultSize
        /// then report their empty fallbacks.
        /// </summary>
        public void Dispose()
        {
            if (MyRenderImage != null)
            {
                MyRenderImage.Dispose();
                MyRenderImage = null;
            }
        }

        public string ToXml(string Name)
        {
            StringBuilder Builder = new StringBuilder();
            Builder.Append("\t\t<Image name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder))
            {
                Builder.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            if (!string.IsNullOrEmpty(MySource))
            {
                Builder.Append(" source=\"" + Tools.AttEncode(MySource) + "\"");
            }
            // Export and quality are written only when they differ from what the XML constructor
            // assumes for a missing attribute.
            if (Export != default(ImageExport))
            {
                // The enum is written by name, which is the form Enum.Parse reads back.
                Builder.Append(" export=\"" + Export + "\"");
            }
            // A quality of 100 is left out and comes back as the default on load.
            if ((int)MyJpegQuality < 100)
            {
                Builder.Append(" jpegquality=\"" + JpegQuality + "\"");
            }
            // The element is self-closing, indented by two tabs and ended with CRLF.
            Builder.Append(" />\r\n");
            return Builder.ToString();
        }

        public RenderImage GetEditorImage()
        {
            return ImageManager.Get("Image");
        }

        public LangText GetEditorName()
        {
            return new LangText("~" + GetType().Name);
        }

        public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            if (MyRenderImage != null)
            {
                // The image is fitted into a square Box.Height wide at the left of Box.
                Art.DrawImageInCentre(Canvas, MyRenderImage, new Rectangle(Box.Left, Box.Top, Box.Height, Box.Height));
            }
            // Name and script id fill the rest of the box, starting 4 pixels to the right of the
            // square. Example: a 200x30 box at 0,0 draws the image in 0,0,30,30 and the text from
            // x=34 with width 166.
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
        }

        public string SortName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This is the explicit interface version, called through IDisposable references; it does
        /// the same work as the public Dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (MyRenderImage != null)
            {
                MyRenderImage.Dispose();
                MyRenderImage = null;
            }
        }

        public double GetEditorImageRatio()
        {
            return 1;
        }

        /// <summary>
        /// Reports the image size, as in [RenderImageItem 64,32], or marks the item as empty after
        /// Dispose or when it was built with a null image.
        /// </summary>
        public override string ToString()
        {
            if (MyRenderImage == null)
            {
                return "[RenderImageItem Empty]";
            }
            return "[RenderImageItem " + MyRenderImage.Width + "," + MyRenderImage.Height + "]";
        }
    }
}
