namespace Ixbera.Main.Sculpting
{
    /// <summary>
    /// An interface that provides Boolean operations to Brushes.
    /// </summary>
    public interface IBooleanOperation
    {
        /// <summary>
        /// The inflation is generated as a union.
        /// </summary>
        void FindUnion();
        /// <summary>
        /// The inflation is generated as a difference.
        /// </summary>
        void FindDifference();
        /// <summary>
        /// The inflation is generated as an intersection.
        /// </summary>
        void FindIntersection();
    }
}
