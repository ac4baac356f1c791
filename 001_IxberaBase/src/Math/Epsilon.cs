namespace Ixbera.Base.Math
{
    ///<summary>
    /// Tolerances for approximate comparisons.
    ///</summary>
    public static class Epsilon
    {
        ///<summary>
        /// Tolerance of one micro unit.
        ///<para>10<sup>-6</sup></para>
        ///</summary>
        public const double UnitMicro = Constant.UnitMicro;
    }
}
