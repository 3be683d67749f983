/*
 * Describes a video library item: folder, MP4 URL, preview image and its scale, playback flags and
 * a script to run when playback ends. An item is created empty, read from a Video XML element, or
 * copied from another item, and ToXml writes the same attributes back, leaving out values that
 * equal the reading defaults. Property setters raise change notifications through GlobalChange. A
 * block of fixed capability answers tells callers which editor operations apply, and RenderPreview
 * draws the item's icon and script id in a list row.
 */
using System;
using System.Text;
using System.Drawing;
using System.Xml;
using ZalneMex;
using ZalneMex.Controls;
using ZalneMex.CustomValues;
using ZalneMex.Utilities;
using ZalneMex.Render;
using ZalneMex.Languages;

namespace DalraNia.Animation
    {
	/// <summary>
	/// Summary description for Video.
	/// </summary>
internal class Video : ILibraryItem, IEditableObject
{	
	#region Fields (9) 

private string MyFolder;
private string MyMP4Url;
private string MyPreviewImage; 
private BackImageScale MyPreviewImageScale = BackImageScale.Crop; //Version 3
private bool MyLoop;
private bool MyAutoPlay;
private bool MyShowControls;
/// <summary>
/// Defaults to true, and ToXml writes disablemenu only when it is false, so an element without the
/// attribute reads back as true.
/// </summary>
private bool MyDisableMenu = true; //Version 3
private Script MyOnEnd; //Version 3
	#endregion Fields 

	#region Constructors (3) 

		public Video()
		{
		}
		
            /// <summary>
            /// Every attribute is optional; an absent one leaves its field at the field's initial
            /// value.
            /// </summary>
            public Video(XmlNode N)
                {
                
                //readin in the attributes
                if (N.Attributes["folder"] != null)
                    {
                    MyFolder = N.Attributes["folder"].Value;
                    }
                
                if (N.Attributes["mp4url"] != null)
                    {
                    MyMP4Url = N.Attributes["mp4url"].Value;
                    }
                
                if (N.Attributes["previewimage"] != null)
                    {
                    MyPreviewImage = N.Attributes["previewimage"].Value;
                    }

                if (N.Attributes["previewimagescale"] != null)
                    {
                    // Parsing ignores case, and an unrecognised value is swallowed so the scale
                    // stays Crop.
                    try
                        {
                        MyPreviewImageScale = (BackImageScale)Enum.Parse(typeof(BackImageScale), N.Attributes["previewimagescale"].Value, true);
                        }
                    catch { }
                    
                    }

                
                if (N.Attributes["loop"] != null)
                    {
                    // Convert.ToBoolean accepts True or False in any case, which is how ToXml
                    // writes these flags; other text throws a FormatException that is not caught
                    // here.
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

                if (N.Attributes["disablemenu"] != null)
                    {
                    MyDisableMenu = Convert.ToBoolean(N.Attributes["disablemenu"].Value);
                    }


                if (N.Attributes["onend"] != null)
                    {
                    // Without an onend attribute the end script stays null.
                    MyOnEnd = new Script(N.Attributes["onend"].Value);
                    }
                }
		
		/// <summary>
		/// Every field is copied, and a new Script is built from the source's OnEnd value so the
		/// two items do not share one Script object.
		/// </summary>
		public Video(Video NewVideo)
		{
			this.MyPreviewImage = NewVideo.PreviewImage;
			this.MyMP4Url = NewVideo.MP4Url;
			this.MyLoop = NewVideo.Loop;
			this.MyAutoPlay = NewVideo.AutoPlay;
			this.MyFolder = NewVideo.Folder;
			this.MyShowControls = NewVideo.ShowControls;
			this.MyPreviewImageScale = NewVideo.PreviewImageScale;

			this.MyDisableMenu = NewVideo.DisableMenu;
			this.MyOnEnd = new Script(NewVideo.OnEnd.Value);


			
		}

	#endregion Constructors 
	
	#region Properties (27) 


		#region Protocol Tests
		/// <summary>
		/// Fixed answers: the item has a script id, can be renamed and placed in a movie, and
		/// cannot be put on a timeline, reloaded, saved, converted to an image, flipped or skewed.
		/// </summary>
		public bool HasScriptId
			{
			get
				{
				return true;
				}
			}

		public bool HasVerticalText
			{
			get
				{
				return false;
				}
			}
		
		public bool HasWebPage
			{
			get
				{
				return false;
				}
			}
		
		public bool HasOuterBorder
		{
			get
			{
				return false;
			}
		}
		
		public int RotateDivision
			{
			get
				{
				return 360;
				}
			}
		public bool AllowInTimeline
			{
			get
				{
				return false;
				}
			}
		
		public bool AllowReload
			{
			get
				{
				return false;
				}
			}
		
		public bool AllowRename
			{
			get
				{
				return true;
				}
			}
		
		public bool AllowSave
			{
			get
				{
				return false;
				}
			}
		
		public bool AllowInMovie
			{
			get
				{
				return true;
				}
			}
		public bool AllowConvertToImage
			{
			get
				{
				return false;
				}
			}
		
		public bool ContainsImages
			{
			get
				{
				return false;
				}
			}
		
		/// <summary>
		/// Always false whatever the name, in line with ContainsImages.
		/// </summary>
		public bool ContainsImage(string Image)
			{
			
			return false;
			}
		
		public bool AllowFlip
			{
			get
				{
				return false;
				}
			}
		
		public bool AllowSkew
			{
			get
				{
				return false;
				}
			}
		#endregion

            #region ILibraryItem Members
		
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
		
		public LibraryItemTypes Type
			{
			get
				{
				return LibraryItemTypes.Video;
				}
			}
		
		/// <summary>
		/// Returns an independent copy built by the copy constructor.
		/// </summary>
		public ILibraryItem Duplicate()
			{
			return new Video(this);
			}

		public Size DefaultSize
			{
			get
				{
				return new Size(300,200);
				}
			
			}
            #endregion
		
		[Editable(Help="~MP4UrlHelp")]
		public string MP4Url
			{
			get
				{
				return MyMP4Url;
				}
			set 
				{
				// Assigning an equal value raises no change notification; the other flag and image
				// setters below behave the same way.
				if (MyMP4Url != value)
					{
					MyMP4Url = value;
					GlobalChange.ChangeValue(this, "MP4Url");				
					}
				}
			}
	
		[Editable(Help="~VideoLoopHelp")]
		public bool Loop
			{
			get
			{
				return MyLoop;
			}
			set
			{
				if (MyLoop != value)
				{
					MyLoop = value;
					GlobalChange.ChangeValue(this, "Loop");
				}
			}
		}

		[Editable(Help="~VideoAutoPlayHelp")]
		public bool AutoPlay
			{
			get
			{
				return MyAutoPlay;
			}
			set
			{
				if (MyAutoPlay != value)
				{
					MyAutoPlay = value;
					GlobalChange.ChangeValue(this, "AutoPlay");
				}
			}
		}

		
		[Editable(Help="~VideoShowControlsHelp")]
		public bool ShowControls
			{
			get
				{
				return MyShowControls;
				}
			set 
				{
				if (MyShowControls != value)
					{
					MyShowControls = value;
					GlobalChange.ChangeValue(this, "ShowControls");
					}
				}
			}

		[Editable(Help="~VideoDisableMenuHelp", Version=3)]
		public bool DisableMenu
			{
			get
				{
				return MyDisableMenu;
				}
			set 
				{
				if (MyDisableMenu != value)
					{
					MyDisableMenu = value;
					GlobalChange.ChangeValue(this, "DisableMenu");
					}
				}
			}
		
		[Editable(Choice=new string[] {"#LibraryImage"}, Help="~PreviewImageHelp", Version=3)]
		public string PreviewImage
			{
			get
				{
				return MyPreviewImage;
				}
			set 
				{
				if (MyPreviewImage != value)
					{
					MyPreviewImage = value;
					GlobalChange.ChangeValue(this, "PreviewImage");				
					}
				}
			}

		[Editable(Help="~PreviewImageScaleHelp", Version=3)]
		public BackImageScale PreviewImageScale
			{
			get
				{
				return MyPreviewImageScale;
				}
			set 
				{
				if (MyPreviewImageScale != value)
					{
					MyPreviewImageScale = value;
					GlobalChange.ChangeValue(this, "PreviewImageScale");				
					}
				}
			}
		
		[Editable(Requires=new string[] {"!Loop"}, Help="~OnEndVideoHelp", Version=3)]
		public Script OnEnd
			{
			get
				{
				return MyOnEnd;
				}
			// Unlike the other setters, this one reports a change on every assignment, even when
			// the script is unchanged.
			set 
				{
				MyOnEnd = value;
				GlobalChange.ChangeValue(this, "OnEnd");				
				}
			}

		#region IEditableObject Members
		
		/// <summary>
		/// Returns null and ignores assignments; the video's state is exposed through its own
		/// properties instead.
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

		#region IDisposable Members
		
		public void Dispose()
			{
			}
		#endregion


		#region IEditableObject Members
		public string SortName
			{
			get
				{
				return null;
				}
			}
		#endregion


		#endregion Properties 
	
	#region Methods (5) 

		#region ILibraryItem Members
		
		public RenderImage GetEditorImage()
			{
			return ImageManager.Get("Video");
			}

		public LangText GetEditorName()
			{
			// The text key comes from the runtime type name, giving "~Video" for a Video instance.
			return new LangText("~" + GetType().Name);
			}
		/// <summary>
		/// Writes one self-closing Video element whose attribute names are the ones the reading
		/// constructor looks for; the name, folder, URL, preview image and end script go through
		/// AttEncode.
		/// </summary>
		public string ToXml(string Name)
			{
			StringBuilder S = new StringBuilder();
			S.Append("\t\t<Video name=\"" + Tools.AttEncode(Name) + "\"");
			if (string.IsNullOrEmpty(Folder) == false)
			   {
			   S.Append(" folder=\"" + Tools.AttEncode(Folder) + "\"");
			   }
			if (string.IsNullOrEmpty(MP4Url) == false)
			   {
			   S.Append(" mp4url=\"" + Tools.AttEncode(MyMP4Url) + "\"");
			   }

			if (string.IsNullOrEmpty(PreviewImage) == false)
			   {
			   S.Append(" previewimage=\"" + Tools.AttEncode(PreviewImage) + "\"");
			   }

			// Crop and true are the reading constructor's defaults, so the scale and disablemenu
			// are written only when they differ, and an element without them reads back to the
			// same values.
			if (MyPreviewImageScale != BackImageScale.Crop)
			   {
			   S.Append(" previewimagescale=\"" + MyPreviewImageScale + "\"");
			   }

			// The three flags are always written through bool.ToString as True or False, which
			// Convert.ToBoolean parses back.
			S.Append(" loop=\"" + Loop + "\" autoplay=\"" + AutoPlay + "\" showcontrols=\"" + ShowControls + "\"");

			if (!DisableMenu)
			   {
			   S.Append(" disablemenu=\"" + MyDisableMenu + "\"");
			   }

			if (string.IsNullOrEmpty((string)OnEnd) == false)
				{
				S.Append(" onend=\"" + Tools.AttEncode((string)OnEnd) + "\"");
				}

			S.Append(" />\r\n");
			return S.ToString();
			}
		#endregion




		#region IEditableObject Members
		public double GetEditorImageRatio()
			{
			return 1;
			}

		/// <summary>
		/// Draws a square icon whose side is the row height minus 2, then the script id to its
		/// right. For a box at (10,20) sized 200 by 40, the shadow fills (13,23,38,38), the black
		/// square (11,21,38,38), the white video symbol (14,24,32,32) and the text area
		/// (54,20,156,40).
		/// </summary>
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, object State)
			{
			// The shadow is drawn first and sits 2 pixels right and down from the square, so the
			// square covers all but its lower and right edges.
			Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
			
			Rectangle ImageSize = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
            Canvas.FillRectangle(RenderBrush.Black, ImageSize);
			Canvas.FillPath(RenderBrush.White, ArtSymbols.Get(Symbols.Video, new RectangleF(ImageSize.Left + 3, ImageSize.Top + 3, ImageSize.Width - 6, ImageSize.Height - 6)));
			
			// The text area starts 4 pixels past a full row-height square and takes the remaining
			// width.
			Art.DrawScriptId(Canvas, Name, ScriptId, ZalneMex.Utilities.Art.TextHeight, TextBrush, 
				new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
            }
		#endregion
		
		#endregion Methods 

    }
}
