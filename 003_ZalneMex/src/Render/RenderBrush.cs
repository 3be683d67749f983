/*
 * Describes a brush by its kind and parameters, and builds the matching System.Drawing brush
 * lazily on the first GetBrush call, caching it until Dispose. The constructor used fixes the
 * kind: one color gives solid, an image gives texture, bounds with two colors give radial, a hatch
 * style gives hatch, and bounds with an angle give linear. The settable properties, such as
 * CenterPoint, the blends and Scale, are read only when the brush is built. Changes made after a
 * GetBrush call therefore take effect only after Dispose. The static brushes are shared by every
 * user.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZalneMex.Render {
    public class RenderBrush {

        public static RenderBrush White = new RenderBrush(RenderColors.White);
        public static RenderBrush Black = new RenderBrush(RenderColors.Black);
        public static RenderBrush DarkGray = new RenderBrush(RenderColors.DarkGray);
        public static RenderBrush DarkerGray = new RenderBrush(System.Drawing.Color.FromArgb(80, 80, 80));
        public static RenderBrush LightGray = new RenderBrush(RenderColors.LightGray);
        public static RenderBrush VeryLightGray = new RenderBrush(System.Drawing.Color.FromArgb(230, 230, 230));
        public static RenderBrush Transparent = new RenderBrush(RenderColors.Transparent);
        private System.Drawing.Color MyColor;
        private System.Drawing.Color MyColor2;
        /// <summary>
        /// Texture scale factors, identity by default, applied only to texture brushes.
        /// </summary>
        private System.Drawing.SizeF MyScale = new SizeF(1, 1);
        /// <summary>
        /// Zero in either dimension means that semi-axis is computed from the bounds.
        /// </summary>
        private System.Drawing.Size MyRadius = new Size();
        private float MyAngle;
        private RenderBrushTypes MyType;
        private Rectangle MyBounds = new Rectangle();
        /// <summary>
        /// (-1,-1) marks no centre; only the radial constructors replace it.
        /// </summary>
        private Point MyCenterPoint = new Point(-1, -1);

        private ColorBlend MyInterpolationColors;
        private RenderImage MyImage;
        private HatchStyle MyHatch;
        private Blend MyBlend;


        private Brush MyBrush;

        public RenderBrush(Color NewColor) {
            MyColor = NewColor;
            MyType = RenderBrushTypes.Solid;
        }

        public RenderBrush(RenderImage NewImage) {
            MyImage = NewImage;
            MyType = RenderBrushTypes.Texture;
        }

        public RenderBrush(Rectangle NewBounds, Point NewCenter, Color NewColor, Color NewColor2) {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = NewCenter;
            MyType = RenderBrushTypes.Radial;
        }

        public RenderBrush(Rectangle NewBounds, Point NewCenter, Size NewRadius, Color NewColor, Color NewColor2) {
            MyRadius = NewRadius;
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = NewCenter;
            MyType = RenderBrushTypes.Radial;
        }

        public RenderBrush(Rectangle NewBounds, Color NewColor, Color NewColor2) {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            // The centre uses integer division, so bounds (0,0,5,5) centre at (2,2).
            MyCenterPoint = new Point(NewBounds.Left + (NewBounds.Width / 2), NewBounds.Top + (NewBounds.Height / 2));
            MyType = RenderBrushTypes.Radial;
        }

        public RenderBrush(RectangleF NewBounds, PointF NewCenter, Color NewColor, Color NewColor2) {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            // The casts truncate the float bounds toward zero, so a left of 10.7 becomes 10 and a
            // width of 3.9 becomes 3.
            MyBounds = new Rectangle((int)NewBounds.Left, (int)NewBounds.Top, (int)NewBounds.Width, (int)NewBounds.Height);
            MyCenterPoint = new Point((int)NewCenter.X, (int)NewCenter.Y); 
            MyType = RenderBrushTypes.Radial;
        }

        public RenderBrush(RectangleF NewBounds, Color NewColor, Color NewColor2) {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = new Rectangle((int)NewBounds.Left, (int)NewBounds.Top, (int)NewBounds.Width, (int)NewBounds.Height);
            MyCenterPoint = new Point((int)(NewBounds.Left + (NewBounds.Width / 2)), (int)(NewBounds.Top + (NewBounds.Height / 2)));
            MyType = RenderBrushTypes.Radial;
        }

        public RenderBrush(HatchStyle NewHatch, Color NewColor, Color NewColor2) {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyHatch = NewHatch;
            MyType = RenderBrushTypes.Hatch;
        }

        /// <summary>
        /// The linear kind keeps CenterPoint at (-1,-1). The angle goes to the gradient as its
        /// orientation in degrees.
        /// </summary>
        public RenderBrush(Rectangle NewBounds, Color NewColor, Color NewColor2, float NewAngle) {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyAngle = NewAngle;
            MyBounds = NewBounds;
            MyType = RenderBrushTypes.Linear;
        }

        public Brush GetBrush() {
            if (MyBrush == null) {
                switch (MyType) {
                    case RenderBrushTypes.Linear:
                        // Bounds of 2 pixels or less in either direction fall back to a solid
                        // brush in the first color.
                        if ((Bounds.Width > 2) && (Bounds.Height > 2)) {
                            MyBrush = new LinearGradientBrush(Bounds, Color, Color2, Angle);
                            // Interpolation colors, when set, replace the plain two-color
                            // gradient.
                            if (MyInterpolationColors != null) {
                                ((LinearGradientBrush)MyBrush).InterpolationColors = MyInterpolationColors;
                            }
                        } else {
                            MyBrush = new SolidBrush(Color);
                        }
                        break;
                    case RenderBrushTypes.Radial:
                        if ((Bounds.Width > 2) && (Bounds.Height > 2)) {
                            RenderPath Path = new RenderPath();
                            int MyWidthDiv2 = Bounds.Width / 2;
                            int MyHeightDiv2 = Bounds.Height / 2;
                            // The ellipse is scaled so it passes through the corners of the
                            // bounds, because the half-diagonal divided by the ellipse's 45-degree
                            // radius always gives a ratio of the square root of 2. For bounds 100
                            // by 60, the half sizes are 50 and 30, the half-diagonal is 58.31 and
                            // the 45-degree radius is 41.23. The ratio is 1.414, so W is 70.7 and
                            // H is 42.4. The corner (50, 30) then lies on the ellipse: (50/70.7)
                            // squared plus (30/42.4) squared equals 1.
                            double RadiusPow = Math.Sqrt((MyWidthDiv2 * MyWidthDiv2) + (MyHeightDiv2 * MyHeightDiv2));

                            double aPow = MyWidthDiv2 * Math.Cos(Math.PI / 4);
                            double bPow = MyHeightDiv2 * Math.Sin(Math.PI / 4);

                            double cPow = Math.Sqrt(aPow * aPow + bPow * bPow);
                            double Ratio = RadiusPow / cPow;

                            double W = (MyWidthDiv2) * Ratio;
                            double H = (MyHeightDiv2) * Ratio;

                            // A positive radius in either direction replaces the computed
                            // semi-axis, and the ellipse stays centred on the bounds.
                            if (MyRadius.Width > 0) {
                                W = MyRadius.Width;
                            }
                            if (MyRadius.Height > 0) {
                                H = MyRadius.Height;
                            }

                            Path.AddEllipse((float)Bounds.Left + MyWidthDiv2 - (float)W, (float)Bounds.Top + MyHeightDiv2 - (float)H, (float)(W) * 2, (float)(H) * 2);

                            PathGradientBrush T = new PathGradientBrush(Path.GetPath());
                            // A radial blend set before creation shapes the falloff from the
                            // centre to the edge.
                            if (MyBlend != null) {
                                T.Blend = MyBlend;
                            }
                            T.CenterColor = Color;
                            T.SurroundColors = new Color[] { Color2 };
                            // CenterPoint moves only the gradient's focus, not the ellipse.
                            T.CenterPoint = CenterPoint;

                            MyBrush = T;
                        } else {
                            MyBrush = new SolidBrush(Color);
                        }
                        break;
                    case RenderBrushTypes.Hatch:
                        // Hatch brushes need no bounds. The first color is the foreground and the
                        // second is the background.
                        MyBrush = new HatchBrush(MyHatch, Color, Color2);
                        break;
                    case RenderBrushTypes.Texture:
                        // Without an image, the fallback uses MyColor. The image constructor never
                        // sets it, so it keeps the default Color value.
                        if ((MyImage != null) && (MyImage.GetNative() != null)) {
                            MyBrush = new TextureBrush(MyImage.GetNative());
                            ((TextureBrush)MyBrush).ScaleTransform(MyScale.Width, MyScale.Height);
                        } else {
                            MyBrush = new SolidBrush(Color);
                        }
                        break;
                    // Solid brushes, and any other kind, get a plain brush in the first color.
                    default:
                        MyBrush = new SolidBrush(Color);
                        break;
                }
            }
            return MyBrush;
        }

        /// <summary>
        /// Disposes any native resources.
        /// </summary>
        public void Dispose() {
            // After disposal, the next GetBrush rebuilds the brush from the current fields, so
            // Dispose is also the way to apply changed properties.
            if (MyBrush != null) {
                MyBrush.Dispose();
                MyBrush = null;
            }
        }




        public Color Color {
            get {
                return MyColor;
            }
        }

        public Color Color2 {
            get {
                return MyColor2;
            }
        }

        public Size Radius {
            get {
                return MyRadius;
            }
        }

        public float Angle {
            get {
                return MyAngle;
            }
        }

        public Rectangle Bounds {
            get {
                return MyBounds;
            }
        }

        public Point CenterPoint {
            get {
                return MyCenterPoint;
            }
            set {
                MyCenterPoint = value;
            }
        }

        public ColorBlend LinearBlend {
            get {
                return MyInterpolationColors;
            }
            set {
                MyInterpolationColors = value;
            }
        }

        public HatchStyle Hatch {
            get {
                return MyHatch;
            }
        }

        public Blend RadialBlend {
            get {
                return MyBlend;
            }
            set {
                MyBlend = value;
            }
        }

        public RenderImage Image {
            get {
                return MyImage;
            }
        }

        public SizeF Scale {
            get {
                return MyScale;
            }
            set {
                MyScale = value;
            }
        }

        public RenderBrushTypes Type {
            get {
                return MyType;
            }
        }





    }
}
