/*
 * A zoomable raster image editor control: mouse input on the zoomed view is turned into
 * image-pixel edits such as crop, cutout, freehand and polyline strokes, erasing, boxes, circles,
 * flood fill and a colour dropper, and menu actions apply dialog-driven filters. Each edit builds
 * a new RenderImage from MyImage, records it through AddHistory and then swaps it in, so Undo and
 * Redo only move an index over stored snapshots. Pointer positions are kept in control
 * coordinates, which are the image scaled by Zoom/100, and are divided by that ratio when an edit
 * is committed. Dragged and multi-click shapes are collected in StartGrab, EndGrab and
 * MyDrawPoints between press and commit, and OnRender previews them on screen until then.
 */
using System;
using System.Collections.Generic;
using ZalneMex;
using ZalneMex.Render;
using DalraNia.Forms;
using DalraNia.Animation;
using System.Drawing;
using DalraNia;
using Utilities = ZalneMex.Utilities;

namespace DalraNia.Controls {
	// ImageEditor
	internal class ImageEditor : RenderControl {
		/// <summary>
		/// Parallel to MyHistoryTypes: entry i is a snapshot and MyHistoryTypes[i] names the
		/// operation that produced it. The first entry is recorded with a null name, so only an
		/// edit whose name is also null would merge into it.
		/// </summary>
		private List<RenderImage> MyHistoryImages = new List<RenderImage>();
		private List<string> MyHistoryTypes = new List<string>();
		/// <summary>
		/// Index of the snapshot shown now; entries after it are redo steps and are discarded by
		/// the next AddHistory.
		/// </summary>
		private int MyHistoryPos;
		/// <summary>
		/// Normally the same object as MyHistoryImages[MyHistoryPos]; edits replace it only after
		/// AddHistory has stored the new image.
		/// </summary>
		private RenderImage MyImage;
		private int MyZoom = 100;
		/// <summary>
		/// True from a press until the shape is committed. Polyline tools keep it true across
		/// several clicks until a right click, double click or focus loss finishes them.
		/// </summary>
		private bool Grabbed = false;
		/// <summary>
		/// StartGrab and EndGrab are in control coordinates. OnMouseUp swaps their components so
		/// StartGrab is the top-left corner before a rectangle is built from them.
		/// </summary>
		private Point StartGrab = new Point();
		private Point EndGrab = new Point();
		/// <summary>
		/// Vertices of freehand or polyline input in control coordinates; every commit divides them
		/// by the zoom ratio to reach image pixels.
		/// </summary>
		private List<Point> MyDrawPoints = new List<Point>();
		private ImageToolProperties MyToolProperties = new ImageToolProperties();
		private ISceneHolder MyMovie;

		/// <summary>
		/// OnMove receives the pointer in screen coordinates, or (-1, -1) when it leaves;
		/// OnMoveScroll receives the control's top-left in screen coordinates plus the zoom.
		/// </summary>
		public event VIntInt OnMove;
		public event VEmpty OnImport;
		public event VIntIntInt OnMoveScroll;

		/// <summary>
		/// Zoom is assigned before MyImage, so the setter's Refresh sees a null image and sizes the
		/// control to 1x1; the explicit Refresh after the image is stored gives the real size. The
		/// starting image becomes history entry 0.
		/// </summary>
		public ImageEditor(ISceneHolder NewMovie, RenderImage NewImage) {
			IsSolid = true;
			MyMovie = NewMovie;
			Zoom = SoftwareSettings.GetInteger("ImageZoom", 100);
			MyImage = NewImage;
			MyHistoryImages.Add(NewImage);
			MyHistoryTypes.Add(null);

			Selectable = true;
			Refresh();
			Cursor = RenderCursor.Cross;
		}

		/// <summary>
		/// ClearHistory runs while MyImage still holds the old image, so that image is kept
		/// undisposed and every other old snapshot is disposed. The new image then becomes entry 0,
		/// which AddHistory needs before it can index MyHistoryTypes.
		/// </summary>
		public void SetMovie(ISceneHolder NewMovie, RenderImage NewImage) {
			MyMovie = NewMovie;

			ClearHistory();

			MyImage = NewImage;
			MyHistoryImages.Add(NewImage);
			MyHistoryTypes.Add(null);
			Refresh();

			Invalidate();
		}

		public ImageToolProperties ToolProperties {
			get {
				return MyToolProperties;
			}
			set {
				MyToolProperties = value;
			}
		}

		public RenderImage FinalImage {
			get {
				return MyImage;
			}
		}

		public void UpdateRulers() {
			DrawShapeViewer_LocationChanged(null);
		}

		/// <summary>
		/// Converts the control's origin to screen coordinates so listeners can line up rulers with
		/// the zoomed image.
		/// </summary>
		private void DrawShapeViewer_LocationChanged(object Value) {
			if (OnMoveScroll != null) {
				Point startLeft = new Point(0, 0);
				startLeft = PointToScreen(startLeft);
				OnMoveScroll(startLeft.X, startLeft.Y, Zoom);
			}
		}

		/// <summary>
		/// A click at control point (50, 30) with Zoom 200 gives Ratio 2 and image pixel (25, 15).
		/// The bounds check drops clicks on the shadow margin or past the image edge.
		/// </summary>
		private void FloodFill(Point P) {
			float Ratio = Zoom / 100.0F;
			Point P2 = new Point((int)Tools.RoundDouble(P.X / Ratio), (int)Tools.RoundDouble(P.Y / Ratio));
			if ((P2.X >= 0) && (P2.Y >= 0) && (P2.X < MyImage.Width) && (P2.Y < MyImage.Height)) {
				RenderImage NewImage = ImageEffects.FloodFill(MyImage, P2.X, P2.Y, MyToolProperties.Color, (int)MyToolProperties.Tolerance);
				AddHistory(NewImage, MyImage, "FloodFill");
				MyImage = NewImage;
				Invalidate();
			}
		}

		/// <summary>
		/// The left button sets the fill colour and any other button sets the border colour. The
		/// colour text also goes to the clipboard and is shown as a tip. Any exception ends the
		/// method silently.
		/// </summary>
		private void Dropper(Point P, MouseButtons Button) {
			try {
				float Ratio = Zoom / 100.0F;
				Point P2 = new Point((int)Tools.RoundDouble(P.X / Ratio), (int)Tools.RoundDouble(P.Y / Ratio));
				Color Col = MyImage.GetColor(P2);
				if (Button == MouseButtons.Left) {
					ToolProperties.Color = Col;
				} else {
					ToolProperties.BorderColor = Col;
				}
				string Colo = Tools.FromColor(Col);
				Clipboard.SetText(Colo);
				RenderForm Form = FindForm();
				if (Form != null) {
					Form.ShowTip(new ZalneMex.Languages.LangText(Colo));
				}
			} catch {
			}
		}

		private void Crop(Rectangle Box) {
			// A zero-size screen box would give an empty bitmap, so it is rejected early. Freehand
			// and polyline shapes are checked below, once their bounds come from the drawn points.
			if (((Box.Width == 0) || (Box.Height == 0)) && (MyToolProperties.Shape != ImageCuts.Draw) && (MyToolProperties.Shape != ImageCuts.DrawLine)) {
				return;
			}
			try {
				// The host's Rendering flag is cleared while the image and size change and set
				// again once the crop is in place.
				Controls.HostControl.Rendering = false;
				float Ratio = Zoom / 100.0F;
				// With Zoom 200 a box (40, 20, 100, 60) on screen becomes (20, 10, 50, 30) in
				// image pixels.
				Rectangle CropRect = new Rectangle(Tools.RoundDouble(Box.X / Ratio), Tools.RoundDouble(Box.Y / Ratio), Tools.RoundDouble(Box.Width / Ratio), Tools.RoundDouble(Box.Height / Ratio));
				if ((MyToolProperties.Shape == ImageCuts.Draw)
					|| (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					if (MyDrawPoints.Count >= 0) {
						Point P0 = MyDrawPoints[0];
						RenderPath Path = new RenderPath();

						for (int i = 1; i < MyDrawPoints.Count; i++) {
							Path.AddLine(P0.X, P0.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
							P0 = MyDrawPoints[i];
						}

						Path.CloseAllFigures();
						// The bounds of the drawn points replace the box; they are in control
						// coordinates, so each value is divided by Ratio and truncated.
						RectangleF RF = Path.GetBounds();
						CropRect = new Rectangle((int)(RF.Left / Ratio), (int)(RF.Top / Ratio), (int)(RF.Width / Ratio), (int)(RF.Height / Ratio));
					}
				}
				// A tiny shape can still shrink to nothing; for example a 1-pixel-wide box at Zoom
				// 400 is 0.25 image pixels, which rounds to 0.
				if ((CropRect.Width == 0) || (CropRect.Height == 0)) {
					Controls.HostControl.Rendering = true;
					return;
				}
				// The new image is only as large as CropRect; with the DrawBox shape no clip is
				// set, so the whole rectangle is kept.
				RenderImage NewImage = new RenderImage(CropRect.Width, CropRect.Height);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				if (MyToolProperties.Shape != ImageCuts.DrawBox) {
					RenderPath NewPath = new RenderPath();
					switch (MyToolProperties.Shape) {
						case ImageCuts.DrawCircle: {
								// The circle is the ellipse inscribed in the crop rectangle, so
								// corners outside it are left unpainted.
								NewPath.AddEllipse(new Rectangle(0, 0, CropRect.Width, CropRect.Height));
							}
							break;
						case ImageCuts.Draw:
						case ImageCuts.DrawLine: {
								Point P0 = MyDrawPoints[0];
								for (int i = 1; i < MyDrawPoints.Count; i++) {
									// Points are shifted by CropRect.Left and CropRect.Top because the new
									// canvas starts at the crop corner.
									NewPath.AddLine(P0.X / Ratio - CropRect.Left, P0.Y / Ratio - CropRect.Top, MyDrawPoints[i].X / Ratio - CropRect.Left, MyDrawPoints[i].Y / Ratio - CropRect.Top);
									P0 = MyDrawPoints[i];
								}
								NewPath.CloseAllFigures();
							}
							break;
					}
					Canvas.ClipPath(NewPath, GraphicsClipTypes.Intersect);
				}
				// Copies only the CropRect region of the source into the new image, pixel for pixel.
				Canvas.DrawImage(MyImage, new Rectangle(0, 0, CropRect.Width, CropRect.Height), CropRect, GraphicsUnit.Pixel);
				Canvas.Dispose();
				// The crop becomes one undo step named "Crop"; Refresh then resizes the control to
				// the smaller image.
				AddHistory(NewImage, MyImage, "Crop");
				MyImage = NewImage;
				Refresh();
				Controls.HostControl.Rendering = true;
			} catch {
			}
		}

		/// <summary>
		/// Unlike Crop, Cutout keeps the image's full size, so kept pixels stay at their positions
		/// and everything outside the shape is left as the new image's initial content.
		/// </summary>
		private void Cutout(Rectangle Box) {
			// Freehand and polyline shapes are bounded by their drawn points, not by the last press.
			if ((MyToolProperties.Shape == ImageCuts.Draw) || (MyToolProperties.Shape == ImageCuts.DrawLine)) {
				// Each point is a zero-size rectangle and the union grows to their bounding box;
				// points (10, 20), (40, 5) and (25, 30) give (10, 5, 30, 25).
				Box = new Rectangle(MyDrawPoints[0], Size.Empty);
				foreach (Point P in MyDrawPoints) {
					Box = Rectangle.Union(Box, new Rectangle(P, Size.Empty));
				}
			}
			if ((Box.Width == 0) || (Box.Height == 0)) {
				return;
			}
			try {
				float Ratio = Zoom / 100.0F;
				// The box is converted to image pixels here; the freehand path below divides the
				// raw points by Ratio itself.
				Rectangle CutRect = new Rectangle(Tools.RoundDouble(Box.X / Ratio), Tools.RoundDouble(Box.Y / Ratio), Tools.RoundDouble(Box.Width / Ratio), Tools.RoundDouble(Box.Height / Ratio));
				if ((CutRect.Width == 0) || (CutRect.Height == 0)) {
					return;
				}
				RenderImage NewImage = new RenderImage(MyImage.Width, MyImage.Height);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				RenderPath NewPath = new RenderPath();
				switch (MyToolProperties.Shape) {
					case ImageCuts.DrawBox: {
							NewPath.AddRectangle(CutRect);
						}
						break;
					case ImageCuts.DrawCircle: {
							NewPath.AddEllipse(CutRect);
						}
						break;
					case ImageCuts.Draw:
					case ImageCuts.DrawLine: {
							Point P0 = MyDrawPoints[0];
							for (int i = 1; i < MyDrawPoints.Count; i++) {
								NewPath.AddLine(P0.X / Ratio, P0.Y / Ratio, MyDrawPoints[i].X / Ratio, MyDrawPoints[i].Y / Ratio);
								P0 = MyDrawPoints[i];
							}
							NewPath.CloseAllFigures();
						}
						break;
				}
				// Clipping to the shape before drawing the whole image copies only the pixels
				// inside it.
				Canvas.ClipPath(NewPath, GraphicsClipTypes.Intersect);
				Canvas.DrawImage(MyImage, 0, 0, MyImage.Width, MyImage.Height);
				Canvas.Dispose();
				AddHistory(NewImage, MyImage, "Cutout");
				MyImage = NewImage;
				Refresh();
			} catch {
			}
		}

		/// <summary>
		/// Copies the current image, then strokes the collected points scaled to image pixels. With
		/// a single point, such as a click without movement, no path is painted but a history entry
		/// is still added.
		/// </summary>
		private void Draw() {
			try {
				float Ratio = Zoom / 100.0F;
				RenderImage NewImage = new RenderImage(MyImage.Width, MyImage.Height);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				Canvas.VerySmooth();
				Canvas.DrawImage(MyImage, 0, 0, MyImage.Width, MyImage.Height);
				if (MyDrawPoints.Count > 1) {
					RenderPath Path = new RenderPath();
					Point P0 = MyDrawPoints[0];
					for (int i = 1; i < MyDrawPoints.Count; i++) {
						Path.AddLine(P0.X / Ratio, P0.Y / Ratio, MyDrawPoints[i].X / Ratio, MyDrawPoints[i].Y / Ratio);
						P0 = MyDrawPoints[i];
					}
					PaintPath(Canvas, Path);
				}
				Canvas.Dispose();
				// The entry name comes from ToolStringCode, so consecutive strokes with the same
				// code merge into one undo step (see AddHistory).
				AddHistory(NewImage, MyImage, MyToolProperties.ToolStringCode);
				MyImage = NewImage;
				Refresh();
			} catch {
			}
		}

		/// <summary>
		/// Builds a copy of the image and a separate blank layer holding the eraser stroke, then
		/// lets ImageEffects.Erase combine the two into the result.
		/// </summary>
		private void Erase() {
			try {
				float Ratio = Zoom / 100.0F;
				RenderImage NewImage = new RenderImage(MyImage.Width, MyImage.Height);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				Canvas.DrawImage(MyImage, 0, 0, MyImage.Width, MyImage.Height);
				Canvas.Dispose();
				// OtherImage receives only the stroke; the copy in NewImage is untouched until the
				// effect combines them.
				RenderImage OtherImage = new RenderImage(MyImage.Width, MyImage.Height);
				Canvas = RenderGraphics.FromImage(OtherImage);
				Canvas.VerySmooth();
				if (MyDrawPoints.Count > 1) {
					RenderPath Path = new RenderPath();
					Point P0 = MyDrawPoints[0];
					for (int i = 1; i < MyDrawPoints.Count; i++) {
						Path.AddLine(P0.X / Ratio, P0.Y / Ratio, MyDrawPoints[i].X / Ratio, MyDrawPoints[i].Y / Ratio);
						P0 = MyDrawPoints[i];
					}
					// The stroke opacity on this layer controls how strongly pixels are erased
					// (see PaintErase). The path is in image pixels, so the width is not scaled.
					PaintErase(Canvas, Path, 1.0F);
				}
				Canvas.Dispose();
				// Both intermediate images are disposed once the combined result exists; only
				// NewIm is kept in the history.
				RenderImage NewIm = ImageEffects.Erase(NewImage, OtherImage);
				NewImage.Dispose();
				OtherImage.Dispose();
				AddHistory(NewIm, MyImage, MyToolProperties.ToolStringCode);
				MyImage = NewIm;
				Refresh();
			} catch {
			}
		}

		/// <summary>
		/// Paints a box between StartGrab and EndGrab, which OnMouseUp has already ordered so
		/// StartGrab is the top-left corner.
		/// </summary>
		private void DrawBox() {
			try {
				float Ratio = Zoom / 100.0F;
				RenderImage NewImage = new RenderImage(MyImage.Width, MyImage.Height);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				Canvas.VerySmooth();
				Canvas.DrawImage(MyImage, 0, 0, MyImage.Width, MyImage.Height);
				RenderPath Path = new RenderPath();
				// The path holds the top edge from left to right and the bottom edge from right to
				// left in one figure, with coordinates scaled to image pixels.
				Path.AddLine(StartGrab.X / Ratio, StartGrab.Y / Ratio, EndGrab.X / Ratio, StartGrab.Y / Ratio);
				Path.AddLine(EndGrab.X / Ratio, EndGrab.Y / Ratio, StartGrab.X / Ratio, EndGrab.Y / Ratio);
				PaintPath(Canvas, Path);
				Canvas.Dispose();
				AddHistory(NewImage, MyImage, MyToolProperties.ToolStringCode);
				MyImage = NewImage;
				Refresh();
			} catch {
			}
		}

		/// <summary>
		/// OnMouseUp has ordered StartGrab and EndGrab before this runs, so the ellipse width and
		/// height are not negative.
		/// </summary>
		private void DrawCircle() {
			try {
				float Ratio = Zoom / 100.0F;
				RenderImage NewImage = new RenderImage(MyImage.Width, MyImage.Height);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				Canvas.VerySmooth();
				Canvas.DrawImage(MyImage, 0, 0, MyImage.Width, MyImage.Height);
				RenderPath Path = new RenderPath();
				Path.AddEllipse(StartGrab.X / Ratio, StartGrab.Y / Ratio, (EndGrab.X - StartGrab.X) / Ratio, (EndGrab.Y - StartGrab.Y) / Ratio);
				PaintPath(Canvas, Path);
				Canvas.Dispose();
				AddHistory(NewImage, MyImage, MyToolProperties.ToolStringCode);
				MyImage = NewImage;
				Refresh();
			} catch {
			}
		}

		/// <summary>
		/// Fills and then strokes a path given in image pixels using the current tool settings;
		/// Draw, DrawBox and DrawCircle share it for committed edits.
		/// </summary>
		private void PaintPath(RenderGraphics Canvas, RenderPath Path) {
			if (MyToolProperties.Close) {
				Path.CloseAllFigures();
			}
			if (MyToolProperties.FillType != FillTypes.None) {
				RectangleF RF = Path.GetBounds();
				// The gradient rectangle uses the truncated bounds widened by one pixel; bounds
				// (10.6, 4.2, 20.3, 8.9) give (10, 4, 21, 9).
				Rectangle R = new Rectangle((int)RF.X, (int)RF.Y, (int)RF.Width + 1, (int)RF.Height + 1);
				RenderBrush Brush = null;
				if (MyToolProperties.FillType == FillTypes.Solid) {
					Brush = new RenderBrush(MyToolProperties.Color);
				} else if (MyToolProperties.FillType == FillTypes.RadialGradient) {
					// GradientCenterX and GradientCenterY are read with .Value, so both must be
					// set whenever the radial fill is chosen.
					Brush = Utilities.Art.CreateRadialGradient(R, MyToolProperties.Color, MyToolProperties.GradientColor, MyToolProperties.GradientCenterX.Value, MyToolProperties.GradientCenterY.Value);
				} else {
					// The linear gradient angle is offset by 90 degrees; a GradientAngle of 0
					// gives a brush angle of 90.
					Brush = new RenderBrush(R, MyToolProperties.Color, MyToolProperties.GradientColor, (float)(90.0F + (double)MyToolProperties.GradientAngle));
				}
				Canvas.FillPath(Brush, Path);
				Brush.Dispose();
			}
			// A border is drawn only when its width is positive, its colour is not fully
			// transparent and its type is not None.
			if (MyToolProperties.BorderWidth > 0) {
				if (((MyToolProperties.BorderColor.A > 0) && (MyToolProperties.BorderType != BorderTypes.None)) == true) {
					// The pen width is not scaled because this path is already in image pixels;
					// PaintEdit scales the same width for the on-screen preview.
					RenderPen Pen = new RenderPen(MyToolProperties.BorderColor, MyToolProperties.BorderWidth);
					Pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
					Pen.MiterLimit = 1.0F;
					// Dashes maps to a dotted pen and Lines to a dashed pen.
					if (MyToolProperties.BorderType == BorderTypes.Dashes) {
						Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					} else if (MyToolProperties.BorderType == BorderTypes.Lines) {
						Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					}
					Canvas.DrawPath(Pen, Path);
					Pen.Dispose();
				}
			}
		}

		/// <summary>
		/// Resizes only when the dialog is confirmed with different dimensions. The image is
		/// stretched, not padded.
		/// </summary>
		public void ResizeImage() {
			// The dialog is built from the current image; nothing changes on cancel or when the
			// size is the same.
			ResizeImageForm Form = ResizeImageForm.Create(MyMovie, MyImage);
			if ((Form.ShowDialog(Controls.HostControl) == DialogResult.OK) && ((Form.NewImageWidth != MyImage.Width) || (Form.NewImageHeight != MyImage.Height))) {
				Controls.HostControl.Rendering = false;
				RenderImage NewImage = new RenderImage(Form.NewImageWidth, Form.NewImageHeight);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				// Drawing into the new size stretches the old image to fill it, and Refresh then
				// fits the control to the new dimensions.
				Canvas.DrawImage(MyImage, 0, 0, Form.NewImageWidth, Form.NewImageHeight);
				Canvas.Dispose();
				AddHistory(NewImage, MyImage, "Resize");
				MyImage = NewImage;
				Refresh();
				Controls.HostControl.Rendering = true;
			}
		}

		public void NewImage() {
			NewImageForm Form = NewImageForm.Create(MyMovie);
			// Import means the user chose to import an image, which is delegated to the OnImport
			// listener. OK creates a blank image filled with the chosen colour.
			DialogResult Res = Form.ShowDialog(FindForm());
			if (Res == DialogResult.Import) {
				if (OnImport != null) {
					OnImport();
				}
			} else if (Res == DialogResult.OK) {
				Controls.HostControl.Rendering = false;
				RenderImage NewImage = new RenderImage(Form.NewWidth, Form.NewHeight);
				RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
				Canvas.Rough();
				Canvas.Clear(Form.NewColor);
				Canvas.Dispose();
				// OpenImage records the same name, so consecutive new or opened images merge into
				// one undo step.
				AddHistory(NewImage, MyImage, "Image");
				MyImage = NewImage;
				Refresh();
				Controls.HostControl.Rendering = true;
			}
		}

		public void OpenImage(string FN) {
			// The file is loaded before the Rendering flag is cleared, so a failed load leaves
			// that flag untouched.
			RenderImage Pic = new RenderImage(FN);
			Controls.HostControl.Rendering = false;
			// The file image is copied into a fresh image so the loaded one can be disposed right
			// after.
			RenderImage NewImage = new RenderImage(Pic.Width, Pic.Height);
			RenderGraphics Canvas = RenderGraphics.FromImage(NewImage);
			Canvas.Rough();
			Canvas.DrawImage(Pic, 0, 0, Pic.Width, Pic.Height);
			Canvas.Dispose();
			AddHistory(NewImage, MyImage, "Image");
			Pic.Dispose();
			MyImage = NewImage;
			Refresh();
			Controls.HostControl.Rendering = true;
		}

		/// <summary>
		/// Blur is applied NewStrength times. Every pass after the first has the same history name,
		/// so AddHistory replaces the entry in place; strength 3 yields one undo step that returns
		/// to the image before all three passes.
		/// </summary>
		public void BlurImage() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "Blur", 1, 1, 20);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = null;
				for (int i = 0; i < Form.NewStrength; i++) {
					NewImage = ImageEffects.Blur(MyImage);
					AddHistory(NewImage, MyImage, "Blur");
					MyImage = NewImage;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Repeats like BlurImage, so all passes form one undo step named "Sharpen".
		/// </summary>
		public void Sharpen() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "Sharpen", 1, 1, 10);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = null;
				for (int i = 0; i < Form.NewStrength; i++) {
					NewImage = ImageEffects.Sharpen(MyImage);
					AddHistory(NewImage, MyImage, "Sharpen");
					MyImage = NewImage;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// These one-step filters use Invalidate only, since Refresh is needed just when the image
		/// size changes.
		/// </summary>
		public void Grayscale() {
			RenderImage NewImage = ImageEffects.Grayscale(MyImage);
			AddHistory(NewImage, MyImage, "Grayscale");
			MyImage = NewImage;
			Invalidate();
		}

		public void Sepia() {
			RenderImage NewImage = ImageEffects.Sepia(MyImage);
			AddHistory(NewImage, MyImage, "Sepia");
			MyImage = NewImage;
			Invalidate();
		}

		public void Shadow() {
			RenderImage NewImage = ImageEffects.Shadow(MyImage);
			AddHistory(NewImage, MyImage, "Shadow");
			MyImage = NewImage;
			Invalidate();
		}

		/// <summary>
		/// The chosen strength is passed as a positive amount to ImageEffects.Brighten.
		/// </summary>
		public void Brighten() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "Brighten", 10, 1, 255);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.Brighten(MyImage, Form.NewStrength);
				AddHistory(NewImage, MyImage, "Brighten");
				MyImage = NewImage;
				Invalidate();
			}
		}

		/// <summary>
		/// Darkening reuses Brighten with the strength negated, and it records the "Brighten" name,
		/// so it merges with a Brighten done just before it.
		/// </summary>
		public void Darken() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "Darken", 10, 1, 255);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.Brighten(MyImage, -Form.NewStrength);
				AddHistory(NewImage, MyImage, "Brighten");
				MyImage = NewImage;
				Invalidate();
			}
		}

		/// <summary>
		/// Refresh is used so the control is resized to the result in case its dimensions differ
		/// from the source.
		/// </summary>
		public void TiltX() {
			FilterEasingForm Form = DalraNia.Forms.FilterEasingForm.Create(MyMovie, "TiltX", 0, -90, 90);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.TiltX(MyImage, Form.NewStrength);
				AddHistory(NewImage, MyImage, "TiltX");
				MyImage = NewImage;
				Refresh();
			}
		}

		public void TiltY() {
			FilterEasingForm Form = DalraNia.Forms.FilterEasingForm.Create(MyMovie, "TiltY", 0, -90, 90);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.TiltY(MyImage, Form.NewStrength);
				AddHistory(NewImage, MyImage, "TiltY");
				MyImage = NewImage;
				Refresh();
			}
		}

		/// <summary>
		/// IncreaseContrast passes the negated strength to ImageEffects.Contrast and
		/// DecreaseContrast passes it unchanged; both record "Contrast", so they merge with each
		/// other.
		/// </summary>
		public void IncreaseContrast() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "IncreaseContrast", 5, 1, 128);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.Contrast(MyImage, -Form.NewStrength);
				AddHistory(NewImage, MyImage, "Contrast");
				MyImage = NewImage;
				Invalidate();
			}
		}

		public void DecreaseContrast() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "DecreaseContrast", 5, 1, 128);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.Contrast(MyImage, Form.NewStrength);
				AddHistory(NewImage, MyImage, "Contrast");
				MyImage = NewImage;
				Invalidate();
			}
		}

		public void Negative() {
			RenderImage NewImage = ImageEffects.Negative(MyImage);
			AddHistory(NewImage, MyImage, "Negative");
			MyImage = NewImage;
			Invalidate();
		}

		/// <summary>
		/// The chosen strength is passed unchanged to ImageEffects.Noise; the history name "Noise"
		/// merges repeated runs into one undo step.
		/// </summary>
		public void Noise() {
			FilterStrengthForm Form = DalraNia.Forms.FilterStrengthForm.Create(MyMovie, "Noise", 20, 1, 100);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.Noise(MyImage, Form.NewStrength);
				AddHistory(NewImage, MyImage, "Noise");
				MyImage = NewImage;
				Invalidate();
			}
		}

		/// <summary>
		/// The colour and strength chosen in the dialog are passed together to ImageEffects.Tint.
		/// </summary>
		public void Tint() {
			FilterColorStrengthForm Form = DalraNia.Forms.FilterColorStrengthForm.Create(MyMovie, "Tint", RenderColors.Red, 20, 1, 100);
			if (Form.ShowDialog(FindForm()) == DialogResult.OK) {
				RenderImage NewImage = ImageEffects.Tint(MyImage, Form.NewColor, Form.NewStrength);
				AddHistory(NewImage, MyImage, "Tint");
				MyImage = NewImage;
				Invalidate();
			}
		}

		/// <summary>
		/// Flips keep the image size, so only a repaint is needed.
		/// </summary>
		public void FlipHorizontal() {
			RenderImage NewImage = ImageEffects.FlipHorizontal(MyImage);
			AddHistory(NewImage, MyImage, "FlipHorizontal");
			MyImage = NewImage;
			Invalidate();
		}

		public void FlipVertical() {
			RenderImage NewImage = ImageEffects.FlipVertical(MyImage);
			AddHistory(NewImage, MyImage, "FlipVertical");
			MyImage = NewImage;
			Invalidate();
		}

		/// <summary>
		/// Refresh resizes the control to the rotated image before the repaint.
		/// </summary>
		public void RotateClockwise() {
			RenderImage NewImage = ImageEffects.RotateClockwise(MyImage);
			AddHistory(NewImage, MyImage, "RotateClockwise");
			MyImage = NewImage;
			Refresh();
			Invalidate();
		}

		public void RotateAnticlockwise() {
			RenderImage NewImage = ImageEffects.RotateAnticlockwise(MyImage);
			AddHistory(NewImage, MyImage, "RotateAnticlockwise");
			MyImage = NewImage;
			Refresh();
			Invalidate();
		}

		/// <summary>
		/// When the new name equals the name at MyHistoryPos, the edit merges: the old image is
		/// disposed and the slot replaced, so undo skips straight past the whole run. Otherwise a
		/// new entry is appended and the position advances. In both cases redo entries after the
		/// position are disposed and removed. For example [orig, Blur] at position 1 plus another
		/// Blur stays two entries; a Sepia after it makes three.
		/// </summary>
		private void AddHistory(RenderImage NewImage, RenderImage OldImage, string NewType) {
			if (NewType == MyHistoryTypes[MyHistoryPos]) {
				// OldImage is the image shown at the current slot, which is being replaced, so no
				// list entry keeps a reference to the disposed image.
				OldImage.Dispose();
				MyHistoryImages[MyHistoryPos] = NewImage;
				while (MyHistoryImages.Count - 1 > MyHistoryPos) {
					RenderImage Im = MyHistoryImages[MyHistoryImages.Count - 1];
					Im.Dispose();
					MyHistoryImages.RemoveAt(MyHistoryImages.Count - 1);
					MyHistoryTypes.RemoveAt(MyHistoryTypes.Count - 1);
				}
				return;
			}
			while (MyHistoryImages.Count - 1 > MyHistoryPos) {
				RenderImage Im = MyHistoryImages[MyHistoryImages.Count - 1];
				Im.Dispose();
				MyHistoryImages.RemoveAt(MyHistoryImages.Count - 1);
				MyHistoryTypes.RemoveAt(MyHistoryTypes.Count - 1);
			}
			MyHistoryImages.Add(NewImage);
			MyHistoryTypes.Add(NewType);
			MyHistoryPos++;
		}

		/// <summary>
		/// The shown image is skipped so it stays usable. Afterwards both lists are empty, so an
		/// entry must be added before the next AddHistory, which reads
		/// MyHistoryTypes[MyHistoryPos].
		/// </summary>
		public void ClearHistory() {
			for (int i = 0; i < MyHistoryImages.Count; i++) {
				RenderImage OldImage = MyHistoryImages[i];
				if (OldImage != MyImage) {
					OldImage.Dispose();
				}
			}
			MyHistoryImages.Clear();
			MyHistoryTypes.Clear();
			MyHistoryPos = 0;
		}

		/// <summary>
		/// Only moves the position; snapshots are kept, so Redo can return to them until a new edit
		/// discards them.
		/// </summary>
		public void Undo() {
			if (MyHistoryPos > 0) {
				MyHistoryPos--;
				MyImage = MyHistoryImages[MyHistoryPos];
				Refresh();
				Invalidate();
			}
		}

		public void Redo() {
			if (MyHistoryPos < (MyHistoryImages.Count - 1)) {
				MyHistoryPos++;
				MyImage = MyHistoryImages[MyHistoryPos];
				Refresh();
				Invalidate();
			}
		}

		/// <summary>
		/// Losing focus during a polyline commits the points collected so far, the same as a right
		/// click or a double click.
		/// </summary>
		protected override void OnLostFocus() {
			if (Grabbed == true) {
				if (MyToolProperties.CurrentTool == ImageTools.DrawLine) {
					Draw();
				} else if ((MyToolProperties.CurrentTool == ImageTools.Cutout) && (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					Cutout(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
				} else if ((MyToolProperties.CurrentTool == ImageTools.Crop) && (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					Crop(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
				}
				Grabbed = false;
			}
		}

		/// <summary>
		/// The mouse up preceding the double click has already added the last vertex, so the shape
		/// is committed with it.
		/// </summary>
		public override void OnDoubleClick() {
			if (Grabbed == true) {
				if (MyToolProperties.CurrentTool == ImageTools.DrawLine) {
					Draw();
				} else if ((MyToolProperties.CurrentTool == ImageTools.Cutout) && (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					Cutout(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
				} else if ((MyToolProperties.CurrentTool == ImageTools.Crop) && (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					Crop(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
				}
				Grabbed = false;
			}
		}

		public override void OnMouseLeave() {
			if (OnMove != null) {
				OnMove(-1, -1);
			}
		}

		/// <summary>
		/// A right click while a polyline is in progress finishes it and does not start a new grab.
		/// </summary>
		public override void OnMouseDown(RenderMouseEvent e) {
			Focus();

			if ((e.Button == MouseButtons.Right) && Grabbed == true) {
				if (MyToolProperties.CurrentTool == ImageTools.DrawLine) {
					Draw();
				} else if ((MyToolProperties.CurrentTool == ImageTools.Cutout) && (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					Cutout(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
				} else if ((MyToolProperties.CurrentTool == ImageTools.Crop) && (MyToolProperties.Shape == ImageCuts.DrawLine)) {
					Crop(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
				}
				Grabbed = false;
				return;
			}
			float Ratio = Zoom / 100.0F;
			// The press is clamped to the image area and kept off the shadow margin; at Zoom 150
			// the margin is 3, so in a 303-pixel-wide control X stops at 300.
			int adjust = (int)(2.0F * Ratio);
			EndGrab = new Point(e.X, e.Y);
			if (EndGrab.X < 0) {
				EndGrab.X = 0;
			}
			if (EndGrab.Y < 0) {
				EndGrab.Y = 0;
			}
			if (EndGrab.X > (Width - adjust)) {
				EndGrab.X = Width - adjust;
			}
			if (EndGrab.Y > (Height - adjust)) {
				EndGrab.Y = Height - adjust;
			}
			StartGrab = new Point(EndGrab.X, EndGrab.Y);

			// Freehand tools restart their point list on every press.
			if ((MyToolProperties.CurrentTool == ImageTools.Draw) || (MyToolProperties.CurrentTool == ImageTools.Erase) || ((MyToolProperties.CurrentTool == ImageTools.Crop) && (MyToolProperties.Shape == ImageCuts.Draw)) || ((MyToolProperties.CurrentTool == ImageTools.Cutout) && (MyToolProperties.Shape == ImageCuts.Draw))) {
				MyDrawPoints.Clear();
				MyDrawPoints.Add(StartGrab);
			} else if ((MyToolProperties.CurrentTool == ImageTools.DrawLine) || ((MyToolProperties.CurrentTool == ImageTools.Crop) && (MyToolProperties.Shape == ImageCuts.DrawLine)) || ((MyToolProperties.CurrentTool == ImageTools.Cutout) && (MyToolProperties.Shape == ImageCuts.DrawLine))) {
				if (Grabbed == false) {
					MyDrawPoints.Clear();
					MyDrawPoints.Add(StartGrab);
				}
			}
			// The dropper and flood fill act on mouse up and never enter the grabbed state.
			if ((MyToolProperties.CurrentTool != ImageTools.ColorDropper)
				&& (MyToolProperties.CurrentTool != ImageTools.FloodFill)) {
				Grabbed = true;
			}
			Invalidate();
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Polyline tools add the released point as a vertex and return before the base handler,
		/// leaving the grab open for further clicks.
		/// </summary>
		public override void OnMouseUp(RenderMouseEvent e) {
			if (MyToolProperties.CurrentTool == ImageTools.ColorDropper) {
				Dropper(new Point(e.X, e.Y), e.Button);
			} else if (MyToolProperties.CurrentTool == ImageTools.FloodFill) {
				FloodFill(new Point(e.X, e.Y));
			} else if (Grabbed == true) {
				if ((MyToolProperties.CurrentTool == ImageTools.DrawLine) || ((MyToolProperties.CurrentTool == ImageTools.Crop) && (MyToolProperties.Shape == ImageCuts.DrawLine)) || ((MyToolProperties.CurrentTool == ImageTools.Cutout) && (MyToolProperties.Shape == ImageCuts.DrawLine))) {
					MyDrawPoints.Add(EndGrab);
					Invalidate();
					return;
				}
			}
			if (Grabbed == true) {
				Grabbed = false;

				// Orders the corners so the rectangles built below have non-negative width and
				// height.
				int Tmp;
				if (StartGrab.X > EndGrab.X) {
					Tmp = StartGrab.X;
					StartGrab.X = EndGrab.X;
					EndGrab.X = Tmp;
				}
				if (StartGrab.Y > EndGrab.Y) {
					Tmp = StartGrab.Y;
					StartGrab.Y = EndGrab.Y;
					EndGrab.Y = Tmp;
				}

				// Rectangle-based tools run only when the drag has extent on both axes, so a plain
				// click does not crop, cut or draw a flat shape.
				if ((StartGrab.X != EndGrab.X) && (StartGrab.Y != EndGrab.Y)) {
					switch (MyToolProperties.CurrentTool) {
						case ImageTools.Crop: {
								Crop(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
							}
							break;
						case ImageTools.Cutout: {
								Cutout(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
							}
							break;
						case ImageTools.DrawBox: {
								DrawBox();
							}
							break;
						case ImageTools.DrawCircle: {
								DrawCircle();
							}
							break;
					}
				} else {
					// A zero-extent box still commits freehand Crop and Cutout shapes, because
					// their bounds come from MyDrawPoints.
					switch (MyToolProperties.CurrentTool) {
						case ImageTools.Crop: {
								if (MyToolProperties.Shape == ImageCuts.Draw) {
									Crop(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
								}
							}
							break;
						case ImageTools.Cutout: {
								if (MyToolProperties.Shape == ImageCuts.Draw) {
									Cutout(new Rectangle(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y));
								}
							}
							break;
					}
				}
				// Freehand drawing and erasing commit whatever the drag extent is.
				switch (MyToolProperties.CurrentTool) {
					case ImageTools.Draw: {
							Draw();
						}
						break;
					case ImageTools.Erase: {
							Erase();
						}
						break;
				}
				Invalidate();
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// While grabbed, the end point follows the pointer and freehand tools record each position
		/// as a vertex.
		/// </summary>
		public override void OnMouseMove(RenderMouseEvent e) {
			if (Grabbed == true) {
				float Ratio = Zoom / 100.0F;
				int adjust = (int)(2.0F * Ratio);
				EndGrab = new Point(e.X, e.Y);
				// Only Crop and the dropper are clamped to the image; other tools can drag past
				// the edge.
				if ((MyToolProperties.CurrentTool == ImageTools.Crop) || (MyToolProperties.CurrentTool == ImageTools.ColorDropper)) {
					if (EndGrab.X < 0) {
						EndGrab.X = 0;
					}
					if (EndGrab.Y < 0) {
						EndGrab.Y = 0;
					}
					if (EndGrab.X > (Width - adjust)) {
						EndGrab.X = Width - adjust;
					}
					if (EndGrab.Y > (Height - adjust)) {
						EndGrab.Y = Height - adjust;
					}
				}
				// DrawLine adds no points here; its vertices come from clicks, and OnRender draws
				// the rubber-band segment to EndGrab.
				switch (MyToolProperties.CurrentTool) {
					case ImageTools.Draw:
					case ImageTools.Erase: {
							MyDrawPoints.Add(EndGrab);
						}
						break;
					case ImageTools.Crop:
					case ImageTools.Cutout: {
							if (MyToolProperties.Shape == ImageCuts.Draw) {
								MyDrawPoints.Add(EndGrab);
							}
						}
						break;
				}
				Invalidate();
			}
			// Pointer positions are reported in screen coordinates on every move, grabbed or not.
			if (OnMove != null) {
				int NewX = e.X;
				int NewY = e.Y;
				Point Moved = PointToScreen(new Point(NewX, NewY));
				OnMove(Moved.X, Moved.Y);
			}
		}

		public int Zoom {
			get {
				return MyZoom;
			}
			// The value is clamped to 10..400; a change is saved under "ImageZoom" and the control
			// is resized.
			set {
				if (value < 10) {
					value = 10;
				} else if (value > 400) {
					value = 400;
				}
				if (MyZoom != value) {
					MyZoom = value;
					SoftwareSettings.SetInteger("ImageZoom", MyZoom);
					SoftwareSettings.Save();
					Refresh();
				}
			}
		}

		/// <summary>
		/// The control's size is the zoomed image plus the shadow margin; a null image gives 1x1.
		/// </summary>
		public override void Refresh() {
			if (Controls.HostControl != null) {
				Controls.HostControl.Rendering = false;
				Controls.HostControl.AddInvalidate();
			}
			if (MyImage == null) {
				Size = new Size(1, 1);
			} else {
				float Ratio = Zoom / 100.0F;
				int adjust = (int)(2.0F * Ratio);
				// Zoom 150 gives Ratio 1.5 and margin 3, so a 200x100 image makes a 303x153
				// control; at Zoom 40 the margin truncates to 0.
				Size = new Size(Tools.RoundDouble(Ratio * MyImage.Width) + adjust, Tools.RoundDouble(Ratio * MyImage.Height) + adjust);
			}
			if (Controls.HostControl != null) {
				Controls.HostControl.Rendering = true;
			}
		}

		/// <summary>
		/// Paints in layers: white background, grid, shadow margin, the image scaled into the area
		/// left of the margin, then the preview of a shape being grabbed.
		/// </summary>
		public override void OnRender(RenderEvent e) {
			e.Graphics.FillFlatRectangle(RenderBrush.White, new Rectangle(0, 0, Width, Height));
			float Ratio = Zoom / 100.0f;
			int Adjust = (int)(2.0F * Ratio);

			bool Grid = MyMovie.ShowGrid;
			// The grid step is scaled by zoom and kept at 1 or more; GridSize 10 at Zoom 50 gives
			// a 5-pixel step.
			int Size = (int)(MyMovie.GridSize * Ratio);
			if (Size < 1) {
				Size = 1;
			}
			RenderPen LPen1 = new RenderPen(MyMovie.GridColor);
			RenderPen LPen2 = new RenderPen(Utilities.Art.Adjust(MyMovie.GridColor, -80));
			for (int i = 0; i <= Width; i += Size) {
				// Every tenth grid line uses the darker pen; with a 5-pixel step these fall at 0,
				// 50, 100 and so on.
				if (i / Size % 10 == 0) {
					e.Graphics.DrawLine(LPen2, i, 0, i, Height);
				} else {
					e.Graphics.DrawLine(LPen1, i, 0, i, Height);
				}
			}
			for (int i = 0; i <= Height; i += Size) {
				if (i / Size % 10 == 0) {
					e.Graphics.DrawLine(LPen2, 0, i, Width, i);
				} else {
					e.Graphics.DrawLine(LPen1, 0, i, Width, i);
				}
			}
			LPen1.Dispose();
			LPen2.Dispose();
			// The margin strips along the bottom and right edges are Adjust pixels thick.
			e.Graphics.FillRectangle(Utilities.ArtColors.ShadowBrush, 0, Height - Adjust, Width, Adjust);
			e.Graphics.FillRectangle(Utilities.ArtColors.ShadowBrush, Width - Adjust, 0, Adjust, Height);
			RenderPath P = new RenderPath();
			P.AddRectangle(new Rectangle(Adjust, Height - Adjust, Width - Adjust - Adjust, Adjust));
			P.AddRectangle(new Rectangle(Width - Adjust, Adjust, Adjust, Height - Adjust));
			e.Graphics.FillPath(Utilities.ArtColors.ShadowBrush, P);
			if (MyImage != null) {
				e.Graphics.Rough();
				// The image fills the area left of the margin, so the drawing scale matches the
				// Ratio used for pointer conversion.
				e.Graphics.DrawImage(MyImage, 0, 0, Width - Adjust, Height - Adjust);
				e.Graphics.Smooth();
			}
			if (Grabbed == true) {
				// The dropper shows no overlay while the button is held.
				if (MyToolProperties.CurrentTool == ImageTools.ColorDropper) {
					return;
				}
				if ((MyToolProperties.CurrentTool == ImageTools.Crop) || (MyToolProperties.CurrentTool == ImageTools.Cutout)) {
					RenderPath Path = new RenderPath();
					// During a drag StartGrab and EndGrab are not yet ordered, so the preview
					// sorts them into local copies.
					Point St = StartGrab;
					Point Ed = EndGrab;
					if (StartGrab.X > EndGrab.X) {
						St.X = EndGrab.X;
						Ed.X = StartGrab.X;
					}
					if (StartGrab.Y > EndGrab.Y) {
						St.Y = EndGrab.Y;
						Ed.Y = StartGrab.Y;
					}
					switch (MyToolProperties.Shape) {
						case ImageCuts.DrawBox: {
								Path.AddRectangle(St.X, St.Y, Ed.X - St.X, Ed.Y - St.Y);
							}
							break;
						case ImageCuts.DrawCircle: {
								Path.AddEllipse(St.X, St.Y, Ed.X - St.X, Ed.Y - St.Y);
							}
							break;
						case ImageCuts.Draw: {
								if (MyDrawPoints.Count > 1) {
									Point P0 = MyDrawPoints[0];
									for (int i = 1; i < MyDrawPoints.Count; i++) {
										Path.AddLine(P0.X, P0.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
										P0 = MyDrawPoints[i];
									}
								}
								// The rubber-band segment runs from the last vertex to the
								// pointer, drawn twice with the background and foreground grab
								// pens.
								if (MyDrawPoints.Count > 0) {
									e.Graphics.DrawLine(Utilities.ArtColors.GrabBackPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
									e.Graphics.DrawLine(Utilities.ArtColors.GrabPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
								}
							}
							break;
						case ImageCuts.DrawLine: {
								if (MyDrawPoints.Count > 1) {
									Point P0 = MyDrawPoints[0];
									for (int i = 1; i < MyDrawPoints.Count; i++) {
										Path.AddLine(P0.X, P0.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
										P0 = MyDrawPoints[i];
									}
								}
								if (MyDrawPoints.Count > 0) {
									e.Graphics.DrawLine(Utilities.ArtColors.GrabBackPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
									e.Graphics.DrawLine(Utilities.ArtColors.GrabPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
								}
							}
							break;
					}
					e.Graphics.DrawPath(Utilities.ArtColors.GrabBackPen, Path);
					e.Graphics.DrawPath(Utilities.ArtColors.GrabPen, Path);
				} else if (MyToolProperties.CurrentTool == ImageTools.DrawBox) {
					RenderPath Path = new RenderPath();
					Path.AddLine(StartGrab.X, StartGrab.Y, EndGrab.X, StartGrab.Y);
					Path.AddLine(EndGrab.X, EndGrab.Y, StartGrab.X, EndGrab.Y);
					Path.CloseAllFigures();
					PaintEdit(e.Graphics, Path);
				} else if (MyToolProperties.CurrentTool == ImageTools.DrawCircle) {
					RenderPath Path = new RenderPath();
					Path.AddEllipse(StartGrab.X, StartGrab.Y, EndGrab.X - StartGrab.X, EndGrab.Y - StartGrab.Y);
					PaintEdit(e.Graphics, Path);
				} else if ((MyToolProperties.CurrentTool == ImageTools.Draw) || (MyToolProperties.CurrentTool == ImageTools.DrawLine)) {
					if (MyDrawPoints.Count > 1) {
						RenderPath Path = new RenderPath();
						Point P0 = MyDrawPoints[0];
						for (int i = 1; i < MyDrawPoints.Count; i++) {
							Path.AddLine(P0.X, P0.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
							P0 = MyDrawPoints[i];
						}
						PaintEdit(e.Graphics, Path);
					}
					if (MyDrawPoints.Count > 0) {
						e.Graphics.DrawLine(Utilities.ArtColors.GrabBackPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
						e.Graphics.DrawLine(Utilities.ArtColors.GrabPen, MyDrawPoints[MyDrawPoints.Count - 1], EndGrab);
					}
				} else if (MyToolProperties.CurrentTool == ImageTools.Erase) {
					if (MyDrawPoints.Count > 1) {
						RenderPath Path = new RenderPath();
						Point P0 = MyDrawPoints[0];
						for (int i = 1; i < MyDrawPoints.Count; i++) {
							Path.AddLine(P0.X, P0.Y, MyDrawPoints[i].X, MyDrawPoints[i].Y);
							P0 = MyDrawPoints[i];
						}
						// The eraser preview scales the pen by the zoom ratio because these points
						// are in control coordinates.
						PaintErase(e.Graphics, Path, Ratio);
					}
				}
			}
		}

		/// <summary>
		/// Previews a shape in control coordinates with the border settings scaled by zoom; when no
		/// border would be drawn it falls back to the grab pens so the shape stays visible.
		/// </summary>
		private void PaintEdit(RenderGraphics Canvas, RenderPath Path) {
			if (MyToolProperties.BorderWidth > 0) {
				if (((MyToolProperties.BorderColor.A > 0) && (MyToolProperties.BorderType != BorderTypes.None)) == true) {
					float Ratio = Zoom / 100.0F;
					RenderPen Pen = new RenderPen(MyToolProperties.BorderColor, MyToolProperties.BorderWidth * Ratio);
					Pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
					Pen.MiterLimit = 1.0F;
					if (MyToolProperties.BorderType == BorderTypes.Dashes) {
						Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					} else if (MyToolProperties.BorderType == BorderTypes.Lines) {
						Pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					}
					Canvas.DrawPath(Pen, Path);
					Pen.Dispose();
					return;
				}
			}
			Canvas.DrawPath(Utilities.ArtColors.GrabBackPen, Path);
			Canvas.DrawPath(Utilities.ArtColors.GrabPen, Path);
		}

		/// <summary>
		/// Ratio scales the pen width: the zoom ratio for the preview on screen, 1 for the stroke
		/// committed in image pixels.
		/// </summary>
		private void PaintErase(RenderGraphics Canvas, RenderPath Path, float Ratio) {
			// Opacity is turned into an alpha value; 20 gives 51 and 100 gives 255.
			int Alpha = (int)Math.Round((int)MyToolProperties.Opacity * 2.55F);
			RenderPen Pen = new RenderPen(Color.FromArgb(Alpha, RenderColors.White), MyToolProperties.Width * Ratio);
			Pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
			Pen.MiterLimit = 1.0F;
			Canvas.DrawPath(Pen, Path);
			Pen.Dispose();
		}
	}
}
