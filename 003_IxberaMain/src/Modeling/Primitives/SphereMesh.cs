/*
 * Builds a sphere triangle mesh, with optional wireframe edges, and writes it into a render mesh.
 * Vertices form latitude rings with the same number of longitude steps, followed by two pole
 * vertices. Faces join neighbouring rings, and each pole fans out to its nearest ring. The
 * wireframe traces the equator and four meridians. The sphere model calls this with medium
 * tesselation and basic wireframe.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Math = Ixbera.Base.Math.Function;

namespace Ixbera.Main.Modeling.Primitives
{
    /// <summary>
    /// Represents the methods for converting a shape to a mesh.
    /// </summary>
    public static class SphereMesh
    {
        #region Methods

        /// <summary>
        /// Updates the mesh from a sphere shape.
        /// </summary>
        /// <param name="mesh">Reference to the render mesh.</param>
        /// <param name="radius">Reference to the radius.</param>
        /// <param name="tesselationDetail">Reference to the tesselation detail factor.</param>
        /// <param name="wireframeDetail">Reference to the wireframe detail factor.</param>
        public static void Create(IRenderMesh mesh, double radius, MeshTesselationDetail tesselationDetail, MeshWireframeDetail wireframeDetail)
        {
            // A negative or near-zero radius leaves the mesh empty instead of degenerate.
            if ((radius < 0) || Math.IsApproxZero(radius))
            {
                mesh.Clear();

                return;
            }

            // Compute mesh parameters

            ulong longitudeTesselations = default,
                latitudeTesselations = default;

            // Each level doubles both counts of the level below and keeps twice as many longitude
            // divisions as latitude divisions. Unknown values fall back to the medium pair, 64 by
            // 32.
            switch (tesselationDetail)
            {
                case MeshTesselationDetail.Lowest:
                    longitudeTesselations = 16;
                    latitudeTesselations = 8;
                    break;

                case MeshTesselationDetail.Low:
                    longitudeTesselations = 32;
                    latitudeTesselations = 16;
                    break;

                case MeshTesselationDetail.Medium:
                    longitudeTesselations = 64;
                    latitudeTesselations = 32;
                    break;

                case MeshTesselationDetail.High:
                    longitudeTesselations = 128;
                    latitudeTesselations = 64;
                    break;

                case MeshTesselationDetail.Highest:
                    longitudeTesselations = 256;
                    latitudeTesselations = 128;
                    break;

                default:
                    longitudeTesselations = 64;
                    latitudeTesselations = 32;
                    break;
            }

            // There are latitude divisions minus one rings of longitude vertices, plus two poles:
            // for medium, 31 * 64 + 2 = 1986. These counts only size the lists.
            var vertexCount = (latitudeTesselations - 1) * longitudeTesselations + 2;
            var faceCount = (latitudeTesselations - 3) * (longitudeTesselations + 2);
            // The wireframe is the equator ring plus four pole-to-pole meridians of
            // latitude-divisions segments each, so medium gives 64 + 4 * 32 = 192 edges.
            var edgeCount = wireframeDetail == MeshWireframeDetail.None ?
                0 : (long)(longitudeTesselations + 4 * latitudeTesselations);

            // Create vertices

            var vertexPositions = new List<Real3>((int)vertexCount);
            var vertexNormals = new List<Real3>((int)vertexCount);

            // Ring n tilts the X1 unit vector about X2 by an angle running from just under pi/2 to
            // just above -pi/2, so the poles are left out. Its vertices start at index (n - 1) *
            // longitude divisions.
            for (ulong n = 1; n < latitudeTesselations; n++)
            {
                var position1 = Quaternion.FromAxisAngle(Real3.PositiveX2,
                    Constant.Pi / 2 - Constant.Pi * n / latitudeTesselations) * Real3.PositiveX1;

                for (ulong m = 0; m < longitudeTesselations; m++)
                {
                    // Turning about X3 sets the longitude. The unit vector serves as the normal
                    // and, scaled by the radius, as the position.
                    var position2 = Quaternion.FromAxisAngle(Real3.PositiveX3,
                        Constant.TwoPi * m / longitudeTesselations) * position1;
                    var position3 = position2 * radius;

                    vertexPositions.Add(position3);
                    vertexNormals.Add(position2);
                }
            }

            // Create faces

            var faceIndices = new List<Natural3>((int)faceCount);

            // Zero-based ring n joins ring n + 1 with two triangles per longitude step. The modulo
            // closes the seam: with 64 divisions, n = 0 and m = 63 use indices 63, 0, 64 and 127.
            for (ulong n = 0; n < latitudeTesselations - 2; n++)
            {
                for (ulong m = 0; m < longitudeTesselations; m++)
                {
                    var index1 = n * longitudeTesselations + m;
                    var index2 = n * longitudeTesselations + (m + 1) % longitudeTesselations;
                    var index3 = (n + 1) * longitudeTesselations + (m + 1) % longitudeTesselations;
                    var index4 = (n + 1) * longitudeTesselations + m;

                    faceIndices.Add(new Natural3(index1, index2, index3));
                    faceIndices.Add(new Natural3(index1, index3, index4));
                }
            }

            // Create caps

            vertexPositions.Add(new Real3(0, 0, -radius));
            vertexNormals.Add(Real3.NegativeX3);

            // The -radius pole follows the rings at index (latitude - 1) * longitude, which is
            // 1984 for medium. It is fanned to the first ring, which the face loop leaves open.
            var index5 = (ulong)(vertexPositions.Count - 1);

            for (ulong m = 0; m < longitudeTesselations; m++)
            {
                var index6 = index5;
                var index7 = m;
                var index8 = (m + 1) % longitudeTesselations;

                faceIndices.Add(new Natural3(index7, index6, index8));
            }

            vertexPositions.Add(new Real3(0, 0, radius));
            vertexNormals.Add(Real3.PositiveX3);

            // The +radius pole takes the next index and fans to the last ring, which starts at
            // (latitude - 2) * longitude, 1920 for medium.
            var index9 = (ulong)(vertexPositions.Count - 1);

            for (ulong m = 0; m < longitudeTesselations; m++)
            {
                var index10 = index9;
                var index11 = (latitudeTesselations - 2) * longitudeTesselations + m;
                var index12 = (latitudeTesselations - 2) * longitudeTesselations + (m + 1) % longitudeTesselations;

                faceIndices.Add(new Natural3(index10, index11, index12));
            }

            // Create edges

            var edgeIndices = new List<Natural2>((int)edgeCount);

            if ((wireframeDetail != MeshWireframeDetail.None))
            {
                for (ulong m = 0; m < longitudeTesselations; m++)
                {
                    // Ring latitude / 2 - 1 has a zero tilt angle; for medium it is ring 15, with
                    // indices 960 to 1023. It is traced as a closed loop.
                    edgeIndices.Add(new Natural2((latitudeTesselations / 2 - 1) * longitudeTesselations + m,
                        (latitudeTesselations / 2 - 1) * longitudeTesselations + (m + 1) % longitudeTesselations));
                }

                for (ulong m = 0; m < 4; m++)
                {
                    // Four columns a quarter turn apart (0, 16, 32 and 48 for 64 divisions) each
                    // run from the -radius pole through every ring to the +radius pole.
                    var offset = m * longitudeTesselations / 4;

                    edgeIndices.Add(new Natural2(index5, offset));

                    for (ulong n = 0; n < latitudeTesselations - 2; n++)
                    {
                        edgeIndices.Add(new Natural2(n * longitudeTesselations + offset,
                            (n + 1) * longitudeTesselations + offset));
                    }

                    edgeIndices.Add(new Natural2((latitudeTesselations - 2) * longitudeTesselations + offset, index9));
                }
            }

            // Update data

            if (faceIndices.Count > 0 && edgeIndices.Count > 0)
            {
                // With a positive radius the face list is never empty, so one of the two branches
                // always runs. Only surface data is written when no wireframe was requested.
                mesh.SetData((ulong)vertexPositions.Count,
                    (ulong)edgeIndices.Count,
                    (ulong)faceIndices.Count,
                    vertexPositions.ToArray(),
                    vertexNormals.ToArray(),
                    edgeIndices.ToArray(),
                    faceIndices.ToArray());
            }
            else if (faceIndices.Count > 0)
            {
                mesh.SetSurfaceData((ulong)vertexPositions.Count,
                    (ulong)faceIndices.Count,
                    vertexPositions.ToArray(),
                    vertexNormals.ToArray(),
                    faceIndices.ToArray());
            }
        }

        #endregion
    }
}
