using ZalneMex.Utilities;

namespace ZalneMex.CustomValues
{
    /// <summary>
    /// This class is used to store all of the calculated values for a curve, which makes
    /// updating and checking for snap to it much more efficient, because those values are cached
    /// </summary>
    public class CurveDetails
    {
        /// <summary>
        /// The Zoom fields hold the same geometry as Center and Radius scaled to the current zoom;
        /// both sets must be refreshed together when the curve changes.
        /// </summary>
        public PointD Center;
        public PointD CenterZoom;
        public double StartAngle;
        public double SweepAngle;
        public double Radius;
        public double RadiusZoom;

        /// <summary>
        /// All fields start at zero or default until the owner fills them in.
        /// </summary>
        public CurveDetails()
        {
        }
    }
}
