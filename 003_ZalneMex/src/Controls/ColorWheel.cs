namespace ZalneMex.Controls
{
    using ZalneMex.Render;
    using ZalneMex.Utilities;
    using System;
    using System.Drawing;

    /// <summary>
    /// Colour disc of ColorForm: the angle is the hue and the distance from the centre the
    /// saturation, drawn at the current lightness. Hue, Saturation and Lightness are bytes (0-255)
    /// held in an HslColor; the alpha of Color is kept as it was set.
    /// </summary>
    public class ColorWheel : RenderControl
    {
        private HslColor MyHsl = new HslColor(0, 0, 128);
        private byte MyAlpha = 255;
        private RenderImage MyImage;
        /// <summary>
        /// -1 matches no byte lightness, so the first render always builds the disc.
        /// </summary>
        private int MyImageLightness = -1;
        private bool MyPressed;
        public event VObject OnColorChanged;

        public ColorWheel()
        {
            Cursor = RenderCursor.Cross;
        }

        public byte Hue
        {
            get { return MyHsl.H; }
            // Setting these repaints but does not raise OnColorChanged; only PickAt raises it.
            set { MyHsl.H = value; Invalidate(); }
        }

        public byte Saturation
        {
            get { return MyHsl.S; }
            set { MyHsl.S = value; Invalidate(); }
        }

        public byte Lightness
        {
            get { return MyHsl.L; }
            set { MyHsl.L = value; Invalidate(); }
        }

        public Color Color
        {
            get { return ToColor(MyHsl, MyAlpha); }
            set
            {
                MyAlpha = value.A;
                MyHsl = FromColor(value);
                Invalidate();
            }
        }

        /// <summary>
        /// RGB to HSL, each scaled to 0-255.
        /// </summary>
        public static HslColor FromColor(Color C)
        {
            // Example: pure red (255,0,0) gives Max 1, Min 0, L 0.5, S 1 and H 0, so the result is
            // (0,255,128).
            double R = C.R / 255.0, G = C.G / 255.0, B = C.B / 255.0;
            double Max = Math.Max(R, Math.Max(G, B));
            double Min = Math.Min(R, Math.Min(G, B));
            double L = (Max + Min) / 2, H = 0, S = 0;
            if (Max != Min)
            {
                double D = Max - Min;
                S = L > 0.5 ? D / (2 - Max - Min) : D / (Max + Min);
                if (Max == R)
                {
                    // Adding 6 keeps a hue between magenta and red positive. H is then divided by
                    // 6 into the range 0-1.
                    H = (G - B) / D + (G < B ? 6 : 0);
                }
                else if (Max == G)
                {
                    H = (B - R) / D + 2;
                }
                else
                {
                    H = (R - G) / D + 4;
                }
                H /= 6;
            }
            return new HslColor((byte) Math.Round(H * 255), (byte) Math.Round(S * 255), (byte) Math.Round(L * 255));
        }

        public static Color ToColor(HslColor Hsl, byte Alpha)
        {
            double H = Hsl.H / 255.0, S = Hsl.S / 255.0, L = Hsl.L / 255.0;
            // Zero saturation gives a grey from the lightness alone.
            if (S == 0)
            {
                int V = (int) Math.Round(L * 255);
                return Color.FromArgb(Alpha, V, V, V);
            }
            double Q = L < 0.5 ? L * (1 + S) : L + S - L * S;
            double P = 2 * L - Q;
            // Red, green and blue sample the hue a third of a turn apart.
            return Color.FromArgb(Alpha, Channel(P, Q, H + 1 / 3.0), Channel(P, Q, H), Channel(P, Q, H - 1 / 3.0));
        }

        private static int Channel(double P, double Q, double T)
        {
            // T arrives between -1/3 and 4/3 and is wrapped into 0-1.
            if (T < 0) T += 1;
            if (T > 1) T -= 1;
            double V = P;
            if (T < 1 / 6.0) V = P + (Q - P) * 6 * T;
            else if (T < 0.5) V = Q;
            else if (T < 2 / 3.0) V = P + (Q - P) * (2 / 3.0 - T) * 6;
            return (int) Math.Round(V * 255);
        }

        private Rectangle Disc
        {
            get
            {
                // The largest centred square, less 2 pixels. A 200 by 150 control gives Side 148
                // at (26,1).
                int Side = Math.Min(Width, Height) - 2;
                return new Rectangle((Width - Side) / 2, (Height - Side) / 2, Side, Side);
            }
        }

        private void PickAt(Point P)
        {
            Rectangle D = Disc;
            double R = D.Width / 2.0;
            double X = P.X - D.Left - R, Y = P.Y - D.Top - R;
            // Y is negated because screen Y grows downward, so hue runs counter-clockwise from the
            // right. Straight up gives Hue 64.
            double Angle = Math.Atan2(-Y, X);
            if (Angle < 0)
            {
                Angle += Math.PI * 2;
            }
            MyHsl.H = (byte) Math.Round(Angle / (Math.PI * 2) * 255);
            // Points past the rim are clamped to full saturation, so dragging outside the disc
            // still picks a colour.
            MyHsl.S = (byte) Math.Round(Math.Min(1.0, Math.Sqrt(X * X + Y * Y) / R) * 255);
            Invalidate();
            if (OnColorChanged != null)
            {
                OnColorChanged(this);
            }
        }

        public override void OnMouseDown(RenderMouseEvent e)
        {
            MyPressed = true;
            PickAt(e.Location);
        }

        public override void OnMouseMove(RenderMouseEvent e)
        {
            if (MyPressed)
            {
                PickAt(e.Location);
            }
        }

        public override void OnMouseUp(RenderMouseEvent e)
        {
            MyPressed = false;
        }

        protected override void OnResize()
        {
            // Forces a rebuild at the new size on the next render.
            MyImageLightness = -1;
        }

        /// <summary>
        /// The disc is drawn into a bitmap once per size and lightness.
        /// </summary>
        private void BuildImage(Rectangle D)
        {
            if (MyImage != null)
            {
                MyImage.Dispose();
            }
            // Bitmap sizes must be positive, so the bitmap is at least 1 by 1. Pixels outside the
            // circle are left as created.
            Bitmap B = new Bitmap(Math.Max(D.Width, 1), Math.Max(D.Height, 1));
            double R = D.Width / 2.0;
            for (int Y = 0; Y < B.Height; Y++)
            {
                for (int X = 0; X < B.Width; X++)
                {
                    double DX = X - R, DY = Y - R;
                    double Dist = Math.Sqrt(DX * DX + DY * DY);
                    if (Dist <= R)
                    {
                        double Angle = Math.Atan2(-DY, DX);
                        if (Angle < 0)
                        {
                            Angle += Math.PI * 2;
                        }
                        // Dist/R is at most 1 here, so saturation stays within a byte. The disc is
                        // always opaque, whatever the alpha of Color.
                        B.SetPixel(X, Y, ToColor(new HslColor((byte) Math.Round(Angle / (Math.PI * 2) * 255), (byte) Math.Round(Dist / R * 255), MyHsl.L), 255));
                    }
                }
            }
            MyImage = new RenderImage(B);
            MyImageLightness = MyHsl.L;
        }

        public override void OnRender(RenderEvent e)
        {
            Rectangle D = Disc;
            if (D.Width <= 0)
            {
                return;
            }
            // Hue and saturation changes only move the marker. The bitmap is rebuilt only for a
            // new lightness or after a resize.
            if (MyImageLightness != MyHsl.L || MyImage == null)
            {
                BuildImage(D);
            }
            e.Graphics.DrawImage(MyImage, D);
            double Angle = MyHsl.H / 255.0 * Math.PI * 2;
            double Dist = MyHsl.S / 255.0 * D.Width / 2.0;
            int PX = D.Left + D.Width / 2 + (int) (Math.Cos(Angle) * Dist);
            // Inverse of PickAt: the sine is subtracted because screen Y grows downward.
            int PY = D.Top + D.Height / 2 - (int) (Math.Sin(Angle) * Dist);
            e.Graphics.DrawEllipse(ArtColors.TextPen, PX - 4, PY - 4, 8, 8);
        }

        public override void Dispose()
        {
            if (MyImage != null)
            {
                MyImage.Dispose();
                MyImage = null;
            }
            base.Dispose();
        }
    }
}
