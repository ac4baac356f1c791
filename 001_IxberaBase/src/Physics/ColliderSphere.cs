/*
 * Ray test against a solid sphere. The boolean overload compares the squared distance from the
 * center to the nearest point of the ray with Radius². The distance overloads solve the ray-sphere
 * quadratic and report the nearest root at or after the origin.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public class ColliderSphere : WorldCollider
    {
        public Real3 Center { get; set;}
        public Double Radius { get; set; }

        public override bool TryDetectCollision(WorldRay ray)
        {
            var rayToCenter = (Center - ray.Origin);

            // Projection of the center onto the ray; a negative value means the center lies behind
            // the origin, so the origin is the nearest ray point and the full center distance is
            // kept.
            var r = Function.ProductDot(ray.Direction, rayToCenter);

            if (r < 0)
            {
                rayToCenter = Center - ray.Origin;
            }
            else
            {
                // Removes the along-ray part, leaving the perpendicular offset; this equals the
                // distance to the ray only for a unit Direction.
                rayToCenter -= (r * ray.Direction);
            }

            return (rayToCenter.MagnitudeSquared <= (Radius * Radius)); 
        }

        public override bool TryDetectCollision(WorldRay ray, out Double distance)
        {
            var deltaOrigin = ray.Origin - Center;

            var a1 = Function.ProductDot(ray.Direction, deltaOrigin);
            var a0 = Function.ProductDot(deltaOrigin, deltaOrigin);

            // For a unit Direction, |Origin + t·Direction - Center|² = Radius² becomes t² + 2·a1·t
            // + a0 - Radius² = 0, so t = -a1 ± sqrt(discr). Example: origin (0,0,-5), direction
            // (0,0,1), center 0, radius 1 give a1 -5, a0 25, discr 1, roots 4 and 6.
            var discr = a1 * a1 - a0 + Radius * Radius;
            if (discr < 0)
            {
                distance = 0;
                return false;
            }

            var sqrt = Function.Sqrt(discr);

            var root0 = (-a1 - sqrt);
            var root1 = (-a1 + sqrt);

            // root0 ≤ root1. Both ≥ 0 gives the entry root0. root0 < 0 ≤ root1 means the origin is
            // inside, and the exit root1 is returned. Both negative means the sphere lies behind
            // the ray.
            var hasReversePoint = root0 < 0;
            var hasForwardDirection = root1 < 0;

            if (!hasReversePoint && !hasForwardDirection)
            {
                distance = Function.Min(root0, root1);
                return true;

            }
            else if (!hasReversePoint)
            {
                distance = root0;
                return true;
            }
            else if (!hasForwardDirection)
            {
                distance = root1;
                return true;
            }

            distance = 0;
            return false;
        }

        public override bool TryDetectCollision(WorldRay ray, out Double distance, out Real3 hit)
        {
            var deltaOrigin = ray.Origin - Center;

            var a1 = Function.ProductDot(ray.Direction, deltaOrigin);
            var a0 = Function.ProductDot(deltaOrigin, deltaOrigin);

            var discr = a1 * a1 - a0 + Radius * Radius;
            if (discr < 0)
            {
                distance = 0;
                hit = Real3.Zero;
                return false;
            }

            var sqrt = Function.Sqrt(discr);

            var root0 = (-a1 - sqrt);
            var root1 = (-a1 + sqrt);

            var hasReversePoint = root0 < 0;
            var hasForwardDirection = root1 < 0;

            if (!hasReversePoint && !hasForwardDirection)
            {
                distance = Function.Min(root0, root1);
                hit = ray.Origin + (ray.Direction * distance);
                return true;

            }
            else if (!hasReversePoint)
            {
                distance = root0;
                hit = ray.Origin + (ray.Direction * root0);
                return true;
            }
            else if (!hasForwardDirection)
            {
                distance = root1;
                hit = ray.Origin + (ray.Direction * root1);
                return true;
            }

            distance = 0;
            hit = Real3.Zero;
            return false;
        }
    }
}
