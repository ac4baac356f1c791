using System.Collections.Generic;

using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    /// <summary>
    /// Fills render meshes with simple shapes for gizmos and sculpting stencils. Angles are in
    /// degrees, solids are centred on the origin (or the given centre) with counter-clockwise
    /// triangles facing outward, and each call replaces the mesh data.
    /// </summary>
    public static class MeshBuilder
    {
        #region Lines

        public static void CreateLineSegment(IRenderMesh mesh, Real3 head, Real3 tail)
        {
            var sheet = new Sheet();
            sheet.Edge(sheet.Add(head), sheet.Add(tail));
            sheet.Commit(mesh);
        }

        /// <summary>
        /// A line through the support, drawn as a segment reaching far out in both directions.
        /// </summary>
        public static void CreateLine(IRenderMesh mesh, Real3 support, Real3 direction)
        {
            var reach = Function.Normalization(direction) * 100000.0;
            CreateLineSegment(mesh, support - reach, support + reach);
        }

        public static void CreateCircle(IRenderMesh mesh, Real3 center, double radius, ulong segments)
        {
            var points = new List<Real3>();
            for (ulong i = 0; i < segments; i++)
            {
                double angle = Constant.TwoPi * i / segments;
                points.Add(center + new Real3(Function.Cos(angle), Function.Sin(angle), 0.0) * radius);
            }
            Outline(mesh, points);
        }

        /// <summary>
        /// An axis-aligned square in the X1-X2 plane; size is half its side.
        /// </summary>
        public static void CreateSquare(IRenderMesh mesh, Real3 center, double size)
        {
            Outline(mesh, new List<Real3> { center + new Real3(-size, -size, 0.0), center + new Real3(size, -size, 0.0), center + new Real3(size, size, 0.0), center + new Real3(-size, size, 0.0) });
        }

        /// <summary>
        /// A square standing on a corner in the X1-X2 plane; size is the distance to each corner.
        /// </summary>
        public static void CreateDiamond(IRenderMesh mesh, Real3 center, double size)
        {
            Outline(mesh, new List<Real3> { center + new Real3(size, 0.0, 0.0), center + new Real3(0.0, size, 0.0), center + new Real3(-size, 0.0, 0.0), center + new Real3(0.0, -size, 0.0) });
        }

        /// <summary>
        /// Axis strokes from the gap out to the size on both sides of the origin; spatial adds the
        /// X3 axis.
        /// </summary>
        public static void CreateCrosshair(IRenderMesh mesh, double gap, double size, bool spatial)
        {
            var sheet = new Sheet();
            var axes = spatial ? new[] { Real3.PositiveX1, Real3.PositiveX2, Real3.PositiveX3 } : new[] { Real3.PositiveX1, Real3.PositiveX2 };
            foreach (var axis in axes)
            {
                sheet.Edge(sheet.Add(axis * gap), sheet.Add(axis * size));
                sheet.Edge(sheet.Add(axis * -gap), sheet.Add(axis * -size));
            }
            sheet.Commit(mesh);
        }

        #endregion

        #region Flat solids

        /// <summary>
        /// A square through the support, facing along the normal; size is half its side.
        /// </summary>
        public static void CreatePlane(IRenderMesh mesh, Real3 support, Real3 normal, double size = 1000.0)
        {
            Frame(normal, Real3.PositiveX3, out Real3 u, out Real3 v, out Real3 n);
            var sheet = new Sheet();
            sheet.Quad(support + (-u - v) * size, support + (u - v) * size, support + (u + v) * size, support + (v - u) * size);
            sheet.Commit(mesh);
        }

        public static void CreateBox(IRenderMesh mesh, AlignedBox box)
        {
            Real3 a = box.Min, b = box.Max;
            Real3 C(bool x, bool y, bool z) => new Real3(x ? b.X1 : a.X1, y ? b.X2 : a.X2, z ? b.X3 : a.X3);

            var sheet = new Sheet();
            sheet.Quad(C(false, false, false), C(false, false, true), C(false, true, true), C(false, true, false));
            sheet.Quad(C(true, false, false), C(true, true, false), C(true, true, true), C(true, false, true));
            sheet.Quad(C(false, false, false), C(true, false, false), C(true, false, true), C(false, false, true));
            sheet.Quad(C(false, true, false), C(false, true, true), C(true, true, true), C(true, true, false));
            sheet.Quad(C(false, false, false), C(false, true, false), C(true, true, false), C(true, false, false));
            sheet.Quad(C(false, false, true), C(true, false, true), C(true, true, true), C(false, true, true));
            sheet.Commit(mesh);
        }

        /// <summary>
        /// A square pyramid frustum from the base width at -height/2 to the top width at
        /// +height/2; a top width of zero gives a pointed pyramid.
        /// </summary>
        public static void CreatePyramidFrustum(IRenderMesh mesh, double widthBase, double widthTop, double height)
        {
            var corners = new[] { new Real3(-1, -1, 0), new Real3(1, -1, 0), new Real3(1, 1, 0), new Real3(-1, 1, 0) };
            var low = new Real3[4];
            var high = new Real3[4];
            for (int k = 0; k < 4; k++)
            {
                low[k] = corners[k] * (widthBase / 2.0) - Real3.PositiveX3 * (height / 2.0);
                high[k] = corners[k] * (widthTop / 2.0) + Real3.PositiveX3 * (height / 2.0);
            }

            var sheet = new Sheet();
            for (int k = 0; k < 4; k++)
                sheet.Quad(low[k], low[(k + 1) % 4], high[(k + 1) % 4], high[k]);
            sheet.Quad(low[3], low[2], low[1], low[0]);
            if (widthTop > 0.0)
                sheet.Quad(high[0], high[1], high[2], high[3]);
            sheet.Commit(mesh);
        }

        #endregion

        #region Solids of revolution

        public static void CreateSphere(IRenderMesh mesh, double radius, ulong stacks, ulong slices)
        {
            var sheet = new Sheet();
            sheet.Lathe(Real3.Zero, Real3.PositiveX3, Real3.PositiveX1, Arc(radius, 0.0, Constant.Pi, stacks), 0.0, 360.0, slices);
            sheet.Commit(mesh);
        }

        public static void CreateSphereGizmo(IRenderMesh mesh, Real3 up, Real3 center, double radius, ulong segments)
        {
            var sheet = new Sheet();
            sheet.Lathe(center, up, Real3.PositiveX1, Arc(radius, 0.0, Constant.Pi, segments / 2), 0.0, 360.0, segments);
            sheet.Commit(mesh);
        }

        /// <summary>
        /// A capsule around the segment from head to tail: a cylinder with a half sphere on each
        /// end.
        /// </summary>
        public static void CreateCapsuleGizmo(IRenderMesh mesh, Real3 up, Real3 head, Real3 tail, double radius, ulong segments)
        {
            double length = (tail - head).Magnitude;
            var profile = Arc(radius, 0.0, Constant.PiOverTwo, segments / 4);
            foreach (var point in Arc(radius, Constant.PiOverTwo, Constant.Pi, segments / 4))
                profile.Add(new Real2(point.X1, point.X2 + length));

            var sheet = new Sheet();
            sheet.Lathe(head, tail - head, up, profile, 0.0, 360.0, segments);
            sheet.Commit(mesh);
        }

        /// <summary>
        /// A sphere cut to the wedge between the two angles around the axis (the whole turn when
        /// they are equal) and with the given heights cut off its bottom and top; closed fills the
        /// cut faces.
        /// </summary>
        public static void CreateSphereWedgeCapped(IRenderMesh mesh, Real3 axis, Real3 center, double radius, double wedgeStart, double wedgeEnd, double capBottom, double capTop, ulong stacks, ulong slices, bool closed)
        {
            double low = Function.Arccos(Function.Clamp(1.0 - capBottom / radius, -1.0, 1.0));
            double high = Function.Arccos(Function.Clamp(capTop / radius - 1.0, -1.0, 1.0));
            bool full = wedgeStart == wedgeEnd;
            if (full)
                wedgeEnd = wedgeStart + 360.0;
            else if (wedgeEnd < wedgeStart)
                wedgeStart -= 360.0;

            var arc = Arc(radius, low, high, stacks);
            var first = arc[0];
            var last = arc[arc.Count - 1];

            var sheet = new Sheet();
            sheet.Lathe(center, axis, Real3.PositiveX1, arc, wedgeStart, wedgeEnd, slices);
            if (closed)
            {
                if (first.X1 > 0.0)
                    sheet.Lathe(center, axis, Real3.PositiveX1, new List<Real2> { new Real2(0.0, first.X2), first }, wedgeStart, wedgeEnd, slices);
                if (last.X1 > 0.0)
                    sheet.Lathe(center, axis, Real3.PositiveX1, new List<Real2> { last, new Real2(0.0, last.X2) }, wedgeStart, wedgeEnd, slices);
                if (!full)
                {
                    arc.Insert(0, new Real2(0.0, first.X2));
                    arc.Add(new Real2(0.0, last.X2));
                    sheet.Section(center, axis, Real3.PositiveX1, arc, wedgeStart, wedgeEnd);
                }
            }
            sheet.Commit(mesh);
        }

        public static void CreateCylinder(IRenderMesh mesh, double radius, double height, ulong segments)
        {
            CreateConeFrustum(mesh, radius, radius, height, segments);
        }

        /// <summary>
        /// A cone frustum from the base radius at -height/2 to the top radius at +height/2.
        /// </summary>
        public static void CreateConeFrustum(IRenderMesh mesh, double radiusBase, double radiusTop, double height, ulong segments)
        {
            Frustum(mesh, radiusBase, radiusTop, height, 0.0, 360.0, segments, false);
        }

        public static void CreateConeFrustumSector(IRenderMesh mesh, double radiusBase, double radiusTop, double height, double angleStart, double angleEnd, ulong segments)
        {
            if (angleEnd < angleStart)
                angleStart -= 360.0;

            Frustum(mesh, radiusBase, radiusTop, height, angleStart, angleEnd, segments, true);
        }

        /// <summary>
        /// A ring around the axis with the given radius to the tube centre and tube radius
        /// (thickness).
        /// </summary>
        public static void CreateTorus(IRenderMesh mesh, Real3 axis, double radius, double thickness, ulong majorSegments, ulong minorSegments)
        {
            var sheet = new Sheet();
            sheet.Lathe(Real3.Zero, axis, Real3.PositiveX1, Tube(radius, thickness, minorSegments), 0.0, 360.0, majorSegments);
            sheet.Commit(mesh);
        }

        public static void CreateTorusSector(IRenderMesh mesh, Real3 axis, double radius, double thickness, double angleStart, double angleEnd, ulong majorSegments, ulong minorSegments)
        {
            if (angleEnd < angleStart)
                angleStart -= 360.0;

            var tube = Tube(radius, thickness, minorSegments);
            var sheet = new Sheet();
            sheet.Lathe(Real3.Zero, axis, Real3.PositiveX1, tube, angleStart, angleEnd, majorSegments);
            sheet.Section(Real3.Zero, axis, Real3.PositiveX1, tube, angleStart, angleEnd);
            sheet.Commit(mesh);
        }

        #endregion

        #region Internal

        private static void Frustum(IRenderMesh mesh, double radiusBase, double radiusTop, double height, double angleStart, double angleEnd, ulong segments, bool sector)
        {
            double z = height / 2.0;
            var sheet = new Sheet();
            if (radiusBase > 0.0)
                sheet.Lathe(Real3.Zero, Real3.PositiveX3, Real3.PositiveX1, new List<Real2> { new Real2(0.0, -z), new Real2(radiusBase, -z) }, angleStart, angleEnd, segments);
            sheet.Lathe(Real3.Zero, Real3.PositiveX3, Real3.PositiveX1, new List<Real2> { new Real2(radiusBase, -z), new Real2(radiusTop, z) }, angleStart, angleEnd, segments);
            if (radiusTop > 0.0)
                sheet.Lathe(Real3.Zero, Real3.PositiveX3, Real3.PositiveX1, new List<Real2> { new Real2(radiusTop, z), new Real2(0.0, z) }, angleStart, angleEnd, segments);
            if (sector)
                sheet.Section(Real3.Zero, Real3.PositiveX3, Real3.PositiveX1, new List<Real2> { new Real2(0.0, -z), new Real2(radiusBase, -z), new Real2(radiusTop, z), new Real2(0.0, z) }, angleStart, angleEnd);
            sheet.Commit(mesh);
        }

        /// <summary>
        /// Points (distance from the axis, height) on a meridian from the polar angle begin to end,
        /// measured from the bottom pole.
        /// </summary>
        private static List<Real2> Arc(double radius, double begin, double end, ulong steps)
        {
            steps = steps < 1 ? 1 : steps;
            var points = new List<Real2>();
            for (ulong j = 0; j <= steps; j++)
            {
                double angle = begin + (end - begin) * j / steps;
                points.Add(new Real2(radius * Function.Sin(angle), -radius * Function.Cos(angle)));
            }
            return points;
        }

        private static List<Real2> Tube(double radius, double thickness, ulong steps)
        {
            var points = new List<Real2>();
            for (ulong j = 0; j <= steps; j++)
            {
                double angle = Constant.TwoPi * j / steps;
                points.Add(new Real2(radius + thickness * Function.Cos(angle), thickness * Function.Sin(angle)));
            }
            return points;
        }

        private static void Outline(IRenderMesh mesh, List<Real3> points)
        {
            var sheet = new Sheet();
            ulong first = sheet.Add(points[0]);
            ulong previous = first;
            for (int k = 1; k < points.Count; k++)
            {
                ulong next = sheet.Add(points[k]);
                sheet.Edge(previous, next);
                previous = next;
            }
            sheet.Edge(previous, first);
            sheet.Commit(mesh);
        }

        /// <summary>
        /// A right-handed frame (u, v, n) with n along the axis and u towards the reference.
        /// </summary>
        private static void Frame(Real3 axis, Real3 reference, out Real3 u, out Real3 v, out Real3 n)
        {
            n = Function.Normalization(axis);
            u = reference - n * Function.ProductDot(reference, n);
            if (u.Magnitude < 1E-9)
                u = Function.ProductCross(n, Function.ProductDot(n, Real3.PositiveX1) > 0.9 ? Real3.PositiveX2 : Real3.PositiveX1);
            u = Function.Normalization(u);
            v = Function.ProductCross(n, u);
        }

        /// <summary>
        /// Collects vertices, edges and triangles; vertex normals are the sums of the adjacent
        /// triangle normals.
        /// </summary>
        private sealed class Sheet
        {
            private readonly List<Real3> positions = new List<Real3>();
            private readonly List<Natural2> edges = new List<Natural2>();
            private readonly List<Natural3> triangles = new List<Natural3>();

            public ulong Add(Real3 position)
            {
                positions.Add(position);
                return (ulong)positions.Count - 1;
            }

            public void Edge(ulong a, ulong b)
            {
                edges.Add(new Natural2(a, b));
            }

            public void Quad(Real3 a, Real3 b, Real3 c, Real3 d)
            {
                ulong i = Add(a), j = Add(b), k = Add(c), l = Add(d);
                triangles.Add(new Natural3(i, j, k));
                triangles.Add(new Natural3(i, k, l));
                Edge(i, j); Edge(j, k); Edge(k, l); Edge(l, i);
            }

            /// <summary>
            /// Sweeps the profile (distance from the axis, height) around the axis from angle
            /// begin to end; a whole turn closes without a seam. The profile runs counter-clockwise
            /// around the section so the triangles face outward.
            /// </summary>
            public void Lathe(Real3 center, Real3 axis, Real3 reference, List<Real2> profile, double begin, double end, ulong segments)
            {
                Frame(axis, reference, out Real3 u, out Real3 v, out Real3 n);
                bool full = end - begin >= 360.0;
                ulong columns = full ? segments : segments + 1;
                ulong start = (ulong)positions.Count;
                ulong rows = (ulong)profile.Count;

                for (ulong i = 0; i < columns; i++)
                {
                    double angle = (begin + (end - begin) * i / segments) * Constant.Pi / 180.0;
                    var radial = u * Function.Cos(angle) + v * Function.Sin(angle);
                    foreach (var point in profile)
                        Add(center + radial * point.X1 + n * point.X2);
                }

                ulong Index(ulong i, ulong j) => start + (i % columns) * rows + j;

                for (ulong i = 0; i < segments; i++)
                {
                    for (ulong j = 0; j + 1 < rows; j++)
                    {
                        triangles.Add(new Natural3(Index(i, j), Index(i + 1, j), Index(i + 1, j + 1)));
                        triangles.Add(new Natural3(Index(i, j), Index(i + 1, j + 1), Index(i, j + 1)));
                    }
                    Edge(Index(i, 0), Index(i + 1, 0));
                    Edge(Index(i, rows - 1), Index(i + 1, rows - 1));
                }
            }

            /// <summary>
            /// Fills the convex profile polygon at both ends of a sweep from begin to end.
            /// </summary>
            public void Section(Real3 center, Real3 axis, Real3 reference, List<Real2> profile, double begin, double end)
            {
                Frame(axis, reference, out Real3 u, out Real3 v, out Real3 n);
                foreach (var angle in new[] { begin, end })
                {
                    double radians = angle * Constant.Pi / 180.0;
                    var radial = u * Function.Cos(radians) + v * Function.Sin(radians);
                    ulong start = (ulong)positions.Count;
                    foreach (var point in profile)
                        Add(center + radial * point.X1 + n * point.X2);
                    for (ulong k = 1; k + 1 < (ulong)profile.Count; k++)
                    {
                        if (angle == begin)
                            triangles.Add(new Natural3(start, start + k, start + k + 1));
                        else
                            triangles.Add(new Natural3(start, start + k + 1, start + k));
                    }
                    for (ulong k = 0; k + 1 < (ulong)profile.Count; k++)
                        Edge(start + k, start + k + 1);
                }
            }

            public void Commit(IRenderMesh mesh)
            {
                var normals = new Real3[positions.Count];
                foreach (var t in triangles)
                {
                    var face = Function.ProductCross(positions[(int)t.N2] - positions[(int)t.N1], positions[(int)t.N3] - positions[(int)t.N1]);
                    normals[t.N1] += face;
                    normals[t.N2] += face;
                    normals[t.N3] += face;
                }
                for (int k = 0; k < normals.Length; k++)
                    normals[k] = normals[k].Magnitude > 0.0 ? Function.Normalization(normals[k]) : Real3.PositiveX3;

                mesh.SetData((ulong)positions.Count, (ulong)edges.Count, (ulong)triangles.Count, positions.ToArray(), normals, edges.ToArray(), triangles.ToArray());
            }
        }

        #endregion
    }
}
