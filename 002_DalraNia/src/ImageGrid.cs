using System;
using System.Drawing;

using System.Xml;
using ZalneMex;
using System.Text;
using System.Collections.Generic;
using ZalneMex.Render;
using ZalneMex.Utilities;
using ZalneMex.CustomValues;
using ZalneMex.Languages;
using ZalneMex.Controls;

namespace DalraNia {
	namespace Animation {
		/// <summary>
		/// A library item that shows a grid of images from an image list, with its own fill,
		/// border, spacing and click script.
		/// </summary>
		class ImageGrid : ILibraryItem, IEditableObject {
			// Fields
			private ImageList MyImageList = new ImageList();
			private string MyFolder = null;
			private ImageViewScale MyImageScale;
			private int MyImageWidth = 100;
			private int MyImageHeight = 100;
			private int MyImageSpacing = 4;
			private Color MyColor = RenderColors.LightGray;
			private Color MyBorderColor = RenderColors.DarkGray;
			private BasicFillTypes MyFillType = BasicFillTypes.Solid;
			private BorderTypes MyBorderType = BorderTypes.Raised1;
			private int MyBorderWidth = 1;
			private int MyPadding = 1;
			private GridArrangeTypes MyArrangeType;
			private Script MyOnClick;
			private bool MyScaleImageSize = true;

			// Dictionary values
			private Dictionary<Sprite, ImageViewerState> MyDetails = new Dictionary<Sprite, ImageViewerState>();
			private Dictionary<string, ImageViewerState> MyIdDetails = new Dictionary<string, ImageViewerState>();

			// Return whether or not this has a script id
			public bool HasScriptId {
				get {
					return true;
				}
			}

			// Return whether or not this item can have vertical text
			public bool HasVerticalText {
				get {
					return false;
				}
			}

			// Return whether or not this item has a web page associated with it
			public bool HasWebPage {
				get {
					return false;
				}
			}

			// Return whether or not this has an outer border
			public bool HasOuterBorder {
				get {
					return false;
				}
			}

			// Return the number of possible angles for this item to rotate at
			public int RotateDivision {
				get {
					return 360;
				}
			}

			// Return whether or not this item can be added to a timeline
			public bool AllowInTimeline {
				get {
					return false;
				}
			}

			// Return whether or not this item's data is reloadable at any time
			public bool AllowReload {
				get {
					return false;
				}
			}

			// Return whether this item can be renamed
			public bool AllowRename {
				get {
					return true;
				}
			}

			// Return whether this item can be saved after creation
			public bool AllowSave {
				get {
					return false;
				}
			}

			// Return whether this item can be added to a movie
			public bool AllowInMovie {
				get {
					return true;
				}
			}

			// Return whether or not this item can be exported to an image
			public bool AllowConvertToImage {
				get {
					return false;
				}
			}

			// Return whether or not this item contains images
			public bool ContainsImages {
				get {
					return true;
				}
			}

			// Return whether or not the item contains the given image
			public bool ContainsImage(string Image) {
				return MyImageList != null && MyImageList.Contains(Image);
			}

			// Return whether or not this item can be flipped
			public bool AllowFlip {
				get {
					return true;
				}
			}

			// Return whether or not this item can be skewed
			public bool AllowSkew {
				get {
					return true;
				}
			}

			// Return the ratio of the editor image Width/Height
			public double GetEditorImageRatio() {
				return 1.0;
			}
		
			// Return the image view details for the given scriptid
			public ImageViewerState GetIdDetails(string NewId) {
				// A null id is looked up as an empty string, so an item with no script id still
				// shares one entry.
				if (NewId == null) {
					NewId = "";
				}
				if (MyIdDetails.ContainsKey(NewId)) {
					return MyIdDetails[NewId];
				}
				return null;
			}

			// Creat a new blank instance
			public ImageGrid() {
			}

			// Create a new instance from an XML node
			public ImageGrid(XmlNode N) {
				// Every attribute is optional, and a missing one keeps the field default, which
				// ToXml leaves out in the same way.
				if (N.Attributes["folder"] != null) {
					MyFolder = N.Attributes["folder"].Value;
				}
				if (N.Attributes["imagescale"] != null) {
					// An unknown scale name is ignored, which leaves the default value; this parse
					// ignores case while the other enum parses do not.
					try {
						MyImageScale = (ImageViewScale)Enum.Parse(typeof(ImageViewScale), N.Attributes["imagescale"].Value, true);
					} catch {
					}
				}
				if (N.Attributes["imagewidth"] != null) {
					MyImageWidth = Tools.ToInt(N.Attributes["imagewidth"].Value);
				}
				if (N.Attributes["imageheight"] != null) {
					MyImageHeight = Tools.ToInt(N.Attributes["imageheight"].Value);
				}
				if (N.Attributes["imagespacing"] != null) {
					MyImageSpacing = Tools.ToInt(N.Attributes["imagespacing"].Value);
				}
				if (N.Attributes["color"] != null) {
					MyColor = Tools.ToColor(N.Attributes["color"].Value, RenderColors.LightGray);
				}
				if (N.Attributes["bordercolor"] != null) {
					MyBorderColor = Tools.ToColor(N.Attributes["bordercolor"].Value, RenderColors.DarkGray);
				}
				if (N.Attributes["borderwidth"] != null) {
					MyBorderWidth = Tools.ToInt(N.Attributes["borderwidth"].Value);
				}
				if (N.Attributes["padding"] != null) {
					MyPadding = Tools.ToInt(N.Attributes["padding"].Value);
				}
				if (N.Attributes["scaleimagesize"] != null) {
					// Convert.ToBoolean accepts only "True" or "False" in any case and throws on
					// any other text.
					MyScaleImageSize = Convert.ToBoolean(N.Attributes["scaleimagesize"].Value);
				}
				if (N.Attributes["onclick"] != null) {
					MyOnClick = new Script(N.Attributes["onclick"].Value);
				}
				if (N.Attributes["filltype"] != null) {
					try {
						MyFillType = (BasicFillTypes)Enum.Parse(typeof(BasicFillTypes), N.Attributes["filltype"].Value);
					} catch {
					}
				}
				if (N.Attributes["bordertype"] != null) {
					try {
						MyBorderType = (BorderTypes)Enum.Parse(typeof(BorderTypes), N.Attributes["bordertype"].Value);
					} catch {
					}
				}
				if (N.Attributes["arrangetype"] != null) {
					try {
						MyArrangeType = (GridArrangeTypes)Enum.Parse(typeof(GridArrangeTypes), N.Attributes["arrangetype"].Value);
					} catch {
					}
				}

				XmlNode NewNode = N.FirstChild;
				while (NewNode != null) {
					switch (NewNode.Name) {
						// Only an ImageList child is read and other child nodes are skipped; with
						// several, the last one wins.
						case "ImageList": MyImageList = new ImageList(NewNode); break;
					}
					NewNode = NewNode.NextSibling;
				}
			}

			// Create a duplicate of the specified image grid
			public ImageGrid(ImageGrid NewImageGrid) {
				MyFolder = NewImageGrid.Folder;
				MyImageScale = NewImageGrid.ImageScale;
				MyImageWidth = NewImageGrid.ImageWidth;
				MyImageHeight = NewImageGrid.ImageHeight;
				MyImageSpacing = NewImageGrid.ImageSpacing;
				MyColor = NewImageGrid.Color;
				MyBorderColor = NewImageGrid.BorderColor;
				MyBorderWidth = NewImageGrid.BorderWidth;
				MyPadding = NewImageGrid.Padding;
				MyFillType = NewImageGrid.FillType;
				MyBorderType = NewImageGrid.BorderType;
				// The arrangement is read from the field directly because it is private to the
				// same class.
				MyArrangeType = NewImageGrid.MyArrangeType;
				MyScaleImageSize = NewImageGrid.ScaleImageSize;
				// The image list is duplicated so the two grids do not share one list, while the
				// OnClick script object is shared.
				MyImageList = NewImageGrid.ImageList.Duplicate();
				MyOnClick = NewImageGrid.OnClick;
			}

			// Return/Set the folder
			public string Folder {
				get {
					return MyFolder;
				}
				set {
					MyFolder = value;
				}
			}

			// Returns a suggested size for the new item to be
			public Size DefaultSize {
				get {
					return new Size(300, 200);
				}
			}

			// Return the Image Grid Type
			public LibraryItemTypes Type {
				get {
					return LibraryItemTypes.ImageGrid;
				}
			}

			// Return a duplicate copy of this object
			public ILibraryItem Duplicate() {
				return new ImageGrid(this);
			}

			// Return/Set the ImageList
			[EditableAttribute(Custom = true, Icon = "ImageSequence", Help = "~ImageListHelp")]
			public ImageList ImageList {
				get {
					return MyImageList;
				}
				set {
					// The change is only announced when the value really differs, so setting the
					// same value raises no change event.
					if (MyImageList != value) {
						MyImageList = value;
						GlobalChange.ChangeValue(this, "ImageList");
					}
				}
			}

			// Return/Set the Script for the image
			[EditableAttribute(Help = "~OnClickHelp")]
			public Script OnClick {
				get {
					return MyOnClick;
				}
				set {
					// Unlike the other setters this one always announces a change, even when the
					// value is the same.
					MyOnClick = value;
					GlobalChange.ChangeValue(this, "OnClick");
				}
			}

			// Return/Set the FillType
			[EditableAttribute(Help = "~FillTypeHelp")]
			public BasicFillTypes FillType {
				get {
					return MyFillType;
				}
				set {
					if (MyFillType != value) {
						MyFillType = value;
						GlobalChange.ChangeValue(this, "FillType");
					}
				}
			}

			// Return/Set the Color
			[EditableAttribute(Help = "~ColorHelp")]
			public Color Color {
				get {
					return MyColor;
				}
				set {
					if (MyColor != value) {
						MyColor = value;
						GlobalChange.ChangeValue(this, "Color");
					}
				}
			}

			// Return/Set the Border
			[EditableAttribute(Help = "~BorderTypeHelp")]
			public BorderTypes BorderType {
				get {
					return MyBorderType;
				}
				set {
					if (MyBorderType != value) {
						MyBorderType = value;
						GlobalChange.ChangeValue(this, "BorderType");
					}
				}
			}

			// Return/Set the Border Color
			[EditableAttribute(RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderColorHelp")]
			public Color BorderColor {
				get {
					return MyBorderColor;
				}
				set {
					if (MyBorderColor != value) {
						MyBorderColor = value;
						GlobalChange.ChangeValue(this, "BorderColor");
					}
				}
			}

			// Return/Set the Border Width
			[EditableAttribute(Min = 0, Max = 100, RequiresValue = new string[] { "BorderType", "!None" }, Help = "~BorderWidthHelp")]
			public int BorderWidth {
				get {
					return MyBorderWidth;
				}
				set {
					if (MyBorderWidth != value) {
						MyBorderWidth = value;
						GlobalChange.ChangeValue(this, "BorderWidth");
					}
				}
			}

			// Return/Set the Padding
			[EditableAttribute(Min = 0, Max = 100, Help = "~PaddingHelp")]
			public int Padding {
				get {
					return MyPadding;
				}
				set {
					if (MyPadding != value) {
						MyPadding = value;
						GlobalChange.ChangeValue(this, "Padding");
					}
				}
			}

			// Return/Set arrangement type
			[EditableAttribute(Help = "~ArrangeTypeHelp")]
			public GridArrangeTypes ArrangeType {
				get {
					return MyArrangeType;
				}
				set {
					if (MyArrangeType != value) {
						MyArrangeType = value;
						GlobalChange.ChangeValue(this, "ArrangeType");
					}
				}
			}

			// Return/Set whether the image is scaled to fit, and if aspect is respected
			[EditableAttribute(Help = "~ImageScaleHelp")]
			public ImageViewScale ImageScale {
				get {
					return MyImageScale;
				}
				set {
					if (MyImageScale != value) {
						MyImageScale = value;
						GlobalChange.ChangeValue(this, "ImageScale");
					}
				}
			}

			// Return/Set the ImageWidth
			[EditableAttribute(Min = 10, Max = 1000, Help = "~ImageWidthHelp")]
			public int ImageWidth {
				get {
					return MyImageWidth;
				}
				set {
					if (MyImageWidth != value) {
						MyImageWidth = value;
						GlobalChange.ChangeValue(this, "ImageWidth");
					}
				}
			}

			// Return/Set the ImageHeight
			[EditableAttribute(Min = 10, Max = 1000, Help = "~ImageHeightHelp")]
			public int ImageHeight {
				get {
					return MyImageHeight;
				}
				set {
					if (MyImageHeight != value) {
						MyImageHeight = value;
						GlobalChange.ChangeValue(this, "ImageHeight");
					}
				}
			}

			// Return/Set the ImageSpacing
			[EditableAttribute(Min = 0, Max = 100, Help = "~ImageSpacingHelp")]
			public int ImageSpacing {
				get {
					return MyImageSpacing;
				}
				set {
					if (MyImageSpacing != value) {
						MyImageSpacing = value;
						GlobalChange.ChangeValue(this, "ImageSpacing");
					}
				}
			}

			// Return/Set whether to scale the height and width to match the image
			[EditableAttribute(Help = "~ScaleImageSizeHelp")]
			public bool ScaleImageSize {
				get {
					return MyScaleImageSize;
				}
				set {
					if (MyScaleImageSize != value) {
						MyScaleImageSize = value;
						GlobalChange.ChangeValue(this, "ScaleImageSize");
					}
				}
			}

			// Return the value of this item
			public Object Value {
				get {
					// The grid holds no single value, so the getter always gives null and the
					// setter does nothing.
					return null;
				}
				set {
				}
			}

			// Break downn the object (ie sprites that are no longer referenced should release their allocations)
			public void Dispose() {
			}

			// Return the image used to represent this item in the animator
			public RenderImage GetEditorImage() {
				return ImageManager.Get("ImageGrid");
			}

			// Return the name of this object in the designer
			public LangText GetEditorName() {
				// The name is a language key built from the class name, which gives "~ImageGrid".
				return new LangText("~" + this.GetType().Name);
			}

			// Serialize the image grid to XML
			public string ToXml(string Name) {
				StringBuilder NewText = new StringBuilder();
				NewText.Append("\t\t<ImageGrid name=\"" + Tools.AttEncode(Name) + "\"");
				if (MyFolder != null && MyFolder != "") {
					NewText.Append(" folder=\"" + Tools.AttEncode(MyFolder) + "\"");
				}
				// Each attribute is written only when it differs from the default the reading
				// constructor starts with, so a field default and its value here must change
				// together.
				if (MyImageScale != default(ImageViewScale)) {
					NewText.Append(" imagescale=\"" + MyImageScale.ToString() + "\"");
				}
				if (MyColor != RenderColors.LightGray) {
					NewText.Append(" color=\"" + Tools.FromColor(MyColor) + "\"");
				}
				if (MyBorderColor != RenderColors.DarkGray) {
					NewText.Append(" bordercolor=\"" + Tools.FromColor(MyBorderColor) + "\"");
				}
				if (MyFillType != BasicFillTypes.Solid) {
					NewText.Append(" filltype=\"" + MyFillType.ToString() + "\"");
				}
				if (MyBorderType != BorderTypes.Raised1) {
					NewText.Append(" bordertype=\"" + MyBorderType.ToString() + "\"");
				}
				if (MyBorderWidth != 1) {
					NewText.Append(" borderwidth=\"" + MyBorderWidth.ToString() + "\"");
				}
				if (MyPadding != 1) {
					NewText.Append(" padding=\"" + MyPadding.ToString() + "\"");
				}
				if (MyArrangeType != default(GridArrangeTypes)) {
					NewText.Append(" arrangetype=\"" + MyArrangeType.ToString() + "\"");
				}
				if (MyImageWidth != 100) {
					NewText.Append(" imagewidth=\"" + MyImageWidth + "\"");
				}
				if (MyImageHeight != 100) {
					NewText.Append(" imageheight=\"" + MyImageHeight + "\"");
				}
				if (MyImageSpacing != 4) {
					NewText.Append(" imagespacing=\"" + MyImageSpacing + "\"");
				}
				if (MyScaleImageSize == false) {
					// A true value is never written because true is the default, so only "False"
					// shows up in the file.
					NewText.Append(" scaleimagesize=\"" + MyScaleImageSize + "\"");
				}
				if (MyOnClick != null && string.IsNullOrEmpty(MyOnClick)==false) {
					NewText.Append(" onclick=\"" + Tools.AttEncode(MyOnClick) + "\"");
				}
				NewText.Append(" >\r\n");
				// An empty image list writes no child element, and reading that back gives a new
				// empty list.
				if (MyImageList.Count > 0) {
					NewText.Append(MyImageList.ToXml());
				}
				NewText.Append("\t\t</ImageGrid>\r\n");
				return NewText.ToString();
			}

			// Return whether or not the given section matches this sections style
			public bool MatchesStyle(ImageGrid NewImageGrid) {
				// Only colours, fill and border are compared; sizes, spacing, padding, scaling and
				// arrangement do not count as style.
				return NewImageGrid.BorderColor == BorderColor && NewImageGrid.BorderType == BorderType && NewImageGrid.BorderWidth == BorderWidth && NewImageGrid.Color == Color && NewImageGrid.FillType == FillType;
			}

			// Return the name to be used in automatic sorting
			public string SortName {
				get {
					return null;
				}
			}

			// Render a preview of this item for the library
			public void RenderPreview(RenderGraphics Canvas, Rectangle Box, string Name, string ScriptId, RenderBrush TextBrush, Object State) {
				// The shadow is a square with sides of Box.Height less 2, moved 2 pixels right and
				// down from the inner square, so the preview is square whatever the box width.
				Canvas.FillRectangle(ArtColors.ShadowBrush, new Rectangle(Box.Left + 3, Box.Top + 3, Box.Height - 2, Box.Height - 2));
				Rectangle InsideBox = new Rectangle(Box.Left + 1, Box.Top + 1, Box.Height - 2, Box.Height - 2);
				Canvas.FillRectangle(ArtColors.InputBrush, InsideBox);
				if (ImageList.Count > 0) {
					Library OurLibrary = State as Library;
					if (OurLibrary != null) {
						// Only the first image is previewed, and only when State is a Library
						// holding that name as an image item.
						ILibraryItem NewItem = OurLibrary[ImageList[0].Name];
						if (NewItem != null && NewItem.Type == LibraryItemTypes.Image) {
							RenderImage NewImage = (RenderImage)NewItem.Value;
							if (NewImage != null) {
								Art.DrawImageInCentre(Canvas, NewImage, new Rectangle(InsideBox.Left + 2, InsideBox.Top + 2, InsideBox.Width - 4, InsideBox.Height - 4));
							}
						}
					}
				}
				Canvas.DrawRectangle(ArtColors.InputEdgePen, InsideBox);
				// The script id text starts 4 pixels to the right of the square, which takes up
				// the first Box.Height pixels.
				Art.DrawScriptId(Canvas, Name, ScriptId, Art.TextHeight, TextBrush, new Rectangle(Box.Left + Box.Height + 4, Box.Top, Box.Width - 4 - Box.Height, Box.Height));
			}
		}
	} //Animation
}
