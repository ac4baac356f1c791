/*
 * Holds the four corners of a quad, each with a normal and a texel, in arrays of four that every
 * constructor allocates. Because of that, the properties never return null and any entry left
 * unset keeps its default value. The geometric members read only the corner positions: the normal
 * uses corners 0, 1 and 2, the area splits the quad along the diagonal from corner 0 to corner 2,
 * and IsPlanar tests all four corners.
 */
using System;
using Ixbera.Base.Math;

namespace Ixbera.Main.Geometry
{
    public sealed class MeshRectangle
    {
        /// <summary>
        /// The properties return these arrays themselves, so callers can change corners in place;
        /// readonly only stops the fields from being reassigned.
        /// </summary>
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
            // Only corners 0, 1 and 2 are used, so for a non-planar quad the fourth corner has no
            // effect on this normal.
            get { return (Function.ProductCross(Vertices[0] - Vertices[1], Vertices[0] - Vertices[2])).Normalized; }
        }

        /// <summary>
        /// Heron's formula on the triangles formed by corners 0, 1, 2 and 0, 2, 3, which share the
        /// diagonal from corner 0 to 2. Example: a 3 by 4 rectangle gives two triangles with sides
        /// 3, 4 and 5, each with s = 6 and area sqrt(6·3·2·1) = 6, so 12 in all.
        /// </summary>
        public Double SurfaceArea
        {
            get
            {
                Double length1 = (Vertices[1] - Vertices[0]).Magnitude;
                Double length2 = (Vertices[2] - Vertices[1]).Magnitude;
                // length3 is the diagonal from corner 0 to corner 2, and it is counted as a side
                // of both triangles.
                Double length3 = (Vertices[0] - Vertices[2]).Magnitude;
                Double halfSurP = (length1 + length2 + length3) / 2d;
                Double surface = System.Math.Sqrt(halfSurP * (halfSurP - length1) * (halfSurP - length2) * (halfSurP - length3));
                Double length4 = (Vertices[3] - Vertices[2]).Magnitude;
                Double length5 = (Vertices[0] - Vertices[3]).Magnitude;
                Double halfSurQ = (length3 + length4 + length5) / 2d;
                surface += System.Math.Sqrt(halfSurQ * (halfSurQ - length3) * (halfSurQ - length4) * (halfSurQ - length5));
                return surface;
            }
        }

        public Boolean IsPlanar(Double epsilon = 0d)
        {
            Real3 diff1 = Vertices[1] - Vertices[0];
            Real3 diff2 = Vertices[2] - Vertices[0];
            Real3 diff3 = Vertices[3] - Vertices[0];
            // The box product of the three differences from corner 0 is zero exactly when all four
            // corners lie in one plane. Example: corners (0,0,0), (1,0,0), (1,1,0) and (0,1,1)
            // give a box product of 1, so the test fails for any epsilon below that.
            return Function.IsApproxZero(Function.ProductBox(diff1, diff2, diff3), epsilon);
        }

        /// <summary>
        /// Corners are stored in argument order, and any omitted normals and texels stay at their
        /// default values.
        /// </summary>
        public MeshRectangle(Integer3 indices, Real3 vertex1, Real3 vertex2, Real3 vertex3, Real3 vertex4,
            Real3 normal1 = default(Real3), Real3 normal2 = default(Real3), Real3 normal3 = default(Real3), Real3 normal4 = default(Real3),
            Real2 texel1 = default(Real2), Real2 texel2 = default(Real2), Real2 texel3 = default(Real2), Real2 texel4 = default(Real2))
        {
            _Vertices = new Real3[4];
            _Vertices[0] = vertex1;
            _Vertices[1] = vertex2;
            _Vertices[2] = vertex3;
            _Vertices[3] = vertex4;

            _Normals = new Real3[4];
            _Normals[0] = normal1;
            _Normals[1] = normal2;
            _Normals[2] = normal3;
            _Normals[3] = normal4;

            _Texels = new Real2[4];
            _Texels[0] = texel1;
            _Texels[1] = texel2;
            _Texels[2] = texel3;
            _Texels[3] = texel4;
        }

        public MeshRectangle(Real3[] vertices, Real3[] normals = null, Real2[] texels = null)
        {
            _Vertices = new Real3[4];
            // A null array, or one of any length other than four, is ignored entirely and leaves
            // all four entries at default, with no partial copy; a matching array is copied
            // element by element, so later changes to it do not reach the rectangle.
            if (vertices != null && vertices.Length == 4)
            {
                _Vertices[0] = vertices[0];
                _Vertices[1] = vertices[1];
                _Vertices[2] = vertices[2];
                _Vertices[3] = vertices[3];
            }

            _Normals = new Real3[4];
            if (normals != null && normals.Length == 4)
            {
                _Normals[0] = normals[0];
                _Normals[1] = normals[1];
                _Normals[2] = normals[2];
                _Normals[3] = normals[3];
            }

            _Texels = new Real2[4];
            if (texels != null && texels.Length == 4)
            {
                _Texels[0] = texels[0];
                _Texels[1] = texels[1];
                _Texels[2] = texels[2];
                _Texels[3] = texels[3];
            }
        }

        public MeshRectangle()
        {
            _Vertices = new Real3[4];

            _Normals = new Real3[4];

            _Texels = new Real2[4];
        }
    }
}
