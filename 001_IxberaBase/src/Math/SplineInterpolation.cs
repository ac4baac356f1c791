namespace Ixbera.Base.Math
{
    ///<summary>
    /// Types of spline interpolation.
    ///</summary>
    public enum SplineInterpolation : ulong
    {
        ///<summary>
        /// Linear spline interpolation. Creates array of N-1 linear segments for N points.
        ///</summary>
        Linear,

        ///<summary>
        /// Cubic spline interpolation.
        ///</summary>
        Cubic
    }
}
