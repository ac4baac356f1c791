/*
 * Lets the user drag a cylinder cap along the cylinder's axis to change Bottom or Top. The cursor
 * is projected onto the axis-parallel line through the last drag point, and the signed distance
 * moved becomes the change in height. The projected point is returned so that
 * ClippingCylinderSurface uses it as the next drag start.
 */
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main.Engine
{
    public sealed class ClippingCylinderBase : ClippingCylinderSurface
    {

        public Real3.Direction Direction { get; private set; }

        protected override Real3 DragSurface(MouseCursorEventArgs e, Real3 draggingStart)
        {

            var endPosition = draggingStart;

            if (Parent is ClippingCylinder cylinder && e.HoveredView.FindLineProjection(draggingStart, cylinder.Transform.Upward, e.ScreenPosition, out endPosition))
            {
                var deltaTolerance = 0.1;
                if (Direction == Real3.Direction.NegativeX3)
                {
                    // The distance is signed by Upward, so dragging the bottom cap upward raises
                    // Bottom; Bottom is held at least 0.1 below Top.
                    var delta = Function.Distance(draggingStart, endPosition) * Function.Sign(Function.ProductDot(endPosition - draggingStart, cylinder.Transform.Upward));
                    var bottom = cylinder.Bottom + delta;
                    if (bottom > cylinder.Top - deltaTolerance) bottom = cylinder.Top - deltaTolerance;
                    cylinder.Bottom = bottom;
                }
                else if (Direction == Real3.Direction.PositiveX3)
                {
                    // Here the sign comes from Downward and is subtracted after multiplying by the
                    // unit X3 factor. An upward drag of 0.3 gives delta −0.3, so Top 1 becomes
                    // 1.3; Top is held at least 0.1 above Bottom.
                    var delta = Function.Distance(draggingStart, endPosition) * Function.Sign(Function.ProductDot(endPosition - draggingStart, cylinder.Transform.Downward));
                    var top = cylinder.Top - Real3.FromDirection(Direction).X3 * delta;
                    if (top < cylinder.Bottom + deltaTolerance) top = cylinder.Bottom + deltaTolerance;
                    cylinder.Top = top;
                }
            }
            else
            {
                // The failed projection has written endPosition through its out parameter, so it
                // is reset and the drag start stays where it was.
                endPosition = draggingStart;
            }

            return endPosition;
        }

        public ClippingCylinderBase(Real3.Direction direction) : base()
        {
            Direction = direction;
        }
    }
}
