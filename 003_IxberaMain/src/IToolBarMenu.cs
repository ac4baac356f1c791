namespace Ixbera.Main
{
    /// <summary>
    /// Contract of a tool bar menu.
    /// </summary>
    public interface IToolBarMenu
    {
        /// <summary>
        /// Gets called when the toolbar is shown.
        /// </summary>
        void OnShowToolBar();

        /// <summary>
        /// Gets called when the toolbar is hidden.
        /// </summary>
        void OnHideToolBar();
    }
}
