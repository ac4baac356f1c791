/*
 * Rotates around one axis by dragging. Cursor points are projected onto the plane through the
 * handle for its axis. Each cursor move turns the parent GizmoTransformRotation by the signed
 * angle between the previous point and the current point, measured around the handle's own
 * position.
 */
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public sealed class GizmoTransformRotationAxis : GizmoTransformAxis
    {
        protected override string ModelFilepath =>
            Axis switch
            {
                Real3.Axis.X1 => @"Ixbera.Main.Resources\GizmoRotationX.stl",
                Real3.Axis.X2 => @"Ixbera.Main.Resources\GizmoRotationY.stl",
                Real3.Axis.X3 => @"Ixbera.Main.Resources\GizmoRotationZ.stl",
                _ => string.Empty,
            };

        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            // Unlike the position and scale handles, this handler runs the base handler before its
            // own press logic.
            base.OnMouseButtonPressed(e);

            if (e.Button == Base.Input.MouseButton.Primary)
            {
                var fragmentData = e.ScreenFragment;

                if (fragmentData.Id == Id && e.HoveredView.FindPlaneProjection(Transform.GlobalPosition, Real3.FromAxis(Axis), e.ScreenPosition, out Real3 projection))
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
            if (ManipulationActive && e.HoveredView.FindPlaneProjection(Transform.GlobalPosition, Real3.FromAxis(Axis), e.ScreenPosition, out Real3 projection))
            {
                if (Parent is GizmoTransformRotation gizmoParent)
                {
                    // Both points are measured from this handle's own position, which serves as
                    // the center of the turn.
                    var auxILine = ManipulationReference - Transform.GlobalPosition;
                    var auxJLine = projection - Transform.GlobalPosition;

                    // Function.Angle supplies the size of the turn. The cross product points along
                    // the axis or against it depending on the turning direction, and a negative
                    // dot product with the axis flips the angle to negative.
                    var angle = Function.Angle(auxILine, auxJLine);
                    var orientation = Function.ProductCross(auxILine, auxJLine);
                    var sign = Function.ProductDot(Real3.FromAxis(Axis), orientation) < 0.0 ? -1.0 : 1.0;

                    gizmoParent.ApplyRotation(Axis, angle * sign);

                    // Moving the reference forward makes the next event apply only its own
                    // increment, so no part of the turn is applied twice.
                    ManipulationReference = projection;
                }
            }
        }

        public GizmoTransformRotationAxis(Real3.Axis axis)
            : base(axis)
        {
        }
    }
}
