namespace Ixbera.Base.Math
{
    /// <summary>
    /// Event delegate.
    /// </summary>
    public delegate void CurveModifiedHandler(object sender, CurveModifiedArgs e);

    ///<summary>
    /// Base interface for mathematical curves.
    ///</summary>
    public interface ICurve
    {
        ///<summary>
        /// Event happens when curve is modified.
        ///</summary>
        event CurveModifiedHandler Modified;

        ///<summary>
        /// Domain interval on which this curve is defined. 
        ///</summary>
        Range<System.Double> Domain { get; }
    }
}
