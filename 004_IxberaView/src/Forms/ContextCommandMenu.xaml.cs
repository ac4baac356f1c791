/*
 * Hosts a CommandMenu as its DataContext and closes the enclosing ContextMenu whenever that menu
 * raises ItemExecuted. It finds the enclosing ContextMenu by walking up the visual tree.
 */
using Ixbera.Base.Binding;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixbera.View.Forms
{
    public class ContextCommandMenu : Control
    {
        private ContextMenu GetParentContextMenu()
        {
            // Starts at this control and climbs through visual parents. It returns null when the
            // control is not inside a ContextMenu, and closing then does nothing.
            for (DependencyObject d = this; d != null; d = VisualTreeHelper.GetParent(d))
            {
                if (d is ContextMenu menu)
                    return menu;
            }
            return null;
        }
        private void CloseContextMenu()
        {
            ContextMenu parentMenu = GetParentContextMenu();
            if (parentMenu != null)
            {
                parentMenu.IsOpen = false;
            }
        }
        private void HandleMenuItemExecuted(object sender, EventArgs e)
        {
            CloseContextMenu();
        }
        /// <summary>
        /// Moves the handler from the old CommandMenu to the new one, so only the current
        /// DataContext can close the menu and the old one stops calling back into this control.
        /// </summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is CommandMenu oldView)
                oldView.ItemExecuted -= HandleMenuItemExecuted;

            if (e.NewValue is CommandMenu newView)
                newView.ItemExecuted += HandleMenuItemExecuted;
        }
        public ContextCommandMenu() => this.DataContextChanged += HandleDataContextChanged;


        static ContextCommandMenu() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextCommandMenu), new FrameworkPropertyMetadata(typeof(ContextCommandMenu)));
    }
}
