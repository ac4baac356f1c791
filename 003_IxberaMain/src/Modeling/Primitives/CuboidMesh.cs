/*
 * Builds the same 24-point, 12-edge, 12-triangle box layout as CubeMesh, but with a separate
 * extent on each axis, so the box spans half the diameter on each side of the origin along x, y
 * and z independently. Points come four per face, each matched to its face normal in the parallel
 * array. The edge and triangle tables index into those groups, and SetData hands all the data to
 * the mesh in one call.
 */
using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Base.Math;

namespace Ixbera.Main.Modeling.Primitives
{
    public static class CuboidMesh
    {
        public static void Create(IRenderMesh mesh, Real3 diameter, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // If any component is zero or negative, the mesh is cleared. A diameter such as (30,
            // 0, 10) therefore produces no geometry at all.
            if (diameter.ComponentMin <= 0d)
            {
                mesh.Clear();
                return;
            }

            // The diameter is halved per component, so the default (30, 20, 10) gives scale (15,
            // 10, 5) and corners at (±15, ±10, ±5).
            Real3 scale = diameter / 2;

            // The face order is −x, +x, −y, +y, −z, +z, with four points each. The sign pattern in
            // each slot matches the cube layout, so the same index tables stay valid.
            Real3[] denormalizedPoints = new Real3[]
            {
                new Real3(-scale.X1, -scale.X2, -scale.X3),
                new Real3(-scale.X1, +scale.X2, -scale.X3),
                new Real3(-scale.X1, -scale.X2, +scale.X3),
                new Real3(-scale.X1, +scale.X2, +scale.X3),

                new Real3(+scale.X1, -scale.X2, -scale.X3),
                new Real3(+scale.X1, +scale.X2, -scale.X3),
                new Real3(+scale.X1, -scale.X2, +scale.X3),
                new Real3(+scale.X1, +scale.X2, +scale.X3),

                new Real3(-scale.X1, -scale.X2, -scale.X3),
                new Real3(+scale.X1, -scale.X2, -scale.X3),
                new Real3(-scale.X1, -scale.X2, +scale.X3),
                new Real3(+scale.X1, -scale.X2, +scale.X3),

                new Real3(-scale.X1, +scale.X2, -scale.X3),
                new Real3(+scale.X1, +scale.X2, -scale.X3),
                new Real3(-scale.X1, +scale.X2, +scale.X3),
                new Real3(+scale.X1, +scale.X2, +scale.X3),

                new Real3(-scale.X1, -scale.X2, -scale.X3),
                new Real3(+scale.X1, -scale.X2, -scale.X3),
                new Real3(-scale.X1, +scale.X2, -scale.X3),
                new Real3(+scale.X1, +scale.X2, -scale.X3),

                new Real3(-scale.X1, -scale.X2, +scale.X3),
                new Real3(+scale.X1, -scale.X2, +scale.X3),
                new Real3(-scale.X1, +scale.X2, +scale.X3),
                new Real3(+scale.X1, +scale.X2, +scale.X3)
            };

            // Point i uses normal i. Each face keeps its own normal, with no averaging across the
            // box's edges.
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

            // Eight edges come from the two x faces. The four edges along x, through points 8 to
            // 15, complete every box edge exactly once.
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

            // Winding makes each triangle face outward. For (14, 15, 13), with sx and sz the scale
            // components, (2·sx, 0, 0) × (2·sx, 0, −2·sz) = (0, 4·sx·sz, 0), which points along
            // +y.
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

            // The counts passed alongside the arrays are 24, 12 and 12.
            mesh.SetData((ulong)denormalizedPoints.Length, (ulong)wireframeIndices.Length, (ulong)surfaceIndices.Length, denormalizedPoints, normalVectors, wireframeIndices, surfaceIndices);
        }
    }
}
