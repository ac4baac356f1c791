namespace Ixbera.Main
{
    /// <summary>
    /// Enumeration of user interface split screen modes.
    /// </summary>
    public enum SplitScreenMode
    {
        /// <summary>
        /// A single view mode.
        /// </summary>
        SingleView,

        /// <summary>
        /// A dual view mode.
        /// </summary>
        DoubleView,

        /// <summary>
        /// A triple view mode.
        /// </summary>
        TripleView,
    }
}
