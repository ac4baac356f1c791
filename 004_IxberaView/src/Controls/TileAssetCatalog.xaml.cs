/*
 * Drives the visual state of a tile bound to an AssetCatalogTile, picking Base, Hover or Push
 * states suffixed True or False from the tile's Marked flag. A left press over the control arms
 * the Clicking flag. The matching release toggles Marked when Ctrl is held and calls Interact
 * otherwise. When DataContext changes, the subscriptions to Marked changes and to executed
 * context-menu items move from the old tile to the new one. ContextMenuPopup is closed both when
 * one of the tile's menu items runs and when the control unloads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Main.Design.Extension;

namespace Ixbera.View.Controls
{
    public partial class TileAssetCatalog
    {
        /// <summary>
        /// True only between a left press over a bound tile and the next left release, which always
        /// resets it.
        /// </summary>
        private bool Clicking { get; set; }



        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // If DataContext is not an AssetCatalogTile, nothing is changed and the last state set
            // remains.
            if (DataContext is AssetCatalogTile tile)
            {
                if (tile.Marked)
                    VisualStateManager.GoToState(this, "HoverTrue", true);
                else
                    VisualStateManager.GoToState(this, "HoverFalse", true);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (DataContext is AssetCatalogTile tile)
            {
                if (tile.Marked)
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                else
                    VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // Only presses made while the pointer is over the control arm a click. Otherwise no
            // Push state is shown and Clicking stays false.
            if (DataContext is AssetCatalogTile tile && IsMouseOver)
            {
                if (tile.Marked)
                    VisualStateManager.GoToState(this, "PushTrue", true);
                else
                    VisualStateManager.GoToState(this, "PushFalse", true);

                Clicking = true;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (DataContext is AssetCatalogTile tile)
            {
                // A release counts as a click only if the press began here and the pointer is
                // still over the control. Dragging off before releasing falls to the Base branch
                // and takes no action.
                if (IsMouseOver && Clicking)
                {
                    // For example, an unmarked tile released with RightCtrl down becomes marked
                    // and ends in HoverTrue. Without Ctrl, Interact runs and Marked is read again
                    // afterwards.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        tile.Marked = !tile.Marked;
                    else
                        tile.Interact();

                    if (tile.Marked)
                        VisualStateManager.GoToState(this, "HoverTrue", true);
                    else
                        VisualStateManager.GoToState(this, "HoverFalse", true);
                }
                else
                {
                    if (tile.Marked)
                        VisualStateManager.GoToState(this, "BaseTrue", true);
                    else
                        VisualStateManager.GoToState(this, "BaseFalse", true);
                }
            }

            // This runs outside the tile check, so the flag is cleared even when DataContext is
            // not a tile.
            Clicking = false;
        }



        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is AssetCatalogTile oldTile)
            {
                // Both handlers are removed from the old tile, so its menu and its mark changes no
                // longer close this popup or change this control's state.
                oldTile.ContextMenu.ItemExecuted -= HandleContextMenuItemExecuted;
                oldTile.MarkedProperty.ValueChanged -= HandleItemMarkedChanged;
            }

            if (e.NewValue is AssetCatalogTile newTile)
            {
                // The new tile's ContextMenu is used without a null check, so it must be set
                // before the tile becomes the DataContext.
                newTile.ContextMenu.ItemExecuted += HandleContextMenuItemExecuted;
                newTile.MarkedProperty.ValueChanged += HandleItemMarkedChanged;

                if (newTile.Marked)
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                else
                    VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        /// <summary>
        /// Marked is taken from the current DataContext, and a Base state is always chosen, even
        /// during hover.
        /// </summary>
        private void HandleItemMarkedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            if (DataContext is AssetCatalogTile tile)
            {
                if (tile.Marked)
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                else
                    VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            ContextMenuPopup.IsOpen = false;
        }

        /// <summary>
        /// Running any item from the tile's context menu closes the popup, so the menu does not
        /// stay open after its command.
        /// </summary>
        private void HandleContextMenuItemExecuted(object sender, System.EventArgs e)
        {
            ContextMenuPopup.IsOpen = false;
        }



        public TileAssetCatalog()
        {
            InitializeComponent();

            DataContextChanged += HandleDataContextChanged;
            Unloaded += HandleUnloaded;

            // The initial state is applied without a transition. With no tile bound, the control
            // starts in BaseFalse.
            if (DataContext is AssetCatalogTile tile)
            {
                if (tile.Marked)
                    VisualStateManager.GoToState(this, "BaseTrue", false);
                else
                    VisualStateManager.GoToState(this, "BaseFalse", false);
            }
            else
                VisualStateManager.GoToState(this, "BaseFalse", false);
        }
    }
}
