/*
 * Translates the pivot's shadow entities by adding axis times distance to their global position,
 * once for each position-handle drag step.
 */
using Ixbera.Base.Math;

namespace Ixbera.Main
{
    public class GizmoTransformPosition : GizmoTransform
    {
        public void ApplyPosition(Real3 axis, double distance)
        {
            Pivot.ShadowEntities.Transform.GlobalPosition += axis * distance;
        }

        public GizmoTransformPosition(GizmoPivot pivot)
            : base(pivot)
        {
        }
    }
}
