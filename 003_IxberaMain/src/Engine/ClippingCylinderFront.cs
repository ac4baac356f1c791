/*
 * Lets the user swing a sector front around the axis to change AngleStart or AngleEnd. The cursor
 * is projected onto the plane through the drag point that is perpendicular to the cylinder's
 * Upward axis. The signed angle between the old and new radial directions, measured in the
 * cylinder's local frame, is then added to the chosen angle. Limits keep the sector between 0.1°
 * and 180° wide.
 */
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main.Engine
{
    public sealed class ClippingCylinderFront : ClippingCylinderSurface
    {
        public enum FrontType : int
        {
            Start = 0,
            End,
        }

        public FrontType Type { get; set; }

        protected override Real3 DragSurface(MouseCursorEventArgs e, Real3 draggingStart)
        {
            var endPosition = draggingStart;

            if (Parent is ClippingCylinder cylinder && e.HoveredView.FindPlaneProjection(draggingStart, cylinder.Transform.Upward, e.ScreenPosition, out endPosition))
            {

                // Dropping the drag point onto the axis at its own height gives the centre from
                // which both radial directions are measured.
                var normalDist = Function.ProductDot(cylinder.Transform.GlobalPosition - draggingStart, cylinder.Transform.Upward);

                var orthogonalProjectDropPt = cylinder.Transform.GlobalPosition - cylinder.Transform.Upward * normalDist;

                // In local coordinates, the X3 component of the cross product lies along the axis,
                // so its sign tells which way the front turned about the axis.
                var straight = (cylinder.Transform.GlobalRotation.Inverted * (draggingStart - orthogonalProjectDropPt)).Normalized;
                var displaced = (cylinder.Transform.GlobalRotation.Inverted * (endPosition - orthogonalProjectDropPt)).Normalized;

                var cross = Function.ProductCross(straight, displaced);

                var angleOffset = Function.Angle(straight, displaced) * Constant.RadToDeg * Function.Sign(cross.X3);

                var tolAngle = 0.1;
                if (Type is FrontType.Start)
                {
                    var angle = cylinder.AngleStart + angleOffset;
                    // Example: with AngleEnd 180, a new start of −30 would make the sector 210°
                    // wide, so it becomes 0. A start within 0.1° of AngleEnd is set to AngleEnd −
                    // 0.1.
                    if (cylinder.AngleEnd - angle > 180) angle = cylinder.AngleEnd - 180;

                    if (angle < cylinder.AngleEnd - tolAngle)
                        cylinder.AngleStart = angle;
                    else
                        cylinder.AngleStart = cylinder.AngleEnd - tolAngle;
                }
                else
                {
                    var angle = cylinder.AngleEnd + angleOffset;
                    if (angle - cylinder.AngleStart > 180) angle = cylinder.AngleStart + 180;

                    if (angle > cylinder.AngleStart + tolAngle)
                        cylinder.AngleEnd = angle;
                    else
                        cylinder.AngleEnd = cylinder.AngleStart + tolAngle;
                }

                // Returning the projected point makes it the next drag start, so each move adds
                // only the angle turned since the previous one.
                return endPosition;
            }

            return draggingStart;
        }
        public ClippingCylinderFront(FrontType type) : base()
        {
            Type = type;
        }
    }
}
