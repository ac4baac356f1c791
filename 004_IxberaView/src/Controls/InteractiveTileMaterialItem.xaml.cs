/*
 * Keeps a tile's visual state in step with its bound MaterialItemTile, where the Marked flag picks
 * the True or False variant of the Base, Hover and Push states. Mouse overrides move between those
 * states. A left-button press over the tile sets Clicking, and the release acts only if Clicking
 * is still set and the pointer is still over the tile: Ctrl toggles Marked, otherwise the item's
 * Interact runs. On each data context change the control moves its subscriptions from the old item
 * to the new one, so outside changes to Marked redraw the state and executed context menu items
 * close the popup.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ixbera.Main.Analysis;
using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.View.Controls
{
    public partial class InteractiveTileMaterialItem : UserControl
    {
        public InteractiveTileMaterialItem ()
        {
            this.InitializeComponent ();

            this.DataContextChanged += HandleDataContextChanged;
            this.Unloaded += HandleUnloaded;

            // The initial state is set without a transition, and a control with no tile bound yet
            // starts in the unmarked base state.
            if ( this.DataContext is MaterialItemTile item )
            {
                if ( item.Marked )
                {
                    VisualStateManager.GoToState ( this, "BaseTrue", false );
                }
                else
                {
                    VisualStateManager.GoToState ( this, "BaseFalse", false );
                }
            }
            else
            {
                VisualStateManager.GoToState ( this, "BaseFalse", false );
            }
        }

        #region Handling

        /// <summary>
        /// Set only by a press that lands on a bound tile and cleared at every release, so a
        /// release counts as a click only when the press also started here.
        /// </summary>
        private bool Clicking { get; set; }

        protected override void OnMouseEnter ( MouseEventArgs e )
        {
            base.OnMouseEnter ( e );

            if ( this.DataContext is MaterialItemTile item )
            {
                if ( item.Marked )
                {
                    VisualStateManager.GoToState ( this, "HoverTrue", true );
                }
                else
                {
                    VisualStateManager.GoToState ( this, "HoverFalse", true );
                }
            }
        }

        protected override void OnMouseLeave ( MouseEventArgs e )
        {
            base.OnMouseEnter ( e );

            if ( this.DataContext is MaterialItemTile item )
            {
                if ( item.Marked )
                {
                    VisualStateManager.GoToState ( this, "BaseTrue", true );
                }
                else
                {
                    VisualStateManager.GoToState ( this, "BaseFalse", true );
                }
            }
        }

        protected override void OnMouseLeftButtonDown ( MouseButtonEventArgs e )
        {
            base.OnMouseDown ( e );

            // A press counts only while the pointer is over the tile and a tile is bound;
            // otherwise Clicking stays false.
            if ( this.DataContext is MaterialItemTile item && this.IsMouseOver )
            {
                if ( item.Marked )
                {
                    VisualStateManager.GoToState ( this, "PushTrue", true );
                }
                else
                {
                    VisualStateManager.GoToState ( this, "PushFalse", true );
                }

                Clicking = true;
            }
        }

        protected override void OnMouseLeftButtonUp ( MouseButtonEventArgs e )
        {
            base.OnMouseDown ( e );

            if ( this.DataContext is MaterialItemTile item )
            {
                // A press that began elsewhere and is released here leaves Clicking false and does
                // nothing.
                if ( this.IsMouseOver && this.Clicking == true )
                {
                    // Either Ctrl key turns the click into a mark toggle instead of an
                    // interaction.
                    if ( Keyboard.IsKeyDown ( Key.LeftCtrl ) || Keyboard.IsKeyDown ( Key.RightCtrl ) )
                    {
                        item.Marked = !item.Marked;
                    }
                    else
                    {
                        item.Interact ();
                    }

                    // Marked is read again after the toggle or interaction, so the state shows the
                    // new value; Hover is chosen because the pointer is still over the tile.
                    if ( item.Marked )
                    {
                        VisualStateManager.GoToState ( this, "HoverTrue", true );
                    }
                    else
                    {
                        VisualStateManager.GoToState ( this, "HoverFalse", true );
                    }
                }
                else
                {
                    // A release off the tile, or one without a matching press, only returns to the
                    // base state.
                    if ( item.Marked )
                    {
                        VisualStateManager.GoToState ( this, "BaseTrue", true );
                    }
                    else
                    {
                        VisualStateManager.GoToState ( this, "BaseFalse", true );
                    }
                }
            }

            // Cleared even when no tile is bound, so a stale press cannot turn a later release
            // into a click.
            this.Clicking = false;
        }

        /// <summary>
        /// Handlers are removed from the old item first, so a replaced tile no longer drives this
        /// control's states or closes its popup.
        /// </summary>
        private void HandleDataContextChanged ( object sender, DependencyPropertyChangedEventArgs e )
        {
            if ( e.OldValue is MaterialItemTile oldItem )
            {
                oldItem.ContextMenu.ItemExecuted -= this.HandleContextMenuItemExecuted;
                oldItem.MarkedProperty.ValueChanged -= this.HandleItemMarkedChanged;
            }

            if ( e.NewValue is MaterialItemTile newItem )
            {
                newItem.ContextMenu.ItemExecuted += this.HandleContextMenuItemExecuted;
                newItem.MarkedProperty.ValueChanged += this.HandleItemMarkedChanged;

                if ( newItem.Marked )
                {
                    VisualStateManager.GoToState ( this, "BaseTrue", true );
                }
                else
                {
                    VisualStateManager.GoToState ( this, "BaseFalse", true );
                }
            }
        }

        /// <summary>
        /// Reads Marked from the current DataContext rather than the event arguments and switches
        /// to the matching base state with a transition.
        /// </summary>
        private void HandleItemMarkedChanged ( object sender, ValueChangedArgs<Logical> e )
        {
            if ( this.DataContext is MaterialItemTile item )
            {
                if ( item.Marked )
                {
                    VisualStateManager.GoToState ( this, "BaseTrue", true );
                }
                else
                {
                    VisualStateManager.GoToState ( this, "BaseFalse", true );
                }
            }
        }

        /// <summary>
        /// Closes the context menu popup when the control leaves the tree so it is not left open.
        /// </summary>
        private void HandleUnloaded ( object sender, RoutedEventArgs e )
        {
            this.ContextMenuPopup.IsOpen = false;
        }

        private void HandleContextMenuItemExecuted ( object sender, System.EventArgs e )
        {
            this.ContextMenuPopup.IsOpen = false;
        }

        #endregion
    }
}
