/*
 * Turns mouse input over a curve plot view into label-bar hover state and camera zoom. Each
 * handler first calls the WorkspaceAction base, then acts only when the hovered view is this
 * CurveView's view; the cursor and wheel handlers also require that view to be in plot mode.
 * Cursor movement sets the Hovered flag of the horizontal and vertical label bars, and the wheel
 * handler reads those flags to choose which axes to zoom, so the bar state from the latest cursor
 * event steers the next zoom. Derived actions override these handlers and call back into them.
 */
namespace Ixbera.Main.Plotting
{
    using System;
    using System.Linq;
    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Input;
    using Ixbera.Base.Math;
    using Ixbera.Main.Engine;
    using Ixbera.Main.Input;

    /// <summary>
    /// Provides a base class for mouse input logic acting on a <see cref="CurveView"/>.
    /// </summary>
    public class ActionCurveView : WorkspaceAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionCurveView"/> class.
        /// </summary>
        /// <param name="curves">The <see cref="CurveView"/> this action acts on.</param>
        /// <param name="workspace">The <see cref="Workspace"/> that provides the context for this <see cref="WorkspaceAction"/>.</param>
        /// <param name="keyboard">The <see cref="IKeyboardAdapter"/> that provides keyboard input for this action.</param>
        /// <param name="mouse">The <see cref="IMouseAdapter"/> that provides mouse input for this action.</param>
        /// <exception cref="ArgumentNullException"><paramref name="curves"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="workspace"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="keyboard"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="mouse"/> is <b>null</b>.</exception>
        public ActionCurveView(CurveView curves, ProjectWorkspace workspace, IKeyboardAdapter keyboard, IMouseAdapter mouse) : base(workspace, keyboard, mouse)
        {
            // Every handler compares the hovered view against Curves.View, so a null here is
            // rejected at construction rather than on the first input event.
            this.Curves = curves ?? throw new ArgumentNullException(nameof(curves));
        }

        private CurveView Curves { get; }

        private SplineKnotGizmo DraggedGizmo { get; set; }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // Events are subscribed only after the base has initialized, and OnDestroy
            // unsubscribes before base teardown, mirroring that order.
            this.SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            this.UnsubscribeEvents();
            base.OnDestroy();
        }

        private void SubscribeEvents()
        {
        }

        private void UnsubscribeEvents()
        {
        }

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
            // Button events from any other view reach only the base handler.
            if (e.HoveredView == this.Curves.View)
            {
                switch (e.HoveredView.Mode)
                {
                
                }
            }
        }

        protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
            base.OnMouseButtonHeld(e);
            if (e.HoveredView == this.Curves.View)
            {
                switch (e.HoveredView.Mode)
                {
                
                }
            }
        }

        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);
            if (e.HoveredView == this.Curves.View)
            {
                switch (e.HoveredView.Mode)
                {
                
                }
            }
        }

        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            // Hover is tracked only while the cursor is over this view in plot mode; leaving the
            // view returns early without calling Exit, so the bars keep their last Hovered state.
            if (e.HoveredView != this.Curves.View || e.HoveredView.Mode != ViewMode.Plot)
            {
                return;
            }

            // Each bar is tested on its own, so both can report Hovered at once if their screen
            // areas overlap; the wheel handler then gives the horizontal bar precedence.
            if (this.Curves.LabelBarHorizontal.TestCollision(e.ScreenPosition))
            {
                this.Curves.LabelBarHorizontal.Enter();
            }
            else
            {
                this.Curves.LabelBarHorizontal.Exit();
            }

            if (this.Curves.LabelBarVertical.TestCollision(e.ScreenPosition))
            {
                this.Curves.LabelBarVertical.Enter();
            }
            else
            {
                this.Curves.LabelBarVertical.Exit();
            }
        }

        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            base.OnMouseWheelMoved(e);

            if (e.HoveredView != this.Curves.View || e.HoveredView.Mode != ViewMode.Plot)
            {
                return;
            }

            if (this.Curves.View.Camera is CameraPlot cameraPlot)
            {
                // Scroll becomes a scale on the visible span: with ScrollDelta 1 and ZoomingSpeed
                // 0.1 the factor is 0.9, so a horizontal span of 10 becomes 9; negative deltas
                // give factors above 1 and widen the span.
                double zoomingFactor = 1.0 - e.ScrollDelta * cameraPlot.ZoomingSpeed;
                Range<double> rangeHA = Curves.View.GetCameraRangeHorizontal();
                // The candidate range starts at 0.0 and carries only the new span, because only
                // its width is checked, not where the camera will sit.
                Range<double> nextRangeHA = new Range<double>(0.0, Function.Distance(rangeHA.Max, rangeHA.Min) * zoomingFactor);

                Range<double> rangeVA = Curves.View.GetCameraRangeVertical();
                Range<double> nextRangeVA = new Range<double>(0.0, Function.Distance(rangeVA.Max, rangeVA.Min) * zoomingFactor);

                // Both axes are checked up front against their label configs' decimal places,
                // before it is known which axes the zoom will touch.
                bool validH = this.Curves.IsValidRange(nextRangeHA, this.Curves.LabelConfigHorizontal.DecimalPlaces);
                bool validV = this.Curves.IsValidRange(nextRangeVA, this.Curves.LabelConfigVertical.DecimalPlaces);

                if (this.Curves.LabelBarHorizontal.Hovered)
                {
                    // Zooming out (ScrollDelta at or below zero) is always allowed; zooming in
                    // needs the new horizontal span to be valid, and only X is scaled while this
                    // bar is hovered.
                    if (e.ScrollDelta <= 0.0 || validH)
                    {
                        cameraPlot.Zoom(this.Curves.View, e.ScreenPosition, new Real2(e.ScrollDelta, 0.0));
                    }
                }
                else if (this.Curves.LabelBarVertical.Hovered)
                {
                    // The vertical bar follows the same rule, scaling Y only.
                    if (e.ScrollDelta <= 0.0 || validV)
                    {
                        cameraPlot.Zoom(this.Curves.View, e.ScreenPosition, new Real2(0.0, e.ScrollDelta));
                    }
                }
                else if (e.ScrollDelta <= 0.0 || (validH && validV))
                {
                    // Over the plot body both axes zoom together, and a zoom-in is blocked if
                    // either axis would become invalid.
                    cameraPlot.Zoom(this.Curves.View, e.ScreenPosition, new Real2(e.ScrollDelta, e.ScrollDelta));
                }
            }
        }
    }
}
