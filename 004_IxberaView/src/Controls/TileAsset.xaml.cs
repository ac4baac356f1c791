/*
 * Drives the visual state of a tile bound to an AssetTile, choosing among Base, Hover and Push
 * states, each suffixed True or False from the tile's Marked flag. The mouse overrides move
 * between these states. A left press followed by a left release over the control either toggles
 * Marked when Ctrl is held or calls Interact otherwise. The Clicking flag links the press and
 * release handlers. When DataContext changes, the subscription to Marked changes moves from the
 * old tile to the new one, so marks set elsewhere still update the shown state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Main.Design.Extension;

namespace Ixbera.View.Controls
{
    public partial class TileAsset
    {
        /// <summary>
        /// Set only by a left press over a bound tile and cleared at the end of every left release,
        /// so a release whose press started elsewhere performs no action.
        /// </summary>
        private bool Clicking { get; set; }



        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // With no AssetTile as DataContext the visual state is left as it was.
            if (DataContext is AssetTile tile)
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

            if (DataContext is AssetTile tile)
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

            // A press while the pointer is not over the control neither shows a Push state nor
            // arms Clicking.
            if (DataContext is AssetTile tile && IsMouseOver)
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

            if (DataContext is AssetTile tile)
            {
                // Both conditions are required: pressing inside and then releasing after the
                // pointer has left cancels the click and only restores the Base state.
                if (IsMouseOver && Clicking)
                {
                    // Either Ctrl key turns the click into a mark toggle. For example, a marked
                    // tile released with LeftCtrl down becomes unmarked and then shows HoverFalse.
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        tile.Marked = !tile.Marked;
                    else
                        tile.Interact();

                    // Marked is read after the action, so the Hover state reflects any change made
                    // by the toggle or by Interact. If that change raised HandleItemMarkedChanged,
                    // its Base state is replaced here by Hover, because the pointer is still over
                    // the control.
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

            // Reset even when no AssetTile is bound, so each release needs a fresh press.
            Clicking = false;
        }



        /// <summary>
        /// Unsubscribing from the old tile before subscribing to the new one stops a replaced tile
        /// from changing this control's state. A non-tile old or new value skips that half.
        /// </summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is AssetTile oldTile)
                oldTile.MarkedProperty.ValueChanged -= HandleItemMarkedChanged;

            if (e.NewValue is AssetTile newTile)
            {
                newTile.MarkedProperty.ValueChanged += HandleItemMarkedChanged;

                // The new tile's state is shown as Base, whatever the pointer position.
                if (newTile.Marked)
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                else
                    VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        /// <summary>
        /// Marked is read from the current DataContext rather than from the event args, and a Base
        /// state is chosen even while the pointer is over the control.
        /// </summary>
        private void HandleItemMarkedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            if (DataContext is AssetTile tile)
            {
                if (tile.Marked)
                    VisualStateManager.GoToState(this, "BaseTrue", true);
                else
                    VisualStateManager.GoToState(this, "BaseFalse", true);
            }
        }

        /// <summary>
        /// The popup is closed when the control is unloaded, so it is not left open for a tile that
        /// has gone from view.
        /// </summary>
        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            ContextMenuPopup.IsOpen = false;
        }



        public TileAsset()
        {
            InitializeComponent();

            DataContextChanged += HandleDataContextChanged;
            Unloaded += HandleUnloaded;

            // InitializeComponent can already have given the control a DataContext. Passing false
            // applies the state without a transition, so no animation plays on creation. With no
            // tile bound, BaseFalse is the default.
            if (DataContext is AssetTile tile)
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
