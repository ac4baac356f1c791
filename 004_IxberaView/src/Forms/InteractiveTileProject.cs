/*
 * Drives a tile's visual states from mouse input, and calls the bound ArchiveTile's Interact only
 * when a left press and its release both happen over the control. Every state change is skipped
 * unless DataContext is an ArchiveTile. The Pushing flag carries the press from the button-down
 * handler to the button-up handler, so a release alone never triggers Interact.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixbera.Main;

namespace Ixbera.View.Forms
{
    public class InteractiveTileProject : Control
    {
        static InteractiveTileProject()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InteractiveTileProject), new FrameworkPropertyMetadata(typeof(InteractiveTileProject)));
        }

        /// <summary>
        /// Set by a left press over the tile, and cleared on leave or on release. A release calls
        /// Interact only while this is still true.
        /// </summary>
        bool Pushing { get; set; }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (DataContext is ArchiveTile)
                VisualStateManager.GoToState(this, "Hover", true);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            if (DataContext is ArchiveTile)
            {
                VisualStateManager.GoToState(this, "Base", true);
                // Clearing here means pressing, dragging out, coming back and releasing shows
                // Hover but does not call Interact.
                Pushing = false;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (DataContext is ArchiveTile && IsMouseOver)
            {
                Pushing = true;
                VisualStateManager.GoToState(this, "Push", true);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            if (DataContext is ArchiveTile tile)
            {
                if (IsMouseOver)
                {
                    VisualStateManager.GoToState(this, "Hover", true);
                    if (Pushing)
                    {
                        // Pushing is reset right after the call, so one press gives at most one
                        // Interact.
                        tile.Interact();
                        Pushing = false;
                    }
                }
                else
                {
                    VisualStateManager.GoToState(this, "Base", true);
                    Pushing = false;
                }
            }
        }
    }
}
