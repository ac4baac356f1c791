/*
 * Builds a triangle mesh, and optionally a wireframe, of an axis-aligned ellipsoid centered at the
 * origin. The ellipsoid may be cut flat at top and bottom and, when not closed, trimmed to a wedge
 * between two angles about the X3 axis. Create checks the inputs, picks grid densities from the
 * tessellation level and samples azimuths (arcs) and negated latitudes (stripes). It then appends
 * vertices, normals, triangles and line segments to growing lists in a fixed order, because later
 * index arithmetic depends on where each block starts. The lists are handed to the mesh at the
 * end, and the mesh is cleared instead when the shape is degenerate.
 */
using System.Collections.Generic;

using Ixbera.Main.Data;
using Ixbera.Base.Math;

namespace Ixbera.Main.Modeling.Primitives
{
    public static class EllipsoidMesh
    {
        /// <summary>
        /// semidiameter holds the half-axes along X1, X2 and X3; cap.X1 and cap.X2 are the depths
        /// cut off the top and bottom along X3; angle holds the start and end azimuth in degrees.
        /// </summary>
        public static void Create
        (
            IRenderMesh    mesh,
            Real3          semidiameter,
            Real2          cap,
            Real2          angle,
            bool           closed,
            bool           inverted,
            MeshTesselationDetail tesselationDetail,
            MeshWireframeDetail   wireframeDetail
        )
        {
            // Rejects shapes with no volume: caps that together reach the full height (half-axis 5
            // with caps 4 and 6 gives 10 - 10 = 0), an open wedge of zero width, or any half-axis
            // that is zero or negative.
            if (2 * semidiameter.X3 - cap.X2 - cap.X1 <= 0
               || (!closed && Function.IsApproxEqual(angle.X1, angle.X2))
               || semidiameter.X1 < 0 ||
                    Function.IsApproxZero(semidiameter.X1) ||
                  semidiameter.X2 < 0 ||
                    Function.IsApproxZero(semidiameter.X2) ||
                  semidiameter.X3 < 0 ||
                    Function.IsApproxZero(semidiameter.X3))
            {
                mesh.Clear();
                return;
            }
            ulong u = 0;
            ulong v = 0;
            // u is the number of azimuth steps in a full turn and v the number of latitude steps
            // from pole to pole; v is half of u at every level, so both steps are equal in angle,
            // and unknown levels fall back to the Medium pair 64/32.
            switch (tesselationDetail)
            {
                case MeshTesselationDetail.Lowest:
                    u = 8 * 2;
                    v = 4 * 2;
                    break;
                case MeshTesselationDetail.Low:
                    u = 16 * 2;
                    v = 8 * 2;
                    break;
                case MeshTesselationDetail.Medium:
                    u = 16 * 4;
                    v = 8 * 4;
                    break;
                case MeshTesselationDetail.High:
                    u = 16 * 8;
                    v = 8 * 8;
                    break;
                case MeshTesselationDetail.Highest:
                    u = 16 * 16;
                    v = 8 * 16;
                    break;
                default:
                    u = 16 * 4;
                    v = 8 * 4;
                    break;
            }
            var du = 2 * Constant.Pi / u;
            var dv = Constant.Pi / v;
            var a1 = angle.X1 * Constant.DegToRad; var a2 = angle.X2 * Constant.DegToRad;
            // Inverting swaps the ends so the complementary wedge is built: angle (0, 90) becomes
            // a1 = 90° and a2 = 0°, and the unwrap below turns a1 into -270°, giving a 270° wedge.
            if (inverted) { var swap = a1; a1 = a2; a2 = swap; }
            // Keeps a1 below a2 so sampling runs upward through the wedge; a wedge crossing 0°,
            // such as 270° to 90°, becomes -90° to 90°.
            if (a2 < a1) { a1 -= Constant.TwoPi; }
            // Subtracting the caps from the X3 half-axis gives the cut planes: delta.X1 is the top
            // plane's z and delta.X2 the bottom plane's depth, so a cap of 2 on a half-axis of 5
            // puts the plane at z = 3.
            var delta = semidiameter.X3 - cap;
            // A cap counts as flat only when it removes something; a zero cap leaves delta equal
            // to the half-axis and keeps the pole.
            var flatTop = delta.X1 < semidiameter.X3; var flatBottom = delta.X2 < semidiameter.X3;
            // minV and maxV bound the sampled rows. Without a cap, the row nearest each pole lies
            // one step dv away from it, because the pole is a separate vertex. With a cap, the
            // bound is the cut's latitude, for example arcsin(3 / 5) ≈ 0.6435 rad for the top
            // example.
            var minV = dv - Constant.PiOverTwo; if (flatBottom) { minV = -Function.Arcsin(delta.X2 / semidiameter.X3); }
            var maxV = (v - 1) * dv - Constant.PiOverTwo; if (flatTop) { maxV = Function.Arcsin(delta.X1 / semidiameter.X3); }
            var arcs = new List<double>(); var stripes = new List<double>();
            // lines collects arc indices that get meridian wires; equatorLine is the stripe index
            // of the equator row, with 0 meaning none because index 0 is always the bottom
            // boundary row.
            var lines = new List<ulong>(4); var equatorLine = (ulong)0;
            long minI, maxI;
            ulong uLength, vLength, vertexCount, lineCount, surfaceCount;
            if (!closed)
            {
                // Only grid azimuths strictly inside the wedge are added between the exact ends a1
                // and a2, and a grid value lying on an end is skipped so no column is duplicated.
                // With angle (0, 180), u = 64 and du = π/32, minI becomes 1 and maxI becomes 31,
                // giving 33 arcs.
                minI = (long)Function.Ceiling(a1 / du);
                if (Function.IsApproxEqual(minI * du, a1)) { minI += 1; }
                maxI = (long)Function.Floor(a2 / du);
                if (Function.IsApproxEqual(maxI * du, a2)) { maxI -= 1; }
                arcs.Capacity = (int)((maxI - minI) + 3);
                arcs.Add(a1);
                for (var i = minI; i <= maxI; ++i)
                {
                    var arr = i * du; arcs.Add(arr);
                    // A quarter-turn azimuth gets a meridian wire only when it lies more than 45°
                    // inside both ends; in the (0, 180) example only i = 16 (90°) qualifies, and
                    // its stored position in arcs is 16.
                    const ulong lineStep = 4; if (i % (long)(u / lineStep) == 0 && a1 + Constant.Pi/4 < arr && a2 - Constant.Pi/4 > arr) { lines.Add((ulong)arcs.Count - 1); };
                }
                arcs.Add(a2);
            }
            else
            {
                // A closed ring has u columns with no repeated seam column, and the seam is joined
                // later by wrapping indices modulo uLength; the quarter-turn columns 0, u/4, u/2
                // and 3u/4 always get meridians.
                for (var i = 0UL; i < u; ++i)
                {
                    var arc = i * du; arcs.Add(arc);
                    const ulong lineStep = 4; if (i % (u / lineStep) == 0 && (closed || a1 + Constant.Pi/4 < arc && a2 - Constant.Pi/4 > arc)) { lines.Add((ulong)arcs.Count - 1); };
                }
            }
            // Latitude rows are sampled like open arcs: with the default limits and v = 32, minV =
            // -15dv and maxV = 15dv fall on the grid, so the loop runs i = -14..14 and, with the
            // two ends, vLength = 31.
            minI = (long)Function.Ceiling(minV / dv);
            if (Function.IsApproxEqual(minI * dv, minV)) { minI += 1; }
            maxI = (long)Function.Floor(maxV / dv);
            if (Function.IsApproxEqual(maxI * dv, maxV)) { maxI -= 1; }
            stripes.Capacity = (int)((maxI - minI) + 3);
            // Stripes hold negated latitudes, used as rotation angles about X2; the list runs from
            // the bottom boundary row through the interior rows to the top boundary row, which the
            // cap fans below rely on.
            stripes.Add(-minV);
            for (var i = minI; i <= maxI; ++i)
            {
                var stripe = i * -dv; stripes.Add(stripe);
                // Inside the range only i = 0 passes the modulus test, since ±v/2 are the poles;
                // it becomes the equator wire when both limits are more than 45° away, which in
                // the v = 32 example is stripe index 15.
                const ulong lineStep = 2; if (i % (long)(v / lineStep) == 0 && minV + Constant.Pi/4 < stripe && maxV - Constant.Pi/4 > stripe) { equatorLine = (ulong)(stripes.Count - 1); };
            }
            stripes.Add(-maxV);
            uLength = (ulong)arcs.Count; 
            vLength = (ulong)stripes.Count;
            // One vertex per grid point, plus the two pole or cap-center vertices; the grid vertex
            // at row j and column i has index j * uLength + i.
            vertexCount = vLength * uLength + 2;
            lineCount = uLength - 1 + uLength - 1;
            // These counts only pre-size the lists below, and List growth covers any difference
            // from what is actually added.
            surfaceCount = 0;
            if (!closed)
            {
                vertexCount += 6UL + 2 * vLength;
                if (flatBottom) { vertexCount += uLength; }
                if (flatTop) { vertexCount += uLength; }
                lineCount += 2 * (vLength - 1) * (uLength - 1) + vLength + 1 + vLength + 1;
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    surfaceCount += 1 + 2 * (vLength + 1) + (uLength - 1) + (ulong)lines.Count * (vLength + 1);
                    if (flatBottom) { surfaceCount += (uLength - 1 - (ulong)lines.Count); }
                    if (flatTop) { surfaceCount += (uLength - 1 - (ulong)lines.Count); }
                }
            }
            else
            {
                if (flatBottom) { vertexCount += uLength; }
                if (flatTop) { vertexCount += uLength; }
                lineCount += 2 * ((vLength - 1) * uLength + 1);
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    surfaceCount += 1 + (uLength - 1) + (ulong)lines.Count * (vLength + 1);
                    if (flatBottom) { surfaceCount += (uLength - (ulong)lines.Count); }
                    if (flatTop) { surfaceCount += (uLength - (ulong)lines.Count); }
                }
            }
            var vertices = new List<Real3>((int)vertexCount);
            var normals  = new List<Real3>((int)vertexCount);
            var surfaces = new List<Natural3>((int)lineCount);
            var curves = new List<Natural2>((int)surfaceCount);
            // Normals use the inverse transpose of the diagonal scale, so a unit-sphere direction
            // n becomes (n.X1/a, n.X2/b, n.X3/c), which is perpendicular to the ellipsoid at the
            // scaled point; it is not normalized here.
            var scale = new Real3x3(
                semidiameter.X1, 0, 0,
                0, semidiameter.X2, 0,
                0, 0, semidiameter.X3).Inverted;
            var normalMatrix = scale.Transposed;
            // Builds the grid row by row: tilt X1 to the row's latitude, turn it to each azimuth
            // about X3, then scale it by the half-axes to get the position.
            for (var j = 0UL; j < (ulong)stripes.Count; ++j)
            {
                var stripe = stripes[(int)j];
                var rotV = Quaternion.FromAxisAngle(Real3.PositiveX2, stripe);
                var v_axis = rotV * Real3.PositiveX1;
                for (var i = 0UL; i < uLength; ++i)
                {
                    var arc = arcs[(int)i];
                    var rotaU = Quaternion.FromAxisAngle(Real3.PositiveX3, arc);
                    var n = rotaU * v_axis;
                    Real3 vertex = n * semidiameter;
                    Real3 normal = Function.ProductMatrix(normalMatrix, n);
                    vertices.Add(vertex);
                    normals.Add(normal);
                }
            }
            ulong n1 = 0;
            // A flat bottom duplicates the bottom row so the cap can carry its own downward
            // normals and a hard edge, and n1 moves to those copies; the cap center sits on the
            // cut plane instead of at the pole.
            if (flatBottom)
            {
                for (var i = 0UL; i < uLength; ++i)
                {
                    Real3 vertex = vertices[(int)(n1 + i)];
                    vertices.Add(vertex);
                    normals.Add(Real3.NegativeX3);
                }
                n1 = (ulong)vertices.Count - uLength;
                vertices.Add(new Real3(0, 0, -delta.X2));
            }
            else
            {
                vertices.Add(new Real3(0, 0, -semidiameter.X3));
            }
            // Both cases give the center vertex the transformed -X3 direction as its normal.
            normals.Add(Function.ProductMatrix(normalMatrix, Real3.NegativeX3));
            var bottomVertex = (ulong)vertices.Count - 1;
            // The bottom fan joins each pair of neighbouring rim vertices to the center; an open
            // mesh stops at the last column, while a closed one wraps the last column back to
            // column 0.
            if (!closed)
            {
                for (var i = 0UL; i < uLength - 1; ++i)
                {
                    var n0 = bottomVertex; var n2 = (n1 + i); var n3 = (n1 + i + 1);
                    surfaces.Add(new Natural3(n2, n0, n3));
                }
            }
            else
            {
                for (var i = 0UL; i < uLength; ++i)
                {
                    var n0 = bottomVertex; var n2 = (n1 + i); var n3 = n1 + (i + 1) % uLength;
                    surfaces.Add(new Natural3(n2, n0, n3));
                }
            }
            // The top is built the same way from the last grid row at (vLength - 1) * uLength,
            // with the fan's vertex order opposite to the bottom fan's.
            var n5 = (vLength - 1) * uLength;
            if (flatTop)
            {
                for (var i = 0UL; i < uLength; ++i)
                {
                    Real3 vertex = vertices[(int)(n5 + i)];
                    vertices.Add(vertex);
                    normals.Add(Real3.PositiveX3);
                }
                n5 = (ulong)vertices.Count - uLength;
                vertices.Add(new Real3(0, 0, delta.X1));
            }
            else
            {
                vertices.Add(new Real3(0, 0, semidiameter.X3));
            }
            normals.Add(Function.ProductMatrix(normalMatrix, Real3.PositiveX3));
            var topVertex = (ulong)vertices.Count - 1;
            if (!closed)
            {
                for (var i = 0UL; i < uLength - 1; ++i)
                {
                    var n0 = topVertex; var n4 = n5 + i; var n6 = n5 + i + 1;
                    surfaces.Add(new Natural3(n0, n4, n6));
                }
            }
            else
            {
                for (var i = 0UL; i < uLength; ++i)
                {
                    var n0 = topVertex; var n4 = n5 + i; var n6 = n5 + (i + 1) % uLength;
                    surfaces.Add(new Natural3(n0, n4, n6));
                }
            }
            // Each grid cell between rows j and j + 1 is split into two triangles; the closed
            // variant wraps the column index so the seam cell joins column uLength - 1 to column
            // 0.
            if (!closed)
            {
                for (var j = 0UL; j < vLength - 1; ++j)
                {
                    for (var i = 0UL; i < uLength - 1; ++i)
                    {
                        var n7 = j * uLength + i; var n8 = j * uLength + i + 1; var n9 = (j + 1) * uLength + i; var n10 = (j + 1) * uLength + i + 1;
                        surfaces.Add(new Natural3(n7, n8, n9));
                        surfaces.Add(new Natural3(n8, n10, n9));
                    }
                }
            }
            else
            {
                for (var j = 0UL; j < vLength - 1; ++j)
                {
                    for (var i = 0UL; i < uLength; ++i)
                    {
                        var n7 = j * uLength + i; var n8 = j * uLength + (i + 1) % uLength; var n9 = (j + 1) * uLength + i; var n10 = (j + 1) * uLength + (i + 1) % uLength;
                        surfaces.Add(new Natural3(n7, n8, n9));
                        surfaces.Add(new Natural3(n8, n10, n9));
                    }
                }
            }
            // An open wedge gets two flat side faces. Each face is a fan around the midpoint of
            // the bottom and top center vertices, through a polygon of vLength + 2 copied points:
            // bottom center, one grid column from bottom to top, then top center. The copies carry
            // the face's flat normal.
            if (!closed)
            {
                Real3 center = (vertices[(int)topVertex] + vertices[(int)bottomVertex]) / 2;
                // The first face uses column 0, the start angle a1, and its normal comes from the
                // plane through the axis and vertices[0].
                Real3 normal = Function.ProductCross(vertices[(int)bottomVertex] - center, vertices[0] - center).Normalized;
                vertices.Add(center);
                normals.Add(normal);
                var n11 = (ulong)(vertices.Count - 1);
                vertices.Add(vertices[(int)bottomVertex]);
                normals.Add(normal);
                for (var j = 0UL; j < vLength; ++j)
                {
                    var n12 = j * uLength; Real3 vertex = vertices[(int)n12]; Real3 norm = normal;
                    vertices.Add(vertex);
                    normals.Add(norm);
                }
                vertices.Add(vertices[(int)topVertex]);
                normals.Add(normal);
                for (var j = 0UL; j < vLength + 1; ++j)
                {
                    var n13 = n11; var n14 = n11 + j + 1; var n15 = n11 + j + 2;
                    surfaces.Add(new Natural3(n13, n14, n15));
                }
                // The second face uses the last column, the end angle a2, with both the
                // cross-product operands and the triangle order swapped relative to the first
                // face.
                Real3 center2 = (vertices[(int)(uLength - 1)] - center);
                Real3 vertexN1 = (vertices[(int)bottomVertex] - center);
                Real3 normal2 = (Function.ProductCross(center2, vertexN1).Normalized);
                vertices.Add(center);
                normals.Add(normal2);
                var n16 = (ulong)(vertices.Count - 1);
                vertices.Add(vertices[(int)bottomVertex]);
                normals.Add(normal2);
                for (var j = 0UL; j < vLength; ++j)
                {
                    var n17 = j * uLength + uLength - 1; Real3 vertex = vertices[(int)n17]; Real3 norm = normal2;
                    vertices.Add(vertex);
                    normals.Add(norm);
                }
                vertices.Add(vertices[(int)topVertex]);
                normals.Add(normal2);
                for (var j = 0UL; j < vLength + 1; ++j)
                {
                    var n13 = n16; var n14 = n16 + j + 1; var n15 = n16 + j + 2;
                    surfaces.Add(new Natural3(n14, n13, n15));
                }
                // Side-face wireframe: the axis from top to bottom center, then the outline of
                // each face polygon as vLength + 1 segments.
                if (wireframeDetail != MeshWireframeDetail.None)
                {
                    curves.Add(new Natural2(topVertex, bottomVertex));
                    for (var i = 0UL; i < vLength + 1; ++i)
                    {
                        var n18 = n11 + i + 1; var n20 = n11 + i + 2;
                        curves.Add(new Natural2(n18, n20));
                    }
                    for (var i = 0UL; i < vLength + 1; ++i)
                    {
                        var n18 = n16 + i + 1; var n20 = n16 + i + 2;
                        curves.Add(new Natural2(n18, n20));
                    }
                }
            }
            if (wireframeDetail != MeshWireframeDetail.None)
            {
                // Rings along each flat cap rim use the duplicated rim vertices starting at n1 and
                // n5.
                if (flatBottom)
                {
                    if (!closed)
                    {
                        for (var i = 0UL; i < uLength - 1; ++i)
                        {
                            var n18 = (n1 + i); var n20 = n1 + i + 1;
                            curves.Add(new Natural2(n18, n20));
                        }
                    }
                    else
                    {
                        for (var i = 0UL; i < uLength; ++i)
                        {
                            var n18 = n1 + i; var n20 = n1 + (i + 1) % uLength;
                            curves.Add(new Natural2(n18, n20));
                        }
                    }
                }
                if (flatTop)
                {
                    if (!closed)
                    {
                        for (var i = 0UL; i < uLength - 1; ++i)
                        {
                            var n18 = (n5 + i); var n20 = n5 + i + 1;
                            curves.Add(new Natural2(n18, n20));
                        }
                    }
                    else
                    {
                        for (var i = 0UL; i < uLength; ++i)
                        {
                            var n18 = n5 + i; var n20 = n5 + (i + 1) % uLength;
                            curves.Add(new Natural2(n18, n20));
                        }
                    }
                }
                if (equatorLine > 0)
                {
                    if (!closed)
                    {
                        for (var i = 0UL; i < uLength - 1; ++i)
                        {
                            curves.Add(new Natural2(
                                (equatorLine) * uLength + i,
                                (equatorLine) * uLength + i + 1));
                        }
                    }
                    else
                    {
                        for (var i = 0UL; i < uLength; ++i)
                        {
                            curves.Add(new Natural2(
                                equatorLine * uLength + i,
                                equatorLine * uLength + (i + 1) % uLength));
                        }
                    }
                }
                // Each chosen meridian runs up column n21 through every row, and reaches a pole
                // only when that end is not capped, because a capped end has a rim ring instead.
                for (var i = 0; i < lines.Count; ++i)
                {
                    var n21 = lines[i];
                    if (!flatBottom)
                    {
                        curves.Add(new Natural2(bottomVertex, n21));
                    }
                    for (var j = 0UL; j < vLength - 1; ++j)
                    {
                        curves.Add(new Natural2(
                            j * uLength + n21,
                            (j + 1) * uLength + n21));
                    }
                    if (!flatTop)
                    {
                        curves.Add(new Natural2(
                            (vLength - 1) * uLength + n21,
                            topVertex));
                    }
                }
            }
            // Curves stay empty when wireframeDetail is None, and then only the surface data is
            // passed on.
            if (surfaces.Count > 0 && curves.Count > 0)
            {
                mesh.SetData((ulong)vertices.Count, (ulong)curves.Count, (ulong)surfaces.Count, vertices.ToArray(), normals.ToArray(), curves.ToArray(), surfaces.ToArray());
            }
            else if (surfaces.Count > 0)
            {
                mesh.SetSurfaceData((ulong)vertices.Count, (ulong)surfaces.Count, vertices.ToArray(), normals.ToArray(), surfaces.ToArray());
            }
        }
    }
}
