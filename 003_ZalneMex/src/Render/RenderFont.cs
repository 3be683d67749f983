/*
 * Holds a font description and creates the System.Drawing Font on demand, caching it. Changing
 * Name or Size disposes the cached font, so the next GetNative call builds one with the new
 * values. Style and Unit are fixed at construction.
 */
using System.Drawing;
using System.Drawing.Text;

namespace ZalneMex.Render {
    public class RenderFont {

        private float MySize;
        private string MyName;
        private FontStyle MyStyle;
        /// <summary>
        /// Pixel unless the four-argument constructor supplies another unit. The style defaults to
        /// FontStyle.Regular.
        /// </summary>
        private GraphicsUnit MyUnit = GraphicsUnit.Pixel;
        private Font MyFont;


        public RenderFont(string NewName, float NewSize) {
            MyName = NewName;
            MySize = NewSize;
        }

        public RenderFont(string NewName, float NewSize, FontStyle NewStyle) {
            MyName = NewName;
            MySize = NewSize;
            MyStyle = NewStyle;
        }

        public RenderFont(string NewName, float NewSize, FontStyle NewStyle, GraphicsUnit NewUnit) {
            MyName = NewName;
            MySize = NewSize;
            MyStyle = NewStyle;
            MyUnit = NewUnit; 
        }





        public RenderFont Duplicate() {
            // The copy shares no native Font, so disposing one leaves the other usable.
            return new RenderFont(Name, Size, Style, Unit);
        }

        /// <summary>
        /// Get the native font object.
        /// </summary>
        /// <returns>The native font representation of th object.</returns>
        public Font GetNative() {
            if (MyFont == null) {
                try {
                    MyFont = new Font(MyName, MySize, MyStyle, MyUnit);
                } catch {
                    MyFont = new Font(SystemFonts.DefaultFont.Name, MySize, MyStyle, MyUnit);
                }
            }
            return MyFont;
        }

        /// <summary>
        /// Disposes any native resources.
        /// </summary>
        public void Dispose() {
            if (MyFont != null) {
                MyFont.Dispose();
                MyFont = null;
            }
        }



        public string Name {
            get {
                return MyName;
            }
            set {
                MyName = value;
                // Disposing here only drops the cache, and the font is rebuilt on the next
                // GetNative call.
                Dispose();
            }
        }

        public float Size {
            get {
                return MySize;
            }
            set {
                MySize = value;
                Dispose();
            }
        }

        public FontStyle Style {
            get {
                return MyStyle;
            }
        }

        public GraphicsUnit Unit {
            get {
                return MyUnit;
            }
        }



    }
}
