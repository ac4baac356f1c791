/*
 * Writes one or more render meshes into a single binary STL file as a background task. The public
 * methods wrap the work in a named ParallelTask. The private Execute overloads pass a single mesh,
 * or a composite mesh's blocks, on to the list overload. That overload writes the header, the
 * total triangle count and then one record per surface triangle. Success or failure is reported
 * only through the execution's Result.
 */
#pragma warning disable 1591

namespace Ixbera.Main.Data
{
    using System.Collections.Generic;
    using System.IO;
    using Ixbera.Base.Async;
    using Ixbera.Base.Math;

    public sealed class LegacyModelExporter
    {
        public ITask WriteToSTL(string filepath, IRenderMesh mesh)
        {
            return (ITask)new ParallelTask("Export Model to STL File", (ParallelFunction)(info => this.Execute(info, filepath, mesh)));
        }

        public ITask WriteToSTL(string filepath, IEnumerable<IRenderMesh> meshes)
        {
            return (ITask)new ParallelTask("Export Model to STL File", (ParallelFunction)(info => this.Execute(info, filepath, meshes)));
        }

        private void Execute(IParallelExecution execution, string filepath, IRenderMesh mesh)
        {
            this.Execute(execution, filepath, (IEnumerable<IRenderMesh>)new List<IRenderMesh>()
            {
                mesh
            });
        }

        private void Execute(IParallelExecution execution, string filepath, ICompositeMesh mesh)
        {
            this.Execute(execution, filepath, mesh.Blocks);
        }

        /// <summary>
        /// The meshes are enumerated twice, first to total the triangles and then to write them, so
        /// the sequence must yield the same meshes both times or the count in the file won't match
        /// its records.
        /// </summary>
        private void Execute(IParallelExecution execution, string filepath, IEnumerable<IRenderMesh> meshes)
        {
            BinaryWriter binaryWriter = null;
            try
            {
                binaryWriter = new BinaryWriter(new FileStream(filepath, FileMode.Create));
                // Binary STL layout: an 80-byte header left zeroed, a 32-bit triangle count, then
                // per triangle 12 floats and a 2-byte attribute; two triangles give 80 + 4 + 2 ×
                // 50 = 184 bytes.
                byte[] header = new byte[80];
                byte[] attribute = new byte[2];
                ulong triangleCount = 0;
                foreach (IRenderMesh mesh in meshes)
                    triangleCount += mesh.SurfaceTriangleCount;
                binaryWriter.Write(header);
                binaryWriter.Write((uint)triangleCount);
                foreach (IRenderMesh mesh in meshes)
                {
                    ulong surfaceTriangleCount = mesh.SurfaceTriangleCount;
                    for (ulong index = 0; index < surfaceTriangleCount; ++index)
                    {
                        Natural3 surfaceTriangle = mesh.GetSurfaceTriangle(index);
                        Real3 vertexPosition1 = mesh.GetVertexPosition(surfaceTriangle.N1);
                        Real3 vertexPosition2 = mesh.GetVertexPosition(surfaceTriangle.N2);
                        Real3 vertexPosition3 = mesh.GetVertexPosition(surfaceTriangle.N3);
                        // The facet normal is the normalized cross product of the edges from the
                        // first vertex to the second and third, so its direction follows the
                        // vertex order N1, N2, N3.
                        Real3 normal = Function.Normalization(Function.ProductCross(vertexPosition1 - vertexPosition2, vertexPosition1 - vertexPosition3));
                        binaryWriter.Write((float)normal.X1);
                        binaryWriter.Write((float)normal.X2);
                        binaryWriter.Write((float)normal.X3);
                        binaryWriter.Write((float)vertexPosition1.X1);
                        binaryWriter.Write((float)vertexPosition1.X2);
                        binaryWriter.Write((float)vertexPosition1.X3);
                        binaryWriter.Write((float)vertexPosition2.X1);
                        binaryWriter.Write((float)vertexPosition2.X2);
                        binaryWriter.Write((float)vertexPosition2.X3);
                        binaryWriter.Write((float)vertexPosition3.X1);
                        binaryWriter.Write((float)vertexPosition3.X2);
                        binaryWriter.Write((float)vertexPosition3.X3);
                        binaryWriter.Write(attribute);
                    }
                }
                // Progress is set only here, after every record has been written; nothing is
                // reported while the loop runs.
                execution.Progress = 1.0;
                execution.Result = TaskResult.Success;
            }
            catch
            {
                // Any exception, including one from opening the file, marks the task failed, and
                // whatever was already written stays in the file.
                execution.Result = TaskResult.Failure;
            }
            finally
            {
                // The null check covers a throw from the FileStream or BinaryWriter constructor
                // before assignment; closing the writer also closes the underlying stream.
                binaryWriter?.Close();
            }
        }
    }
}
