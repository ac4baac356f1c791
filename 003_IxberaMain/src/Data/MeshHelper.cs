/*
 * Builds fresh vertex, normal, triangle and edge arrays from render meshes and writes them into a
 * target mesh. One of three setters is chosen by which index lists are non-empty. BakeTransform
 * copies one mesh, moving its positions by a matrix and its normals by that matrix's inverse
 * transpose. Merge concatenates several meshes, each with its own matrix, and shifts each mesh's
 * indices past the vertices already gathered. Copy and the identity overload of Merge both run
 * through the transform-aware Merge, while Invert rewrites a mesh in place. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Math;

namespace Ixbera.Main.Data
{
    public static class MeshHelper
    {
        /// <summary>
        /// Reads every element of the source into new arrays, transforming only positions and
        /// normals, then hands the arrays to the target. The index arrays are copied as they are,
        /// since the vertex order is kept.
        /// </summary>
        public static void BakeTransform(IRenderMesh sourceMesh, IRenderMesh targetMesh, Real4x4 transform)
        {
            var surfaceCount = sourceMesh.SurfaceTriangleCount;
            var wireframeCount = sourceMesh.WireframeEdgeCount;
            var vertexCount = sourceMesh.VertexCount;

            var vertices = new Real3[vertexCount];
            var normals = new Real3[vertexCount];
            var surface = new Natural3[surfaceCount];
            var wireframe = new Natural2[wireframeCount];

            // The inverse transpose keeps normals perpendicular to their surfaces when the matrix
            // scales unevenly. For example, with a scale of 2 along x, a normal is scaled by 1/2
            // along x rather than 2.
            var normalTransform = transform.Inverted.Transposed;

            for (ulong v = 0; v < vertexCount; v++)
            {
                vertices[v] = Function.TransformPosition(transform, sourceMesh.GetVertexPosition(v));
                normals[v] = Function.TransformPosition(normalTransform, sourceMesh.GetVertexNormal(v));
            }

            for (ulong s = 0; s < surfaceCount; s++)
            {
                surface[s] = sourceMesh.GetSurfaceTriangle(s);
            }

            for (ulong w = 0; w < wireframeCount; w++)
            {
                wireframe[w] = sourceMesh.GetWireframeEdge(w);
            }

            // Only triangle and edge counts pick the setter. A mesh with vertices but no triangles
            // or edges falls to the empty branch.
            if (surfaceCount > 0 && wireframeCount > 0)
            {
                targetMesh.SetData(vertexCount, wireframeCount, surfaceCount, vertices, normals, wireframe, surface);
            }
            else if (surfaceCount > 0)
            {
                targetMesh.SetSurfaceData(vertexCount, surfaceCount, vertices, normals, surface);
            }
            else if (wireframeCount > 0)
            {
                targetMesh.SetWireframeData(vertexCount, wireframeCount, vertices, normals, wireframe);
            }
            else
            {
                // Here the target is left untouched and nothing is written, unlike Merge, which
                // clears the target.
                Log.Failure($"Baking transform failure. Mesh empty.");
            }
        }

        public static void Copy(IRenderMesh sourceMesh, IRenderMesh targetMesh)
        {
            // Wraps the single mesh in an array, so the identity-transform overload of Merge
            // copies it with unchanged positions, normals and indices.
            Merge(new IRenderMesh[] { sourceMesh }, targetMesh);
        }

        /// <summary>
        /// Appends each source mesh in enumeration order. Its indices are rebased so that they
        /// point at its own vertices inside the combined lists.
        /// </summary>
        public static void Merge(IEnumerable<Tuple<IRenderMesh, Real4x4>> sourceMeshesAndTransforms, IRenderMesh targetMesh)
        {
            var vertices = new List<Real3>();
            var normals = new List<Real3>();
            var surface = new List<Natural3>();
            var wireframe = new List<Natural2>();

            foreach (var sourceMeshAndTransform in sourceMeshesAndTransforms)
            {
                var sourceMesh = sourceMeshAndTransform.Item1;
                var transform = sourceMeshAndTransform.Item2;
                var normalTransform = transform.Inverted.Transposed;

                // Reserves room for this mesh's data before appending it. The counts are cast to
                // int, so each list is sized to the running total plus this mesh.
                vertices.Capacity = vertices.Count + (int)sourceMesh.VertexCount;
                normals.Capacity = normals.Count + (int)sourceMesh.VertexCount;
                surface.Capacity = surface.Count + (int)sourceMesh.SurfaceTriangleCount;
                wireframe.Capacity = wireframe.Count + (int)sourceMesh.WireframeEdgeCount;

                // The offset is the number of vertices gathered before this mesh, so it must be
                // read before the vertex loop below. For example, after a first mesh with 4
                // vertices, the second mesh's triangle (0,1,2) becomes (4,5,6).
                var surfaceOffset = (ulong)vertices.Count;
                // Edges use the same vertex offset as triangles, because both index into the one
                // shared vertex list.
                var wireframeOffset = (ulong)vertices.Count;

                for (ulong v = 0; v < sourceMesh.VertexCount; v++)
                {
                    var vertex = sourceMesh.GetVertexPosition(v);
                    var transformedVertex = Function.TransformPosition(transform, vertex);
                    vertices.Add(transformedVertex);

                    var normal = sourceMesh.GetVertexNormal(v);
                    var transformedNormal = Function.TransformPosition(normalTransform, normal);
                    normals.Add(transformedNormal);
                }

                for (ulong s = 0; s < sourceMesh.SurfaceTriangleCount; s++)
                {
                    var triangle = sourceMesh.GetSurfaceTriangle(s);
                    var offsetTriangle = new Natural3(
                        triangle.N1 + surfaceOffset,
                        triangle.N2 + surfaceOffset,
                        triangle.N3 + surfaceOffset);
                    surface.Add(offsetTriangle);
                }

                for (ulong w = 0; w < sourceMesh.WireframeEdgeCount; w++)
                {
                    var edge = sourceMesh.GetWireframeEdge(w);
                    var offsetEdge = new Natural2(
                        edge.N1 + wireframeOffset,
                        edge.N2 + wireframeOffset);
                    wireframe.Add(offsetEdge);
                }
            }

            if (surface.Count > 0 && wireframe.Count > 0)
            {
                targetMesh.SetData((ulong)vertices.Count, (ulong)wireframe.Count, (ulong)surface.Count, vertices.ToArray(), normals.ToArray(), wireframe.ToArray(), surface.ToArray());
            }
            else if (surface.Count > 0)
            {
                targetMesh.SetSurfaceData((ulong)vertices.Count, (ulong)surface.Count, vertices.ToArray(), normals.ToArray(), surface.ToArray());
            }
            else if (wireframe.Count > 0)
            {
                targetMesh.SetWireframeData((ulong)vertices.Count, (ulong)wireframe.Count, vertices.ToArray(), normals.ToArray(), wireframe.ToArray());
            }
            else
            {
                // If no source contributes any triangle or edge, the target is cleared and any
                // gathered vertices are dropped. This includes an empty source sequence.
                targetMesh.Clear();
                Log.Warning("Mesh empty.");
            }
        }

        /// <summary>
        /// Pairs each mesh with the identity matrix, so positions stay where they are. The normals
        /// go through the identity's inverse transpose, which is also the identity.
        /// </summary>
        public static void Merge(IEnumerable<IRenderMesh> sourceMeshes, IRenderMesh targetMesh)
        {
            var transforms = new List<Tuple<IRenderMesh, Real4x4>>();
            foreach (var sourceMesh in sourceMeshes)
            {
                transforms.Add(new Tuple<IRenderMesh, Real4x4>(sourceMesh, Real4x4.Identity));
            }

            Merge(transforms, targetMesh);
        }

        /// <summary>
        /// Works in place. All data is read into lists before any setter runs, because the setters
        /// overwrite the very mesh being read.
        /// </summary>
        public static void Invert(IRenderMesh mesh)
        {
            var vertices = new List<Real3>();
            var normals = new List<Real3>();
            var surface = new List<Natural3>();
            var wireframe = new List<Natural2>();

            vertices.Capacity = vertices.Count + (int)mesh.VertexCount;
            normals.Capacity = normals.Count + (int)mesh.VertexCount;
            surface.Capacity = surface.Count + (int)mesh.SurfaceTriangleCount;
            wireframe.Capacity = wireframe.Count + (int)mesh.WireframeEdgeCount;

            for (ulong v = 0; v < mesh.VertexCount; v++)
            {
                vertices.Add(mesh.GetVertexPosition(v));
                // Reversed flips each normal so that it points to the other side of the surface.
                normals.Add(mesh.GetVertexNormal(v).Reversed);
            }

            for (ulong s = 0; s < mesh.SurfaceTriangleCount; s++)
            {
                var triangle = mesh.GetSurfaceTriangle(s);
                // Swapping the second and third indices reverses the winding. For example, (0,1,2)
                // becomes (0,2,1), which turns the face's front side around.
                var invertedTriangle = new Natural3(
                    triangle.N1,
                    triangle.N3,
                    triangle.N2);
                surface.Add(invertedTriangle);
            }

            for (ulong w = 0; w < mesh.WireframeEdgeCount; w++)
            {

                // Edges are copied unchanged, because only triangles carry a winding.
                var edge = mesh.GetWireframeEdge(w);

                wireframe.Add(new Natural2(
                    edge.N1,
                    edge.N2));
            }

            if (surface.Count > 0 && wireframe.Count > 0)
            {
                mesh.SetData((ulong)vertices.Count, (ulong)wireframe.Count, (ulong)surface.Count, vertices.ToArray(), normals.ToArray(), wireframe.ToArray(), surface.ToArray());
            }
            else if (surface.Count > 0)
            {
                mesh.SetSurfaceData((ulong)vertices.Count, (ulong)surface.Count, vertices.ToArray(), normals.ToArray(), surface.ToArray());
            }
            else if (wireframe.Count > 0)
            {
                mesh.SetWireframeData((ulong)vertices.Count, (ulong)wireframe.Count, vertices.ToArray(), normals.ToArray(), wireframe.ToArray());
            }
            else
            {
                // The mesh is left as it was when it has no triangles or edges.
                Log.Failure($"Failure. Mesh empty.");
            }
        }
    }
}
