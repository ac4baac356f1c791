namespace Ixbera.Main
{
    /// <summary>
    /// Defines the type for an edge of a reference frame.
    /// </summary>
    public enum ReferenceFrameEdgeType
    {
        /// <summary>
        /// The top edge.
        /// </summary>
        Top,

        /// <summary>
        /// The bottom edge.
        /// </summary>
        Bottom,

        /// <summary>
        /// The left edge.
        /// </summary>
        Left,

        /// <summary>
        /// The right edge.
        /// </summary>
        Right,
    }
}
