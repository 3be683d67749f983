/*
 * Holds a width and height as doubles and compares them component by component. Text output joins
 * the two values with a comma, each formatted by Tools.ToMoney.
 */
using System.Drawing;

namespace ZalneMex.CustomValues
{
    public struct PixelSize
    {
        private double MyXValue;
        private double MyYValue;

        public PixelSize(double NewValueX, double NewValueY)
        {
            MyXValue = NewValueX;
            MyYValue = NewValueY;
        }
        public double X
        {
            get
            {
                return MyXValue;
            }
            set
            {
                MyXValue = value;
            }
        }
        public double Y
        {
            get
            {
                return MyYValue;
            }
            set
            {
                MyYValue = value;
            }
        }
        public override int GetHashCode()
        {
            // The hash goes through SizeF after narrowing to float. Equal doubles narrow to equal
            // floats, so sizes that compare equal hash alike, though distinct doubles can share a
            // float and collide.
            SizeF BaseSize = new SizeF((float)MyXValue, (float)MyYValue);
            return BaseSize.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is PixelSize)
            {
                PixelSize compareSize = (PixelSize)obj;
                // Both X and Y must match, and a mismatched X returns false without checking Y.
                if (compareSize.X == this.MyXValue)
                    return ((PixelSize)obj).Y == this.MyYValue;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }

        public static bool operator ==(PixelSize x, PixelSize y)
        {
            return x.X == y.X && x.Y == y.Y;
        }

        public static bool operator !=(PixelSize x, PixelSize y)
        {
            return x.X != y.X || x.Y != y.Y;
        }

        public override string ToString()
        {
            return Tools.ToMoney(MyXValue) + "," + Tools.ToMoney(MyYValue);
        }
    }
}
