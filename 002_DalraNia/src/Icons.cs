/*
 * Registers the program's icon and cursor images in the shared ZalneMex.Utilities.ImageManager,
 * each under a string key that other code can later look up by name. Icons.Load is the single
 * entry point. Each line builds a new ZalneMex.Render.RenderImage from typeof(AnimatorForm) and a
 * resource name that starts with "Images." and ends with ".png", then passes it to
 * ImageManager.Add with its key. Most keys repeat the file name, but a few do not, and one file is
 * registered under two keys. A final block adds seven more images only when
 * ZalneMex.Tools.IsRunningOnMac is true, so which keys exist depends on the platform.
 */
namespace DalraNia {
	/// <summary>
	/// Holds no state of its own. The class only groups the registration calls, and the registered
	/// images live in ImageManager afterwards, not here. Nothing in this class calls Load, so the
	/// keys are in the manager only after some caller has run it.
	/// </summary>
	class Icons {
		/// <summary>
		/// Runs the registrations top to bottom with no checks, loops or return value, and each
		/// line is independent of the others. Load does not guard against a second call, so what
		/// happens if it runs twice depends on how ImageManager.Add treats a key it has already
		/// seen. If building any one RenderImage throws, the exception leaves Load at that line and
		/// none of the later keys are added.
		/// </summary>
		public static void Load() {
			// Every entry hands RenderImage typeof(AnimatorForm) rather than this class's type,
			// together with the dotted resource name. The key in the first argument is the only
			// name other code uses to fetch the image, and it need not match the file name.
			// Renaming AnimatorForm or the Images folder would touch every line in this method at
			// once.
			ZalneMex.Utilities.ImageManager.Add("DalraNia3Text", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DalraNia3Text.png"));
			// This key and the plain "Drarevex" key further down are separate entries with
			// separate resource files. Renaming one leaves the other as it is.
			ZalneMex.Utilities.ImageManager.Add("DrarevexText", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DrarevexText.png"));
			// "Folder" and the later "Open" both load Images.Folder.png. Each line constructs its
			// own RenderImage, so the manager holds two objects for one file under two keys.
			// Replacing that png changes the picture for both keys.
			ZalneMex.Utilities.ImageManager.Add("Folder", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Folder.png"));
			ZalneMex.Utilities.ImageManager.Add("ClipArt", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ClipArt.png"));
			ZalneMex.Utilities.ImageManager.Add("ImageGrid", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ImageGrid.png"));
			ZalneMex.Utilities.ImageManager.Add("SoundLink", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.SoundLink.png"));
			ZalneMex.Utilities.ImageManager.Add("TiltX", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.TiltX.png"));
			ZalneMex.Utilities.ImageManager.Add("TiltY", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.TiltY.png"));
			ZalneMex.Utilities.ImageManager.Add("FloodFill", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.FloodFill.png"));
			ZalneMex.Utilities.ImageManager.Add("ImportLibrary", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ImportLibrary.png"));
			ZalneMex.Utilities.ImageManager.Add("OptionList", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.OptionList.png"));
			// Key and file differ here: the key "HTML" is backed by Images.Jigsaw.png. No "Jigsaw"
			// key is registered by this method, so renaming this resource means editing only the
			// second string on this line, while callers keep asking for "HTML".
			ZalneMex.Utilities.ImageManager.Add("HTML", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Jigsaw.png"));
			ZalneMex.Utilities.ImageManager.Add("ResizeMovie", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeMovie.png"));
			ZalneMex.Utilities.ImageManager.Add("Video", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Video.png"));
			// The key keeps the same upper-case spelling as the file name. Whether a lookup with
			// other casing finds it depends on how ImageManager compares keys, which this method
			// does not control.
			ZalneMex.Utilities.ImageManager.Add("GIF", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.GIF.png"));
			ZalneMex.Utilities.ImageManager.Add("Import", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Import.png"));
			ZalneMex.Utilities.ImageManager.Add("Frame", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Frame.png"));
			ZalneMex.Utilities.ImageManager.Add("Close", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Close.png"));
			ZalneMex.Utilities.ImageManager.Add("Color", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Color.png"));
			ZalneMex.Utilities.ImageManager.Add("Alert", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Alert.png"));
			ZalneMex.Utilities.ImageManager.Add("Error", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Error.png"));
			ZalneMex.Utilities.ImageManager.Add("ShapeLayer", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ShapeLayer.png"));
			ZalneMex.Utilities.ImageManager.Add("LineLayer", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.LineLayer.png"));
			ZalneMex.Utilities.ImageManager.Add("ZoomPlus", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ZoomPlus.png"));
			ZalneMex.Utilities.ImageManager.Add("ZoomMinus", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ZoomMinus.png"));
			// Another key that differs from its file: "New" maps to Images.NewMovie.png. The next
			// line likewise maps "Play" to Images.PlayMovie.png, so matching keys to resources by
			// text alone misses these two.
			ZalneMex.Utilities.ImageManager.Add("New", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.NewMovie.png"));
			ZalneMex.Utilities.ImageManager.Add("Play", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.PlayMovie.png"));
			ZalneMex.Utilities.ImageManager.Add("Save", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Save.png"));
			ZalneMex.Utilities.ImageManager.Add("SaveAs", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.SaveAs.png"));
			// This is the second registration of Images.Folder.png, this time under the key
			// "Open". See the "Folder" entry near the top.
			ZalneMex.Utilities.ImageManager.Add("Open", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Folder.png"));
			ZalneMex.Utilities.ImageManager.Add("Export", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Export.png"));
			ZalneMex.Utilities.ImageManager.Add("Movie", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Movie.png"));
			ZalneMex.Utilities.ImageManager.Add("Help", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Help.png"));
			ZalneMex.Utilities.ImageManager.Add("AddFolder", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AddFolder.png"));
			ZalneMex.Utilities.ImageManager.Add("Image", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Image.png"));
			ZalneMex.Utilities.ImageManager.Add("Cut", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Cut.png"));
			ZalneMex.Utilities.ImageManager.Add("Copy", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Copy.png"));
			ZalneMex.Utilities.ImageManager.Add("Paste", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Paste.png"));
			ZalneMex.Utilities.ImageManager.Add("Undo", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Undo.png"));
			ZalneMex.Utilities.ImageManager.Add("Redo", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Redo.png"));
			ZalneMex.Utilities.ImageManager.Add("Info", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Info.png"));
			ZalneMex.Utilities.ImageManager.Add("Delete", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Delete.png"));
			ZalneMex.Utilities.ImageManager.Add("Top", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Top.png"));
			ZalneMex.Utilities.ImageManager.Add("Up", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Up.png"));
			ZalneMex.Utilities.ImageManager.Add("Down", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Down.png"));
			ZalneMex.Utilities.ImageManager.Add("Bottom", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Bottom.png"));
			// "Drarevex" and "DrarevexText" are separate keys backed by separate files. Both files
			// must be packaged for their lines to load.
			ZalneMex.Utilities.ImageManager.Add("Drarevex", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Drarevex.png"));
			ZalneMex.Utilities.ImageManager.Add("Mail", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Mail.png"));
			ZalneMex.Utilities.ImageManager.Add("Edit", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Edit.png"));
			ZalneMex.Utilities.ImageManager.Add("Text", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Text.png"));
			ZalneMex.Utilities.ImageManager.Add("Button", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Button.png"));
			// From here a run of shape-named keys follows, each a plain entry whose key equals its
			// file name. A new icon of this kind would follow the same one-line pattern with its
			// own png under Images.
			ZalneMex.Utilities.ImageManager.Add("Rectangle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Rectangle.png"));
			ZalneMex.Utilities.ImageManager.Add("RoundRectangle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.RoundRectangle.png"));
			ZalneMex.Utilities.ImageManager.Add("Line", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Line.png"));
			ZalneMex.Utilities.ImageManager.Add("Circle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Circle.png"));
			ZalneMex.Utilities.ImageManager.Add("Triangle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Triangle.png"));
			ZalneMex.Utilities.ImageManager.Add("Lock", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Lock.png"));
			ZalneMex.Utilities.ImageManager.Add("AddTime", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AddTime.png"));
			ZalneMex.Utilities.ImageManager.Add("RemoveTime", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.RemoveTime.png"));
			ZalneMex.Utilities.ImageManager.Add("Swap", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Swap.png"));
			ZalneMex.Utilities.ImageManager.Add("Update", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Update.png"));
			ZalneMex.Utilities.ImageManager.Add("FlipH", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.FlipH.png"));
			ZalneMex.Utilities.ImageManager.Add("FlipV", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.FlipV.png"));
			ZalneMex.Utilities.ImageManager.Add("Feedback", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Feedback.png"));
			ZalneMex.Utilities.ImageManager.Add("Sound", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Sound.png"));
			ZalneMex.Utilities.ImageManager.Add("Grid", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Grid.png"));
			ZalneMex.Utilities.ImageManager.Add("Document", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Document.png"));
			ZalneMex.Utilities.ImageManager.Add("MoreButton", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.MoreButton.png"));
			// "Check" and "CheckOff" are two independent keys, each with its own file. This code
			// links them only by their names.
			ZalneMex.Utilities.ImageManager.Add("Check", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Check.png"));
			ZalneMex.Utilities.ImageManager.Add("CheckOff", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.CheckOff.png"));
			ZalneMex.Utilities.ImageManager.Add("HelpDocument", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.HelpDocument.png"));
			ZalneMex.Utilities.ImageManager.Add("Cutout", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Cutout.png"));
			ZalneMex.Utilities.ImageManager.Add("Crop", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Crop.png"));
			// The entries from "Blur" through "Negative" also use the key as the file name. Each
			// key can be traced to its resource by putting "Images." before it and ".png" after
			// it.
			ZalneMex.Utilities.ImageManager.Add("Blur", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Blur.png"));
			ZalneMex.Utilities.ImageManager.Add("Sharpen", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Sharpen.png"));
			ZalneMex.Utilities.ImageManager.Add("Grayscale", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Grayscale.png"));
			ZalneMex.Utilities.ImageManager.Add("Shadow", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Shadow.png"));
			ZalneMex.Utilities.ImageManager.Add("Sepia", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Sepia.png"));
			ZalneMex.Utilities.ImageManager.Add("Brighten", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Brighten.png"));
			ZalneMex.Utilities.ImageManager.Add("Darken", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Darken.png"));
			ZalneMex.Utilities.ImageManager.Add("IncreaseContrast", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.IncreaseContrast.png"));
			ZalneMex.Utilities.ImageManager.Add("DecreaseContrast", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DecreaseContrast.png"));
			ZalneMex.Utilities.ImageManager.Add("Noise", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Noise.png"));
			ZalneMex.Utilities.ImageManager.Add("Negative", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Negative.png"));
			ZalneMex.Utilities.ImageManager.Add("RightTriangle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.RightTriangle.png"));
			ZalneMex.Utilities.ImageManager.Add("Star", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Star.png"));
			ZalneMex.Utilities.ImageManager.Add("Segment", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Segment.png"));
			ZalneMex.Utilities.ImageManager.Add("Donut", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Donut.png"));
			ZalneMex.Utilities.ImageManager.Add("DonutSegment", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DonutSegment.png"));
			ZalneMex.Utilities.ImageManager.Add("Arrow", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Arrow.png"));
			ZalneMex.Utilities.ImageManager.Add("Plus", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Plus.png"));
			ZalneMex.Utilities.ImageManager.Add("Diamond", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Diamond.png"));
			ZalneMex.Utilities.ImageManager.Add("RegularShape", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.RegularShape.png"));
			ZalneMex.Utilities.ImageManager.Add("Tear", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Tear.png"));
			ZalneMex.Utilities.ImageManager.Add("RegularBorder", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.RegularBorder.png"));
			ZalneMex.Utilities.ImageManager.Add("Printer", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Printer.png"));
			ZalneMex.Utilities.ImageManager.Add("RemoveFolder", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.RemoveFolder.png"));
			ZalneMex.Utilities.ImageManager.Add("DrawLine", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DrawLine.png"));
			ZalneMex.Utilities.ImageManager.Add("Adjust", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Adjust.png"));
			ZalneMex.Utilities.ImageManager.Add("SizeAll", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.SizeAll.png"));
			ZalneMex.Utilities.ImageManager.Add("Eraser", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Eraser.png"));
			ZalneMex.Utilities.ImageManager.Add("Visible", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Visible.png"));
			ZalneMex.Utilities.ImageManager.Add("Transition", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Transition.png"));
			ZalneMex.Utilities.ImageManager.Add("Search", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Search.png"));
			ZalneMex.Utilities.ImageManager.Add("YouTube", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.YouTube.png"));
			ZalneMex.Utilities.ImageManager.Add("Script", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Script.png"));
			ZalneMex.Utilities.ImageManager.Add("Link", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Link.png"));
			ZalneMex.Utilities.ImageManager.Add("Ruler", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Ruler.png"));
			ZalneMex.Utilities.ImageManager.Add("Loader", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Loader.png"));
			// The service-named entries on this and the nearby lines are ordinary icons registered
			// the same way. Nothing in this method contacts anything outside the program.
			ZalneMex.Utilities.ImageManager.Add("Facebook", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Facebook.png"));
			ZalneMex.Utilities.ImageManager.Add("Twitter", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Twitter.png"));
			// The key contains a plus sign, while the resource name spells the symbol out as the
			// word Plus. This is one of the entries where key and file name differ, and code
			// fetching the image must use the key with the symbol.
			ZalneMex.Utilities.ImageManager.Add("Google+", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.GooglePlus.png"));
			ZalneMex.Utilities.ImageManager.Add("Trace", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Trace.png"));
			ZalneMex.Utilities.ImageManager.Add("Guides", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Guides.png"));
			// The Align keys below run one after another, each with its key equal to its file
			// name. Any one of them can be removed or added on its own without affecting the rest.
			ZalneMex.Utilities.ImageManager.Add("AlignLeft", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignLeft.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignRight", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignRight.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignTop", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignTop.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignBottom", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignBottom.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignHorizontalCenter", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignHorizontalCenter.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignVerticalCenter", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignVerticalCenter.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSameWidth", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSameWidth.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSameHeight", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSameHeight.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSameSize", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSameSize.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSpaceHorizontally", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSpaceHorizontally.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSpaceVertically", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSpaceVertically.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSpaceCenterHorizontally", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSpaceCenterHorizontally.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignSpaceCenterVertically", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignSpaceCenterVertically.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignCenterHorizontally", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignCenterHorizontally.png"));
			ZalneMex.Utilities.ImageManager.Add("AlignCenterVertically", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AlignCenterVertically.png"));
			// "VectorCircle" and "VectorRectangle" are separate from the "Circle" and "Rectangle"
			// keys registered earlier, and they load different files.
			ZalneMex.Utilities.ImageManager.Add("VectorCircle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.VectorCircle.png"));
			ZalneMex.Utilities.ImageManager.Add("VectorRectangle", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.VectorRectangle.png"));
			ZalneMex.Utilities.ImageManager.Add("PayPal", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.PayPal.png"));
			ZalneMex.Utilities.ImageManager.Add("Page", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Page.png"));
			ZalneMex.Utilities.ImageManager.Add("Vimeo", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Vimeo.png"));
			ZalneMex.Utilities.ImageManager.Add("ImageViewer", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ImageViewer.png"));
			// "ResizeImage", the "ResizeDrawing" key on the next line and the earlier
			// "ResizeMovie" are registered on every platform. They are not part of the Mac-only
			// Resize set at the end, although the names share a prefix.
			ZalneMex.Utilities.ImageManager.Add("ResizeImage", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeImage.png"));
			ZalneMex.Utilities.ImageManager.Add("ResizeDrawing", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeDrawing.png"));
			ZalneMex.Utilities.ImageManager.Add("Drawing", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Drawing.png"));
			ZalneMex.Utilities.ImageManager.Add("Stamp", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Stamp.png"));
			ZalneMex.Utilities.ImageManager.Add("Earth", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Earth.png"));
			ZalneMex.Utilities.ImageManager.Add("Scene", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Scene.png"));
			ZalneMex.Utilities.ImageManager.Add("Eye", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Eye.png"));
			ZalneMex.Utilities.ImageManager.Add("Sort", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Sort.png"));
			ZalneMex.Utilities.ImageManager.Add("ImageSequence", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ImageSequence.png"));
			ZalneMex.Utilities.ImageManager.Add("TextBox", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.TextBox.png"));
			ZalneMex.Utilities.ImageManager.Add("ToggleButton", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ToggleButton.png"));
			ZalneMex.Utilities.ImageManager.Add("Rotate", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Rotate.png"));
			ZalneMex.Utilities.ImageManager.Add("Scale", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Scale.png"));
			ZalneMex.Utilities.ImageManager.Add("Wave", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Wave.png"));
			ZalneMex.Utilities.ImageManager.Add("Indent", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Indent.png"));
			ZalneMex.Utilities.ImageManager.Add("Unindent", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Unindent.png"));
			ZalneMex.Utilities.ImageManager.Add("Comment", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Comment.png"));
			ZalneMex.Utilities.ImageManager.Add("Uncomment", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Uncomment.png"));
			ZalneMex.Utilities.ImageManager.Add("Dropper", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Dropper.png"));
			// The keys from here down to "InputSelect" are registered unconditionally, like every
			// entry above. Only the block after "InputSelect" depends on the platform.
			ZalneMex.Utilities.ImageManager.Add("InputText", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputText.png"));
			ZalneMex.Utilities.ImageManager.Add("InputPassword", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputPassword.png"));
			ZalneMex.Utilities.ImageManager.Add("InputHidden", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputHidden.png"));
			ZalneMex.Utilities.ImageManager.Add("AddPoint", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.AddPoint.png"));
			ZalneMex.Utilities.ImageManager.Add("Download", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Download.png"));
			ZalneMex.Utilities.ImageManager.Add("InputMultilineText", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputMultilineText.png"));
			ZalneMex.Utilities.ImageManager.Add("CSSFile", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.CSSFile.png"));
			ZalneMex.Utilities.ImageManager.Add("XMLFile", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.XMLFile.png"));
			ZalneMex.Utilities.ImageManager.Add("Timeline", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Timeline.png"));
			ZalneMex.Utilities.ImageManager.Add("Tint", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Tint.png"));
			ZalneMex.Utilities.ImageManager.Add("InputCheckbox", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputCheckbox.png"));
			ZalneMex.Utilities.ImageManager.Add("InputOption", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputOption.png"));
			// This is the last unconditional entry. Everything registered after it depends on the
			// platform check that follows.
			ZalneMex.Utilities.ImageManager.Add("InputSelect", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.InputSelect.png"));
			// The seven resize and drag images are added only on Mac. On other platforms this
			// method never registers "Resize", "ResizeNS", "DragCopy" or the others in this block,
			// so a lookup of those keys there finds nothing added by Load. The check is read once
			// per call, at this point, after every unconditional entry is already in place.
			if (ZalneMex.Tools.IsRunningOnMac) {
				// The plain "Resize" key is its own entry with its own file. The suffixes NS, WE,
				// NWSE and SWNE appear in both key and file name on the following lines, so each
				// of those keys maps to the file of the same name.
				ZalneMex.Utilities.ImageManager.Add("Resize", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.Resize.png"));
				ZalneMex.Utilities.ImageManager.Add("ResizeNS", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeNS.png"));
				ZalneMex.Utilities.ImageManager.Add("ResizeWE", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeWE.png"));
				ZalneMex.Utilities.ImageManager.Add("ResizeNWSE", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeNWSE.png"));
				ZalneMex.Utilities.ImageManager.Add("ResizeSWNE", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.ResizeSWNE.png"));
				// The two Drag keys end the platform-only set. Because they come last, they are
				// the entries left unregistered if loading any resize image above them throws.
				ZalneMex.Utilities.ImageManager.Add("DragCopy", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DragCopy.png"));
				ZalneMex.Utilities.ImageManager.Add("DragNone", new ZalneMex.Render.RenderImage(typeof(AnimatorForm), "Images.DragNone.png"));
			}
		}
	}
}
