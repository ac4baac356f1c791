namespace Ixbera.Main
{
    /// <summary>
    /// Enumerates the actions that are responsible for a tree change event.
    /// </summary>
    public enum TreeChangedAction
    {
        /// <summary>
        /// An instance has been attached to the model tree.
        /// </summary>
        Attach,

        /// <summary>
        /// An instance has been detached from the model tree.
        /// </summary>
        Detach,

        /// <summary>
        /// An instance has been relocated within the model tree.
        /// </summary>
        Relocate,
    }
}
