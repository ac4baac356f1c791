namespace Ixbera.Main
{
    /// <summary>
    /// Enumerates the actions that are responsible for a selection change event.
    /// </summary>
    public enum SelectionChangedAction
    {
        /// <summary>
        /// A selectable object has become active.
        /// </summary>
        Activate,

        /// <summary>
        /// A selectable object has become inactive.
        /// </summary>
        Deactivate,

        /// <summary>
        /// A selectable object has been selected.
        /// </summary>
        Select,

        /// <summary>
        /// A selectable object has been deselected.
        /// </summary>
        Deselect,
    }
}
