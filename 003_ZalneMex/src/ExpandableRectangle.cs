/*
 * Collects rectangles from any thread and reports the smallest rectangle enclosing all of them.
 * Every member locks on the instance, so adding, clearing and the bounds scan never interleave.
 * Separate calls, such as IsEmpty followed by GetBounds, are not atomic together, which is why
 * GetBounds checks for the empty case itself.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ZalneMex {
    public class ExpandableRectangle {

        private List<Rectangle> MyRects = new List<Rectangle>();

        public ExpandableRectangle() {
        }


        public void Add(Rectangle NewRect) {
            lock (this) {
                MyRects.Add(NewRect);
            }
        }

        public void Clear() {
            lock (this) {
                MyRects.Clear();
            }
        }

        public bool IsEmpty {
            get {
                bool Out;
                lock (this) {
                    Out = (MyRects.Count == 0);
                }
                return Out;
            }
        }

        public int Count {
            get {
                int Out;
                lock (this) {
                    Out = MyRects.Count;
                }
                return Out;
            }
        }

        /// <summary>
        /// Get the bounds of this object.
        /// </summary>
        /// <returns>The bouonds of the object.</returns>
        public Rectangle GetBounds() {
            Rectangle StartRectangle;
            int Left;
            int Top;
            int Right;
            int Bottom;
            lock (this) {
                // With no rectangles the result is an all-zero Rectangle. This looks the same as a
                // single zero-size rectangle at the origin.
                if (MyRects.Count == 0) {
                    return new Rectangle();
                } else {
                    StartRectangle = MyRects[0];
                    Left = StartRectangle.Left;
                    Top = StartRectangle.Top;
                    Right = StartRectangle.Right;
                    Bottom = StartRectangle.Bottom;

                    // The first rectangle seeds the four edges, and each later one can only push
                    // them outward. For (0,0,10,10) and (5,-3,10,4), Left is 0, Top is -3, Right
                    // is 15 and Bottom is 10, giving (0,-3,15,13).
                    for (int I = 1; I < MyRects.Count; I++) {
                        StartRectangle = MyRects[I];
                        if (StartRectangle.Left < Left) {
                            Left = StartRectangle.Left;
                        }
                        if (StartRectangle.Top < Top) {
                            Top = StartRectangle.Top;
                        }
                        if (StartRectangle.Right > Right) {
                            Right = StartRectangle.Right;
                        }
                        if (StartRectangle.Bottom > Bottom) {
                            Bottom = StartRectangle.Bottom;
                        }
                    }
                    return new Rectangle(Left, Top, Right - Left, Bottom - Top);
                }
            }
        }


    }
}
