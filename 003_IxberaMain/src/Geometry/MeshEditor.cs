/*
 * Edits a mesh held in growable lists that mirror the arrays of MeshData, converting to and from
 * it by copying. Because of the copying, edits never reach the source mesh, and later edits never
 * reach a mesh already produced by ToMesh. AddVertex appends a position, normal and texel
 * together, which keeps those three lists the same length as long as only the Add methods grow
 * them; the constructors may start them at different lengths. The Apply methods change vertices
 * and normals in place, the Set methods only replace existing entries, and Clear empties every
 * list but leaves Structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base.Math;

namespace Ixbera.Main.Geometry
{
    public sealed class MeshEditor
    {
        /// <summary>
        /// No editing method here reads this; only ToMesh passes it on, and nothing checks it
        /// against the stored data.
        /// </summary>
        private MeshStructureType _Structure;

        private readonly List<Real3> _Vertices;
        private readonly List<Real3> _Normals;
        private readonly List<Real2> _Texels;
        private readonly List<Natural2> _Edges;
        private readonly List<Natural3> _Faces;

        public MeshStructureType Structure
        {
            get { return _Structure; }
            set { _Structure = value; }
        }

        public IEnumerable<Real3> Vertices
        {
            get { return _Vertices; }
        }

        public IEnumerable<Real3> Normals
        {
            get { return _Normals; }
        }

        public IEnumerable<Real2> Texels
        {
            get { return _Texels; }
        }

        public IEnumerable<Natural2> Edges
        {
            get { return _Edges; }
        }

        public IEnumerable<Natural3> Faces
        {
            get { return _Faces; }
        }

        public Int32 VertexCount
        {
            get { return _Vertices.Count; }
        }

        public Int32 EdgeCount
        {
            get { return _Edges.Count; }
        }

        public Int32 FaceCount
        {
            get { return _Faces.Count; }
        }

        public Real3 FindFaceNormal(UInt64 index)
        {
            // Builds on the differences from the face's first corner to the other two. Example:
            // corners (0,0,0), (1,0,0) and (0,1,0) give (-1,0,0) and (0,-1,0), whose cross product
            // is (0,0,1); swapping the second and third indices swaps the arguments and flips the
            // sign.
            Natural3 indices = GetFace(index);

            Real3 diff1 = GetVertex(indices.N1) - GetVertex(indices.N2);
            Real3 diff2 = GetVertex(indices.N1) - GetVertex(indices.N3);

            return (Function.ProductCross(diff1, diff2)).Normalized;
        }

        public MeshData ToMesh(String name)
        {
            // ToArray copies each list, so the returned mesh owns its arrays and its Bounds
            // reflect the vertices as they are at this call.
            return new MeshData(name, _Structure,
                _Vertices.ToArray(), _Normals.ToArray(), _Texels.ToArray(), _Edges.ToArray(), _Faces.ToArray());
        }

        public void ApplyTransform(Real4x4 transform)
        {
            for (Int32 i = 0; i < _Vertices.Count; i++)
            {
                _Vertices[i] = Function.TransformPosition(transform, _Vertices[i]);
            }

            // The inverse transpose keeps normals perpendicular to surfaces when the transform
            // scales unevenly; for a pure rotation it equals the transform itself.
            Real4x4 normalTransform = transform.Inverted.Transposed;
            // This loop runs to the normal count, which may differ from the vertex count.
            for (Int32 i = 0; i < _Normals.Count; i++)
            {
                _Normals[i] = Function.TransformPosition(normalTransform, _Normals[i]);
            }
        }

        public void ApplyRotation(Quaternion rotation)
        {
            for (Int32 i = 0; i < _Vertices.Count; i++)
            {
                _Vertices[i] = Function.Rotate(rotation, _Vertices[i]);
            }
            // Normals turn with the same quaternion, because a rotation keeps them perpendicular
            // without needing an inverse transpose.
            for (Int32 i = 0; i < _Normals.Count; i++)
            {
                _Normals[i] = Function.Rotate(rotation, _Normals[i]);
            }
        }

        public void ApplyTranslation(Real3 translation)
        {
            // Only positions move, since normals are directions and are unaffected by a
            // translation.
            for (Int32 i = 0; i < _Vertices.Count; i++)
            {
                _Vertices[i] += translation;
            }
        }

        /// <summary>
        /// The UInt64 index is cast to Int32 for the list, and an index at or past the count throws
        /// ArgumentOutOfRangeException from the list; the other Get methods below do the same.
        /// </summary>
        public Real3 GetVertex(UInt64 index)
        {
            return _Vertices[(Int32)index];
        }

        public Real3 GetNormal(UInt64 index)
        {
            return _Normals[(Int32)index];
        }

        public Real2 GetTexel(UInt64 index)
        {
            return _Texels[(Int32)index];
        }

        public Natural2 GetEdge(UInt64 index)
        {
            return _Edges[(Int32)index];
        }

        public Natural3 GetFace(UInt64 index)
        {
            return _Faces[(Int32)index];
        }

        public void SetVertex(UInt64 index, Real3 vertex)
        {
            // Only replaces an existing entry and never appends, so an index equal to VertexCount
            // throws IndexOutOfRangeException; AddVertex is the way to grow the list, and every
            // Set method below uses this same bound.
            if (0UL <= index && index < (UInt64)_Vertices.Count)
            {
                _Vertices[(Int32)index] = vertex;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public void SetNormal(UInt64 index, Real3 normal)
        {
            if (0UL <= index && index < (UInt64)_Normals.Count)
            {
                _Normals[(Int32)index] = normal;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public void SetTexel(UInt64 index, Real2 texel)
        {
            if (0UL <= index && index < (UInt64)_Texels.Count)
            {
                _Texels[(Int32)index] = texel;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public void SetEdge(UInt64 index, Natural2 edge)
        {
            if (0UL <= index && index < (UInt64)_Edges.Count)
            {
                _Edges[(Int32)index] = edge;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public void SetFace(UInt64 index, Natural3 face)
        {
            if (0UL <= index && index < (UInt64)_Faces.Count)
            {
                _Faces[(Int32)index] = face;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        public void Clear()
        {
            // Structure is kept, so a cleared editor can be refilled as the same kind of mesh.
            _Vertices.Clear();
            _Normals.Clear();
            _Texels.Clear();
            _Edges.Clear();
            _Faces.Clear();
        }

        public UInt64 AddVertex(Real3 vertex, Real3 normal = default(Real3), Real2 texel = default(Real2))
        {
            // Appending a normal and texel with every vertex keeps index i valid in all three
            // lists, which MeshData.Triangles needs in order to read normals and texels. Example:
            // with 5 vertices already stored, the new vertex gets index 5.
            _Vertices.Add(vertex);
            _Normals.Add(normal);
            _Texels.Add(texel);
            return (UInt64)_Vertices.Count - 1UL;
        }

        public UInt64 AddEdge(Natural2 edge)
        {
            _Edges.Add(edge);
            return (UInt64)_Edges.Count - 1UL;
        }

        public Int32 AddFace(Natural3 face)
        {
            // The face's indices are not checked against the vertex count, so a face can be added
            // before its vertices exist.
            _Faces.Add(face);
            return _Faces.Count - 1;
        }

        public Int32 AddTriangle(MeshTriangle triangle)
        {
            // Each call appends three new vertices even when the corners match vertices already
            // stored, so two triangles sharing an edge add six vertices. Example: starting from 3
            // vertices, the new face is (3, 4, 5).
            UInt64[] vertexIndices = new UInt64[3];
            for (Int32 i = 0; i < 3; i++)
            {
                vertexIndices[i] = AddVertex(triangle.Vertices[i], triangle.Normals[i], triangle.Texels[i]);
            }
            return AddFace(new Natural3(vertexIndices[0], vertexIndices[1], vertexIndices[2]));
        }

        public Int32 AddRectangle(MeshRectangle rectangle)
        {
            for (Int32 i = 0; i < 4; i++)
            {
                AddVertex(rectangle.Vertices[i], rectangle.Normals[i], rectangle.Texels[i]);
            }

            return 0;
        }

        public MeshEditor(MeshStructureType structure, IEnumerable<Real3> vertices,
            IEnumerable<Real3> normals, IEnumerable<Real2> texels, IEnumerable<Natural2> edges, IEnumerable<Natural3> faces)
        {
            _Structure = structure;

            // Each sequence is copied into a new list and a null one becomes an empty list; the
            // list lengths are not checked against each other.
            _Vertices = (vertices != null) ?
                new List<Real3>(vertices) : new List<Real3>();
            _Normals = (normals != null) ?
                new List<Real3>(normals) : new List<Real3>();
            _Texels = (texels != null) ?
                new List<Real2>(texels) : new List<Real2>();
            _Edges = (edges != null) ?
                new List<Natural2>(edges) : new List<Natural2>();
            _Faces = (faces != null) ?
                new List<Natural3>(faces) : new List<Natural3>();
        }

        /// <summary>
        /// Copies the mesh's data, so editing never changes that MeshData.
        /// </summary>
        public MeshEditor(MeshData mesh) : this(mesh.Structure, mesh.Vertices, mesh.Normals, mesh.Texels, mesh.Edges, mesh.Faces)
        { }

        /// <summary>
        /// Starts with the None structure, unlike the parameterless MeshData, which uses Faces.
        /// </summary>
        public MeshEditor() : this(MeshStructureType.None, null, null, null, null, null)
        { }
    }
}
