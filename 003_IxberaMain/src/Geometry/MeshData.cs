/*
 * Stores a mesh as parallel arrays of positions, normals and texels addressed by vertex index,
 * plus edges and faces whose components are those vertex indices. The constructor replaces null
 * arrays with empty ones and computes Bounds once from the vertices, keeping the arrays it
 * receives by reference rather than copying them. Triangles walks the faces lazily and looks up
 * each corner by index. The two Combine methods build new meshes by appending arrays and shifting
 * the second mesh's indices past the first mesh's vertices; the sequence form folds pairwise
 * through the two-mesh form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixbera.Base.Math;

namespace Ixbera.Main.Geometry
{
    public sealed class MeshData
    {
        private readonly String _Name;
        private readonly MeshStructureType _Structure;

        private readonly Real3[] _Vertices;
        private readonly Real3[] _Normals;
        private readonly Real2[] _Texels;
        private readonly Natural2[] _Edges;
        private readonly Natural3[] _Faces;

        /// <summary>
        /// Computed only in the constructor, so it does not follow later changes made through the
        /// arrays that were passed in.
        /// </summary>
        private readonly AlignedBox _Bounds;

        public String Name
        {
            get { return _Name; }
        }

        public MeshStructureType Structure
        {
            get { return _Structure; }
        }

        /// <summary>
        /// Normals and texels are read per vertex index, so this path expects at least as many
        /// normals and texels as vertices. When either array is shorter, only vertices are read.
        /// </summary>
        public IEnumerable<MeshTriangle> Triangles
        {
            get
            {
                // As an iterator, nothing here runs until the caller starts enumerating; the check
                // is made once at that point, so a single enumeration never switches between the
                // two loops.
                if (_Normals.Length >= _Vertices.Length && _Texels.Length >= _Vertices.Length)
                {
                    for (UInt64 i = 0; i < (UInt64)FaceCount; i++)
                    {
                        // Each face holds three vertex indices, so a face (0, 2, 3) yields corners
                        // 0, 2 and 3 with the normals and texels at those same indices; an index
                        // past the vertex array throws IndexOutOfRangeException partway through
                        // enumeration.
                        Natural3 indices = GetFace(i);

                        yield return new MeshTriangle(indices,
                            GetVertex(indices.N1), GetVertex(indices.N2), GetVertex(indices.N3),
                            GetNormal(indices.N1), GetNormal(indices.N2), GetNormal(indices.N3),
                            GetTexel(indices.N1), GetTexel(indices.N2), GetTexel(indices.N3));
                    }
                }
                else
                {
                    for (UInt64 i = 0; i < (UInt64)FaceCount; i++)
                    {
                        Natural3 indices = GetFace(i);

                        yield return new MeshTriangle(indices,
                            GetVertex(indices.N1), GetVertex(indices.N2), GetVertex(indices.N3));
                    }
                }
            }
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

        public AlignedBox Bounds
        {
            get { return _Bounds; }
        }

        public Int32 VertexCount
        {
            get { return _Vertices.Length; }
        }

        public Int32 EdgeCount
        {
            get { return _Edges.Length; }
        }

        public Int32 FaceCount
        {
            get { return _Faces.Length; }
        }

        /// <summary>
        /// The UInt64 index goes straight into the array, so an index at or past the array length
        /// throws IndexOutOfRangeException; the other Get methods below behave the same way.
        /// </summary>
        public Real3 GetVertex(UInt64 index)
        {
            return _Vertices[index];
        }

        public Real3 GetNormal(UInt64 index)
        {
            return _Normals[index];
        }

        public Real2 GetTexel(UInt64 index)
        {
            return _Texels[index];
        }

        public Natural2 GetEdge(UInt64 index)
        {
            return _Edges[index];
        }

        public Natural3 GetFace(UInt64 index)
        {
            return _Faces[index];
        }

        public static MeshData Combine(MeshData mesh1, MeshData mesh2)
        {
            // The structure check runs before any array is built, so a mismatch costs no copying.
            if (mesh1.Structure != mesh2.Structure)
                throw new Exception("Incompatible structures.");

            MeshStructureType structure = mesh1.Structure;

            // The vertices of mesh2 land after those of mesh1, so mesh2 vertex k becomes vertex k
            // plus mesh1's vertex count.
            Real3[] vertices1 = mesh1._Vertices;
            Real3[] vertices2 = mesh2._Vertices;
            Real3[] vertices3 = new Real3[vertices1.Length + vertices2.Length];
            Array.Copy(vertices1, vertices3, vertices1.Length);
            Array.Copy(vertices2, 0, vertices3, vertices1.Length, vertices2.Length);

            // Normals and texels are appended at their own lengths, so they stay lined up with
            // vertex indices only when mesh1 has as many normals and texels as vertices; otherwise
            // mesh2's normals start at a different index than its vertices.
            Real3[] normals1 = mesh1._Normals;
            Real3[] normals2 = mesh2._Normals;
            Real3[] normals3 = new Real3[normals1.Length + normals2.Length];
            Array.Copy(normals1, normals3, normals1.Length);
            Array.Copy(normals2, 0, normals3, normals1.Length, normals2.Length);

            Real2[] texels1 = mesh1._Texels;
            Real2[] texels2 = mesh2._Texels;
            Real2[] texels3 = new Real2[texels1.Length + texels2.Length];
            Array.Copy(texels1, texels3, texels1.Length);
            Array.Copy(texels2, 0, texels3, texels1.Length, texels2.Length);

            Natural2[] edges1 = mesh1._Edges;
            Natural2[] edges2 = mesh2._Edges;
            Natural2[] edges3 = new Natural2[edges2.Length];
            // Example: after a mesh1 with 4 vertices, an edge (0, 1) of mesh2 becomes (4, 5),
            // while mesh1's edges keep their indices.
            Int32 edgesOffset = vertices1.Length;
            for (UInt64 i = 0; i < (UInt64)edges2.Length; i++)
            {
                edges3[i] = new Natural2(edges2[i].N1 + (UInt64)edgesOffset,
                    edges2[i].N2 + (UInt64)edgesOffset);
            }
            Natural2[] edges = new Natural2[edges1.Length + edges3.Length];
            Array.Copy(edges1, edges, edges1.Length);
            Array.Copy(edges3, 0, edges, edges1.Length, edges3.Length);

            Natural3[] faces1 = mesh1._Faces;
            Natural3[] faces2 = mesh2._Faces;
            Natural3[] faces3 = new Natural3[faces2.Length];
            // Same offset as for edges: after a 4-vertex mesh1, a mesh2 face (0, 1, 2) becomes (4,
            // 5, 6).
            Int32 facesOffset = vertices1.Length;
            for (UInt64 i = 0; i < (UInt64)faces2.Length; i++)
            {
                faces3[i] = new Natural3(faces2[i].N1 + (UInt64)facesOffset,
                    faces2[i].N2 + (UInt64)facesOffset, faces2[i].N3 + (UInt64)facesOffset);
            }
            Natural3[] faces = new Natural3[faces1.Length + faces3.Length];
            Array.Copy(faces1, faces, faces1.Length);
            Array.Copy(faces3, 0, faces, faces1.Length, faces3.Length);

            // The result always gets the name Combined Meshes and holds freshly allocated arrays,
            // none shared with either input.
            return new MeshData("Combined Meshes",
                structure, vertices3, normals3, texels3, edges, faces);
        }

        /// <summary>
        /// The fold starts from an empty mesh with the first input's structure, so every input
        /// must share that structure or Combine throws. An empty sequence returns an empty mesh.
        /// </summary>
        public static MeshData Combine(IEnumerable<MeshData> meshes)
        {
            // For meshes A, B and C this computes Combine(Combine(Combine(empty, A), B), C), so
            // the vertices gathered so far are copied again at each step.
            MeshData result = null;
            foreach (var mesh in meshes)
            {
                if (result == null)
                    result = new MeshData("Empty Mesh", mesh.Structure, null, null, null, null, null);
                result = Combine(result, mesh);
            }
            // result stays null only for an empty sequence, and the fallback mesh then has the
            // Faces structure.
            return result ?? new MeshData();
        }

        public static void Serialize(MeshData instance, BinaryWriter writer)
        {
        }

        public static MeshData Deserialize(BinaryReader reader)
        {
            return new MeshData();
        }

        public MeshData(String name, MeshStructureType structure,
            Real3[] vertices, Real3[] normals, Real2[] texels, Natural2[] edges, Natural3[] faces)
        {
            // A null or empty name becomes Untitled Mesh.
            _Name = String.IsNullOrEmpty(name) ? "Untitled Mesh" : name;
            _Structure = structure;

            // Arrays are kept by reference, so changes the caller makes to them later show through
            // the properties while Bounds stays as computed here.
            _Vertices = vertices ?? new Real3[0];
            _Normals = normals ?? new Real3[0];
            _Texels = texels ?? new Real2[0];
            _Edges = edges ?? new Natural2[0];
            _Faces = faces ?? new Natural3[0];

            if (_Vertices.Length > 0)
            {
                // The box is seeded at the first vertex rather than at default(AlignedBox), and
                // the loop then folds in every vertex, the first one included.
                _Bounds = new AlignedBox(_Vertices[0], _Vertices[0]);
                foreach (var vertex in _Vertices)
                {
                    _Bounds |= vertex;
                }
            }
            else
            {
                // With no vertices, Bounds is left at default(AlignedBox) and is not derived from
                // any position.
                _Bounds = default(AlignedBox);
            }
        }

        /// <summary>
        /// Gives an empty mesh named Empty Mesh with the Faces structure, which the sequence form
        /// of Combine returns when it is given no meshes.
        /// </summary>
        public MeshData() : this("Empty Mesh", MeshStructureType.Faces, null, null, null, null, null)
        { }
    }
}
