/*
 * Lets the primary mouse button pick, toggle and drag spline knot gizmos in the editor's plot
 * view. A press finds the gizmo whose id matches the screen fragment under the cursor and pushes
 * it. With Control held, the press toggles that gizmo's selection; otherwise it makes the gizmo
 * the drag target. Held-button events move that target, and a primary release frees every gizmo
 * and clears the target, so DraggedGizmo is the state that carries a drag from a plain press on a
 * knot to the next primary release. Cursor moves keep gizmo hover in step, and wheel zoom is left
 * to ActionCurveView.
 */
namespace Ixbera.Main.Plotting
{
    using System;
    using Ixbera.Base;
    using Ixbera.Base.Input;
    using Ixbera.Base.Math;
    using Ixbera.Main.Engine;
    using Ixbera.Main.Input;

    /// <summary>
    /// Provides mouse input logic for selecting and dragging the knots of a <see cref="SplineEditor"/>.
    /// </summary>
    public sealed class ActionKnotBasics : ActionCurveView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionKnotBasics"/> class.
        /// </summary>
        /// <param name="editor">The <see cref="SplineEditor"/> whose knots this action acts on.</param>
        /// <param name="workspace">The <see cref="ProjectWorkspace"/> that provides the context for this <see cref="WorkspaceAction"/>.</param>
        /// <param name="keyboard">The <see cref="IKeyboardAdapter"/> that provides keyboard input for this action.</param>
        /// <param name="mouse">The <see cref="IMouseAdapter"/> that provides mouse input for this action.</param>
        /// <exception cref="ArgumentNullException"><paramref name="editor"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="workspace"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="keyboard"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="mouse"/> is <b>null</b>.</exception>
        public ActionKnotBasics(SplineEditor editor, ProjectWorkspace workspace, IKeyboardAdapter keyboard, IMouseAdapter mouse) : base(editor?.View, workspace, keyboard, mouse)
        {
            // A null editor gives a null view, which the base constructor already rejects through
            // its curves check.
            this.Editor = editor ?? throw new ArgumentNullException(nameof(editor));
        }

        private SplineEditor Editor { get; }

        private SplineKnotGizmo DraggedGizmo { get; set; }

        protected override void OnKeyPressed(KeyboardEventArgs e)
        {
            base.OnKeyPressed(e);
        }

        protected override void OnKeyHeld(KeyboardEventArgs e)
        {
            base.OnKeyHeld(e);
        }

        protected override void OnKeyReleased(KeyboardEventArgs e)
        {
            base.OnKeyReleased(e);
        }

        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);

            if (e.HoveredView != this.Editor.View.View || e.HoveredView.Mode != ViewMode.Plot)
            {
                return;
            }

            if (e.Button == MouseButton.Primary)
            {
                foreach (var gizmo in this.Editor.Plot.KnotGizmos)
                {
                    // Fragment ids identify what is drawn under the cursor; the loop stops at the
                    // first gizmo with that id, and a press on empty space matches none and starts
                    // no drag.
                    if (gizmo.Id == e.ScreenFragment.Id)
                    {
                        gizmo.Push();
                        if (this.Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed)
                        {
                            // With Control pressed the knot only flips its selection and does not
                            // become the drag target.
                            gizmo.Selected = !gizmo.Selected;
                        }
                        else
                        {
                            this.DraggedGizmo = gizmo;
                        }
                        break;
                    }
                }
            }
        }

        protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
            base.OnMouseButtonHeld(e);

            if (e.HoveredView != this.Editor.View.View || e.HoveredView.Mode != ViewMode.Plot)
            {
                return;
            }

            if (e.Button == MouseButton.Primary && this.DraggedGizmo != null)
            {
                // A non-nil fragment means the cursor is over drawn geometry, whose picked
                // position is used directly; otherwise the cursor is projected onto the plane
                // through the origin whose normal is the camera's forward axis.
                if (e.ScreenFragment.Id != UniqueId.Nil)
                {
                    var position = e.ScreenFragment.Position;
                    // Both branches snap to the graticule before assigning, so the knot lands on
                    // grid positions either way.
                    position = this.Editor.View.Graticule.Snap(position);
                    this.DraggedGizmo.Position = position;
                }
                else
                {
                    e.HoveredView.FindPlaneProjection(Real3.Zero, e.HoveredView.Camera.Transform.Forward, e.ScreenPosition, out Real3 hit);
                    var position = hit;
                    position = this.Editor.View.Graticule.Snap(position);
                    this.DraggedGizmo.Position = position;
                }
            }
        }

        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);

            // Primary releases pass this guard even outside this view or mode, so a drag that ends
            // off the plot still releases the gizmos and clears DraggedGizmo.
            if (e.Button != MouseButton.Primary && (e.HoveredView != this.Editor.View.View || e.HoveredView.Mode != ViewMode.Plot))
            {
                return;
            }

            if (e.Button == MouseButton.Primary)
            {
                foreach (var gizmo in this.Editor.Plot.KnotGizmos)
                {
                    // Every gizmo is released, not just the dragged one, so knots pushed during a
                    // Control toggle are released too.
                    gizmo.Release(true);
                }

                this.DraggedGizmo = null;
            }
        }

        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            if (e.HoveredView != this.Editor.View.View || e.HoveredView.Mode != ViewMode.Plot)
            {
                return;
            }

            foreach (var gizmo in this.Editor.Plot.KnotGizmos)
            {
                // The matching gizmo is entered and the loop stops; hovered gizmos met before it
                // in the list are exited.
                if (gizmo.Id == e.ScreenFragment.Id)
                {
                    gizmo.Enter();
                    break;
                }
                else if (gizmo.Hovered)
                {
                    gizmo.Exit();
                }
            }
        }

        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            // Zooming comes entirely from the ActionCurveView handler.
            base.OnMouseWheelMoved(e);
        }
    }
}
