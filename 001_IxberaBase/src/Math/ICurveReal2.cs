namespace Ixbera.Base.Math
{
    /// <summary>
    /// Interface for 2-dimensional real curves.
    /// </summary>
    public interface ICurveReal2 : ICurve
    {
        /// <summary>
        /// Evaluate a point along a curve.
        /// </summary>
        Real2 Evaluate(double t);
    }
}
