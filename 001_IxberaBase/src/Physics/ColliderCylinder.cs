/*
 * Ray test against a solid cylinder between Head and Tail with a single Radius. The side is tested
 * as in the capsule, by squared distance from the ray to the axis segment against Radius². The
 * point of closest approach must also lie strictly between the two cap planes. Rays that fail
 * either check go to FindCapCrossing, which looks for a crossing of either cap disk. The distance
 * overloads pass the accepted point to FindEntryDistance, which steps back to where the ray
 * enters; nothing is cached between calls.
 */
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public class ColliderCylinder : WorldCollider
    {
        public Real3 Head { get; set; }
        public Real3 Tail { get; set; }
        public double Radius { get; set; }

        public override bool TryDetectCollision(WorldRay ray)
        {
            var diff = Tail - Head;
            // Axis midpoint, used as the segment center so axial offsets run over [-halfHeight,
            // halfHeight].
            var cylinderDirection = (Tail + Head) / 2;
            double cylinderHeight = diff.Magnitude;
            double halfHeight = cylinderHeight / 2;
            // Unit axis from Head to Tail; FindEntryDistance and FindCapCrossing measure heights
            // along it from Head, so Head sits at 0 and Tail at cylinderHeight.
            var cylinderNormal = diff / cylinderHeight;

            double distance = FindSqrDistanceLineSegment(ray.Origin, ray.Direction, cylinderDirection, cylinderNormal,
                                             halfHeight, out double lineClosest, out double segmentClosest);

            // A negative line parameter means the ray's nearest point is its origin, so the
            // distance is taken from the origin to the segment instead.
            if (lineClosest < 0)
            {
                // Blocking case.  Test sphere capping at ray origin.
                lineClosest = 0;
                distance = FindSqrDistancePointSegment(ray.Origin, cylinderDirection, cylinderNormal, halfHeight, out segmentClosest);
            }

            if (distance <= (Radius * Radius))
            {
                // The point of closest approach on the ray is used for the cap check; a ray whose
                // closest approach lies beyond a cap is tested against that cap's face below.
                var p = ray.Origin + (ray.Direction * lineClosest);
                // Projections onto the axis give each plane's offset. Example: Head (0,0,0), Tail
                // (0,0,4), axis (0,0,1) and p.z = 4 give 4 - 4 = 0, which is not below 0, so p
                // goes on to the cap test.
                double distanceHead = Function.ProductDot(cylinderNormal, Head);
                double distanceTail = Function.ProductDot(cylinderNormal, Tail);
                double distancePointOnLine = Function.ProductDot(cylinderNormal, p);

                // Accepts only points strictly between the head and tail planes along the axis; a
                // hit exactly on a cap plane is left to the cap test below.
                if ((distancePointOnLine - distanceHead) > 0 && (distancePointOnLine - distanceTail) < 0)
                {
                    return true;
                }
            }

            // The discarded out value is only needed by the distance overloads.
            return FindCapCrossing(ray, cylinderNormal, cylinderHeight, out double _);
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance)
        {
            var diff = Tail - Head;
            var cylinderDirection = (Tail + Head) / 2;
            double cylinderHeight = diff.Magnitude;
            double halfHeight = cylinderHeight / 2;
            var cylinderNormal = diff / cylinderHeight;

            double distanceSquared = FindSqrDistanceLineSegment(ray.Origin, ray.Direction, cylinderDirection, cylinderNormal,
                                             halfHeight, out double lineClosest, out double segmentClosest);

            if (lineClosest < 0)
            {
                // Blocking case.  Test sphere capping at ray origin.
                lineClosest = 0;
                distanceSquared = FindSqrDistancePointSegment(ray.Origin, cylinderDirection, cylinderNormal, halfHeight, out segmentClosest);
            }

            if (distanceSquared <= (Radius * Radius))
            {
                // Provisional value; every return path below overwrites it.
                distance = lineClosest;
                var p = ray.Origin + (ray.Direction * lineClosest);

                double distanceHead = Function.ProductDot(cylinderNormal, Head);
                double distanceTail = Function.ProductDot(cylinderNormal, Tail);
                double distancePointOnLine = Function.ProductDot(cylinderNormal, p);

                if ((distancePointOnLine - distanceHead) > 0 && (distancePointOnLine - distanceTail) < 0)
                {
                    // Turns the closest approach, a point inside the solid, into the point where
                    // the ray enters.
                    distance = FindEntryDistance(ray, lineClosest, cylinderNormal, cylinderHeight);
                    return true;
                }
            }

            // Reached when the side test fails or its point lies outside the cap planes; a cap
            // crossing lies on the solid, so the same stepping back applies to it.
            if (FindCapCrossing(ray, cylinderNormal, cylinderHeight, out double capClosest))
            {
                distance = FindEntryDistance(ray, capClosest, cylinderNormal, cylinderHeight);
                return true;
            }
           
            distance = 0;
            return false;
        }

        public override bool TryDetectCollision(WorldRay ray, out double distance, out Real3 hit)
        {
            var diff = Tail - Head;
            var cylinderDirection = (Tail + Head) / 2;
            double cylinderHeight = diff.Magnitude;
            double halfHeight = cylinderHeight / 2;
            var cylinderNormal = diff / cylinderHeight;

            double distanceSquared = FindSqrDistanceLineSegment(ray.Origin, ray.Direction, cylinderDirection, cylinderNormal,
                                             halfHeight, out double lineClosest, out double segmentClosest);

            if (lineClosest < 0)
            {
                // Blocking case.  Test sphere capping at ray origin.
                lineClosest = 0;
                distanceSquared = FindSqrDistancePointSegment(ray.Origin, cylinderDirection, cylinderNormal, halfHeight, out segmentClosest);
            }

            if (distanceSquared <= (Radius * Radius))
            {
                // hit first holds the closest approach for the cap check; it is moved to where the
                // ray enters if that check passes and cleared to Zero if it fails.
                distance = lineClosest;
                hit = ray.Origin + (ray.Direction * lineClosest);

                double distanceHead = Function.ProductDot(cylinderNormal, Head);
                double distanceTail = Function.ProductDot(cylinderNormal, Tail);
                double distancePointOnLine = Function.ProductDot(cylinderNormal, hit);

                if ((distancePointOnLine - distanceHead) > 0 && (distancePointOnLine - distanceTail) < 0)
                {
                    distance = FindEntryDistance(ray, lineClosest, cylinderNormal, cylinderHeight);
                    hit = ray.Origin + (ray.Direction * distance);
                    return true;
                }
            }

            // Same cap fallback as the distance-only overload, with hit placed at the entry
            // distance.
            if (FindCapCrossing(ray, cylinderNormal, cylinderHeight, out double capClosest))
            {
                distance = FindEntryDistance(ray, capClosest, cylinderNormal, cylinderHeight);
                hit = ray.Origin + (ray.Direction * distance);
                return true;
            }
           
            distance = 0;
            hit = Real3.Zero;
            return false;
        }

        /// <summary>
        /// Steps back along the ray from a point of it inside the cylinder (the closest approach or
        /// a cap crossing) to where the ray enters: through the side or a cap, whichever it crosses
        /// last. A ray that starts inside enters at 0.
        /// </summary>
        private double FindEntryDistance(WorldRay ray, double lineClosest, Real3 cylinderNormal, double cylinderHeight)
        {
            // offset is the sample point relative to Head. Splitting it and the ray direction into
            // axial parts (height, cosine) and radial parts lets the side and cap crossings be
            // solved separately.
            var offset = ray.Origin + (ray.Direction * lineClosest) - Head;
            double cosine = Function.ProductDot(ray.Direction, cylinderNormal);
            double height = Function.ProductDot(cylinderNormal, offset);
            var radialOffset = offset - (height * cylinderNormal);
            var radialDirection = ray.Direction - (cosine * cylinderNormal);

            // Quarter discriminant as in ColliderSphere; clamped at 0 for a ray that grazes the side.
            double a = radialDirection.MagnitudeSquared;
            // With s the step from the sample point, |radialOffset + s·radialDirection|² = Radius²
            // expands to a·s² + 2b·s + c = 0; the smaller root is the side crossing at or behind
            // the point.
            double b = Function.ProductDot(radialOffset, radialDirection);
            double c = radialOffset.MagnitudeSquared - (Radius * Radius);
            // A near-zero a means the ray runs along the axis and never crosses the side, so
            // negative infinity leaves only the cap term.
            double side = Function.IsApproxZero(a) ? double.NegativeInfinity : (-b - Function.Sqrt(Function.Max(0d, b * b - a * c))) / a;
            // A ray moving from head towards tail (cosine > 0) enters through the head plane, at
            // step -height/cosine. Otherwise it enters through the tail plane, at (cylinderHeight
            // - height)/cosine. A near-zero cosine never crosses a cap plane.
            double cap = Function.IsApproxZero(cosine) ? double.NegativeInfinity : ((cosine > 0) ? -height : cylinderHeight - height) / cosine;

            // The ray enters at the later of the two crossings. Example: cosine 1, a 0,
            // lineClosest 5 and height 3 give side -infinity and cap -3, so the entry is 5 - 3 =
            // 2. The outer Max yields 0 when the origin is already inside.
            return Function.Max(0d, lineClosest + Function.Max(side, cap));
        }

        /// <summary>
        /// Finds the nearest point at or after the ray origin where the ray crosses the head or tail
        /// cap face. A ray through a cap whose closest approach to the axis lies beyond that cap is
        /// found only here.
        /// </summary>
        private bool FindCapCrossing(WorldRay ray, Real3 cylinderNormal, double cylinderHeight, out double capClosest)
        {
            // Puts the ray origin into axis coordinates: height 0 is Head's plane, cylinderHeight
            // is Tail's.
            double cosine = Function.ProductDot(ray.Direction, cylinderNormal);
            double height = Function.ProductDot(cylinderNormal, ray.Origin - Head);
            capClosest = double.PositiveInfinity;

            // A ray parallel to the cap planes never crosses them, so capClosest stays infinite
            // and the result is false.
            if (!Function.IsApproxZero(cosine))
            {
                // Tries the head cap at height 0 and the tail cap at cylinderHeight, keeping the
                // smallest t ≥ 0 whose crossing lies within Radius of that cap's center. Example:
                // cosine 0.5, origin height -2 and length 10 give t = 4 at the head and t = 24 at
                // the tail.
                foreach (double capHeight in new[] { 0, cylinderHeight })
                {
                    double t = (capHeight - height) / cosine;
                    var offset = ray.Origin + (ray.Direction * t) - (Head + (capHeight * cylinderNormal));
                    if (t >= 0 && t < capClosest && offset.MagnitudeSquared <= (Radius * Radius))
                    {
                        capClosest = t;
                    }
                }
            }

            return capClosest < double.PositiveInfinity;
        }

        /// <summary>
        /// Same clamping as the capsule helper: an axis parameter outside [-extent, extent] is
        /// moved to the nearer endpoint, and the line parameter is recomputed from that endpoint.
        /// </summary>
        private double FindSqrDistanceLineSegment(Real3 lineSupport, Real3 lineDirection, Real3 segmentCenter, Real3 segmentDirection, double segmentExtent,
                                                  out double lineClosest, out double segmentClosest)
        {
            double sqrDistance = FindSqrDistanceLineLine(lineSupport, lineDirection, segmentCenter, segmentDirection, out lineClosest, out segmentClosest);
            if (segmentClosest < -segmentExtent)
            {
                segmentClosest = -segmentExtent;
                var segmentEndPoint = segmentCenter - (segmentExtent * segmentDirection);
                sqrDistance = FindSqrDistancePointLine(segmentEndPoint, lineSupport, lineDirection, out lineClosest);
            }
            else if (segmentClosest > segmentExtent)
            {
                segmentClosest = segmentExtent;
                var segmentEndPoint = segmentCenter + (segmentExtent * segmentDirection);
                sqrDistance = FindSqrDistancePointLine(segmentEndPoint, lineSupport, lineDirection, out lineClosest);
            }

            return sqrDistance;
        }

        private double FindSqrDistanceLineLine(Real3 lineSupport1, Real3 lineDirection1, Real3 lineSupport2, Real3 lineDirection2, out double l1Closest, out double l2Closest)
        {
            var diff = lineSupport1 - lineSupport2;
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
                sqrDistance = s0 * (s0 + a01 * s1 + 2 * b0) +
                              s1 * (a01 * s0 + s1 + 2 * b1) + c;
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

            return Function.Abs(sqrDistance);
        }

        /// <summary>
        /// Projection of p onto the line; returns the squared perpendicular distance.
        /// </summary>
        private double FindSqrDistancePointLine(Real3 p, Real3 lineSupport, Real3 lineDirection, out double tClosest)
        {
            var diff = p - lineSupport;
            tClosest = Function.ProductDot(lineDirection, diff);
            diff -= tClosest * lineDirection;
            return diff.MagnitudeSquared;
        }

        /// <summary>
        /// Projection clamped to the segment; beyond it the distance is to the nearer endpoint.
        /// </summary>
        private double FindSqrDistancePointSegment(Real3 p, Real3 segmentCenter, Real3 segmentDirection, double segmentExtent, out double tClosest)
        {
            double sqrDistance = FindSqrDistancePointLine(p, segmentCenter, segmentDirection, out tClosest);
            if (tClosest < -segmentExtent)
            {
                tClosest = -segmentExtent;
                var delta = p - (segmentCenter - (segmentExtent * segmentDirection));
                sqrDistance = delta.MagnitudeSquared;
            }
            else if (tClosest > segmentExtent)
            {
                tClosest = segmentExtent;
                var delta = p - (segmentCenter + (segmentExtent * segmentDirection));
                sqrDistance = delta.MagnitudeSquared;
            }

            return sqrDistance;
        }
    }
}
