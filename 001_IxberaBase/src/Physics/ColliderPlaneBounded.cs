/*
 * Ray test against a plane patch limited by an axis-aligned box. All three overloads share one
 * routine: it finds where the ray meets the infinite plane and accepts that point only if Bounds
 * contains it.
 */
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public class ColliderPlaneBounded : WorldCollider
    {
        public AlignedBox Bounds { get; set; }
        public Real3 Position { get; set; }
        public Real3 Normal { get; set; }

        public override bool TryDetectCollision(WorldRay ray)
        {
            return TryIntersectWorldRayBoundedPlane(ray, Position, Normal, Bounds, out double distance, out Real3 hit);
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance)
        {
            return TryIntersectWorldRayBoundedPlane(ray, Position, Normal, Bounds, out distance, out Real3 hit);
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance, out Real3 hit)
        {
            return TryIntersectWorldRayBoundedPlane(ray, Position, Normal, Bounds, out distance, out hit);
        }

        private bool TryIntersectWorldRayBoundedPlane(
            WorldRay ray,
            Real3 planePosition, Real3 planeNormal,
            AlignedBox planeBounds,
            out double distance, out Real3 hit)
        {
            // Compute intersection distance if the ray is not parallel.
            double numerator = Function.ProductDot(planePosition - ray.Origin, planeNormal);
            double denominator = Function.ProductDot(ray.Direction, planeNormal);

            // A near-zero denominator means the ray is parallel to the plane; this is reported as
            // no hit even when the ray lies in the plane.
            if (!Function.IsApproxZero(denominator))
            {
                // Example: origin (0,0,0), direction (0,0,1), plane through (0,0,5) with normal
                // (0,0,1) give 5/1 = 5 and hit (0,0,5).
                distance = numerator / denominator;
                hit = ray.Origin + (ray.Direction * distance);
                if (planeBounds.Contains(hit))
                {
                    return true;
                }
            }

            distance = 0;
            hit = Real3.Zero;
            return false;
        }
    }
}
