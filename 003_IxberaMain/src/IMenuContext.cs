using Ixbera.Base.Binding;

namespace Ixbera.Main
{
    /// <summary>
    /// Contract of a menu context class instance.
    /// </summary>
    public interface IMenuContext
    {
        /// <summary>
        /// Gets the menu visibility toggle switch.
        /// </summary>
        ICommandToggle MenuToggle
        { get; }

        /// <summary>
        /// Gets the menu screen caption.
        /// </summary>
        string Caption
        { get; }

        /// <summary>
        /// Gets the menu screen description.
        /// </summary>
        string Description
        { get; }

        /// <summary>
        /// Gets called when the menu is shown.
        /// </summary>
        void OnShowMenu();

        /// <summary>
        /// Gets called when the menu is hidden.
        /// </summary>
        void OnHideMenu();
    }
}
