/*
 * Represents an embedded YouTube video in the library: a video id, loop, autoplay and
 * show-controls flags, and an optional folder. The XML constructor reads the same attributes that
 * ToXml writes, and the copy constructor backs Duplicate. The editable setters publish their
 * changes through GlobalChange. Fixed capability flags tell the host what the item allows. The
 * preview draws a play symbol on a black square next to the script id.
 */
using System;
using System.Text;
using ZalneMex.Controls;
using ZalneMex.Utilities;
using System.Xml;
using ZalneMex;
using ZalneMex.Render;

namespace DalraNia.Animation
{
	internal class YouTube : ILibraryItem, IEditableObject
	{
        private string MyFolder;
        private string MyVideoId;
        private bool MyLoop;
        private bool MyAutoPlay;
        /// <summary>
        /// Controls are shown unless turned off, while loop and autoplay start off.
        /// </summary>
        private bool MyShowControls = true;

		public YouTube()
		{
		}
        public YouTube(XmlNode N)
        {
            // Each attribute is optional, and a missing one keeps the field's default. The boolean
            // attributes must hold text that Convert.ToBoolean accepts, such as True or False, or
            // it throws FormatException.
            if (N.Attributes["folder"] != null)
            {
                MyFolder = N.Attributes["folder"].Value;
            }
            if (N.Attributes["videoid"] != null)
            {
                MyVideoId = N.Attributes["videoid"].Value;
            }
            if (N.Attributes["loop"] != null)
            {
                MyLoop = Convert.ToBoolean(N.Attributes["loop"].Value);
            }
            if (N.Attributes["autoplay"] != null)
            {
                MyAutoPlay = Convert.ToBoolean(N.Attributes["autoplay"].Value);
            }
            if (N.Attributes["showcontrols"] != null)
            {
                MyShowControls = Convert.ToBoolean(N.Attributes["showcontrols"].Value);
            }
        }
        /// <summary>
        /// All five fields are copied, so the duplicate matches the original, folder included.
        /// </summary>
        public YouTube(YouTube NewYouTube)
        {
        	this.MyVideoId = NewYouTube.VideoId;
        	this.MyLoop = NewYouTube.Loop;
        	this.MyAutoPlay = NewYouTube.AutoPlay;
        	this.MyShowControls = NewYouTube.ShowControls;
        	this.MyFolder = NewYouTube.Folder;

        }

        /// <summary>
        /// These are fixed answers that no item state changes.
        /// </summary>
        public bool HasScriptId { get { return true; } }
        public bool HasVerticalText { get { return false; } }
        public bool HasWebPage { get { return true; } }

        public bool HasOuterBorder { get { return false; } }
        public int RotateDivision { get { return 360; } }
        public bool AllowInTimeline { get { return false; } } 
        public bool AllowReload { get { return false; } } 
        public bool AllowRename { get { return true; } } 
        public bool AllowSave { get { return false; } } 
        public bool AllowInMovie { get { return true; } } 
        public bool AllowConvertToImage { get { return false; } } 
        public bool ContainsImages { get { return false; } } 
        public bool ContainsImage(string Image) { return false; } 
        public bool AllowFlip { get { return false; } } 
        public bool AllowSkew { get { return false; }} 
        public string Folder
        {
            get
            {
                return this.MyFolder;
            }
            set
            {
                this.MyFolder = value;
            }
        }

        public LibraryItemTypes Type { get { return LibraryItemTypes.YouTube; } }

        public ILibraryItem Duplicate()
        {
            return new YouTube(this);
        }

        /// <summary>
        /// The default size is 300 by 200 whatever the video.
        /// </summary>
        public System.Drawing.Size DefaultSize { get { return new System.Drawing.Size(300, 200); } } 


        [Editable(Help="~VideoIdHelp")]
        public string VideoId
        {
            get
            {
                return this.MyVideoId;
            }
            set
            {
                if (this.MyVideoId != value)
                {
                    this.MyVideoId = value;
                    // Listeners receive the name "Id" for this property.
                    GlobalChange.ChangeValue(this, "Id");
                }
            }
        }

        [Editable(Help="~YouTubeLoopHelp")]
        public bool Loop
        {
            get
            {
                return this.MyLoop;
            }
            set
            {
                if (this.MyLoop != value)
                {
                    this.MyLoop = value;
                    GlobalChange.ChangeValue(this, "Loop");
                }
            }
        }
        [Editable(Help="~YouTubeAutoPlayHelp")]
        public bool AutoPlay
        {
            get
            {
                return this.MyAutoPlay;
            }
            set
            {
                if (this.MyAutoPlay != value)
                {
                    this.MyAutoPlay = value;
                    GlobalChange.ChangeValue(this, "AutoPlay");
                }
            }
        }
        [Editable(Help="~ShowControlsHelp")]
        public bool ShowControls
        {
            get
            {
                return this.MyShowControls;
            }
            set
            {
                if (this.MyShowControls != value)
                {
                    this.MyShowControls = value;
                    GlobalChange.ChangeValue(this, "ShowControls");
                }
            }
        }
        #region IEditableObject Members

        /// <summary>
        /// Value is always null and the setter ignores what it is given, so the item carries no
        /// single editable value.
        /// </summary>
        public object Value
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        #endregion
        public void Dispose()
        {
        }
        public string SortName { get { return null; } }
        public RenderImage GetEditorImage()
        {
            return ImageManager.Get("YouTube");
        }
        public ZalneMex.Languages.LangText GetEditorName()
        {
            // The language key is a tilde plus the class name, "~YouTube", in the same form as the
            // "~...Help" keys.
            return new ZalneMex.Languages.LangText("~" + this.GetType().Name);
        }

        /// <summary>
        /// The name is passed in rather than stored in the item. Folder and videoid appear only
        /// when non-empty, while the three flags are always written as True or False.
        /// </summary>
        public string ToXml(string Name)
        {
            StringBuilder Out = new StringBuilder();
            Out.Append("\t\t<YouTube name=\"" + Tools.AttEncode(Name) + "\"");
            if (!string.IsNullOrEmpty(MyFolder))
            {
                Out.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
            }
            if (!string.IsNullOrEmpty(VideoId))
            {
                Out.Append(" videoid=\"" + Tools.AttEncode(MyVideoId) + "\"");
            }
            Out.Append(" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\" showcontrols=\"" + ShowControls + "\"");
            Out.Append(" />\r\n");
            return Out.ToString();
        }

        public double GetEditorImageRatio()
        {
            return 1;
        }
        #region DrawingInterface Members
        
        public void RenderPreview(RenderGraphics Canvas, System.Drawing.Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
        {
            // The shadow is the same square shifted 2 pixels right and down from the black one,
            // and the play symbol is inset 3 pixels inside the black square. The text starts 4
            // pixels past the square's area.
            Canvas.FillRectangle(ArtColors.ShadowBrush, new System.Drawing.Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
            System.Drawing.Rectangle R1 = new System.Drawing.Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            Canvas.FillRectangle(RenderBrush.Black, R1);
            Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.VideoPlayStop, new System.Drawing.RectangleF(R1.Left + 3, R1.Top + 3, R1.Width - 6, R1.Height - 6)));
            Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new System.Drawing.Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));

        }
        #endregion
	}
}
