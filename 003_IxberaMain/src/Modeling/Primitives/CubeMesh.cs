/*
 * Fills a render mesh with an axis-aligned cube centred on the origin, with an edge length equal
 * to the given diameter. Each corner is stored once for every face that touches it, giving 24
 * points in six groups of four, so each point can carry its face's flat normal from the parallel
 * normal array. Twelve line segments give the cube's edges and twelve triangles, two per face,
 * give its surface, and all four arrays reach the mesh in one SetData call.
 */
using Ixbera.Main.Data;
using Ixbera.Base.Math;

namespace Ixbera.Main.Modeling.Primitives
{
    public static class CubeMesh
    {
        public static void Create(IRenderMesh mesh, double diameter, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // A zero or negative diameter leaves an empty mesh instead of a degenerate or inverted
            // cube.
            if (diameter <= 0d)
            {
                mesh.Clear();
                return;
            }

            // Halving places the faces at plus and minus scale, so diameter 10 gives corners at
            // (±5, ±5, ±5).
            double scale = diameter / 2;

            // Four points per face, in the order x = −scale, x = +scale, y = −scale, y = +scale, z
            // = −scale, z = +scale. Indices 4k to 4k+3 belong to face k, and the tables below
            // depend on that layout.
            Real3[] denormalizedPoints = new Real3[]
            {
                new Real3(-scale, -scale, -scale),
                new Real3(-scale, +scale, -scale),
                new Real3(-scale, -scale, +scale),
                new Real3(-scale, +scale, +scale),

                new Real3(+scale, -scale, -scale),
                new Real3(+scale, +scale, -scale),
                new Real3(+scale, -scale, +scale),
                new Real3(+scale, +scale, +scale),

                new Real3(-scale, -scale, -scale),
                new Real3(+scale, -scale, -scale),
                new Real3(-scale, -scale, +scale),
                new Real3(+scale, -scale, +scale),

                new Real3(-scale, +scale, -scale),
                new Real3(+scale, +scale, -scale),
                new Real3(-scale, +scale, +scale),
                new Real3(+scale, +scale, +scale),

                new Real3(-scale, -scale, -scale),
                new Real3(+scale, -scale, -scale),
                new Real3(-scale, +scale, -scale),
                new Real3(+scale, +scale, -scale),

                new Real3(-scale, -scale, +scale),
                new Real3(+scale, -scale, +scale),
                new Real3(-scale, +scale, +scale),
                new Real3(+scale, +scale, +scale)
            };

            // Entry i is the normal of point i, so this table must keep the point table's length
            // and order.
            Real3[] normalVectors = new Real3[]
            {
                Real3.NegativeX1,
                Real3.NegativeX1,
                Real3.NegativeX1,
                Real3.NegativeX1,

                Real3.PositiveX1,
                Real3.PositiveX1,
                Real3.PositiveX1,
                Real3.PositiveX1,

                Real3.NegativeX2,
                Real3.NegativeX2,
                Real3.NegativeX2,
                Real3.NegativeX2,

                Real3.PositiveX2,
                Real3.PositiveX2,
                Real3.PositiveX2,
                Real3.PositiveX2,

                Real3.NegativeX3,
                Real3.NegativeX3,
                Real3.NegativeX3,
                Real3.NegativeX3,

                Real3.PositiveX3,
                Real3.PositiveX3,
                Real3.PositiveX3,
                Real3.PositiveX3
            };

            // The four edges of each x face, plus the four edges that run along x, cover all
            // twelve cube edges once, so the z-face points need no lines.
            Natural2[] wireframeIndices = new Natural2[]
            {
                new Natural2(2, 3),
                new Natural2(3, 1),
                new Natural2(1, 0),
                new Natural2(0, 2),

                new Natural2(4, 5),
                new Natural2(5, 7),
                new Natural2(7, 6),
                new Natural2(6, 4),

                new Natural2(8, 9),
                new Natural2(11, 10),

                new Natural2(14, 15),
                new Natural2(13, 12)
            };

            // Two triangles per face share a diagonal. The winding makes (second − first) × (third
            // − first) point outward. With s = scale, (2, 3, 1) gives (0, 2s, 0) × (0, 2s, −2s) =
            // (−4s², 0, 0), which is the −x direction.
            Natural3[] surfaceIndices = new Natural3[]
            {
                new Natural3(2, 3, 1),
                new Natural3(1, 0, 2),

                new Natural3(4, 5, 7),
                new Natural3(7, 6, 4),

                new Natural3(8, 9, 11),
                new Natural3(11, 10, 8),

                new Natural3(14, 15, 13),
                new Natural3(13, 12, 14),

                new Natural3(18, 19, 17),
                new Natural3(17, 16, 18),

                new Natural3(20, 21, 23),
                new Natural3(23, 22, 20)
            };

            // The counts passed are 24 points, 12 segments and 12 triangles.
            mesh.SetData((ulong)denormalizedPoints.Length, (ulong)wireframeIndices.Length, (ulong)surfaceIndices.Length, denormalizedPoints, normalVectors, wireframeIndices, surfaceIndices);
        }
    }
}
