using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Design.Patterns;
using Ixbera.Main.Graphics;
using Ixbera.Main.Input;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// An on-screen menu of editor behaviors.
    /// </summary>
    public sealed class EditorMenu : CommandMenu
    {
        /// <summary>
        /// Returns the behaviors available for editing projects.
        /// </summary>
        public CommandMenu ActionMenu { get; }

        /// <summary>
        /// Returns the behaviors available for editing view layouts.
        /// </summary>
        public CommandMenu ViewMenu { get; }

        /// <summary>
        /// Creates an on-screen menu.
        /// </summary>
        /// <param name="actionMenu">
        /// The behaviors available for editing projects.
        /// </param>
        /// <param name="viewMenu">
        /// The behaviors available for editing view layouts.
        /// </param>
        public EditorMenu (CommandMenu actionMenu, CommandMenu viewMenu)
        {
            // The caption is set before the commands are added, so the menu carries its own
            // caption and not one taken from either sub-menu.
            Caption = "Editor";

            this.ActionMenu = actionMenu;
            this.ViewMenu = viewMenu;

            // Project commands are added first and view-layout commands after them, so the
            // combined menu lists them in that order; a command found in both sub-menus is added
            // twice.
            foreach (var command in ActionMenu.Commands)
            {
                this.AddCommand(command);
            }

            foreach (var command in ViewMenu.Commands)
            {
                this.AddCommand(command);
            }
        }
    }
}
