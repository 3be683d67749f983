/*
 * Wraps a GDI+ Graphics canvas so callers draw with the library's own pen, brush, font, path,
 * image and matrix wrappers, each unwrapped to its native object right before the matching
 * Graphics call. Instances come from a Bitmap-backed RenderImage, from a window handle, or from
 * any existing Graphics such as a print page. Beyond the canvas, the wrapper keeps one piece of
 * state: a stack of saved clip and transform pairs. SaveState fills that stack and RestoreState
 * drains it, so the clip and transform helpers can be undone in nested order. The quality presets
 * switch smoothing, text and interpolation settings, and each setting stays in force until another
 * preset changes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace ZalneMex.Render {
    public class RenderGraphics
    {
        private Graphics MyCanvas;
        /// <summary>
        /// Stack of saved states, newest last; RestoreState always pops the last entry.
        /// </summary>
        private List<RenderGraphicsState> MyStates = new List<RenderGraphicsState>();

        public RenderGraphics(Graphics NewCanvas) {
            MyCanvas = NewCanvas;
        }

        /// <summary>
        /// The device context must be handed back through ReleaseHdc before any other drawing on
        /// this wrapper, because GDI+ refuses Graphics calls while the HDC is held.
        /// </summary>
        public IntPtr GetHdc() {
            return MyCanvas.GetHdc();
        }

        public void ReleaseHdc(IntPtr Hdc) {
            MyCanvas.ReleaseHdc(Hdc);
        }

        public static RenderGraphics FromImage(RenderImage B) {
            Graphics Canvas = Graphics.FromImage(B.GetNative());
            // A Graphics built on an image starts with an unbounded clip. Clamping it to the image
            // rectangle makes ClipBounds report the image area and lets FillClip cover exactly the
            // bitmap, e.g. 0,0,200,100 for a 200x100 image.
            Canvas.Clip = new Region(new Rectangle(0, 0, B.Width, B.Height));
            return new RenderGraphics(Canvas);
        }

        public static RenderGraphics FromHandle(IntPtr Handle) {
            Graphics Canvas = Graphics.FromHwnd(Handle);
            return new RenderGraphics(Canvas);
        }

        /// <summary>
        /// The field is cleared after disposing, so a second call does nothing.
        /// </summary>
        public void Dispose() {
            if (MyCanvas != null) {
                MyCanvas.Dispose();
                MyCanvas = null;
            }
        }

        /// <summary>
        /// Antialiases shapes and text but leaves compositing and interpolation as they were;
        /// FillFlatRectangle returns the canvas to this preset after each call.
        /// </summary>
        public void Smooth() {
            MyCanvas.SmoothingMode = SmoothingMode.AntiAlias;
            MyCanvas.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        public void VerySmooth() {
            MyCanvas.SmoothingMode = SmoothingMode.HighQuality;
            MyCanvas.TextRenderingHint = TextRenderingHint.AntiAlias;
            MyCanvas.CompositingQuality = CompositingQuality.HighQuality;
            MyCanvas.InterpolationMode = InterpolationMode.High;
        }

        /// <summary>
        /// Turns off antialiasing and drops interpolation to Low, which suits pixel-exact drawing
        /// and fast image scaling. The CompositingQuality set by VerySmooth is not reset here.
        /// </summary>
        public void Rough() {
            MyCanvas.SmoothingMode = SmoothingMode.None;
            MyCanvas.TextRenderingHint = TextRenderingHint.SystemDefault;
            MyCanvas.CompositingMode = CompositingMode.SourceOver;
            MyCanvas.InterpolationMode = InterpolationMode.Low;
        }

        /// <summary>
        /// Changes only shape smoothing and leaves the text hint alone, so text drawn afterwards
        /// keeps its current hint.
        /// </summary>
        public void RoughDrawing() {
            MyCanvas.SmoothingMode = SmoothingMode.None;
        }

        public RectangleF ClipBounds {
            get { return MyCanvas.ClipBounds; }
        }

        public void Clear(Color C) {
            MyCanvas.Clear(C);
        }

        /// <summary>
        /// Graphics.Clip and Graphics.Transform return copies, so the pushed entry is a snapshot
        /// that later clipping or transform calls cannot alter. Each SaveState must be matched by
        /// one RestoreState, innermost first.
        /// </summary>
        public void SaveState() {
            MyStates.Add(new RenderGraphicsState(MyCanvas.Clip, MyCanvas.Transform));
        }

        public void RestoreState() {
            // Requires a prior SaveState: on an empty stack the index is -1 and the list throws
            // ArgumentOutOfRangeException.
            RenderGraphicsState State = MyStates[MyStates.Count - 1];
            // The saved transform is applied before the clip because GDI+ reads an assigned clip
            // region in the current world coordinates. Restoring in this order puts the region
            // back under the same transform it was captured with, so it covers the same device
            // pixels.
            MyCanvas.Transform = State.Transform;
            MyCanvas.Clip = State.Clip;
            MyStates.RemoveAt(MyStates.Count - 1);
        }

        public void RotateTransform(float Angle) {
            if (Angle != 0f) {
                MyCanvas.RotateTransform(Angle);
            }
        }

        public void RotateTransformAt(float Angle, float X, float Y) {
            if (Angle != 0f) {
                // The Transform getter returns a copy, so the rotation is applied to that copy and
                // then assigned back. RotateAt turns around (X, Y) in the current coordinates,
                // e.g. 90 degrees around (50,50) maps (60,50) to (50,60).
                Matrix M = MyCanvas.Transform;
                M.RotateAt(Angle, new PointF(X, Y));
                MyCanvas.Transform = M;
            }
        }

        public void SkewTransformAt(float SkewX, float SkewY, float X, float Y) {
            if (SkewX != 0f || SkewY != 0f) {
                // Skew amounts are percentages: SkewX 50 shifts x by half a unit for each unit of
                // y. The translation terms pin the point (X, Y) in place: with X=10, Y=20,
                // SkewX=50 and SkewY=0, the point (10,20) maps to x = 10 + 20*0.5 - 20*0.5 = 10,
                // while (10,30) maps to x=15. Prepend applies the skew in local coordinates,
                // before the existing transform.
                Matrix M = MyCanvas.Transform;
                M.Multiply(new Matrix(1f, SkewY * 0.01f, SkewX * 0.01f, 1f, -Y * SkewX * 0.01f, -X * SkewY * 0.01f), MatrixOrder.Prepend);
                MyCanvas.Transform = M;
            }
        }

        public void TranslateTransform(int X, int Y) {
            MyCanvas.TranslateTransform(X, Y);
        }

        public void MultiplyTransform(RenderMatrix M) {
            // The matrix is prepended, so it acts in the current local coordinates before the
            // existing transform.
            MyCanvas.MultiplyTransform(M.GetNative());
        }

        public string TransformDetails {
            get {
                // The six elements are m11, m12, m21, m22, dx and dy; an untransformed canvas
                // reads (1,0,0,1,0,0).
                float[] Elements = MyCanvas.Transform.Elements;
                return "(" + Elements[0] + "," + Elements[1] + "," + Elements[2] + "," + Elements[3] + "," + Elements[4] + "," + Elements[5] + ")";
            }
        }

        public void DrawIcon(RenderIcon B, Rectangle Box) {
            // A null icon is skipped silently, as null images are in the RenderImage overloads
            // below.
            if (B != null) {
                MyCanvas.DrawIcon(B.GetIcon(), Box);
            }
        }

        /// <summary>
        /// Unlike the RenderImage overloads, this one passes the Image straight to GDI+ without a
        /// null check.
        /// </summary>
        public void DrawImage(Image B, int Left, int Top, int Width, int Height) {
            MyCanvas.DrawImage(B, Left, Top, Width, Height);
        }

        public void DrawImage(RenderImage B, int Left, int Top, int Width, int Height) {
            // Skips both a null wrapper and a wrapper whose bitmap is null, as after an empty path
            // or Dispose, without drawing.
            if (B != null && B.GetNative() != null) {
                MyCanvas.DrawImage(B.GetNative(), Left, Top, Width, Height);
            }
        }

        public void DrawImage(RenderImage B, float Left, float Top, float Width, float Height) {
            if (B != null && B.GetNative() != null) {
                MyCanvas.DrawImage(B.GetNative(), Left, Top, Width, Height);
            }
        }

        public void DrawImage(RenderImage B, Rectangle Box) {
            if (B != null && B.GetNative() != null) {
                MyCanvas.DrawImage(B.GetNative(), Box);
            }
        }

        public void DrawImage(RenderImage B, RectangleF Box) {
            if (B != null && B.GetNative() != null) {
                MyCanvas.DrawImage(B.GetNative(), Box);
            }
        }

        public void DrawImage(RenderImage B, Rectangle DestBox, int Left, int Top, int Width, int Height, GraphicsUnit Unit, float Alpha) {
            if (B != null && B.GetNative() != null) {
                // An identity colour matrix except for the alpha diagonal, so each pixel's alpha
                // is multiplied by Alpha and RGB is unchanged: 0.5 turns an opaque pixel into 50%
                // opacity, and 1 draws the image as is.
                float[][] Elements = new float[][] {
                    new float[] { 1f, 0f, 0f, 0f, 0f },
                    new float[] { 0f, 1f, 0f, 0f, 0f },
                    new float[] { 0f, 0f, 1f, 0f, 0f },
                    new float[] { 0f, 0f, 0f, Alpha, 0f },
                    new float[] { 0f, 0f, 0f, 0f, 1f }
                };
                ColorMatrix Colors = new ColorMatrix(Elements);
                ImageAttributes Attributes = new ImageAttributes();
                Attributes.SetColorMatrix(Colors, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                // The source rectangle Left, Top, Width, Height is measured in Unit and scaled to
                // fill DestBox.
                MyCanvas.DrawImage(B.GetNative(), DestBox, Left, Top, Width, Height, Unit, Attributes);
            }
        }

        public void DrawImage(RenderImage B, Rectangle DestBox, Rectangle SourceBox, GraphicsUnit Unit) {
            if (B != null && B.GetNative() != null) {
                MyCanvas.DrawImage(B.GetNative(), DestBox, SourceBox, Unit);
            }
        }

        public void DrawLine(RenderPen P, int X1, int Y1, int X2, int Y2) {
            MyCanvas.DrawLine(P.GetPen(), X1, Y1, X2, Y2);
        }

        public void DrawLine(RenderPen P, Point A, Point B) {
            MyCanvas.DrawLine(P.GetPen(), A.X, A.Y, B.X, B.Y);
        }

        public void DrawLine(RenderPen P, PointF A, PointF B) {
            MyCanvas.DrawLine(P.GetPen(), A.X, A.Y, B.X, B.Y);
        }

        public void DrawLine(RenderPen P, float X1, float Y1, float X2, float Y2) {
            MyCanvas.DrawLine(P.GetPen(), X1, Y1, X2, Y2);
        }

        public void DrawRectangle(RenderPen P, int Left, int Top, int Width, int Height) {
            MyCanvas.DrawRectangle(P.GetPen(), Left, Top, Width, Height);
        }

        public void DrawRectangle(RenderPen P, Rectangle Box) {
            MyCanvas.DrawRectangle(P.GetPen(), Box);
        }

        public void DrawPath(RenderPen P, RenderPath Path) {
            MyCanvas.DrawPath(P.GetPen(), Path.GetPath());
        }

        public void FillRectangle(RenderBrush B, int Left, int Top, int Width, int Height) {
            MyCanvas.FillRectangle(B.GetBrush(), Left, Top, Width, Height);
        }

        public void FillRectangle(RenderBrush B, float Left, float Top, float Width, float Height) {
            MyCanvas.FillRectangle(B.GetBrush(), Left, Top, Width, Height);
        }

        public void FillRectangle(RenderBrush B, Rectangle Box) {
            MyCanvas.FillRectangle(B.GetBrush(), Box);
        }

        public void FillRectangle(RenderBrush B, RectangleF Box) {
            MyCanvas.FillRectangle(B.GetBrush(), Box);
        }

        public void DrawString(string Text, RenderFont F, RenderBrush B, Rectangle Box, RenderSFormat SF) {
            // The text is laid out inside Box according to the unwrapped StringFormat.
            MyCanvas.DrawString(Text, F.GetNative(), B.GetBrush(), Box, SF.GetStringFormat());
        }

        public void DrawString(string Text, RenderFont F, RenderBrush B, float X, float Y, RenderSFormat SF) {
            MyCanvas.DrawString(Text, F.GetNative(), B.GetBrush(), X, Y, SF.GetStringFormat());
        }

        public SizeF MeasureString(string Text, RenderFont F, int Width, RenderSFormat SF) {
            // Width caps the layout width, so the returned size reflects wrapping at that width,
            // and the height grows with the number of wrapped lines.
            return MyCanvas.MeasureString(Text, F.GetNative(), Width, SF.GetStringFormat());
        }

        public void DrawEllipse(RenderPen P, int Left, int Top, int Width, int Height) {
            MyCanvas.DrawEllipse(P.GetPen(), Left, Top, Width, Height);
        }

        public void DrawEllipse(RenderPen P, float Left, float Top, float Width, float Height) {
            MyCanvas.DrawEllipse(P.GetPen(), Left, Top, Width, Height);
        }

        public void FillEllipse(RenderBrush B, int Left, int Top, int Width, int Height) {
            MyCanvas.FillEllipse(B.GetBrush(), Left, Top, Width, Height);
        }

        public void FillEllipse(RenderBrush B, Rectangle Box) {
            MyCanvas.FillEllipse(B.GetBrush(), Box);
        }

        public void FillEllipse(RenderBrush B, RectangleF Box) {
            MyCanvas.FillEllipse(B.GetBrush(), Box);
        }

        public void DrawEllipse(RenderPen P, Rectangle Box) {
            MyCanvas.DrawEllipse(P.GetPen(), Box);
        }

        public void FillPath(RenderBrush B, RenderPath Path) {
            MyCanvas.FillPath(B.GetBrush(), Path.GetPath());
        }

        public void FillPolygon(RenderBrush B, Point[] Points) {
            MyCanvas.FillPolygon(B.GetBrush(), Points);
        }

        public void DrawArc(RenderPen P, Rectangle Box, float StartAngle, float Sweep) {
            // A zero sweep or an empty box returns without calling GDI+.
            if (Sweep != 0f && Box.Width > 0 && Box.Height > 0) {
                MyCanvas.DrawArc(P.GetPen(), Box, StartAngle, Sweep);
            }
        }

        public void FillFlatRectangle(RenderBrush B, Rectangle Box) {
            // Antialiasing is turned off so the rectangle's edges land on whole pixels without a
            // blended fringe. Smooth() afterwards leaves the canvas in the antialiased preset,
            // whatever setting was active before the call.
            RoughDrawing();
            FillRectangle(B, Box);
            Smooth();
        }

        public void FillFlatRectangle(RenderBrush B, int Left, int Top, int Width, int Height) {
            RoughDrawing();
            FillRectangle(B, Left, Top, Width, Height);
            Smooth();
        }

        public void FillClip(RenderBrush B) {
            // Fills the whole current clip, e.g. the full bitmap for a canvas made by FromImage
            // that has not been clipped further.
            MyCanvas.FillRegion(B.GetBrush(), MyCanvas.Clip);
        }

        public void ClipString(string Text, RenderFont NewFont, float X, float Y, GraphicsClipTypes ClipType) {
            // The text outline becomes a GraphicsPath whose glyph area is turned into a region, so
            // later drawing can be limited to the letter shapes (Intersect), kept out of them
            // (Exclude), or allowed in them as well (Add). The font style is passed as its int
            // flags, the size as the em size, and layout uses the shared format from SFormat.
            GraphicsPath TextPath = new GraphicsPath();
            TextPath.AddString(Text, NewFont.GetNative().FontFamily, (int)NewFont.Style, NewFont.Size, new PointF(X, Y), ZalneMex.Utilities.Art.SFormat.GetStringFormat());
            Region R = new Region(TextPath);
            ClipRegion(R, ClipType);
        }

        public void ClipPath(RenderPath Path, GraphicsClipTypes ClipType) {
            Region R = new Region(Path.GetPath());
            ClipRegion(R, ClipType);
        }

        /// <summary>
        /// Defaults to Intersect, so clipping only narrows the current area unless Add or Exclude
        /// is asked for.
        /// </summary>
        public void ClipRectangle(Rectangle Box, GraphicsClipTypes ClipType = GraphicsClipTypes.Intersect) {
            Region R = new Region(Box);
            ClipRegion(R, ClipType);
        }

        private void ClipRegion(Region R, GraphicsClipTypes ClipType) {
            // Fetching Clip gives a copy, so the combine step works on that copy and takes effect
            // only once it is assigned back below. A ClipType not matched by any case leaves the
            // clip as it was.
            Region Clip = MyCanvas.Clip;
            switch (ClipType) {
                case GraphicsClipTypes.Add:
                    Clip.Union(R);
                    break;
                case GraphicsClipTypes.Intersect:
                    Clip.Intersect(R);
                    break;
                case GraphicsClipTypes.Exclude:
                    Clip.Exclude(R);
                    break;
            }
            MyCanvas.Clip = Clip;
        }

        public void FillShadow(RenderPath Path) {
            // In a PathGradientBrush colour blend, position 0 is the path boundary and 1 its
            // centre. The edge is fully transparent, the shadow reaches 180-alpha gray one tenth
            // of the way in and stays that dark to the centre, which gives a soft border. Clamp
            // stops the gradient from tiling.
            PathGradientBrush Shadow = new PathGradientBrush(Path.GetPath());
            Shadow.WrapMode = WrapMode.Clamp;
            ColorBlend Blend = new ColorBlend(3);
            Blend.Colors = new Color[] {
                RenderColors.Transparent,
                Color.FromArgb(180, RenderColors.DimGray),
                Color.FromArgb(180, Color.DimGray)
            };
            Blend.Positions = new float[] { 0f, 0.1f, 1f };
            Shadow.InterpolationColors = Blend;
            MyCanvas.FillPath(Shadow, Path.GetPath());
            Shadow.Dispose();
        }
    }

    /// <summary>
    /// Plain holder for one SaveState entry: the clip region and transform matrix copied off the
    /// canvas.
    /// </summary>
    internal class RenderGraphicsState
    {
        public Region Clip;
        public Matrix Transform;

        public RenderGraphicsState(Region NewClip, Matrix NewTransform) {
            Clip = NewClip;
            Transform = NewTransform;
        }
    }
}
