/*
 * Lets the user drag the side wall to set Radius. The cursor is projected onto the radial line
 * from the axis through the grabbed point, and Radius becomes the distance from the axis to that
 * projection. The grab point is returned unchanged, so every move measures from the same radial
 * line.
 */
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main.Engine
{
    public sealed class ClippingCylinderSide : ClippingCylinderSurface
    {

        protected override Real3 DragSurface(MouseCursorEventArgs e, Real3 draggingStart)
        {
            if (Parent is ClippingCylinder cylinder)
            {
                var normalDist = Function.ProductDot(cylinder.Transform.GlobalPosition - draggingStart, cylinder.Transform.Upward);
                var orthogonalProjectDropPt = cylinder.Transform.GlobalPosition - cylinder.Transform.Upward * normalDist;

                if (e.HoveredView.FindLineProjection(orthogonalProjectDropPt, (draggingStart - orthogonalProjectDropPt).Normalized, e.ScreenPosition, out var endPosition))
                {

                    cylinder.Radius = Function.Distance(orthogonalProjectDropPt, endPosition);
                }

            }

            return draggingStart;
        }
    }
}
