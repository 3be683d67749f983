/*
 * Wraps a pen description and builds the System.Drawing Pen lazily on the first GetPen call,
 * caching it until Dispose. The static pens are one width wide and shared by every user.
 */
using System.Drawing.Drawing2D;

namespace ZalneMex.Render {
    public class RenderPen {

        private System.Drawing.Color MyColor;
        private float MyWidth;
        /// <summary>
        /// The defaults are a miter limit of 10, round joins and DashStyle's default value.
        /// </summary>
        private float MyMiterLimit = 10;
        private LineJoin MyLineJoin = LineJoin.Round;
        private DashStyle MyDashStyle;
        private System.Drawing.Pen MyPen;

        public static RenderPen LightGray = new RenderPen(RenderColors.LightGray);        
        public static RenderPen Gray = new RenderPen(RenderColors.Gray);
        public static RenderPen Black = new RenderPen(RenderColors.Black);
        public static RenderPen White = new RenderPen(RenderColors.White);

        /// <summary>
        /// Pens built with the one-argument constructor have a width of 1.
        /// </summary>
        public RenderPen(System.Drawing.Color NewColor) {
            MyColor = NewColor;
            MyWidth = 1;
        }

        public RenderPen(System.Drawing.Color NewColor, float NewWidth) {
            MyColor = NewColor;
            MyWidth = NewWidth;
        }




        public System.Drawing.Pen GetPen() {
            if (MyPen == null) {
                // Dash style, miter limit and line join are copied only here. Setting those
                // properties after the pen exists has no effect until Dispose clears the cache.
                MyPen = new System.Drawing.Pen(Color, Width);
                MyPen.DashStyle = DashStyle;
                MyPen.MiterLimit = MiterLimit;
                MyPen.LineJoin = LineJoin;                
            }
            return MyPen;
        }


        /// <summary>
        /// Disposes any native resources.
        /// </summary>
        public void Dispose() {
            // The next GetPen call after this builds a fresh pen from the current settings.
            if (MyPen != null) {
                MyPen.Dispose();
                MyPen = null;
            }
        }






        public System.Drawing.Color Color {
            get {
                return MyColor;
            }
        }

        public float Width {
            get {
                return MyWidth;
            }
        }

        public float MiterLimit {
            get {
                return MyMiterLimit;
            }
            set {
                MyMiterLimit = value;
            }
        }


        public LineJoin LineJoin {
            get {
                return MyLineJoin;
            }
            set {
                MyLineJoin = value;
            }
        }

        public DashStyle DashStyle {
            get {
                return MyDashStyle;
            }
            set {
                MyDashStyle = value;
            }
        }
    }
}
