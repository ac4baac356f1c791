/*
 * Builds a flat-shaded triangle mesh for a frustum centered on the origin. The bottom ring lies at
 * minus half the height with the first radius component, and the top ring at plus half the height
 * with the second. A unit ring of side directions is computed once and scaled for each ring. One
 * of three branches then emits geometry: a full frustum with lateral quads and two caps, a cone
 * with its apex at the bottom center, or a cone with its apex at the top center. Vertices are
 * duplicated per face so every face carries its own normal, and the collected lists go to the mesh
 * in one call.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Represents a static class that defines a mechansim for creating
    /// a 3D frustum geometry.
    /// </summary>
    public static class FrustumMesh
    {
        /// <summary>
        /// Creates a 3D frustum geometry with respect to the given parameters.
        /// </summary>
        /// <param name="mesh">The mesh to be created.</param>
        /// <param name="sides">The parameter with which to create.</param>
        /// <param name="radius">The parameter with which to create.</param>
        /// <param name="height">The parameter with which to create.</param>
        /// <param name="tesselationDetail">The parameter with which to create.</param>
        /// <param name="wireframeDetail">The parameter with which to create.</param>
        public static void Create(IRenderMesh mesh, ulong sides, Real2 radius, double height, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // Near-zero radii are snapped to exactly zero, so the later "> 0" tests pick a cone
            // branch instead of building a ring of almost coincident vertices.
            if (Function.IsApproxZero(radius.X1, 1e-6))
                radius = new Real2(0, radius.X2);

            if (Function.IsApproxZero(radius.X2, 1e-6))
                radius = new Real2(radius.X1, 0);

            // `&&` binds tighter than `||`, so this clears the mesh when the height is negative or
            // near zero, or when both radii are non-positive; a single non-positive radius still
            // yields a cone.
            if (height < 0
                || Function.IsApproxZero(height, 1e-6)
                || (radius.X1 < 0 || Function.IsApproxZero(radius.X1, 1e-6))
                && (radius.X2 < 0 || Function.IsApproxZero(radius.X2, 1e-6)))
            {
                mesh.Clear();
                return;
            }

            // Unit direction i is the first axis rotated about the third axis by i times 2π/sides,
            // so with 4 sides the directions sit at 0°, 90°, 180° and 270°. With 0 sides the
            // double division gives infinity, but no loop runs, no surfaces result and the mesh is
            // cleared at the end.
            var positions = new List<Real3>((int)sides);
            var rotation = (2 * Math.PI) / sides;

            for (var i = 0UL; i < sides; i++)
                positions.Add(Quaternion.FromAxisAngle(Real3.PositiveX3, i * rotation) * Real3.PositiveX1);

            var vsc = (ulong)positions.Count;

            // These counts only size the lists. A frustum has 4 lateral vertices per side plus a
            // center and a ring per cap, 6n+2 (26 for 4 sides); a cone has 3 per side plus one
            // center and one ring, 4n+1.
            var vertexCount = 0UL;
            if (radius.X1 > 0 && radius.X2 > 0)
                vertexCount += 6 * vsc + 2;
            else
                vertexCount += 4 * vsc + 1;

            // A frustum gives each side two lateral triangles and one triangle per cap (4n); a
            // cone gives one lateral triangle and one cap triangle (2n).
            var surfaceCount = 0UL;
            if (radius.X1 > 0 && radius.X2 > 0)
                surfaceCount += 4 * vsc;
            else
                surfaceCount += 2 * vsc;

            // Per side the wireframe holds one seam edge plus one edge per ring, so 3n for a
            // frustum and 2n for a cone; with no wireframe detail the list stays empty.
            var wireframeCount = 0UL;
            if (wireframeDetail != MeshWireframeDetail.None)
            {
                if (radius.X1 > 0 && radius.X2 > 0)
                    wireframeCount += 3 * vsc;
                else
                    wireframeCount += 2 * vsc;
            }

            var vertices = new List<Real3>((int)vertexCount);
            var normals = new List<Real3>((int)vertexCount);
            var surfaces = new List<Natural3>((int)surfaceCount);
            var wireframes = new List<Natural2>((int)wireframeCount);

            if (radius.X1 > 0 && radius.X2 > 0)
            {
                // Each side is a quad from bottom vertex i, bottom vertex i+1, top vertex i+1 and
                // top vertex i; the modulo wraps the last side back to direction 0.
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = positions[(int)i] * radius.X1 + new Real3(0, 0, -height / 2.0);
                    var v2 = positions[(int)((i + 1) % sides)] * radius.X1 + new Real3(0, 0, -height / 2.0);
                    var v3 = positions[(int)((i + 1) % sides)] * radius.X2 + new Real3(0, 0, height / 2.0);
                    var v4 = positions[(int)i] * radius.X2 + new Real3(0, 0, height / 2.0);

                    vertices.Add(v1);
                    vertices.Add(v2);
                    vertices.Add(v3);
                    vertices.Add(v4);

                    // The quad is a planar trapezoid, so the normal from its two edges leaving
                    // bottom vertex i holds for the whole face and is copied to all four vertices
                    // for flat shading.
                    var normal = Function.ProductCross(v2 - v1, v4 - v1).Normalized;

                    normals.Add(normal);
                    normals.Add(normal);
                    normals.Add(normal);
                    normals.Add(normal);

                    // Side i owns vertices 4i through 4i+3, so this index arithmetic relies on
                    // exactly four vertex additions per iteration, in this order.
                    var v0 = 4 * i + 0;
                    var v1r = 4 * i + 1;
                    var v2r = 4 * i + 2;
                    var v3r = 4 * i + 3;

                    // The quad is split along the diagonal from bottom i to top i+1, and both
                    // triangles keep the same winding.
                    surfaces.Add(new Natural3(v0, v1r, v2r));
                    surfaces.Add(new Natural3(v0, v2r, v3r));

                    // Only the edge from top i down to bottom i is recorded per side, so the
                    // diagonals stay out of the wireframe.
                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v3r, v0));
                }

                // Cap vertices repeat the bottom ring positions with a downward normal, separate
                // from the lateral copies, so cap and side shading do not blend.
                vertices.Add(new Real3(0, 0, -height / 2.0));
                normals.Add(Real3.NegativeX3);
                // vci is the index of the center vertex just added, and this cap's ring starts at
                // vci+1; triangles may name ring entries that later iterations add.
                var vci = (ulong)vertices.Count - 1;
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = positions[(int)i] * radius.X1 + new Real3(0, 0, -height / 2.0);
                    var n1 = Real3.NegativeX3;

                    vertices.Add(v1);
                    normals.Add(n1);

                    var v0 = vci + 1;
                    // The bottom cap lists the next ring vertex before the current one, which is
                    // the reverse of the top cap and matches its opposite normal.
                    var v1r = vci + 1 + (i + 1) % sides;
                    var v2r = vci + 1 + i;

                    surfaces.Add(new Natural3(v0, v1r, v2r));

                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v1r, v2r));
                }

                vertices.Add(new Real3(0, 0, height / 2.0));
                normals.Add(Real3.PositiveX3);
                // hci plays the same role for the top cap, whose ring starts at hci+1 and uses
                // upward normals.
                var hci = (ulong)vertices.Count - 1;
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = positions[(int)i] * radius.X2 + new Real3(0, 0, height / 2.0);
                    var n1 = Real3.PositiveX3;

                    vertices.Add(v1);
                    normals.Add(n1);

                    var v0 = hci + 1;
                    var v1r = hci + 1 + i;
                    var v2r = hci + 1 + (i + 1) % sides;

                    surfaces.Add(new Natural3(v0, v1r, v2r));

                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v1r, v2r));
                }
            }
            else if (radius.X2 > 0)
            {
                // This is the cone with a zero bottom radius: each side is one triangle from the
                // bottom-center apex to top vertices i+1 and i, indexed 3i through 3i+2.
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = new Real3(0, 0, -height / 2.0);
                    var v2 = positions[(int)((i + 1) % sides)] * radius.X2 + new Real3(0, 0, height / 2.0);
                    var v3 = positions[(int)i] * radius.X2 + new Real3(0, 0, height / 2.0);

                    vertices.Add(v1);
                    vertices.Add(v2);
                    vertices.Add(v3);

                    // The cross product takes the apex's edges in the same order as the triangle
                    // indices below, so winding and normal agree.
                    var normal = Function.ProductCross(v2 - v1, v3 - v1).Normalized;

                    normals.Add(normal);
                    normals.Add(normal);
                    normals.Add(normal);

                    var v0 = 3 * i + 0;
                    var v1r = 3 * i + 1;
                    var v2r = 3 * i + 2;

                    surfaces.Add(new Natural3(v0, v1r, v2r));

                    // The seam edge runs from top vertex i to the apex.
                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v2r, v0));
                }

                vertices.Add(new Real3(0, 0, height / 2.0));
                normals.Add(Real3.PositiveX3);
                var hci = (ulong)vertices.Count - 1;
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = positions[(int)i] * radius.X2 + new Real3(0, 0, height / 2.0);
                    var n1 = Real3.PositiveX3;

                    vertices.Add(v1);
                    normals.Add(n1);

                    var v0 = hci + 1;
                    var v1r = hci + 1 + i;
                    var v2r = hci + 1 + (i + 1) % sides;

                    surfaces.Add(new Natural3(v0, v1r, v2r));

                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v1r, v2r));
                }
            }
            else
            {
                // This branch is reached only when the top radius is not positive and the bottom
                // one is; a negative top radius also lands here, because the branches test only
                // for values above zero. The apex sits at the top center.
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = new Real3(0, 0, height / 2.0);
                    var v2 = positions[(int)((i + 1) % sides)] * radius.X1 + new Real3(0, 0, -height / 2.0);
                    var v3 = positions[(int)i] * radius.X1 + new Real3(0, 0, -height / 2.0);

                    vertices.Add(v1);
                    vertices.Add(v2);
                    vertices.Add(v3);

                    // The edges are swapped here because the apex is on top, and the triangle
                    // below, (v2, v1, v3), is a rotation of the cross-product order (v1, v3, v2),
                    // so winding and normal still agree.
                    var normal = Function.ProductCross(v3 - v1, v2 - v1).Normalized;

                    normals.Add(normal);
                    normals.Add(normal);
                    normals.Add(normal);

                    var v0 = 3 * i + 0;
                    var v1r = 3 * i + 1;
                    var v2r = 3 * i + 2;

                    surfaces.Add(new Natural3(v1r, v0, v2r));

                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v2r, v0));
                }

                // The bottom cap of the top-apex cone is built exactly as in the frustum branch.
                vertices.Add(new Real3(0, 0, -height / 2.0));
                normals.Add(Real3.NegativeX3);
                var vci = (ulong)vertices.Count - 1;
                for (var i = 0UL; i < sides; i++)
                {
                    var v1 = positions[(int)i] * radius.X1 + new Real3(0, 0, -height / 2.0);
                    var n1 = Real3.NegativeX3;

                    vertices.Add(v1);
                    normals.Add(n1);


                    var v0 = vci + 1;
                    var v1r = vci + 1 + (i + 1) % sides;
                    var v2r = vci + 1 + i;

                    surfaces.Add(new Natural3(v0, v1r, v2r));

                    if (wireframeDetail != MeshWireframeDetail.None)
                        wireframes.Add(new Natural2(v1r, v2r));
                }
            }

            // Edges are sent with the surfaces only when some exist; with MeshWireframeDetail.None
            // only surfaces are set, and with no surfaces (0 sides) the mesh is cleared.
            if (surfaces.Count > 0 && wireframes.Count > 0)
                mesh.SetData(
                    (ulong)vertices.Count,
                    (ulong)wireframes.Count,
                    (ulong)surfaces.Count,
                    vertices.ToArray(),
                    normals.ToArray(),
                    wireframes.ToArray(),
                    surfaces.ToArray());
            else if (surfaces.Count > 0)
                mesh.SetSurfaceData(
                    (ulong)vertices.Count,
                    (ulong)surfaces.Count,
                    vertices.ToArray(),
                    normals.ToArray(),
                    surfaces.ToArray());
            else
                mesh.Clear();
        }
    }
}
