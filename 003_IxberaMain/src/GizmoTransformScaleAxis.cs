/*
 * Scales along one axis by dragging. Presses and cursor moves project the cursor onto the axis
 * line through the handle. Each move adds a step to the parent GizmoTransformScale, based on how
 * far the new point lies from the pivot compared with the previous point.
 */
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public sealed class GizmoTransformScaleAxis : GizmoTransformAxis
    {
        protected override string ModelFilepath =>
            Axis switch
            {
                Real3.Axis.X1 => @"Ixbera.Main.Resources\GizmoScaleX.stl",
                Real3.Axis.X2 => @"Ixbera.Main.Resources\GizmoScaleY.stl",
                Real3.Axis.X3 => @"Ixbera.Main.Resources\GizmoScaleZ.stl",
                _ => string.Empty,
            };

        /// <summary>
        /// Uses the same start rule as the position handle: a primary press must hit this handle's
        /// own fragment and must project onto the axis line.
        /// </summary>
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            if (e.Button == Base.Input.MouseButton.Primary)
            {
                var fragmentData = e.ScreenFragment;

                if (fragmentData.Id == Id && e.HoveredView.FindLineProjection(Transform.GlobalPosition, Real3.FromAxis(Axis), e.ScreenPosition, out Real3 projection))
                {
                    ManipulationActive = true;
                    ManipulationReference = projection;
                }
            }
        }

        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            if (e.Button == Base.Input.MouseButton.Primary)
            {
                ManipulationActive = false;
                ManipulationReference = Real3.Zero;
            }
        }

        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            if (ManipulationActive && e.HoveredView.FindLineProjection(Transform.GlobalPosition, Real3.FromAxis(Axis), e.ScreenPosition, out Real3 projection))
            {
                if (Parent is GizmoTransformScale gizmoParent)
                {
                    // Both points are taken relative to the pivot position.
                    var auxILine = ManipulationReference - gizmoParent.Pivot.Transform.GlobalPosition;
                    var auxJLine = projection - gizmoParent.Pivot.Transform.GlobalPosition;

                    // The sign is positive when the current point lies on the positive side of the
                    // pivot along the axis.
                    var sign = Function.ProductDot(Real3.FromAxis(Axis), auxJLine) > 0.0 ? 1.0 : -1.0;

                    // The step is the relative change in distance, clamped to ±0.1 per event. With
                    // the reference 2 from the pivot and the new point 2.1 on the positive side,
                    // 2.1/2 − 1 = 0.05 is added to that scale component. A jump to 3 would give
                    // 0.5, which is cut to 0.1.
                    gizmoParent.ApplyScale(Real3.FromAxis(Axis), sign * Function.Clamp(auxJLine.Magnitude / auxILine.Magnitude - 1.0, -0.1, 0.1));

                    // Replacing the reference makes the next step relative to this point rather
                    // than to the original press.
                    ManipulationReference = projection;
                }
            }
        }

        public GizmoTransformScaleAxis(Real3.Axis axis)
            : base(axis)
        {
        }
    }
}
