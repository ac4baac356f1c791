/*
 * Holds one triangle's three corners, each with a normal and a texel, in arrays of three that
 * every constructor allocates, so any entry left unset keeps its default value. MeshData.Triangles
 * builds these from face indices, and MeshEditor.AddTriangle turns one back into three new
 * vertices and a face. SurfaceNormal and SurfaceArea read only the positions.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Main.Geometry
{
    public sealed class MeshTriangle
    {
        private readonly Real3[] _Vertices;
        private readonly Real3[] _Normals;
        private readonly Real2[] _Texels;

        public Real3[] Vertices
        {
            get { return _Vertices; }
        }

        public Real3[] Normals
        {
            get { return _Normals; }
        }

        public Real2[] Texels
        {
            get { return _Texels; }
        }

        public Real3 SurfaceNormal
        {
            get
            {
                // The orientation follows corner order: swapping corners 2 and 3 swaps the two
                // differences and flips the sign of the result.
                Real3 cross = Function.ProductCross(Vertices[0] - Vertices[1], Vertices[0] - Vertices[2]);
                return cross.Normalized;
            }
        }

        public Double SurfaceArea
        {
            get
            {
                // Heron's formula: sides 5, 5 and 6 give s = 8 and an area of sqrt(8·3·3·2) = 12.
                // For collinear corners the product is near zero, and rounding can make it
                // slightly negative, in which case Math.Sqrt returns NaN.
                Double length1 = (Vertices[1] - Vertices[0]).Magnitude;
                Double length2 = (Vertices[2] - Vertices[1]).Magnitude;
                Double length3 = (Vertices[0] - Vertices[2]).Magnitude;
                Double halfSurP = (length1 + length2 + length3) / 2d;
                Double surface = System.Math.Sqrt(halfSurP * (halfSurP - length1) * (halfSurP - length2) * (halfSurP - length3));
                return surface;
            }
        }

        /// <summary>
        /// Any omitted normals and texels stay at their defaults, as in the vertex-only path of
        /// MeshData.Triangles.
        /// </summary>
        public MeshTriangle(Natural3 indices, Real3 vertex1, Real3 vertex2, Real3 vertex3,
            Real3 normal1 = default(Real3), Real3 normal2 = default(Real3), Real3 normal3 = default(Real3),
            Real2 texel1 = default(Real2), Real2 texel2 = default(Real2), Real2 texel3 = default(Real2))
        {
            _Vertices = new Real3[3];
            _Vertices[0] = vertex1;
            _Vertices[1] = vertex2;
            _Vertices[2] = vertex3;

            _Normals = new Real3[3];
            _Normals[0] = normal1;
            _Normals[1] = normal2;
            _Normals[2] = normal3;

            _Texels = new Real2[3];
            _Texels[0] = texel1;
            _Texels[1] = texel2;
            _Texels[2] = texel3;
        }

        public MeshTriangle(Real3[] vertices, Real3[] normals = null, Real2[] texels = null)
        {
            _Vertices = new Real3[3];
            // A null array, or one not exactly three long, leaves every entry at default; a
            // matching array is copied element by element.
            if (vertices != null && vertices.Length == 3)
            {
                _Vertices[0] = vertices[0];
                _Vertices[1] = vertices[1];
                _Vertices[2] = vertices[2];
            }

            _Normals = new Real3[3];
            if (normals != null && normals.Length == 3)
            {
                _Normals[0] = normals[0];
                _Normals[1] = normals[1];
                _Normals[2] = normals[2];
            }

            _Texels = new Real2[3];
            if (texels != null && texels.Length == 3)
            {
                _Texels[0] = texels[0];
                _Texels[1] = texels[1];
                _Texels[2] = texels[2];
            }
        }

        public MeshTriangle()
        {
            _Vertices = new Real3[3];

            _Normals = new Real3[3];

            _Texels = new Real2[3];
        }
    }
}
