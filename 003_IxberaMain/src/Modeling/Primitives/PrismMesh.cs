/*
 * Builds a flat-shaded triangle mesh for a regular prism centered on the origin, with its bottom
 * ring at minus half the height and its top ring at plus half. A unit ring of side directions is
 * scaled by the radius for both rings. The lateral quads are built first, then the bottom cap,
 * then the top cap, each with its own vertex copies and normals. The collected vertices, normals,
 * triangles and edges are handed to the mesh in one call.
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
    /// a 3D prism geometry.
    /// </summary>
    public static class PrismMesh
    {
        /// <summary>
        /// Creates a 3D prism geometry with respect to the given parameters.
        /// </summary>
        /// <param name="mesh">The mesh to be created.</param>
        /// <param name="sides">The parameter with which to create.</param>
        /// <param name="radius">The parameter with which to create.</param>
        /// <param name="height">The parameter with which to create.</param>
        /// <param name="tesselationDetail">The parameter with which to create.</param>
        /// <param name="wireframeDetail">The parameter with which to create.</param>
        public static void Create(IRenderMesh mesh, ulong sides, double radius, double height, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // A negative or near-zero height or radius leaves the mesh empty.
            if (height < 0
                || Function.IsApproxZero(height, 1e-6)
                || radius < 0
                || Function.IsApproxZero(radius, 1e-6))
            {
                mesh.Clear();
                return;
            }

            var positions = new List<Real3>((int)sides);
            // With 0 sides, 2π/0 is infinity but no loop runs, so no surfaces are built and the
            // mesh is cleared at the end.
            var rotation = (2 * Math.PI) / sides;
            for (var i = 0UL; i < sides; i++)
            {
                positions.Add(Quaternion.FromAxisAngle(Real3.PositiveX3, i * rotation) * Real3.PositiveX1);
            }

            var vsc = (ulong)positions.Count;
            // These values only size the lists. There are 4 lateral vertices per side plus a
            // center and a ring per cap, 6n+2 (26 for 4 sides), and 2 lateral triangles plus 1 per
            // cap, 4n.
            var vertexCount = 6 * vsc + 2;
            var surfaceCount = 4 * vsc;

            var wireframeCount = 0UL;
            // Each side contributes one vertical seam edge plus one edge per rim.
            if (wireframeDetail != MeshWireframeDetail.None)
                wireframeCount += 3 * vsc;

            var vertices = new List<Real3>((int)vertexCount);
            var normals = new List<Real3>((int)vertexCount);
            var surfaces = new List<Natural3>((int)surfaceCount);
            var wireframes = new List<Natural2>((int)wireframeCount);

            for (var i = 0UL; i < sides; i++)
            {
                // Side i is the quad bottom i, bottom i+1, top i+1, top i; the modulo joins the
                // last side back to the first.
                var v1 = positions[(int)i] * radius + new Real3(0, 0, -height / 2.0);
                var v2 = positions[(int)((i + 1) % sides)] * radius + new Real3(0, 0, -height / 2.0);
                var v3 = positions[(int)((i + 1) % sides)] * radius + new Real3(0, 0, height / 2.0);
                var v4 = positions[(int)i] * radius + new Real3(0, 0, height / 2.0);

                vertices.Add(v1);
                vertices.Add(v2);
                vertices.Add(v3);
                vertices.Add(v4);

                // One normal per quad, taken from its edges out of bottom vertex i, is copied to
                // all four vertices for flat shading.
                var normal = Function.ProductCross(v2 - v1, v4 - v1).Normalized;

                normals.Add(normal);
                normals.Add(normal);
                normals.Add(normal);
                normals.Add(normal);

                // Side i owns vertices 4i through 4i+3, and the two triangles split the quad along
                // bottom i to top i+1.
                var v0 = 4 * i + 0;
                var v1r = 4 * i + 1;
                var v2r = 4 * i + 2;
                var v3r = 4 * i + 3;

                surfaces.Add(new Natural3(v0, v1r, v2r));
                surfaces.Add(new Natural3(v0, v2r, v3r));

                if (wireframeDetail != MeshWireframeDetail.None)
                    wireframes.Add(new Natural2(v3r, v0));
            }

            // vci indexes the bottom center vertex; this cap's ring starts at vci+1 and uses
            // downward normals.
            vertices.Add(new Real3(0, 0, -height / 2.0));
            normals.Add(Real3.NegativeX3);
            var vci = (ulong)vertices.Count - 1;
            for (var i = 0UL; i < sides; i++)
            {
                var v1 = positions[(int)i] * radius + new Real3(0, 0, -height / 2.0);
                var n1 = Real3.NegativeX3;

                vertices.Add(v1);
                normals.Add(n1);

                var v0 = vci + 1;
                // The bottom cap orders next before current and the top cap current before next,
                // giving opposite windings for opposite normals.
                var v1r = vci + 1 + (i + 1) % sides;
                var v2r = vci + 1 + i;

                surfaces.Add(new Natural3(v0, v1r, v2r));

                if (wireframeDetail != MeshWireframeDetail.None)
                    wireframes.Add(new Natural2(v1r, v2r));
            }

            vertices.Add(new Real3(0, 0, height / 2.0));
            normals.Add(Real3.PositiveX3);
            // hci plays the same role for the top cap.
            var hci = (ulong)vertices.Count - 1;
            for (var i = 0UL; i < sides; i++)
            {
                var v1 = positions[(int)i] * radius + new Real3(0, 0, height / 2.0);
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

            // Edges are sent with the surfaces only when any exist; otherwise only surfaces are
            // set, or the mesh is cleared if there are none.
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
