namespace Ixbera.Main
{
    /// <summary>
    /// Enumeration of user interface transform modes.
    /// </summary>
    public enum TransformMode : ulong
    {
        /// <summary>
        /// No transform mode.
        /// </summary>
        None,

        /// <summary>
        /// Translation transformation.
        /// </summary>
        Translation,

        /// <summary>
        /// Rotation transformation.
        /// </summary>
        Rotation,

        /// <summary>
        /// Scale transformation.
        /// </summary>
        Scale,
    }
}
