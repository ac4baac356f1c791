/*
 * Two standalone geometric queries on Real3 values. The first finds the pair of closest points
 * between two infinite lines, each given by two points on it. The second finds where an infinite
 * line meets a plane. Both return false for degenerate or parallel input, use tolerances fixed at
 * 1e-6, and keep no state.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Base.Physics
{
    public static class Algorithm
    {
        public static bool FindShortestLineSegment(
            Real3 line1Point1, Real3 line1Point2,
            Real3 line2Point1, Real3 line2Point2,
            out Real3 resultSegmentPoint1, out Real3 resultSegmentPoint2)
        {
            resultSegmentPoint1 = Real3.Zero;
            resultSegmentPoint2 = Real3.Zero;

            Real3 r = line1Point1;
            Real3 d1 = line1Point2;
            Real3 c = line2Point1;
            Real3 d2 = line2Point2;

            Real3 rc = r - c;

            double eps = 1e-6;

            Real3 d2_1 = d2 - c;
            // A squared length below 1e-6 means the two points are closer than 0.001, so no
            // direction can be taken from them.
            if (d2_1.MagnitudeSquared < eps)
            {
                return false;
            }

            Real3 d1_r = d1 - r;
            if (d1_r.MagnitudeSquared < eps)
            {
                return false;
            }

            double rcd2 = rc.X * d2_1.X + rc.Y * d2_1.Y + rc.Z * d2_1.Z;
            double d2d1 = d2_1.X * d1_r.X + d2_1.Y * d1_r.Y + d2_1.Z * d1_r.Z;
            double rcd1 = rc.X * d1_r.X + rc.Y * d1_r.Y + rc.Z * d1_r.Z;

            double r0Sqr = d2_1.X * d2_1.X + d2_1.Y * d2_1.Y + d2_1.Z * d2_1.Z;
            double r1Sqr = d1_r.X * d1_r.X + d1_r.Y * d1_r.Y + d1_r.Z * d1_r.Z;
            // |d1-r|²·|d2-c|² - ((d1-r)·(d2-c))² is zero for parallel lines; it grows with the
            // lengths of both point pairs, so the 1e-6 threshold depends on their scale.
            double detNStar = (r1Sqr * r0Sqr) - (d2d1 * d2d1);
            // Inside namespace Ixbera.Base the name Math binds to Ixbera.Base.Math, so the library
            // Abs must be written as System.Math.
            double absDeterminant = System.Math.Abs(detNStar);

            if (absDeterminant < eps)
            {
                return false;
            }

            double s = ((rcd2 * d2d1) - (rcd1 * r0Sqr)) / detNStar;
            double t = (rcd2 + (d2d1 * s)) / r0Sqr;

            resultSegmentPoint1 = new Real3((r.X + (s * d1_r.X)), (r.Y + (s * d1_r.Y)), (r.Z + (s * d1_r.Z)));
            resultSegmentPoint2 = new Real3((c.X + (t * d2_1.X)), (c.Y + (t * d2_1.Y)), (c.Z + (t * d2_1.Z)));

            return true;
        }

        public static bool FindLinePlaneIntersection(Real3 planePosition, Real3 planeNormal, Real3 linePosition, Real3 lineDirection, out Real3 intersection)
        {
            double eps = 1e-6;
            // A near-zero normal·direction means the line runs parallel to the plane: it either
            // lies in it, reported as meeting it at linePosition, or never meets it.
            if (Math.Function.Abs(Math.Function.ProductDot(planeNormal, lineDirection)) < eps)
            {
              if (Math.Function.Abs(Math.Function.ProductDot(planeNormal, linePosition) - Math.Function.ProductDot(planeNormal, planePosition)) < eps)
              {
                  intersection = linePosition;
                  return true;
              }
              else
              {
                  intersection = Real3.Zero;
                  return false;
              }
          }
    
          // d may be negative, because the line extends both ways from linePosition.
          double d = (Math.Function.ProductDot(planeNormal, planePosition) - Math.Function.ProductDot(planeNormal, linePosition)) / Math.Function.ProductDot(planeNormal, lineDirection);
          intersection = linePosition + d * lineDirection;
        
          return true;
        }
    }
}
