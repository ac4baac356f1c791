namespace Ixbera.Main
{
    /// <summary>
    /// Enumeration of sculpting brush operations.
    /// </summary>
    public enum SculptingBrushOperation : ulong
    {
        /// <summary>
        /// No operation.
        /// </summary>
        None,

        /// <summary>
        /// Inflation of geometry.
        /// </summary>
        Inflate,

        /// <summary>
        /// Deflation of geometry.
        /// </summary>
        Deflate,

        /// <summary>
        /// Smoothen of geometry.
        /// </summary>
        Smoothen,

        /// <summary>
        /// Flatten of geometry.
        /// </summary>
        Flatten,
    }
}
