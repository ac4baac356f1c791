/*
 * Scales the pivot's shadow entities by adding axis times value to their global scale, once per
 * clamped scale-handle drag step.
 */
using Ixbera.Base.Math;

namespace Ixbera.Main
{
    public class GizmoTransformScale : GizmoTransform
    {
        public void ApplyScale(Real3 axis, double value)
        {
            Pivot.ShadowEntities.Transform.GlobalScale += axis * value;
        }

        public GizmoTransformScale(GizmoPivot pivot)
            : base(pivot)
        {
        }
    }
}
