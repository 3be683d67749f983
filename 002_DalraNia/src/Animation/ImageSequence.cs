namespace DalraNia.Animation
{
	using System;
	using System.Xml;
	using System.Text;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;

	using ZalneMex;
	using ZalneMex.Render;
	using ZalneMex.Languages;
	using ZalneMex.Utilities;
	using ZalneMex.CustomValues;
	using ZalneMex.Controls;

	/// <summary>
	/// Image sequence
	/// </summary>
	internal class ImageSequence : ILibraryItem, IEditableObject, IAnimatedObject
	{
		private ImageList MyImageList = new ImageList();
		private string MyFolder;
		private bool MyAutoPlay = true;
		private bool MyLoop = true;
		private double MySpeed = 1;
		private ImageViewScale MyImageScale;
		/// <summary>
		/// Each placed sprite gets its own playback state. The second map looks the same states up
		/// by script id, and the empty string stands for sprites without an id.
		/// </summary>
		private Dictionary<Sprite, ImageViewerState> MyDetails = new Dictionary<Sprite, ImageViewerState>();
		private Dictionary<string, ImageViewerState> MyIdDetails = new Dictionary<string, ImageViewerState>();

		/// <summary>
		/// Create a default image sequence
		/// </summary>
		public ImageSequence()
		{
		}
	
		/// <summary>
		/// Create an image sequence based on the given node
		/// </summary>
		public ImageSequence(XmlNode N)
		{
			if (N.Attributes["folder"]!=null)
			{
				MyFolder = N.Attributes["folder"].Value;
			}
			if (N.Attributes["autoplay"]!=null)
			{
				MyAutoPlay = Convert.ToBoolean(N.Attributes["autoplay"].Value);
			}
			if (N.Attributes["loop"]!=null)
			{
				MyLoop = Convert.ToBoolean(N.Attributes["loop"].Value);
			}
			if (N.Attributes["speed"]!=null)
			{
				MySpeed = N.Attributes["speed"].Value.ToDouble();
			}
			if (N.Attributes["imagescale"]!=null)
			{
				try
				{
					// An unrecognised scale name is ignored, which keeps the default scale.
					MyImageScale = (ImageViewScale)System.Enum.Parse(typeof(ImageViewScale), N.Attributes["imagescale"].Value, true);
				}
				catch
				{
				}
			}
			
			// Only ImageList children are read; a later ImageList replaces an earlier one.
			for (XmlNode M = N.FirstChild; M!=null; M = M.NextSibling)
			{
				switch (M.Name)
				{
					case "ImageList":
						MyImageList = new ImageList(M);
						break;
				}
			}
		}

		/// <summary>
		/// Create a duplicate image sequence.
		/// </summary>
		public ImageSequence(ImageSequence NewImageSequence)
		{
			MyFolder = NewImageSequence.Folder;
			MyImageScale = NewImageSequence.ImageScale;
			MyAutoPlay = NewImageSequence.AutoPlay;
			MyLoop = NewImageSequence.Loop;
			MySpeed = NewImageSequence.Speed;
			// The list is duplicated, and per-sprite states are not copied, so the duplicate
			// starts with no playback state.
			MyImageList = NewImageSequence.ImageList.Duplicate();
		}

		#region ILibraryItem
		/// <summary>
		/// Whether the item is allowed to have a script id
		/// </summary>
		public bool HasScriptId
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether needs to display vertical text
		/// </summary>
		public bool HasVerticalText
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the item is allowed to have a webpage
		/// </summary>
		public bool HasWebPage
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the item should have a bounding border displayed
		/// </summary>
		public bool HasOuterBorder
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Rotate number of division
		/// </summary>
		public int RotateDivision
		{
			get
			{
				return 90;
			}
		}

		/// <summary>
		/// Whether the item is allowed to be placed in a timeline
		/// </summary>
		public bool AllowInTimeline
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the item is allowed to be reloaded
		/// </summary>
		public bool AllowReload
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the item is allowed to be renamed
		/// </summary>
		public bool AllowRename
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether the item is allowed to be saved
		/// </summary>
		public bool AllowSave
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Whether the item is allowed to be placed in a movie
		/// </summary>
		public bool AllowInMovie
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether the item can be converted to an image
		/// </summary>
		public bool AllowConvertToImage
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Whether contains images
		/// </summary>
		public bool ContainsImages
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Whether the item contains the named image
		/// </summary>
		public bool ContainsImage(string Image)
		{
			return (MyImageList!=null && MyImageList.Contains(Image));
		}

		/// <summary>
		/// Whether the item is allowed to be flipped
		/// </summary>
		public bool AllowFlip
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Whether the item is allowed to be skewed
		/// </summary>
		public bool AllowSkew
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Adds a state to the item
		/// </summary>
		public void AddState(Sprite NewSprite)
		{
			GetIdDetails(NewSprite);
		}
		
		/// <summary>
		/// Creates the state on first call for a sprite. Each state holds its own copy of the
		/// images, so URLs added later change only that state.
		/// </summary>
		public ImageViewerState GetIdDetails(Sprite NewSprite)
		{
			ImageViewerState S;
			lock(this)
			{
				if (MyDetails.ContainsKey(NewSprite)==false)
				{
					S = new ImageViewerState();
					S.CurrentPlaying = AutoPlay;
					S.Speed = Speed;
					S.List = MyImageList.Duplicate();
					MyDetails.Add(NewSprite, S);
					// When two sprites share a script id, only the first one's state is reachable
					// by id. Sprites without an id share the empty-string key in the same
					// first-wins way.
					if (NewSprite.ScriptId!=null && NewSprite.ScriptId.Length>0)
					{
						if (MyIdDetails.ContainsKey(NewSprite.ScriptId)==false)
						{
							MyIdDetails.Add(NewSprite.ScriptId, S);
						}
					}
					else
					{
						if (MyIdDetails.ContainsKey("")==false)
						{
							MyIdDetails.Add("", S);
						}
					}
				}
			}
			// The lookup is outside the lock, which is only safe because states are never removed
			// except in Reset.
			return MyDetails[NewSprite];
		}
		
		/// <summary>
		/// The width to height ratio of the image in the editor
		/// </summary>
		public double GetEditorImageRatio()
		{
			return 1;
		}

		/// <summary>
		/// A null id is treated as the empty id. An unknown id returns null, and the methods below
		/// would then throw.
		/// </summary>
		public ImageViewerState GetIdDetails(string NewId)
		{
			if (NewId==null)
			{
				NewId = "";
			}
			if (MyIdDetails.ContainsKey(NewId))
			{
				return MyIdDetails[NewId];
			}
			return null;
		}
		
		public void Next(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			// Without Loop, advancing stops at the last image. With Loop it wraps from the last
			// image back to 0.
			if (Loop || S.CurrentImage<S.List.Count-1)
			{
				S.CurrentImage++;
				if (S.CurrentImage>=S.List.Count)
				{
					S.CurrentImage = 0;
				}
				S.CurrentStateTime = 0;
			}
		}
		
		public void Previous(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			if (Loop || S.CurrentImage>0)
			{
				S.CurrentImage--;
				if (S.CurrentImage<0)
				{
					S.CurrentImage = S.List.Count-1;
				}
				S.CurrentStateTime = 0;
			}
		}
		
		public void First(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			if (S.CurrentImage!=0)
			{
				S.CurrentImage = 0;
				S.CurrentStateTime = 0;
			}
		}

		public void Last(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			if (S.CurrentImage!=S.List.Count-1)
			{
				S.CurrentImage = S.List.Count-1;
				S.CurrentStateTime = 0;
			}
		}
		
		public string GetImage(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			// An empty list has no current image, so null is returned here rather than an index
			// error.
			if (S.List.Count==0)
			{
				return null;
			}
			return S.List[S.CurrentImage].Name;
		}
		
		public int GetIndex(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);

			return S.CurrentImage;
		}
		
		public void SetSpeed(String ScriptId, double Speed)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			S.Speed = Speed;
		}
		
		public double GetSpeed(String ScriptId)
		{
			ImageViewerState S = GetIdDetails(ScriptId);

			return S.Speed;
		}
		
		public void OpenIndex(String ScriptId, int Index)
		{
			ImageViewerState S = GetIdDetails(ScriptId);
			
			// An index out of range, or the current one, is ignored and does not restart the image
			// timer.
			if (S.CurrentImage!=Index && Index>=0 && Index<S.List.Count)
			{
				S.CurrentImage = Index;
				S.CurrentStateTime = 0;
			}
		}
		
		public void OpenImage(String ScriptId, string Name)
		{
			ImageViewerState S = GetIdDetails(ScriptId);

			// Only the first image with this name is opened; if none matches, nothing changes.
			for (int I = 0; I<S.List.Count; I++) 
			{
				if (S.List[I].Name==Name)
				{
					OpenIndex(ScriptId, I);
					return;
				}
			}
		}
		
		public void AddUrl(String ScriptId, string Name, string Url) 
		{
			ImageViewerState S = GetIdDetails(ScriptId);

			S.List.Value.Add(new ImageListItem(Name, Url));
		}
		
		public void ClearUrls() 
		{
			MyImageList.ClearUrls();
			lock (this)
			{
				foreach (ImageViewerState S in MyDetails.Values)
				{
					S.List.ClearUrls();
				}
			}
		}

		public void Update(double TimeChange)
		{
			lock (this)
			{
				IDictionaryEnumerator E = MyDetails.GetEnumerator();
				while (E.MoveNext())
				{
					// Gets the existing state, since every key already has one. It re-enters the
					// lock, which is allowed because Monitor is reentrant.
					ImageViewerState S = GetIdDetails((Sprite)E.Key);
					if (S.CurrentPlaying) 
					{
						if (((Sprite)E.Key).IsCurrentVisible)
						{
							// Time only builds up while the sprite is visible and the sequence can
							// still move forward.
							if (Loop || (S.Speed>=0 ? S.CurrentImage<S.List.Count-1 : S.CurrentImage>0))
							{
								// With speed 0.5 and a TimeChange of 1, each call adds 0.5, so the
								// image advances every second call.
								S.CurrentStateTime += (TimeChange*S.Speed);
								// At most one step is taken per call, and the remainder is kept. A
								// large TimeChange can therefore leave the time at 1 or more for
								// later calls.
								if (S.Speed>0 && S.CurrentStateTime>=1)
								{
									S.CurrentImage++;
									if (S.CurrentImage>=S.List.Count)
									{
										S.CurrentImage = 0;
									}
									S.CurrentStateTime-=1;
								}
								else if (S.Speed<0 && S.CurrentStateTime<=-1)
								{
									S.CurrentImage--;
									if (S.CurrentImage<0)
									{
										S.CurrentImage = S.List.Count-1;
									}
									S.CurrentStateTime+=1;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets the item for the next movie
		/// </summary>
		public void Reset()
		{
			// Drops all per-sprite playback, so the next movie creates fresh states from the
			// current settings.
			MyDetails.Clear();
			MyIdDetails.Clear();
			MyImageList.ClearUrls();
		}
		
		/// <summary>
		/// The folder of the item
		/// </summary>
		public string Folder
		{
			set
			{
				MyFolder = value;
			}
			get
			{
				return MyFolder;
			}
		}

		/// <summary>
		/// The default size of the item
		/// </summary>
		public Size DefaultSize
		{
			get
			{
				return new Size(300, 200);
			}
		}

		/// <summary>
		/// The type of library item
		/// </summary>
		public LibraryItemTypes Type
		{
			get
			{
				return LibraryItemTypes.ImageSequence;
			}
		}
		#endregion
		
		public ILibraryItem Duplicate()
		{
			return new ImageSequence(this);
		}

		#region IEditableObject
		/// <summary>
		/// The list of images
		/// </summary>
		[Editable(Custom=true, Icon="ImageSequence", Help="~ImageListHelp")]
		public ImageList ImageList
		{
			get
			{
				return MyImageList;
			}
			set
			{
				if (MyImageList!=value)
				{
					MyImageList = value;
					ZalneMex.GlobalChange.ChangeValue(this, "ImageList");
				}
			}
		}

		/// <summary>
		/// Whether to autoplay the sequence
		/// </summary>
		[Editable(Help="~ImageViewerAutoPlayHelp")]
		public bool AutoPlay
		{
			get
			{
				return MyAutoPlay;
			}
			set
			{
				if (MyAutoPlay!=value)
				{
					MyAutoPlay = value;
					ZalneMex.GlobalChange.ChangeValue(this, "AutoPlay");
				}
			}
		}
		
		/// <summary>
		/// Whether to loop the sequence
		/// </summary>
		[Editable(Help="~ImageViewerLoopHelp")]
		public bool Loop
		{
			get
			{
				return MyLoop;
			}
			set
			{
				if (MyLoop!=value)
				{
					MyLoop = value;
					ZalneMex.GlobalChange.ChangeValue(this, "Loop");
				}
			}
		}

		/// <summary>
		/// The speed of the sequence
		/// </summary>
		[Editable(Help="~ImageSequenceSpeedHelp")]
		public double Speed
		{
			get
			{
				return MySpeed;
			}
			set
			{
				if (MySpeed!=value)
				{
					MySpeed = value;
					ZalneMex.GlobalChange.ChangeValue(this, "Speed");
				}
			}
		}

		/// <summary>
		/// The image scaling method currently in use
		/// </summary>
		[Editable(Help="~ImageScaleHelp")]
		public ImageViewScale ImageScale
		{
			get
			{
				return MyImageScale;
			}
			set
			{
				if (MyImageScale!=value)
				{
					MyImageScale = value;
					ZalneMex.GlobalChange.ChangeValue(this, "ImageScale");
				}
			}
		}

		public object Value
		{
			set
			{
				
			}
			get
			{
				return null;
			}
		}
		#endregion
		
		#region LibraryItem
		public void Dispose()
		{
		}
		#endregion
		
		/// <summary>
		/// Get the editor image
		/// </summary>
		public RenderImage GetEditorImage()
		{
			return ImageManager.Get("ImageSequence");
		}

		/// <summary>
		/// Get the name for this type of item
		/// </summary>
		public LangText GetEditorName()
		{
			return new LangText("~"+GetType().Name);
		}

		/// <summary>
		/// Get the xml string for this image sequence
		/// </summary>
		public string ToXml(string Name)
		{
			StringBuilder Xml = new StringBuilder();
			Xml.Append("\t\t<ImageSequence name=\""+Name.AttEncode()+"\"");
			if (String.IsNullOrEmpty(MyFolder)==false)
			{
				Xml.Append(" folder=\""+MyFolder.AttEncode()+"\"");
			}
			// Zero is the enum's default, so it is left out and the reader falls back to the same
			// default.
			if (MyImageScale!=0)
			{
				Xml.Append(" imagescale=\""+MyImageScale+"\"");
			}
			if (MyAutoPlay == false)
			{
				Xml.Append(" autoplay=\""+MyAutoPlay+"\"");
			}
			if (MyLoop == false)
			{
				Xml.Append(" loop=\""+MyLoop+"\"");
			}
			if (MySpeed!=1)
			{
				Xml.Append(" speed=\""+MySpeed+"\"");
			}
			Xml.Append(" >\r\n");
			if (MyImageList.Count>0)
			{
				Xml.Append(MyImageList.ToXml());
			}
			Xml.Append("\t\t</ImageSequence>\r\n");
			return Xml.ToString();
		}

		// IListable implementation
		#region IListable
		public string SortName
		{
			get
			{
				return null;
			}
		}
		#endregion
		
		#region IAnimatedObject
		public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, Object State)
		{
			// The square thumbnail is Box.Height wide, and the script id text is drawn to its
			// right.
			Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left+3, Box.Top+3, Box.Height-2, Box.Height-2));
			Rectangle R = new Rectangle(Box.Left+1, Box.Top+1, Box.Height-2, Box.Height-2);
			Canvas.FillRectangle(ArtColors.InputBrush, R);
			if (ImageList.Count>0 && State is Library)
			{
				// The preview shows only the first image, and only when State is the Library that
				// can resolve its name.
				ILibraryItem Li = ((Library)State)[ImageList[0].Name];
				if (Li!=null && Li.Type==LibraryItemTypes.Image)
				{
					RenderImage Image = (RenderImage)Li.Value;
					if (Image!=null)
					{
						Art.DrawImageInCentre(Canvas, Image, new Rectangle(R.Left+2, R.Top+2, R.Width-4, R.Height-4));
					}
				}
			}
			Canvas.DrawRectangle(ArtColors.InputEdgePen, R);
			Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left+Box.Height+4, Box.Top, Box.Width-4-Box.Height, Box.Height));
		}
		#endregion
	}
}
