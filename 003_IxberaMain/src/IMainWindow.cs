namespace Ixbera.Main
{
    /// <summary>
    /// Represents the main window.
    /// </summary>
    public interface IMainWindow
    {
        /// <summary>
        /// Gets or sets the split screen mode.
        /// </summary>
        SplitScreenMode SplitScreen { get; set; }

        /// <summary>
        /// Gets the primary view instance.
        /// </summary>
        WorkspaceView ViewPrimary { get; }

        /// <summary>
        /// Gets the secondary view instance.
        /// </summary>
        WorkspaceView ViewSecondary { get; }

        /// <summary>
        /// Gets the tertiary view instance.
        /// </summary>
        WorkspaceView ViewTertiary { get; }
    }
}
