/*
 * Wraps an angle as a double that the constructors and the arithmetic operators keep from 0 up to
 * but not including 360; each operator builds a new value, so its result wraps again. It converts
 * implicitly to double, compares by exact double equality, and formats through Tools for plain
 * display or display with a degree sign.
 */
using System;

namespace ZalneMex.CustomValues
{
    public struct Degrees
    {
        #region Private Variables
        private double MyValue;
        #endregion

        #region Constructor
        public Degrees(double NewValue)
        {
            // The loops add or subtract whole turns until the value is in range: -30 becomes 330
            // and 725 becomes 5.
            MyValue = NewValue;

            while (MyValue < 0) MyValue += 360;
            while (MyValue >= 360) MyValue -= 360;
        }


        public Degrees(string NewValue)
        {
            MyValue = Tools.ToDouble(NewValue);

            while (MyValue < 0) MyValue += 360;
            while (MyValue >= 360) MyValue -= 360;
        }
        #endregion

        #region Public Methods


        public double Value
        {
            get
            {
                return MyValue;
            }

            set
            {
                MyValue = value;
            }
        }
        #endregion


        #region Math Functions
        public override int GetHashCode()
        {
            return MyValue.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is Degrees)
            {
                return (((Degrees)obj).Value == MyValue);
            }
            else return false;
        }

        public static bool operator ==(Degrees x, Degrees y)
        {
            return (x.Value == y.Value);
        }

        public static bool operator !=(Degrees x, Degrees y)
        {
            return (x.Value != y.Value);
        }

        public static implicit operator double(Degrees x)
        {
            return x.Value;
        }

        /// <summary>
        /// Adding goes through the constructor, so 350 + 20 gives 10 rather than 370.
        /// </summary>
        public static Degrees operator +(Degrees x, double y)
        {
            return new Degrees(x.Value + y);
        }

        public static Degrees operator +(Degrees x, int y)
        {
            return new Degrees(x.Value + y);
        }

        public static Degrees operator -(Degrees x, double y)
        {
            return new Degrees(x.Value - y);
        }

        public static Degrees operator -(Degrees x, int y)
        {
            return new Degrees(x.Value - y);
        }
        #endregion


        public override string ToString()
        {
            return Tools.ToMoney(MyValue);
        }


        public string ToDisplayString()
        {
            // Trims at most two trailing zeros and then a trailing point before adding the degree
            // sign: "45.50" gives "45.5°" and "45.00" gives "45°".
            string Out = Tools.ToMoney(MyValue);

            if (Out.EndsWith("0"))
            {
                Out = Out.Substring(0, Out.Length - 1);
                if (Out.EndsWith("0"))
                {
                    Out = Out.Substring(0, Out.Length - 1);
                    if (Out.EndsWith("."))
                    {
                        Out = Out.Substring(0, Out.Length - 1);
                    }
                }
            }

            return Out + "°";
        }
    }
}
