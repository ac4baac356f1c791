namespace Ixbera.Main
{
    /// <summary>
    /// Describes the orientation of a transformation.
    /// </summary>
    public enum TransformOrientation : ulong
    {
        /// <summary>
        /// Orientation to world space.
        /// </summary>
        Global,

        /// <summary>
        /// Orientation to local space.
        /// </summary>
        Local,
    }
}
