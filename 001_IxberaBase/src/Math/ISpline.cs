namespace Ixbera.Base.Math
{
    /// <summary>
    /// Base interface for splines.
    /// </summary>
    public interface ISpline : ICurve
    {
        /// <summary>
        /// Contains array of argument-value pairs, that represent points a spline passes through.
        /// </summary>
        Real2[] ArgumentValuePairs { get; }

        /// <summary>
        /// Type of interpolatiron used to perform interpolation.
        /// </summary>
        SplineInterpolation Interpolation { get; }

        /// <summary>
        /// Returns the number of points that a spline was made of.
        /// </summary>
        System.UInt64 Points { get; }

        /// <summary>
        /// Replaces current points and regenerates all splines.
        /// </summary>
        void Update(Real2[] argumentValuePairs, SplineInterpolation interpolation);

        /// <summary>
        /// Evaluate a point along a curve.
        /// </summary>
        System.Double Evaluate(System.Double t);
    }
}
