/*
 * Translates along one axis by dragging. A primary press on this handle projects the cursor onto
 * the line through the handle along its axis. Each cursor move projects again and passes the
 * signed distance along the axis to the parent GizmoTransformPosition. A release ends the drag.
 */
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public sealed class GizmoTransformPositionAxis : GizmoTransformAxis
    {
        protected override string ModelFilepath =>
            Axis switch
            {
                Real3.Axis.X1 => @"Ixbera.Main.Resources\GizmoPositionX.stl",
                Real3.Axis.X2 => @"Ixbera.Main.Resources\GizmoPositionY.stl",
                Real3.Axis.X3 => @"Ixbera.Main.Resources\GizmoPositionZ.stl",
                _ => string.Empty,
            };

        /// <summary>
        /// Starts a drag only when the pressed fragment's Id equals this handle's Id and the
        /// projection onto the axis line succeeds. Otherwise the state is left unchanged.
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

        /// <summary>
        /// Any primary release clears the drag state, whether or not this handle was the one
        /// pressed.
        /// </summary>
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
                if (Parent is GizmoTransformPosition gizmoParent)
                {
                    // The dot product keeps only the part of the move that lies along the axis. If
                    // FromAxis(X1) is (1,0,0), a reference of (2,0,0) and a projection of
                    // (2.5,0.3,0) give a step of 0.5.
                    var diff = projection - ManipulationReference;
                    gizmoParent.ApplyPosition(Real3.FromAxis(Axis), Function.ProductDot(Real3.FromAxis(Axis), diff));
                    ManipulationReference = projection;
                }
            }
        }

        public GizmoTransformPositionAxis(Real3.Axis axis)
            : base(axis)
        {
        }
    }
}
