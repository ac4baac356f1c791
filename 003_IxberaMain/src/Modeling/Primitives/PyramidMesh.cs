/*
 * Builds flat-shaded render meshes for the pyramid primitive from a pair of square side lengths
 * and a height. It writes positions, per-vertex normals, wireframe edges and triangles into an
 * IRenderMesh in one SetData call. Create checks the input and picks one of three builders: a
 * frustum when both width components are positive, an upward pyramid when the second is zero, or a
 * downward one when the first is zero. Each solid is centred on the origin and spans -height/2 to
 * +height/2 along X3. Pyramid.UpdateMesh calls Create with its own Width and Height.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    ///     Generates render meshes of pyramid primitive solids.
    /// </summary>
    public static class PyramidMesh
    {
        /// <summary>
        ///     Generates prototypic render mesh of a pyramid primitive solid with either a triangular
        ///     or rectangular plane curtain as base.
        /// </summary>
        /// <param name="mesh">
        ///     The <see cref="IRenderMesh" /> instance that is to contain the geometry
        ///     definition of the render mesh.
        /// </param>
        /// <param name="width">
        ///     The <see cref="Real2"/> value specifying the width of the base of the <see cref="Pyramid"/>
        ///     primitive solid to generate the mesh of.
        /// </param>
        /// <para>
        ///     A width component equal to 0.0 implies that the base of the <see cref="Pyramid" /> model is a
        ///     triangle; otherwise, a quadrangle.
        /// </para>
        /// <param name="height">
        ///     The <see cref="double" /> value specifying the height of <see cref="Pyramid"/> primitive
        ///     solid to generate the mesh of.
        /// </param>
        /// <param name="tesselationDetail">
        ///     The <see cref="MeshTesselationDetail" /> value specifying the level of mesh tesselation
        ///     to use in the generation of the render mesh. Higher levels produce smoother surfaces, lower
        ///     levels are suitable either for models with large surface area, which should be coarsely
        ///     meshed for performance reasons, or for models depicted at a using small preview dialog
        ///     rendition.
        /// </param>
        /// <param name="wireframeDetail">
        ///     The <see cref="MeshWireframeDetail" /> value specifying the level of wireframe detail to
        ///     include alongside the surface tesselation. Higher levels emphasize the shape of the model,
        ///     lower levels are mostly suitable for models with large surface area that should be
        ///     emphasized.
        /// </param>
        public static void Create(IRenderMesh mesh, Real2 width, double height, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // Bad input gives an empty mesh rather than an exception: a non-positive height, any
            // negative width component, or both components zero. Past this test, at most one width
            // component can be zero.
            if (height <= 0 || width.ComponentMin < 0 || width == Real2.Zero)
            {
                mesh.Clear();

                return;
            }

            // A zero first component shrinks the lower square to a point, so the solid stands on
            // its apex; for width (0, 15) the top square has half-side 7.5.
            if (width.X1 == 0)
            {
                CreateFullLower(mesh, width, height, tesselationDetail, wireframeDetail);

                return;
            }

            // A zero second component shrinks the upper square to the apex; width (30, 0) and
            // height 30 give a 30 by 30 base at X3 = -15 and the apex at (0, 0, 15).
            if (width.X2 == 0)
            {
                CreateFull(mesh, width, height, tesselationDetail, wireframeDetail);

                return;
            }

            // With both components positive the solid is a truncated pyramid, with square
            // cross-sections of side X1 at the bottom and X2 at the top.
            CreateFrustum(mesh, width, height, tesselationDetail, wireframeDetail);
        }

        /// <summary>
        /// Emits a square frustum as six quads. Each quad owns its own four vertex copies, so every
        /// face carries one flat normal that is not averaged with its neighbours.
        /// </summary>
        private static void CreateFrustum(IRenderMesh mesh, Real2 width, double height, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // Half of each side length; X1 and X2 are each used for both horizontal axes, so every
            // cross-section is square.
            var corner = width / 2.0;
            // Vertices come in groups of four: 0-3 on the -X1 side, 4-7 on the +X1 side, 8-11 on
            // the -X2 side, 12-15 on the +X2 side, 16-19 on the bottom at -height/2 and 20-23 on
            // the top at +height/2.
            var positions = new[]
            {
                new Real3(-corner.X1, -corner.X1, -height / 2.0),new Real3(-corner.X1, corner.X1, -height / 2.0),
                new Real3(-corner.X2, -corner.X2, height / 2.0),new Real3(-corner.X2, corner.X2, height / 2.0),
                new Real3(corner.X1, -corner.X1, -height / 2.0),new Real3(corner.X1, corner.X1, -height / 2.0),
                new Real3(corner.X2, -corner.X2, height / 2.0),new Real3(corner.X2, corner.X2, height / 2.0),
                
                new Real3(-corner.X1, -corner.X1, -height / 2.0),new Real3(corner.X1, -corner.X1, -height / 2.0),
                new Real3(-corner.X2, -corner.X2, height / 2.0),new Real3(corner.X2, -corner.X2, height / 2.0),

                new Real3(-corner.X1, corner.X1, -height / 2.0),new Real3(corner.X1, corner.X1, -height / 2.0),
                new Real3(-corner.X2, corner.X2, height / 2.0),new Real3(corner.X2, corner.X2, height / 2.0),

                new Real3(-corner.X1, -corner.X1, -height / 2.0),new Real3(corner.X1, -corner.X1, -height / 2.0), 
                new Real3(-corner.X1, corner.X1, -height / 2.0),new Real3(corner.X1, corner.X1, -height / 2.0),
                new Real3(-corner.X2, -corner.X2, height / 2.0),new Real3(corner.X2, -corner.X2, height / 2.0),
                new Real3(-corner.X2, corner.X2, height / 2.0),new Real3(corner.X2, corner.X2, height / 2.0)
            };

            // Outward normal of the +X1 side face: crossing the +X2 axis with the slope direction
            // (topHalf - bottomHalf, 0, height) gives (height, 0, bottomHalf - topHalf). For width
            // (30, 15) and height 30 that is (30, 0, 7.5), tilted upward because the top is
            // narrower; the vector is not scaled to unit length here.
            var normal = Function.ProductCross(Real3.PositiveX2, new Real3(corner.X2 - corner.X1, 0.0, height));
            // Rotating that normal about X3 by pi, 0, 3pi/2 and pi/2 gives the normals of the -X1,
            // +X1, -X2 and +X2 faces, in the order of the vertex groups. In the example above
            // these are (-30, 0, 7.5), (30, 0, 7.5), (0, -30, 7.5) and (0, 30, 7.5).
            var normalX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi) * normal;
            var normalY3 = Quaternion.FromAxisAngle(Real3.PositiveX3, 0) * normal;
            var normalZX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi + Constant.Pi / 2) * normal;
            var normalYX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi / 2) * normal;
            var normalNegativeX3 = Real3.NegativeX3;
            var normalPositiveX3 = Real3.PositiveX3;

            // One normal per position, index for index, so this array must keep the same length
            // and grouping as positions.
            var normals = new[]
            {
                 normalX3,normalX3,normalX3,normalX3,
                 normalY3,normalY3,normalY3, normalY3,
                 normalZX3,normalZX3,normalZX3,normalZX3,
                 normalYX3, normalYX3,normalYX3,normalYX3,
                 normalNegativeX3,normalNegativeX3,normalNegativeX3,normalNegativeX3,
                 normalPositiveX3, normalPositiveX3,normalPositiveX3,normalPositiveX3
            };

            // The outlines of the two X1 side faces supply the four slanted edges plus two bottom
            // and two top edges. The four pairs from the X2 side faces add the remaining bottom
            // and top edges, for all 12 frustum edges.
            var edges = new[]
            {
                new Natural2(2, 3),new Natural2(3, 1),new Natural2(1, 0),new Natural2(0, 2),
                new Natural2(4, 5),new Natural2(5, 7),new Natural2(7, 6),new Natural2(6, 4),
                new Natural2(8, 9),new Natural2(11, 10),new Natural2(14, 15),new Natural2(13, 12)
            };

            // Two triangles per quad. The bottom and top quads use vertices 16-23, which repeat
            // corners already present in the side groups.
            var faces = new[]
            {
                new Natural3(2, 3, 1),new Natural3(1,0,2),
                new Natural3(4, 5, 7),new Natural3(7,6,4),
                new Natural3(8,9,11),new Natural3(11,10,8),
                new Natural3(14,15,13),new Natural3(13,12,14),
                new Natural3(18,19,17), new Natural3(17,16,18),
                new Natural3(20,21,23), new Natural3(23, 22, 20)
            };

            // The counts passed match the array lengths: 24 positions, 12 edges and 12 triangles.
            mesh.SetData(24, 12, 12, positions, normals, edges, faces);
        }

        /// <summary>
        /// Emits a pyramid with a square base of side width.X1 and its apex on the X3 axis. The
        /// four side triangles each own three vertices (0-11, with an apex copy at every third
        /// index), and 12-15 form the base.
        /// </summary>
        private static void CreateFull(IRenderMesh mesh, Real2 width, double height, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            var corner = width / 2.0;
            var positions = new[]
            {
                new Real3(-corner.X1, -corner.X1, -height / 2.0),
                new Real3(-corner.X1, corner.X1, -height / 2.0),
                new Real3(0.0, 0.0, height / 2.0),
                new Real3(corner.X1, -corner.X1, -height / 2.0),
                new Real3(corner.X1, corner.X1, -height / 2.0),
                new Real3(0.0, 0.0, height / 2.0),
                new Real3(-corner.X1, -corner.X1, -height / 2.0),
                new Real3(corner.X1, -corner.X1, -height / 2.0),
                new Real3(0.0, 0.0, height / 2.0),
                new Real3(-corner.X1, corner.X1, -height / 2.0),
                new Real3(corner.X1, corner.X1, -height / 2.0),
                new Real3(0.0, 0.0, height / 2.0),
                new Real3(-corner.X1, -corner.X1, -height / 2.0),
                new Real3(corner.X1, -corner.X1, -height / 2.0),
                new Real3(-corner.X1, corner.X1, -height / 2.0),
                new Real3(corner.X1, corner.X1, -height / 2.0)
            };

            // Same construction as the frustum with the top half-side at zero, so the +X1 normal
            // is (height, 0, bottomHalf); for width (30, 0) and height 30 it is (30, 0, 15).
            var normal = Function.ProductCross(Real3.PositiveX2, new Real3(corner.X2 - corner.X1, 0.0, height));
            var normalX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi) * normal;
            var normalY3 = Quaternion.FromAxisAngle(Real3.PositiveX3, 0) * normal;
            var normalZX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi + Constant.Pi / 2) * normal;
            var normalYX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi / 2) * normal;
            var normalNegativeX3 = Real3.NegativeX3;

            var normals = new[]
            {
                 normalX3,normalX3,normalX3,
                 normalY3,normalY3,normalY3,
                 normalZX3,normalZX3,normalZX3,
                 normalYX3,normalYX3,normalYX3,
                 normalNegativeX3,normalNegativeX3,normalNegativeX3, normalNegativeX3
            };

            // Four slanted edges run from each base corner to an apex copy, then come the four
            // base edges among 12-15, for 8 in total.
            var edges = new[]
            {
                new Natural2(0, 2), new Natural2(4, 5),
                new Natural2(7, 8), new Natural2(9, 11),
                new Natural2(12, 13), new Natural2(12, 14),
                new Natural2(13, 15), new Natural2(14 ,15)
            };

            // Four side triangles and two for the base, so SetData receives 16 positions, 8 edges
            // and 6 triangles.
            var faces = new []
            {
                new Natural3(1, 0, 2), new Natural3(4, 5, 3),
                new Natural3(6, 7, 8), new Natural3(9, 11, 10),
                new Natural3(12, 14, 15), new Natural3(15, 13, 12)
            };

            mesh.SetData(16, 8, 6, positions, normals, edges, faces);
        }

        /// <summary>
        /// Mirror of CreateFull across the X3 = 0 plane: the square of side width.X2 sits at
        /// +height/2 and the apex at -height/2, with the same vertex, edge and normal grouping.
        /// </summary>
        private static void CreateFullLower(IRenderMesh mesh, Real2 width, double height, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            var corner = width / 2.0;
            var positions = new[]
            {
                new Real3(-corner.X2, -corner.X2, height / 2.0),
                new Real3(-corner.X2, corner.X2, height / 2.0),
                new Real3(0.0, 0.0, -height / 2.0),
                new Real3(corner.X2, -corner.X2, height / 2.0),
                new Real3(corner.X2, corner.X2, height / 2.0), 
                new Real3(0.0, 0.0, -height / 2.0),
                new Real3(-corner.X2, -corner.X2, height / 2.0),
                new Real3(corner.X2, -corner.X2, height / 2.0),
                new Real3(0.0, 0.0, -height / 2.0), 
                new Real3(-corner.X2, corner.X2, height / 2.0),
                new Real3(corner.X2, corner.X2, height / 2.0),
                new Real3(0.0, 0.0, -height / 2.0), 
                new Real3(-corner.X2, -corner.X2, height / 2.0),
                new Real3(corner.X2, -corner.X2, height / 2.0),
                new Real3(-corner.X2, corner.X2, height / 2.0),
                new Real3(corner.X2, corner.X2, height / 2.0)
            };

            // With the bottom half-side at zero, the +X1 normal becomes (height, 0, -topHalf) and
            // tilts downward; width (0, 15) and height 30 give (30, 0, -7.5).
            var normal = Function.ProductCross(Real3.PositiveX2, new Real3(corner.X2 - corner.X1, 0.0, height));
            var normalX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi) * normal;
            var normalY3 = Quaternion.FromAxisAngle(Real3.PositiveX3, 0) * normal;
            var normalZX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi + Constant.Pi / 2) * normal;
            var normalYX3 = Quaternion.FromAxisAngle(Real3.PositiveX3, Constant.Pi / 2) * normal;
            // The square cap lies on top in this solid, so its normal points along +X3.
            var normalNegativeX3 = Real3.PositiveX3;

            var normals = new[]
            {
                 normalX3,normalX3,normalX3,
                 normalY3,normalY3,normalY3,
                 normalZX3,normalZX3,normalZX3,
                 normalYX3,normalYX3,normalYX3,
                 normalNegativeX3,normalNegativeX3, normalNegativeX3, normalNegativeX3
            };

            var edges = new[]
            {
                new Natural2(0, 2), new Natural2(4, 5),
                new Natural2(7, 8), new Natural2(9, 11),
                new Natural2(12, 13), new Natural2(12, 14),
                new Natural2(13, 15), new Natural2(14 ,15)
            };

            // Each triangle lists the same vertices as in CreateFull with two indices swapped.
            // Mirroring in X3 reverses orientation, and the swap restores the same winding
            // relative to the surface.
            var faces = new[]
            {
                new Natural3(1, 2, 0), new Natural3(4, 3, 5),
                new Natural3(6, 8, 7), new Natural3(9, 10, 11),
                new Natural3(12, 15, 14), new Natural3(15 ,12, 13)
            };

            mesh.SetData(16, 8, 6, positions, normals, edges, faces);
        }
    }
}
