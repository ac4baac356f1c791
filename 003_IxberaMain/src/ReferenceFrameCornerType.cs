namespace Ixbera.Main
{
    /// <summary>
    /// Defines the type for a corner of a reference frame.
    /// </summary>
    public enum ReferenceFrameCornerType
    {
        /// <summary>
        /// The top left corner.
        /// </summary>
        TopLeft,

        /// <summary>
        /// The top right corner.
        /// </summary>
        TopRight,

        /// <summary>
        /// The bottom left corner.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// The bottom right corner.
        /// </summary>
        BottomRight,
    }
}
