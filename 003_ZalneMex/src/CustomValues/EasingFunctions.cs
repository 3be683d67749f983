/*
 * Maps a progress value, normally running from 0 to 1, through a chosen easing curve and returns
 * the eased value. The public Calculate overloads feed CalculateOne, which switches on the curve
 * type. The bounce curves go to two private helpers, and EaseInBounce is built by mirroring
 * EaseOutBounce. The three-argument overload blends the curve result with the unchanged position,
 * so a strength below full softens the curve toward a straight line. Nothing is stored between
 * calls.
 */
using System;

namespace ZalneMex.CustomValues
{
    public class EasingFunctions
    {
        /// <summary>
        /// At full strength the curve result comes back unblended.
        /// </summary>
        public static double Calculate(EasingTypes Type, double Pos)
        {
            return CalculateOne(Type, Pos, 1.0);
        }
        /// <summary>
        /// Strength is given in percent and applied as a linear mix. EaseInQuad at Pos 0.5 and
        /// Strength 50 gives k = 0.25, then 0.5 * 0.25 + 0.5 * 0.5 = 0.375. Strength 0 returns Pos
        /// unchanged, and values above 100 extrapolate beyond the curve.
        /// </summary>
        public static double Calculate(EasingTypes Type, double Pos, double Strength)
        {
            Strength *= 0.01;
            double k = CalculateOne(Type, Pos, Strength);
            return Strength * k + (1 - Strength) * Pos;
        }

        /// <summary>
        /// s and p are locals reset on every call. s is the overshoot used by the Back curves, and
        /// the Elastic curves reassign it as a phase shift. p is the Elastic period.
        /// </summary>
        private static double CalculateOne(EasingTypes Type, double Pos, double Strength)
        {
            double s = 1.70158;
            double p = 0.0;
            switch (Type)
            {
                case EasingTypes.EaseInQuad:
                    {
                        return Pos * Pos;
                    }
                case EasingTypes.EaseOutQuad:
                    {
                        return -Pos * (Pos - 2);
                    }
                case EasingTypes.EaseInOutQuad:
                    {
                        // The InOut curves double Pos into 0..2. The first half runs the In curve
                        // scaled by 0.5, and the second half shifts back and mirrors it. At Pos
                        // 0.75, Pos becomes 1.5, then 0.5 after the decrement, giving -0.5 * (0.5
                        // * -1.5 - 1) = 0.875.
                        if ((Pos /= 0.5) < 1.0)
                        {
                            return 0.5 * Pos * Pos;
                        }

                        // C# evaluates operands left to right, so the decrement happens before
                        // (Pos - 2) reads Pos.
                        return -0.5 * ((--Pos) * (Pos - 2) - 1);
                    }
                case EasingTypes.EaseInCubic:
                    {
                        return Pos * Pos * Pos;
                    }
                case EasingTypes.EaseOutCubic:
                    {
                        // Shifting Pos into -1..0 makes the cube rise to 0 at the end, so Pos 0.5
                        // gives -0.125 + 1 = 0.875.
                        return ((Pos = Pos - 1) * Pos * Pos + 1);
                    }
                case EasingTypes.EaseInOutCubic:
                    {
                        if ((Pos /= 0.5) < 1.0)
                        {
                            return 0.5 * Pos * Pos * Pos;
                        }
                        return 0.5 * ((Pos = Pos - 2) * Pos * Pos + 2);
                    }
                case EasingTypes.EaseInQuart:
                    {
                        return (Pos /= 1.0) * Pos * Pos * Pos;
                    }
                case EasingTypes.EaseOutQuart:
                    {
                        return -((Pos = Pos - 1) * Pos * Pos * Pos - 1);
                    }
                case EasingTypes.EaseInOutQuart:
                    {
                        if ((Pos /= 0.5) < 1.0)
                        {
                            return 0.5 * Pos * Pos * Pos * Pos;
                        }
                        return -0.5 * ((Pos = Pos - 2) * Pos * Pos * Pos - 2);
                    }
                case EasingTypes.EaseInQuint:
                    {
                        return Pos * Pos * Pos * Pos * Pos;
                    }
                case EasingTypes.EaseOutQuint:
                    {
                        return ((Pos = Pos - 1) * Pos * Pos * Pos * Pos + 1);
                    }
                case EasingTypes.EaseInOutQuint:
                    {
                        if ((Pos /= 0.5) < 1.0)
                        {
                            return 0.5 * Pos * Pos * Pos * Pos * Pos;
                        }
                        return 0.5 * ((Pos = Pos - 2) * Pos * Pos * Pos * Pos + 2);
                    }
                case EasingTypes.EaseInSine:
                    {
                        return -System.Math.Cos(Pos * (System.Math.PI / 2)) + 1.0;
                    }
                case EasingTypes.EaseOutSine:
                    {
                        return System.Math.Sin(Pos * (System.Math.PI / 2));
                    }
                case EasingTypes.EaseInOutSine:
                    {
                        return -0.5 * (System.Math.Cos(System.Math.PI * Pos) - 1);
                    }
                case EasingTypes.EaseInExpo:
                    {
                        // Pos 0 is special-cased because the formula alone gives 2^-10, about
                        // 0.001, rather than 0.
                        return (Pos == 0) ? 0.0 : 1.0 * System.Math.Pow(2, 10 * (Pos / 1.0 - 1));
                    }
                case EasingTypes.EaseOutExpo:
                    {
                        return (Pos == 1.0) ? 1.0 : 1.0 * (-System.Math.Pow(2, -10 * Pos / 1.0) + 1);
                    }

                case EasingTypes.EaseInOutExpo:
                    {
                        if (Pos == 0.0)
                            return 0.0;

                        if (Pos == 1.0)
                            return 1.0;

                        if ((Pos /= 0.5) < 1.0)
                            return 0.5 * System.Math.Pow(2, 10 * (Pos - 1));

                        // --Pos runs before the power and turns the doubled position 1..2 into
                        // 0..1 for the decaying half.
                        return 0.5 * (-System.Math.Pow(2, -10 * --Pos) + 2);

                    }
                case EasingTypes.EaseInCirc:
                    {
                        // Pos outside -1..1 makes the square-root argument negative, and Math.Sqrt
                        // then returns NaN, so the Circ curves need Pos within range.
                        return -1.0 * (System.Math.Sqrt(1 - Pos * Pos) - 1);
                    }
                case EasingTypes.EaseOutCirc:
                    {


                        return 1.0 * System.Math.Sqrt(1 - (Pos = Pos - 1) * Pos);
                    }
                case EasingTypes.EaseInOutCirc:
                    {
                        if ((Pos /= 0.5) < 1.0)
                            return -0.5 * (System.Math.Sqrt(1 - Pos * Pos) - 1);

                        return 0.5 * (System.Math.Sqrt(1 - (Pos -= 2) * Pos) + 1);
                    }
                case EasingTypes.EaseInElastic:
                    {
                        if (Pos == 0.0)
                            return 0.0;

                        if (Pos == 1.0)
                            return 1.0;

                        p = 0.3;
                        // Math.Asin(1.0) is π/2, so s works out to p / 4, here 0.075. With it the
                        // sine term is -1 when the shifted Pos is 0, so the formula reaches 1 at
                        // Pos 1.
                        s = p / (2 * System.Math.PI) * System.Math.Asin(1.0);


                        // Pos -= 1 runs inside the power before the sine reads Pos, so both terms
                        // use the shifted position.
                        return -(1.0 * System.Math.Pow(2, 10 * (Pos -= 1)) * System.Math.Sin((Pos * 1.0 - s) * (2 * System.Math.PI) / p));
                    }
                case EasingTypes.EaseOutElastic:
                    {
                        if (Pos == 0.0)
                            return 0.0;

                        if (Pos == 1.0)
                            return 1.0;

                        p = 0.3;
                        s = p / (2 * System.Math.PI) * System.Math.Asin(1.0);

                        return 1.0 * System.Math.Pow(2, -10 * Pos) * System.Math.Sin((Pos * 1.0 - s) * (2 * System.Math.PI) / p) + 1;
                    }
                case EasingTypes.EaseInOutElastic:
                    {
                        if (Pos == 0.0)
                            return 0.0;

                        // After doubling, 2.0 means the original Pos was exactly 1.
                        if ((Pos /= 0.5) == 2.0)
                            return 1.0;

                        // The InOut version uses a period of 0.45, which makes s 0.1125.
                        p = (0.3 * 1.5);
                        s = p / (2 * System.Math.PI) * System.Math.Asin(1.0);

                        if (Pos < 1.0)
                        {
                            return -.5 * (System.Math.Pow(2, 10 * (Pos -= 1)) * System.Math.Sin((Pos * 1.0 - s) * (2 * System.Math.PI) / p));
                        }

                        return System.Math.Pow(2.0, -10 * (Pos -= 1.0)) * System.Math.Sin((Pos * 1.0 - s) * (2 * System.Math.PI) / p) * 0.5 + 1;
                    }
                case EasingTypes.EaseInBack:
                    {
                        // With s = 1.70158 the curve dips below 0 before rising: Pos 0.5 gives
                        // 0.25 * (2.70158 * 0.5 - 1.70158) ≈ -0.088.
                        return Pos * Pos * ((s + 1) * Pos - s);
                    }
                case EasingTypes.EaseOutBack:
                    {
                        return ((Pos = Pos - 1) * Pos * ((s + 1) * Pos + s) + 1);
                    }
                case EasingTypes.EaseInOutBack:
                    {
                        if ((Pos /= 0.5) < 1.0)
                        {
                            // s is scaled by 1.525 to about 2.595 inside the expression. Because s
                            // is a local reset on each call, the multiplication happens once per
                            // call in either branch.
                            return 0.5 * (Pos * Pos * (((s *= (1.525)) + 1) * Pos - s));
                        }

                        return 0.5 * ((Pos = Pos - 2) * Pos * (((s *= (1.525)) + 1) * Pos + s) + 2);
                    }
                case EasingTypes.EaseInBounce:
                    {
                        return EaseInBounce(Pos);
                    }
                case EasingTypes.EaseOutBounce:
                    {
                        return EaseOutBounce(Pos);
                    }
                case EasingTypes.EaseInOutBounce:
                    {
                        // Each half squeezes a full bounce curve into half the range and half the
                        // height. The second half is lifted by 0.5, so both halves give 0.5 at Pos
                        // 0.5.
                        if (Pos < 0.5)
                            return EaseInBounce(Pos * 2.0) * 0.5;

                        return EaseOutBounce(Pos * 2 - 1.0) * 0.5 + 0.5;
                    }
                default:
                    return Pos; // No easing: no acceleration
            }
        }

        /// <summary>
        /// Mirrors EaseOutBounce in both axes so the bounces come at the start; Pos 0 gives 1 -
        /// EaseOutBounce(1) = 0.
        /// </summary>
        private static double EaseInBounce(double Pos)
        {
            return (1.0 - EaseOutBounce(1.0 - Pos));
        }
        private static double EaseOutBounce(double Pos)
        {
            // Four parabolas share the factor 7.5625, which is 2.75 squared, and are split at
            // 1/2.75, 2/2.75 and 2.5/2.75. Every segment equals 1 at its ends. The later segments
            // drop to 0.75, 0.9375 and 0.984375 at their midpoints. Pos 0.5 falls in the second:
            // (0.5 - 0.5455)^2 * 7.5625 + 0.75 ≈ 0.7656.
            if ((Pos /= 1.0) < (1 / 2.75))
            {
                return (7.5625 * Pos * Pos);
            }
            else if (Pos < (2 / 2.75))
            {
                return (7.5625 * (Pos -= (1.5 / 2.75)) * Pos + 0.75);
            }
            else if (Pos < (2.5 / 2.75))
            {
                return (7.5625 * (Pos -= (2.25 / 2.75)) * Pos + 0.9375);
            }
            else
            {
                return (7.5625 * (Pos -= (2.625 / 2.75)) * Pos + 0.984375);
            }
        }
    }
}
