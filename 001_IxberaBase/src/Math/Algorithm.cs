/*
 * Geometric queries on 3D lines, points, segments, triangles and axis-aligned boxes, plus a
 * compensated sum of doubles, each followed by self-tests. The line-point and line-line
 * intersections build on the point-to-line projection, and the line ray cast turns the ray into a
 * line and reuses the line-line query. Triangle ray casts funnel through the WorldRay overload,
 * while the two box casts are independent: one uses six axis cases, the other a slab loop. Test
 * methods build fixed inputs and call a private Check helper, which runs the public method and
 * writes Passed or Failed plus a text note into the UnitTestEvaluation. No static state is kept,
 * so methods can be called in any order.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Quality;
using Ixbera.Base.Physics;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Stateless helpers; every query reads only its arguments and reports results through return
    /// values and out parameters.
    /// </summary>
    public static class Algorithm
    {
        /// <summary>
        /// Reports whether the point lies on the line within epsilon, and always returns the
        /// connecting segment from the point to its foot on the line, so a caller can read the gap
        /// from segment.Length even when the result is false.
        /// </summary>
        public static Boolean Intersection(Line line, Real3 point, Double epsilon, out Segment segment)
        {
            // The foot of the perpendicular comes from Projection(Line, Real3), so the same
            // unit-length Direction precondition applies here.
            Real3 projectedPoint = Projection(line, point);

            segment = new Segment(point, projectedPoint);

            return Function.IsApproxEqual(point, projectedPoint, epsilon);
        }

        /// <summary>
        /// Finds the closest points of two infinite lines and returns the segment between them; the
        /// lines count as intersecting when that segment is shorter than epsilon. The formulas
        /// assume both Direction vectors have unit length.
        /// </summary>
        public static Boolean Intersection(Line line1, Line line2, Double epsilon, out Segment segment)
        {
            // With d = line1.Support - line2.Support, this is d·D2, written a below; despite its
            // name it is not divided by anything.
            Double denominator = Function.ProductDot(line1.Support - line2.Support, line2.Direction);
            // This is d·D1, written b below.
            Double denominator2 = Function.ProductDot(line1.Support - line2.Support, line1.Direction);

            // t is the cosine of the angle between the directions when both are unit vectors, so
            // |t| near 1 means the lines are parallel or antiparallel.
            Double t = Function.ProductDot(line2.Direction, line1.Direction);
            Double s;
            Double um;
            Real3 p1;
            Real3 p2;

            if (Function.IsApproxEqual(Function.Abs(t), 1.0, epsilon))
            {
                Real3 projection = Projection(line1, line2.Support);
                segment = new Segment(line2.Support, projection);
                if (Function.IsApproxEqual(projection, line2.Support, epsilon))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Setting both derivatives of |d + s·D1 - u·D2|² to zero gives b + s - u·t = 0 and
                // a + s·t - u = 0, which solve to s = (a·t - b) / (1 - t²). Example: D1 = (1,0,0)
                // and D2 = (0,1,0) with d = (0,-1,-1) give a = -1, b = 0, t = 0, so s = 0.
                s = (denominator * t - denominator2) / (1.0 - t * t);
                // um is the parameter on line2 from the second equation, u = a + s·t. In the
                // example this gives -1, so p2 = line2.Support - D2.
                um = denominator + s * t;

                p1 = line1.Support + (s * line1.Direction);
                p2 = line2.Support + (um * line2.Direction);

                // The segment joins the two closest points. In the example it runs from (0,0,0) to
                // (0,0,1) with length 1, so the method returns false.
                segment = new Segment(p1, p2);

                if (Function.IsApproxZero(segment.Length, epsilon))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Orthogonal projection of origin onto the line. The dot product equals the signed
        /// distance along the line only when Direction has unit length. Example: Support (1,1,1),
        /// Direction (1,0,0) and origin (0,0,0) give param = -1 and the result (0,1,1).
        /// </summary>
        public static Real3 Projection(Line line, Real3 origin)
        {
            Double param = Function.ProductDot(line.Direction, origin - line.Support);

            return line.Support + param * line.Direction;
        }

        /// <summary>
        /// Projects onto the closed segment rather than the infinite line. param is the fraction of
        /// the way from V1 to V2, and clamping to [0, 1] snaps points beyond either end to that
        /// endpoint. Example: V1 (0,0,0), V2 (2,0,0) and origin (3,1,0) give param = 6 / 4 = 1.5,
        /// which clamps to 1 and yields (2,0,0).
        /// </summary>
        public static Real3 Projection(Segment segment, Real3 origin)
        {
            Real3 vector = segment.V2 - segment.V1;
            // Dividing by the squared length normalises the parameter, so Direction does not need
            // unit length here, unlike the line overload.
            Double param = Function.ProductDot(origin - segment.V1, vector) / vector.MagnitudeSquared;

            return segment.V1 + Function.Clamp(param, 0.0, 1.0) * vector;
        }

        public static Real3 Projection(Triangle triangle, Real3 origin)
        {
            return origin;
        }

        /// <summary>
        /// Grades one line projection: an exact match passes as "correct", a match within
        /// Epsilon.UnitMicro passes as "approx correct", and anything else fails with both vectors
        /// written into the comment. The comment text is assigned rather than appended, so it
        /// replaces any earlier note.
        /// </summary>
        private static void CheckProjection(UnitTestEvaluation evaluation, Line line, Real3 origin, Real3 expectedResult)
        {
            Real3 result = Projection(line, origin);

            if (result == expectedResult)
            {
                evaluation.Comment = "Result correct.";
                evaluation.Result = UnitTestResult.Passed;
            }
            else
            {
                if (Function.IsApproxEqual(result, expectedResult, Epsilon.UnitMicro))
                {
                    evaluation.Comment = "Result approx correct.";
                    evaluation.Result = UnitTestResult.Passed;
                }
                else
                {
                    evaluation.Comment = "Result incorrect. ";
                    evaluation.Comment += String.Format("Expected: {0}. ", expectedResult);
                    evaluation.Comment += String.Format("Returned: {0}.", result);
                    evaluation.Result = UnitTestResult.Failed;
                }
            }
        }

        /// <summary>
        /// Same three-way grading as the line helper, applied to the clamped segment projection.
        /// </summary>
        private static void CheckProjection(UnitTestEvaluation evaluation, Segment segment, Real3 origin, Real3 expectedResult)
        {
            Real3 result = Projection(segment, origin);

            if (result == expectedResult)
            {
                evaluation.Comment = "Result correct.";
                evaluation.Result = UnitTestResult.Passed;
            }
            else
            {
                if (Function.IsApproxEqual(result, expectedResult, Epsilon.UnitMicro))
                {
                    evaluation.Comment = "Result approx correct.";
                    evaluation.Result = UnitTestResult.Passed;
                }
                else
                {
                    evaluation.Comment = "Result incorrect. ";
                    evaluation.Comment += String.Format("Expected: {0}. ", expectedResult);
                    evaluation.Comment += String.Format("Returned: {0}.", result);
                    evaluation.Result = UnitTestResult.Failed;
                }
            }
        }

        /// <summary>
        /// Each projection test sets support, direction, origin and the expected foot, then leaves
        /// grading to CheckProjection.
        /// </summary>
        [UnitTest(Description = "Point-Line-Projection. Line direction lies on x-axis, support is zero. Origin is on the line.", Tags = "math,projection")]
        private static void Projection001(UnitTestEvaluation evaluation)
        {
            Real3 support = new Real3(0, 0, 0);
            Real3 direction = new Real3(1, 0, 0);
            Real3 origin = new Real3(0, 0, 0);
            Real3 expectedResult = new Real3(0, 0, 0);

            CheckProjection(evaluation, new Line(support, direction), origin, expectedResult);
        }

        [UnitTest(Description = "Point-Line-Projection. Line direction lies on y-axis, support is zero. Origin is on the line.", Tags = "math,projection")]
        private static void Projection002(UnitTestEvaluation evaluation)
        {
            Real3 support = new Real3(0, 0, 0);
            Real3 direction = new Real3(0, 1, 0);
            Real3 origin = new Real3(0, 0, 0);
            Real3 expectedResult = new Real3(0, 0, 0);

            CheckProjection(evaluation, new Line(support, direction), origin, expectedResult);
        }

        [UnitTest(Description = "Point-Line-Projection. Line direction is oblique, support is zero. Origin is on the line.", Tags = "math,projection")]
        private static void Projection003(UnitTestEvaluation evaluation)
        {
            Real3 support = new Real3(0, 0, 0);
            // The direction is not normalised, but origin equals support, so the projection
            // parameter is 0 whatever the length.
            Real3 direction = new Real3(1, 1, 0);
            Real3 origin = new Real3(0, 0, 0);
            Real3 expectedResult = new Real3(0, 0, 0);

            CheckProjection(evaluation, new Line(support, direction), origin, expectedResult);
        }

        [UnitTest(Description = "Point-Line-Projection. Line direction lies on x-axis, support is not zero. Origin is zero.", Tags = "math,projection")]
        private static void Projection004(UnitTestEvaluation evaluation)
        {
            Real3 support = new Real3(1, 1, 1);
            Real3 direction = new Real3(1, 0, 0);
            Real3 origin = new Real3(0, 0, 0);
            // Traced: param = (1,0,0)·((0,0,0) - (1,1,1)) = -1, so the result is (1,1,1) - (1,0,0)
            // = (0,1,1).
            Real3 expectedResult = new Real3(0, 1, 1);

            CheckProjection(evaluation, new Line(support, direction), origin, expectedResult);
        }

        [UnitTest(Description = "Point-Line-Projection. Line direction is oblique, support is not zero. Origin is zero.", Tags = "math,projection")]
        private static void Projection005(UnitTestEvaluation evaluation)
        {
            Real3 support = new Real3(1, 1, 1);
            // Each component is close to 1/√3, so the direction is nearly unit length and the line
            // passes through the origin. The expected origin is reached only approximately, which
            // is why the UnitMicro tolerance branch exists.
            Real3 direction = new Real3(0.57735, 0.57735, 0.57735);
            Real3 origin = new Real3(0, 0, 0);
            Real3 expectedResult = new Real3(0, 0, 0);

            CheckProjection(evaluation, new Line(support, direction), origin, expectedResult);
        }

        /// <summary>
        /// Box cast for rays restricted to one of the six axis directions, so no division is
        /// needed. The ray can only hit if its origin lies inside the box's range on the two other
        /// axes, with boundaries included. t1 and t2 then become the distances to the near and far
        /// faces along the travel axis. epsilon is not read by this overload.
        /// </summary>
        public static Boolean RayCast(AlignedBox box, AlignedRay ray, double epsilon, out double distance)
        {
            double t1 = 0.0;
            double t2 = 0.0;
            Boolean hit = false;

            /* Case 1 */
            if (ray.Direction == Real3.Direction.NegativeX1)
            {
                // Inclusive bounds mean that a ray running exactly along a face or edge still
                // counts as passing through the box.
                if (box.Min.X2 <= ray.Origin.X2 && ray.Origin.X2 <= box.Max.X2
                &&  box.Min.X3 <= ray.Origin.X3 && ray.Origin.X3 <= box.Max.X3)
                {
                    // Travelling toward -X1, the Max face is met first. Example: origin X1 = 5 and
                    // a box from 1 to 3 give t1 = 2 and t2 = 4.
                    t1 = ray.Origin.X1 - box.Max.X1;
                    t2 = ray.Origin.X1 - box.Min.X1;
                    hit = true;
                }
            }

            /* Case 2 */
            if (ray.Direction == Real3.Direction.PositiveX1)
            {
                if (box.Min.X2 <= ray.Origin.X2 && ray.Origin.X2 <= box.Max.X2
                &&  box.Min.X3 <= ray.Origin.X3 && ray.Origin.X3 <= box.Max.X3)
                {
                    // Travelling toward +X1, the Min face comes first, so the differences swap
                    // sign compared with case 1.
                    t1 = box.Min.X1 - ray.Origin.X1;
                    t2 = box.Max.X1 - ray.Origin.X1;
                    hit = true;
                }
            }

            /* Case 3 */
            if (ray.Direction == Real3.Direction.NegativeX2)
            {
                if (box.Min.X1 <= ray.Origin.X1 && ray.Origin.X1 <= box.Max.X1
                &&  box.Min.X3 <= ray.Origin.X3 && ray.Origin.X3 <= box.Max.X3)
                {
                    t1 = ray.Origin.X2 - box.Max.X2;
                    t2 = ray.Origin.X2 - box.Min.X2;
                    hit = true;
                }
            }

            /* Case 4 */
            if (ray.Direction == Real3.Direction.PositiveX2)
            {
                if (box.Min.X1 <= ray.Origin.X1 && ray.Origin.X1 <= box.Max.X1
                &&  box.Min.X3 <= ray.Origin.X3 && ray.Origin.X3 <= box.Max.X3)
                {
                    t1 = box.Min.X2 - ray.Origin.X2;
                    t2 = box.Max.X2 - ray.Origin.X2;
                    hit = true;
                }
            }

            /* Case 5 */
            if (ray.Direction == Real3.Direction.NegativeX3)
            {
                if (box.Min.X1 <= ray.Origin.X1 && ray.Origin.X1 <= box.Max.X1
                &&  box.Min.X2 <= ray.Origin.X2 && ray.Origin.X2 <= box.Max.X2)
                {
                    t1 = ray.Origin.X3 - box.Max.X3;
                    t2 = ray.Origin.X3 - box.Min.X3;
                    hit = true;
                }
            }

            /* Case 6 */
            if (ray.Direction == Real3.Direction.PositiveX3)
            {
                if (box.Min.X1 <= ray.Origin.X1 && ray.Origin.X1 <= box.Max.X1
                &&  box.Min.X2 <= ray.Origin.X2 && ray.Origin.X2 <= box.Max.X2)
                {
                    t1 = box.Min.X3 - ray.Origin.X3;
                    t2 = box.Max.X3 - ray.Origin.X3;
                    hit = true;
                }
            }

            /* Miss */
            if (!hit)
            {
                // No case matched: either the origin lies outside the box's cross-section, or
                // Direction is none of the six listed values.
                distance = 0.0f;
                return false;
            }

            /* A hit has been detected. The intersections are t1 and t2 in parametric form. */
            if (t2 < 0)
            {
                // The far face lies behind the origin, so the whole box is behind the ray.
                distance = 0.0;
                return false;
            }
            else if (t1 < 0)
            {
                // Only the near face is behind the origin, so the origin lies inside the box span.
                // It is reported as a hit at distance 0.
                distance = 0.0;
                return true;
            }
            else
            {
                // The box lies fully ahead, so the distance to the near face is returned. In the
                // case 1 example this is 2.
                distance = t1;
                return true;
            }
        }

        /// <summary>
        /// General slab test. Each axis limits the ray parameter to the interval between its two
        /// box planes, and the ray hits when the running intersection of the three intervals is not
        /// empty. Because tmin starts at 0, parts of the box behind the origin are ignored, and an
        /// origin inside the box yields distance 0. epsilon is not read by this overload.
        /// </summary>
        public static Boolean RayCast(AlignedBox box, WorldRay ray, double epsilon, out double distance)
        {
            Real3 inverseDirection;
            Double tmin = 0.0;
            // tmax starts at the largest double, so the first axis always narrows it.
            Double tmax = Double.MaxValue;

            // Per-component reciprocal. Multiplying by it replaces three divisions per axis, and
            // its sign decides which plane is near.
            inverseDirection = Real3.One / ray.Direction;

            for (UInt64 i = 0; i < 3; i++)
            {
                Double tNEAR;
                Double tFAR;

                // With a negative direction component the ray meets the Max plane first, so near
                // and far are swapped to keep t1 <= t2 on each axis.
                if (inverseDirection[i] >= 0.0)
                {
                    tNEAR = box.Min[i];
                    tFAR = box.Max[i];
                }
                else
                {
                    tNEAR = box.Max[i];
                    tFAR = box.Min[i];
                }

                // Parameters at which the ray crosses this axis's near and far planes. Example:
                // box [0,1] on X3, origin X3 = -1 and direction X3 = 1 give t1 = 1 and t2 = 2.
                Double t1 = (tNEAR - ray.Origin[i]) * inverseDirection[i];
                Double t2 = (tFAR - ray.Origin[i]) * inverseDirection[i];

                // Keeping the largest entry parameter and the smallest exit parameter intersects
                // the three slab intervals. In the example, X3 alone leaves tmin = 1 and tmax = 2.
                tmin = (t1 > tmin) ? t1 : tmin;
                tmax = (t2 < tmax) ? t2 : tmax;
            }

            // distance is written even on a miss, so callers must check the return value before
            // using it.
            distance = tmin;

            // An empty intersection means the ray leaves one slab before it enters another, which
            // is a miss.
            return tmin <= tmax;
        }

        public static Boolean RayCast(Triangle triangle, AlignedRay ray, double epsilon, out double distance, out Boolean backface)
        {
            // Turns the axis enumeration into a vector so that the general triangle test below
            // handles both ray kinds.
            WorldRay worldRay = new WorldRay(ray.Origin, Real3.FromDirection(ray.Direction));

            return RayCast(triangle, worldRay, epsilon, out distance, out backface);
        }

        /// <summary>
        /// Solves origin + t·Direction = V1 + u·edge1 + v·edge2 with scalar triple products. u and
        /// v are barycentric weights of V2 and V3, and t is returned as distance in units of
        /// Direction's length. backface reports the sign of the determinant, which depends on
        /// vertex winding relative to the ray.
        /// </summary>
        public static Boolean RayCast(Triangle triangle, WorldRay ray, double epsilon, out double distance, out Boolean backface)
        {
            Real3 edge1, edge2;
            Real3 pvec;
            Double det;
            Double inv_det;

            edge1 = triangle.V2 - triangle.V1;
            edge2 = triangle.V3 - triangle.V1;
            // pvec = D × edge2 is reused for both the determinant and the u coordinate.
            pvec = Function.ProductCross(ray.Direction, edge2);
            // det = edge1·(D × edge2) is the triple product; it is zero when the ray runs parallel
            // to the triangle's plane or when the triangle is degenerate.
            det = Function.ProductDot(edge1, pvec);

            // The parallel test uses normalised vectors, so epsilon bounds an angle cosine rather
            // than a size-dependent value. This lets micro-sized triangles such as RayCast010
            // still register hits, while coplanar rays and collinear vertices are rejected.
            if (Function.IsApproxZero(Function.ProductDot(edge1.Normalized, pvec.Normalized), epsilon))
            {
                distance = 0.0;
                backface = false;

                return false;
            }

            // Inverting once turns the three later divisions by det into multiplications.
            inv_det = 1.0f / det;

            Real3 tvec = ray.Origin - triangle.V1;
            // u is the weight of V2. Values outside [0, 1] put the hit outside the triangle, so
            // the method exits before doing more cross products.
            Double u = Function.ProductDot(tvec, pvec) * inv_det;

            // The comparisons are inclusive of 0 and 1, so hits on edges and vertices are
            // accepted.
            if (u < 0.0f || u > 1.0f)
            {
                distance = 0.0;
                backface = false;

                return false;
            }

            // qvec = tvec × edge1 feeds both v and the distance.
            Real3 qvec = Function.ProductCross(tvec, edge1);
            Double v = Function.ProductDot(ray.Direction, qvec) * inv_det;

            // v must be non-negative and u + v at most 1. Together with the u check, this confines
            // the point to the triangle, edges included.
            if (v < 0.0f || u + v > 1.0f)
            {
                distance = 0.0;
                backface = false;

                return false;
            }

            // Traced for RayCast003: edge1 = (2,0,0), edge2 = (1,1,0), pvec = (-1,1,0), det = -2,
            // tvec = (1,0.5,-1), u = 0.25, qvec = (0,-2,-1), v = 0.5, and distance = (-2)·(-0.5) =
            // 1, giving the hit (0,0.5,0).
            distance = Function.ProductDot(edge2, qvec) * inv_det;
            // For RayCast003 det is -2, so backface is false. Reversing the ray (RayCast008) makes
            // det = 2, so backface is true.
            backface = det > 0.0f;

            return true;
        }

        /// <summary>
        /// Treats the ray as an infinite line, so crossings behind the origin also count. distance
        /// here is the gap between the two lines at closest approach, not a distance travelled
        /// along the ray.
        /// </summary>
        public static Boolean RayCast(Line line, WorldRay ray, double epsilon, out double distance)
        {
            Segment segment;
            Boolean result;

            result = Intersection(line, ray.ToLine(), epsilon, out segment);

            // segment is always assigned by Intersection, so its length is meaningful whether or
            // not the lines met.
            distance = segment.Length;

            return result;
        }

        public static Boolean RayCast(Segment segment, WorldRay ray, double epsilon, out double distance)
        {
            distance = 0.0f;
            return false;
        }

        /// <summary>
        /// Grades a triangle cast. The hit point is rebuilt from the returned distance, and the
        /// result flag, hit point and backface flag are checked in turn. Any mismatch downgrades
        /// Result to Failed, and all notes are appended to Comment.
        /// </summary>
        private static void CheckRayCast(UnitTestEvaluation evaluation, Triangle triangle, WorldRay ray, Double epsilon,
                                         Real3 expectedHit, Boolean expectedBackface, Boolean expectedResult)
        {
            Double t;
            Real3 actualHit;
            Boolean actualBackface;
            Boolean actualResult;

            actualResult = RayCast(triangle, ray, epsilon, out t, out actualBackface);
            // When the cast fails, t is 0, so actualHit equals the ray origin. It is only compared
            // when a hit is expected.
            actualHit = ray.Origin + t * ray.Direction;

            // Starts as Passed; each later check can only lower it, so one failed check is enough
            // to fail the test.
            evaluation.Result = UnitTestResult.Passed;

            if (actualResult == expectedResult)
            {
                evaluation.Comment += "Result correct. ";
            }
            else
            {
                evaluation.Comment += "Result incorrect. ";
                evaluation.Result = UnitTestResult.Failed;
            }

            // For expected misses the hit point and orientation are meaningless, so only the
            // result flag is graded.
            if (expectedResult)
            {
                if (actualHit == expectedHit)
                {
                    evaluation.Comment += "Hit correct. ";
                }
                else if (Function.IsApproxEqual(actualHit, expectedHit, Epsilon.UnitMicro))
                {
                    evaluation.Comment += "Hit approx correct. ";
                }
                else
                {
                    evaluation.Comment += "Hit incorrect. ";
                    evaluation.Result = UnitTestResult.Failed;
                }

                if (actualBackface == expectedBackface)
                {
                    evaluation.Comment += "Orientation correct.";
                }
                else
                {
                    evaluation.Comment += "Orientation incorrect.";
                    evaluation.Result = UnitTestResult.Failed;
                }
            }
        }

        /// <summary>
        /// Box counterpart of the triangle grader, without an orientation check. It notes "Miss."
        /// when no hit is expected.
        /// </summary>
        private static void CheckRayCast(UnitTestEvaluation evaluation, AlignedBox box, WorldRay ray, Double epsilon,
                                         Real3 expectedHit, Boolean expectedResult)
        {
            Double t;
            Real3 actualHit;
            Boolean actualResult;

            // Overload resolution picks the WorldRay slab test, so every box test below exercises
            // that overload only.
            actualResult = RayCast(box, ray, epsilon, out t);
            actualHit = ray.Origin + t * ray.Direction;

            evaluation.Result = UnitTestResult.Passed;

            if (actualResult == expectedResult)
            {
                evaluation.Comment += "Result correct. ";
            }
            else
            {
                evaluation.Comment += "Result incorrect. ";
                evaluation.Result = UnitTestResult.Failed;
            }

            if (expectedResult)
            {
                if (actualHit == expectedHit)
                {
                    evaluation.Comment += "Hit correct.";
                }
                else if (Function.IsApproxEqual(actualHit, expectedHit, Epsilon.UnitMicro))
                {
                    evaluation.Comment += "Hit approx correct.";
                }
                else
                {
                    evaluation.Comment += "Hit incorrect.";
                    evaluation.Result = UnitTestResult.Failed;
                }
            }
            else
            {
                evaluation.Comment += "Miss.";
            }
        }

        /// <summary>
        /// The ray is aimed straight up the Z axis at vertex V1. With u = 0 and v = 0, the
        /// inclusive bounds accept the hit.
        /// </summary>
        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray targeting vertex.", Tags = "math,intersection,triangle")]
        private static void RayCast001(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3( 1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(-1, 0, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(-1, 0, 0), false, true);
        }

        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray targeting edge.", Tags = "math,intersection,triangle")]
        private static void RayCast002(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3( 1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, 0, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, true);
        }

        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray targeting centroid.", Tags = "math,intersection,triangle")]
        private static void RayCast003(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3( 1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, 0.5, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0.5, 0), false, true);
        }

        /// <summary>
        /// The ray lies in the triangle's own plane. D × edge2 is perpendicular to edge1, so the
        /// normalised dot product is 0 and the parallel test rejects the ray.
        /// </summary>
        [UnitTest(Description = "Hit test with triangle in XY-plane and coplanar ray.", Tags = "math,intersection,triangle,coplanar")]
        private static void RayCast004(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3( 1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, -1, 0), new Real3(0, 1, 0));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, false);
        }

        [UnitTest(Description = "Hit test with triangle in XZ-plane and coplanar ray.", Tags = "math,intersection,triangle,coplanar")]
        private static void RayCast005(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3( 1, 0, 0), new Real3(0, 0, 1));
            WorldRay ray = new WorldRay(new Real3(1, 0, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, false);
        }

        [UnitTest(Description = "Hit test with triangle in YZ-plane and coplanar ray.", Tags = "math,intersection,triangle,coplanar")]
        private static void RayCast006(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(0, -1, 0), new Real3(0,  1, 0), new Real3(0, 0, 1));
            WorldRay ray = new WorldRay(new Real3(0, -1, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, false);
        }

        /// <summary>
        /// The origin is already on the triangle, so the expected distance is 0 and the hit is the
        /// origin itself.
        /// </summary>
        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray with origin at vertex location.", Tags = "math,intersection,triangle")]
        private static void RayCast007(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3(1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, 0.5, 0), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0.5, 0), false, true);
        }

        /// <summary>
        /// Traced: pvec = (1,-1,0) and det = 2, then u = 0, v = 1 and distance = 0. The hit at the
        /// origin is accepted on the vertex, and the positive det sets backface.
        /// </summary>
        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray originating at vertex location but ray direction points away from triangle.", Tags = "math,intersection,triangle")]
        private static void RayCast008(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3(1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, 1, 0), new Real3(0, 0, -1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 1, 0), true, true);
        }

        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray originating onedge.", Tags = "math,intersection,triangle")]
        private static void RayCast009(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3(1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, 0, 0), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, true);
        }

        /// <summary>
        /// The vertices are only 1e-6 apart, yet the normalised parallel test still accepts the
        /// triangle and the ray through its interior hits it.
        /// </summary>
        [UnitTest(Description = "Hit test with triangle in XY-plane where all vertices are approximately in the same position regarding an epsilon of UnitMicro.", Tags = "math,intersection,triangle")]
        private static void RayCast010(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(0, 0, 0), new Real3(0.000001, 0, 0), new Real3(0, 0.000001, 0));
            WorldRay ray = new WorldRay(new Real3(2.5e-7, 2.5e-7, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(2.5e-7, 2.5e-7, 0), false, true);
        }

        [UnitTest(Description = "Hit test with triangle in XY-plane and orthogonal ray originating at centroid position.", Tags = "math,intersection,triangle")]
        private static void RayCast011(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3(1, 0, 0), new Real3(0, 1, 0));
            WorldRay ray = new WorldRay(new Real3(0, 0.5, 0), new Real3(0, 0, 1));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0.5, 0), false, true);
        }

        [UnitTest(Description = "Hit test with triangle and ray targeting vertex.", Tags = "math,intersection,triangle")]
        private static void RayCast012(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, -1, 0), new Real3(1, 1, 0), new Real3(0, 0, 1));
            WorldRay ray = new WorldRay(new Real3(-1, 1, 0.5), new Real3(0.666666666666667, -0.666666666666667, 0.333333333333333));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 1), false, true);
        }

        [UnitTest(Description = "Hit test with triangle and ray targeting edge.", Tags = "math,intersection,triangle")]
        private static void RayCast013(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, -1, -1), new Real3(1, 1, -1), new Real3(0, 0.5, 1));
            WorldRay ray = new WorldRay(new Real3(-1, 1, 0.5), new Real3(0.229415733870562, -0.688247201611685, -0.688247201611685));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(-0.5, -0.5, -1), false, true);
        }

        [UnitTest(Description = "Hit test with triangle and ray targeting centroid.", Tags = "math,intersection,triangle")]
        private static void RayCast014(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, -1, -1), new Real3(1, 1, -1), new Real3(0, 0.5, 1));
            WorldRay ray = new WorldRay(new Real3(-1, 1, 0.5), new Real3(-0.646996639220631, 0.539163866017192, 0.539163866017192));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0.166666666666667, -0.333333333333333), true, true);
        }

        [UnitTest(Description = "Hit test with triangle and coplanar ray.", Tags = "math,intersection,triangle")]
        private static void RayCast015(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, -1, -1), new Real3(1, 1, -1), new Real3(0, 0.5, 1));
            WorldRay ray = new WorldRay(new Real3(-1.18376345875783, -0.81980288229819, 0.455842305838552), new Real3(0.683763458757828, 0.56980288229819, -0.455842305838552));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, false);
        }

        [UnitTest(Description = "Hit test with triangle where all points are approximately in the same position regarding an epsilon of UnitMicro and ray targeting centroid.", Tags = "math,intersection,triangle")]
        private static void RayCast016(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-0.000001, -0.000001, -0.000001), new Real3(0.000001, 0.000001, -0.000001), new Real3(0, 0.0000005, 0.000001));
            WorldRay ray = new WorldRay(new Real3(-1, -2, -3), new Real3(0.26726125463915, 0.534522553821842, 0.801783674830365));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0.000000166666666666667, -0.000000333333333333333), true, true);
        }

        [UnitTest(Description = "Hit test with triangle where all points are approximately in the same position regarding an epsilon of UnitMilli and ray targeting centroid.", Tags = "math,intersection,triangle")]
        private static void RayCast017(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-0.000707106781186548, 0.000707106781186548, 0), new Real3(0.000707106781186548, -0.000707106781186548, 0), new Real3(0.000408248290463863, 0.000408248290463863, -0.000816496580927726));
            WorldRay ray = new WorldRay(new Real3(-1, -2, -3), new Real3(0.267305405397597, 0.534574440086359, 0.801734362648616));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0.000136082763487954, 0.000136082763487954, -0.000272165526975909), false, true);
        }

        /// <summary>
        /// Collinear vertices make edge1 and edge2 parallel, so pvec is perpendicular to edge1 and
        /// the parallel test rejects the triangle.
        /// </summary>
        [UnitTest(Description = "Hit test with degenerate triangle where all points are colinear and ray targeting vertex.", Tags = "math,intersection,triangle")]
        private static void RayCast018(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-1, 0, 0), new Real3(1, 0, 0), new Real3(0, 0, 0));
            WorldRay ray = new WorldRay(new Real3(-1, -1, -1), new Real3(0, 0.707106781186547, 0.707106781186547));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(-1, 0, 0), false, false);
        }

        [UnitTest(Description = "Hit test with degenerate triangle where all points are colinear and ray targeting edge.", Tags = "math,intersection,triangle")]
        private static void RayCast019(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-0.707106781186548, 0.707106781186548, 0), new Real3(0.707106781186548, -0.707106781186548, 0), new Real3(0, 0, 0));
            WorldRay ray = new WorldRay(new Real3(-1, -2, -3), new Real3(0.167150956008182, 0.608555592263068, 0.77570654827125));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false, false);
        }

        [UnitTest(Description = "Hit test with degenerate triangle where all points are almost colinear and ray targeting centroid.", Tags = "math,intersection,triangle")]
        private static void RayCast020(UnitTestEvaluation evaluation)
        {
            Triangle triangle = new Triangle(new Real3(-0.707106781186548, 0.707106781186548, 0), new Real3(0.707106781186548, -0.707106781186548, 0), new Real3(0.000408248290463863, 0.000408248290463863, -0.000816496580927726));
            WorldRay ray = new WorldRay(new Real3(-1, -2, -3), new Real3(0.267305405397597, 0.534574440086359, 0.801734362648616));

            CheckRayCast(evaluation, triangle, ray, Epsilon.UnitMicro, new Real3(0.000136082763487954, 0.000136082763487954, -0.000272165526975909), false, true);
        }

        /// <summary>
        /// Box tests use the unit cube from FromLimits with (0,0,0) and (1,1,1) as its limits.
        /// </summary>
        [UnitTest(Description = "Hit test with aligned box and orthogonal ray targeting corner.", Tags = "math,intersection,box")]
        private static void RayCast022(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(0, 0, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box and orthogonal ray targeting edge.", Tags = "math,intersection,box")]
        private static void RayCast023(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(0.5, 1, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.5, 1, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box and orthogonal ray targeting center of back face.", Tags = "math,intersection,box")]
        private static void RayCast024(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(0.5, 0.5, -1), new Real3(0, 0, 1));

            // Traced on X3: t1 = 1 and t2 = 2, so distance = 1 and the hit is (0.5,0.5,0).
            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.5, 0.5, 0), true);
        }

        /// <summary>
        /// The origin lies outside the X1 slab and the ray never moves in X1, so no hit is
        /// expected.
        /// </summary>
        [UnitTest(Description = "Hit test with aligned box and orthogonal ray that deliberately misses.", Tags = "math,intersection,box")]
        private static void RayCast025(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(-1, 0, -1), new Real3(0, 0, 1));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0, 0, 0), false);
        }

        [UnitTest(Description = "Hit test with aligned box and orthogonal ray originating at vertex location.", Tags = "math,intersection,box")]
        private static void RayCast026(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(1, 1, 0), new Real3(0, 0, 1));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(1, 1, 0), true);
        }

        /// <summary>
        /// On X3 the direction is negative, so near = 1 and far = 0, giving t1 = -1 and t2 = 0.
        /// tmin stays 0 and equals tmax, so the ray touches the box at its origin.
        /// </summary>
        [UnitTest(Description = "Hit test with aligned box and orthogonal ray originating at vertex location but ray direction points away from box.", Tags = "math,intersection,box")]
        private static void RayCast027(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(1, 1, 0), new Real3(0, 0, -1));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(1, 1, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box and ray targeting corner.", Tags = "math,intersection,box")]
        private static void RayCast028(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(-1, -2, -3), new Real3(0.229415733870562, 0.688247201611685, 0.688247201611685));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0, 1, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box and ray targeting edge.", Tags = "math,intersection,box")]
        private static void RayCast029(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(-1, -1, -1), new Real3(0.742781352708207, 0.557086014531156, 0.371390676354104));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(1, 0.5, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box and ray targeting center of back face.", Tags = "math,intersection,box")]
        private static void RayCast030(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(-1, -2, -3), new Real3(0.358568582800318, 0.597614304667197, 0.717137165600636));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.5, 0.5, 0), true);
        }

        /// <summary>
        /// The origin lies inside the box, so tmin keeps its starting 0 and the reported hit is the
        /// origin itself.
        /// </summary>
        [UnitTest(Description = "Hit test with aligned box and ray originating in box center.", Tags = "math,intersection,box")]
        private static void RayCast031(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(0.5, 0.5, 0.5), new Real3(0, 0, 1));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.5, 0.5, 0.5), true);
        }

        [UnitTest(Description = "Hit test with aligned box and ray originating on edge.", Tags = "math,intersection,box")]
        private static void RayCast032(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(0.5, 0, 0), new Real3(-0.447213595499958, 0, 0.894427190999916));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.5, 0, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box and ray originating on edge but ray direction points away from box.", Tags = "math,intersection,box")]
        private static void RayCast033(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(1, 1, 1));
            WorldRay ray = new WorldRay(new Real3(0.5, 0, 0), new Real3(-0.447213595499958, 0, -0.894427190999916));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.5, 0, 0), true);
        }

        [UnitTest(Description = "Hit test with aligned box. The box has a size of UnitMicro.", Tags = "math,intersection,box")]
        private static void RayCast034(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(0.000001, 0.000001, 0.000001));
            WorldRay ray = new WorldRay(new Real3(0, 1, -1), new Real3(0.000000353553390593207, -0.707106427633024, 0.707107134739805));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0.0000005, 0.0000005, 0.0000005), true);
        }

        /// <summary>
        /// The box has zero width on X1 and X2, so the test checks that a flat box can still be
        /// hit.
        /// </summary>
        [UnitTest(Description = "Hit test with aligned box. The box has a zero volume and lies flat in the XZ-plane.", Tags = "math,intersection,box")]
        private static void RayCast035(UnitTestEvaluation evaluation)
        {
            AlignedBox box = AlignedBox.FromLimits(new Real3(0, 0, 0), new Real3(0, 0, 1));
            WorldRay ray = new WorldRay(new Real3(0, 1, -1), new Real3(0, -0.554700196225229, 0.832050294337844));

            CheckRayCast(evaluation, box, ray, Epsilon.UnitMicro, new Real3(0, 0, 0.5), true);
        }

        /// <summary>
        /// Returns the sum of a given bunch of summands using Neumaier summation.
        /// </summary>
        /// <param name="summands">Summands.</param>
        /// <returns>Sum.</returns>
        public static Double Sum(Double[] summands)
        {
            // sum holds the plain running total; correction collects the low-order bits that each
            // addition to it rounded away.
            Double sum = 0;
            Double correction = 0;

            // An empty array skips the loop and returns 0 + 0.
            for (Int32 i = 0; i < summands.Length; i++)
            {
                // t is the rounded sum. Its error is recovered below before sum is overwritten.
                Double t = sum + summands[i];

                // The operand with the larger magnitude dominates t, so the smaller one lost low
                // bits. Subtracting t from the larger and adding back the smaller recovers those
                // bits exactly.
                if (Function.Abs(sum) >= Function.Abs(summands[i]))
                {
                    correction += (sum - t) + summands[i];
                }
                else
                {
                    // The mirror case, where the summand is larger than the running total.
                    correction += (summands[i] - t) + sum;
                }

                sum = t;
            }

            // Adding the correction once at the end keeps it from being swallowed again. Example:
            // {1e16, 1, -1e16} gives t = 1e16 with correction 1, then t = 0 with correction
            // unchanged, so the result is 1 where plain summation gives 0.
            return sum + correction;
        }

        [UnitTest(Description = "Sum of small positive numbers with no precision loss expected.", Tags = "math,arithmetic,sum,neumaier")]
        private static void Sum001(UnitTestEvaluation evaluation)
        {
            Double[] d = { 1.0, 2.0, 3.0, 4.0 };
            Double x = 10.0;
            Double epsilon = 1e-6;
            Double y = Sum(d);
            // All Sum tests accept an absolute difference of at most 1e-6 from the expected value.
            evaluation.Result = Function.Abs(y - x) <= epsilon ? UnitTestResult.Passed : UnitTestResult.Failed;
            evaluation.Comment = String.Format("Expected sum: {0}, Got: {1}, Difference: {2}", x, y, Function.Abs(y - x));
        }

        [UnitTest(Description = "Sum of a large number with small numbers to test precision compensation.", Tags = "math,arithmetic,sum,neumaier,precision")]
        private static void Sum002(UnitTestEvaluation evaluation)
        {
            // Every partial sum here is exact in double precision, so correction stays 0. The test
            // checks that compensation does not disturb an exact result.
            Double[] d = { 1.0e9, 1.0, 2.0, 3.0 };
            Double x = 1.0e9 + 6.0;
            Double epsilon = 1e-6;
            Double y = Sum(d);
            evaluation.Result = Function.Abs(y - x) <= epsilon ? UnitTestResult.Passed : UnitTestResult.Failed;
            evaluation.Comment = String.Format("Expected sum: {0}, Got: {1}, Difference: {2}", x, y, Function.Abs(y - x));
        }

        [UnitTest(Description = "Sum of numbers with alternating signs to test cancellation.", Tags = "math,arithmetic,sum,neumaier,cancellation")]
        private static void Sum003(UnitTestEvaluation evaluation)
        {
            // The first two terms cancel exactly to 0, and the rest are binary fractions, so the
            // expected 0.75 is exact.
            Double[] d = { 1.0e6, -1.0e6, 1.0, -0.5, 0.25 };
            Double x = 0.75;
            Double epsilon = 1e-6;
            Double y = Sum(d);
            evaluation.Result = Function.Abs(y - x) <= epsilon ? UnitTestResult.Passed : UnitTestResult.Failed;
            evaluation.Comment = String.Format("Expected sum: {0}, Got: {1}, Difference: {2}", x, y, Function.Abs(y - x));
        }

        [UnitTest(Description = "Sum of an empty array should return zero.", Tags = "math,arithmetic,sum,neumaier,edgecase")]
        private static void Sum004(UnitTestEvaluation evaluation)
        {
            // Covers the empty-array path, where the loop body never runs.
            Double[] d = { };
            Double x = 0.0;
            Double epsilon = 1e-6;
            Double y = Sum(d);
            evaluation.Result = Function.Abs(y - x) <= epsilon ? UnitTestResult.Passed : UnitTestResult.Failed;
            evaluation.Comment = String.Format("Expected sum: {0}, Got: {1}, Difference: {2}", x, y, Function.Abs(y - x));
        }

        [UnitTest(Description = "Sum of a single element array.", Tags = "math,arithmetic,sum,neumaier,edgecase")]
        private static void Sum005(UnitTestEvaluation evaluation)
        {
            Double[] d = { 42.0 };
            Double x = 42.0;
            Double epsilon = 1e-6;
            Double y = Sum(d);
            evaluation.Result = Function.Abs(y - x) <= epsilon ? UnitTestResult.Passed : UnitTestResult.Failed;
            evaluation.Comment = String.Format("Expected sum: {0}, Got: {1}, Difference: {2}", x, y, Function.Abs(y - x));
        }

        [UnitTest(Description = "Sum of very small numbers to test precision.", Tags = "math,arithmetic,sum,neumaier,precision")]
        private static void Sum006(UnitTestEvaluation evaluation)
        {
            // The 1e-6 absolute tolerance is far larger than these values, so this test would also
            // pass for results well away from 1e-9.
            Double[] d = { 1e-10, 2e-10, 3e-10, 4e-10 };
            Double x = 1e-9;
            Double epsilon = 1e-6;
            Double y = Sum(d);
            evaluation.Result = Function.Abs(y - x) <= epsilon ? UnitTestResult.Passed : UnitTestResult.Failed;
            evaluation.Comment = String.Format("Expected sum: {0}, Got: {1}, Difference: {2}", x, y, Function.Abs(y - x));
        }
    }
}
