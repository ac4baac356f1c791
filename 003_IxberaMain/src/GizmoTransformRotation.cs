/*
 * Rotates the pivot's shadow entities by multiplying their global rotation by an axis-angle
 * quaternion, once per drag step.
 */
using Ixbera.Base.Math;

namespace Ixbera.Main
{
    public class GizmoTransformRotation : GizmoTransform
    {
        public void ApplyRotation(Real3.Axis axis, double angle)
        {
            Pivot.ShadowEntities.Transform.GlobalRotation *= Quaternion.FromAxisAngle(Real3.FromAxis(axis), angle);
        }

        public GizmoTransformRotation(GizmoPivot pivot)
            : base(pivot)
        {
        }
    }
}
