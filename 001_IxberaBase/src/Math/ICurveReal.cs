namespace Ixbera.Base.Math
{
    /// <summary>
    /// Interface for real curves.
    /// </summary>
    public interface ICurveReal : ICurve
    {
        /// <summary>
        /// Evaluate a point along a curve.
        /// </summary>
        double Evaluate(double t);
    }
}
