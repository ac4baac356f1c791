/*
 * Ray test against a tapered capsule, the segment from HeadPosition to TailPosition swept by a
 * radius blended between HeadRadius and TailRadius. Each overload rebuilds the axis from the
 * current properties, takes the squared distance between the ray and the axis segment, and
 * compares it with the radius blended at the closest axis point. The private helpers chain: the
 * line-segment distance starts from the line-line solution and falls back to a point-line
 * projection when the segment parameter must be clamped. The point-segment helper covers a ray
 * whose nearest point is its own origin.
 */
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public class ColliderCapsule : WorldCollider
    {
        public Real3 HeadPosition { get; set; }
        public Real3 TailPosition { get; set; }
        public double HeadRadius { get; set; }
        public double TailRadius { get; set; }

        /// <summary>
        /// Boolean-only test; the two overloads below run the same steps and also report distance
        /// and hit point.
        /// </summary>
        public override bool TryDetectCollision(WorldRay ray)
        {
            var diff = TailPosition - HeadPosition;
            // Midpoint of head and tail, passed to the helpers as the segment center, so axial
            // offsets run over [-halfHeight, halfHeight].
            var capsuleDirection = (TailPosition + HeadPosition) / 2;
            double capsuleHeight = diff.Magnitude;
            double halfHeight = capsuleHeight / 2;
            // Unit axis from head to tail; the helper formulas give true distances only for unit
            // directions, both this one and ray.Direction.
            var capsuleNormal = diff / capsuleHeight;

            double distance = FindSqrDistanceLineSegment(ray.Origin, ray.Direction,
                capsuleDirection, capsuleNormal, halfHeight, out double lineClosest, out double segmentClosest);
            // A negative parameter puts the closest point of the infinite line behind the origin;
            // the nearest point of the ray is then the origin itself, so the distance is
            // recomputed from it.
            if (lineClosest < 0)
            {
                // Blocking case.  Test sphere capping at ray origin.
                lineClosest = 0;
                distance = FindSqrDistancePointSegment(ray.Origin, capsuleDirection, capsuleNormal, halfHeight, out segmentClosest);
            }

            // segmentClosest runs from -halfHeight at the head to +halfHeight at the tail, so the
            // blend factor runs from 0 to 1; with height 4, -2 gives 0, 0 gives 0.5 and 2 gives 1.
            double radius = Function.Lerp(HeadRadius, TailRadius, (segmentClosest + halfHeight) / capsuleHeight, false);

            // Squared distance is compared with squared radius, so no square root is needed.
            return distance <= (radius * radius);
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance)
        {
            var diff = TailPosition - HeadPosition;
            var capsuleDirection = (TailPosition + HeadPosition) / 2;
            double capsuleHeight = diff.Magnitude;
            double halfHeight = capsuleHeight / 2;
            var capsuleNormal = diff / capsuleHeight;

            double distanceSquared = FindSqrDistanceLineSegment(ray.Origin, ray.Direction,
                capsuleDirection, capsuleNormal, halfHeight, out double lineClosest, out double segmentClosest);
            if (lineClosest < 0)
            {
                // Blocking case.  Test sphere capping at ray origin.
                lineClosest = 0;
                distanceSquared = FindSqrDistancePointSegment(ray.Origin, capsuleDirection, capsuleNormal, halfHeight, out segmentClosest);
            }

            double radius = Function.Lerp(HeadRadius, TailRadius, (segmentClosest + halfHeight) / capsuleHeight, false);
            if (distanceSquared <= (radius * radius))
            {
                // The reported distance is the ray parameter of closest approach to the axis (0 in
                // the blocking case); it is a length along the ray when Direction has unit length.
                distance = lineClosest;
                return true;
            }
            else
            {
                distance = 0;
                return false;
            }
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance, out Real3 hit)
        {
            Real3 diff = TailPosition - HeadPosition;
            var capsuleDirection = (TailPosition + HeadPosition) / 2;
            double capsuleHeight = diff.Magnitude;
            double halfHeight = capsuleHeight / 2;
            var capsuleNormal = diff / capsuleHeight;

            double distanceSquared = FindSqrDistanceLineSegment(ray.Origin, ray.Direction,
                capsuleDirection, capsuleNormal, halfHeight, out double lineClosest, out double segmentClosest);
            if (lineClosest < 0)
            {
                // Blocking case.  Test sphere capping at ray origin.
                lineClosest = 0;
                distanceSquared = FindSqrDistancePointSegment(ray.Origin, capsuleDirection, capsuleNormal, halfHeight, out segmentClosest);
            }

            double radius = Function.Lerp(HeadRadius, TailRadius, (segmentClosest + halfHeight) / capsuleHeight, false);
            if (distanceSquared <= (radius * radius))
            {
                distance = lineClosest;
                // hit is the ray point at closest approach to the axis, found from the same
                // parameter as distance.
                hit = ray.Origin + (ray.Direction * lineClosest);
                return true;
            }
            else
            {
                distance = 0;
                hit = Real3.Zero;
                return false;
            }
        }

        /// <summary>
        /// Clamps the line-line result to the segment. If the axis parameter falls outside
        /// [-extent, extent], the nearer endpoint is used, and the line parameter is recomputed by
        /// projecting that endpoint onto the line. Example: extent 2 and an unclamped
        /// segmentClosest of 5 give 2, with endpoint center + 2·axis.
        /// </summary>
        private double FindSqrDistanceLineSegment(Real3 lineSupport, Real3 lineDirection, Real3 segmentCenter, Real3 segmentDirection, double segmentExtent,
                                                  out double lineClosest, out double segmentClosest)
        {
            double sqrDistance = FindSqrDistanceLineLine(lineSupport, lineDirection, segmentCenter, segmentDirection, out lineClosest, out segmentClosest);
            if (segmentClosest < -segmentExtent)
            {
                segmentClosest = -segmentExtent;
                Real3 segmentEndPoint = segmentCenter - (segmentExtent * segmentDirection);
                sqrDistance = FindSqrDistancePointLine(segmentEndPoint, lineSupport, lineDirection, out lineClosest);
            }
            else if (segmentClosest > segmentExtent)
            {
                segmentClosest = segmentExtent;
                Real3 segmentEndPoint = segmentCenter + (segmentExtent * segmentDirection);
                sqrDistance = FindSqrDistancePointLine(segmentEndPoint, lineSupport, lineDirection, out lineClosest);
            }
            return sqrDistance;
        }

        /// <summary>
        /// Minimises the squared distance between support1 + s0·dir1 and support2 + s1·dir2 for
        /// unit directions. a01 = -dir1·dir2, and det = 1 - a01² is zero for parallel lines. s0 and
        /// s1 solve the 2x2 normal equations, and sqrDistance is the quadratic evaluated at them.
        /// </summary>
        private double FindSqrDistanceLineLine(Real3 lineSupport1, Real3 lineDirection1, Real3 lineSupport2, Real3 lineDirection2, out double l1Closest, out double l2Closest)
        {
            Real3 diff = lineSupport1 - lineSupport2;
            double a01 = -Function.ProductDot(lineDirection1, lineDirection2);
            double b0 = Function.ProductDot(lineDirection1, diff);
            double c = diff.MagnitudeSquared;
            double det = 1 - a01 * a01;
            double s0, s1, sqrDistance;

            if (!Function.IsApproxZero(det))
            {
                // Lines are not parallel.
                double b1 = -Function.ProductDot(lineDirection2, diff);
                double invDet = 1 / det;
                s0 = (a01 * b1 - b0) * invDet;
                s1 = (a01 * b0 - b1) * invDet;
                sqrDistance = s0 * (s0 + a01 * s1 + 2 * b0) + s1 * (a01 * s0 + s1 + 2 * b1) + c;
            }
            else
            {
                // Lines are parallel. Select any closest pair of points.
                s0 = -b0;
                s1 = 0;
                sqrDistance = b0 * s0 + c;
            }

            l1Closest = s0;
            l2Closest = s1;

            // The expanded quadratic can round to a tiny negative value, which Abs turns positive.
            return Function.Abs(sqrDistance);
        }

        /// <summary>
        /// Projects p onto the line: tClosest = direction·(p - support), then subtracts that
        /// along-line part and returns the squared length of the perpendicular remainder.
        /// </summary>
        private double FindSqrDistancePointLine(Real3 p, Real3 lineSupport, Real3 lineDirection, out double tClosest)
        {
            Real3 diff = p - lineSupport;
            tClosest = Function.ProductDot(lineDirection, diff);
            diff -= tClosest * lineDirection;
            return diff.MagnitudeSquared;
        }

        /// <summary>
        /// Same projection clamped to the segment; outside it the distance is measured to the
        /// nearer endpoint.
        /// </summary>
        private double FindSqrDistancePointSegment(Real3 p, Real3 segmentCenter, Real3 segmentDirection, double segmentExtent, out double tClosest)
        {
            double sqrDistance = FindSqrDistancePointLine(p, segmentCenter, segmentDirection, out tClosest);
            if (tClosest < -segmentExtent)
            {
                tClosest = -segmentExtent;
                Real3 delta = p - (segmentCenter - (segmentExtent * segmentDirection));
                sqrDistance = delta.MagnitudeSquared;
            }
            else if (tClosest > segmentExtent)
            {
                tClosest = segmentExtent;
                Real3 delta = p - (segmentCenter + (segmentExtent * segmentDirection));
                sqrDistance = delta.MagnitudeSquared;
            }

            return sqrDistance;
        }
    }
}
