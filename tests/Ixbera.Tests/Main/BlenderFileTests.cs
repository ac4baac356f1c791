using System;
using System.IO;
using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Main.Blender;

using Xunit;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// A surface mesh added to a new Blender file (the embedded empty template), written by the
	/// file's write task and read back through the program's own Blender reader.
	/// </summary>
	[Collection(nameof(ApplicationTests))]
	public class BlenderFileTests
	{
		[Fact]
		public void SurfaceMeshIsWrittenAndReadBack()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".blend");
			try
			{
				StandIn.Run(() =>
				{
					var positions = new[] { new Real3(0, 0, 0), new Real3(2, 0, 0), new Real3(0, 3, 0) };
					var mesh = new Ixbera.Interop.Common.DataProvider().CreateRenderMesh();
					mesh.SetSurfaceData(3, 1, positions, Enumerable.Repeat(Real3.PositiveX3, 3).ToArray(), new[] { new Natural3(0, 1, 2) });
					var file = new Ixbera.Main.Blender.File();
					var added = file.AddSurfaceMesh(mesh, Real4x4.Identity);
					var task = file.Write(path);
					task.Execute();
					task.Await();
					Assert.Equal(TaskStatus.Terminated, task.Status);

					FileData read;
					using (var stream = System.IO.File.OpenRead(path))
						read = new FileData(new FileReader(stream), null, null);
					var blocks = read.FileBlocks;
					Assert.Equal("300", read.Version);
					Assert.Equal("ENDB", blocks.Last().Code);
					Assert.Single(blocks, block => block.Code == "ME  ");
					// The mesh block reads back with its three corners.
					Assert.Equal(3, new Ixbera.Main.Blender.Types.Mesh((byte[])blocks.Single(block => block.Code == "ME  ").Body).VertexCount);

					// The vertex block holds the triangle's corners, 20 bytes a vertex.
					var vertices = (byte[])blocks.Single(block => block.MemAddr.SequenceEqual(added.VertexBlock.MemAddr)).Body;
					for (int i = 0; i < 3; i++)
						Assert.Equal(new[] { positions[i].X, positions[i].Y, positions[i].Z }, new Ixbera.Main.Blender.Types.MeshVertex(vertices.Skip(20 * i).Take(20).ToArray()).Position.Select(value => (double)value));

					// The view layer's first base links the object.
					var first = BitConverter.ToUInt64((byte[])blocks.Single(block => block.SdnaStruct?.Type == "ViewLayer").Body, 88);
					var link = new Ixbera.Main.Blender.Types.Base((byte[])blocks.Single(block => BitConverter.ToUInt64(block.MemAddr, 0) == first).Body);
					Assert.Equal(BitConverter.ToUInt64(added.ObjectBlock.MemAddr, 0), link.Object);
					Assert.Equal("OB  ", blocks.Single(block => block.MemAddr.SequenceEqual(added.ObjectBlock.MemAddr)).Code);

					// The object block reads back through the object type's own reader, runtime tail
					// included, and links the mesh block.
					var obj = new Ixbera.Main.Blender.Types.Object((byte[])blocks.Single(block => block.MemAddr.SequenceEqual(added.ObjectBlock.MemAddr)).Body);
					Assert.Equal(BitConverter.ToUInt64(added.MeshBlock.MemAddr, 0), obj.Data);
					Assert.Equal(new[] { 1f, 1f, 1f }, obj.Size);
					Assert.Equal(3, obj.Runtime.ParentDisplayOrigin.Length);
				});
			}
			finally
			{
				System.IO.File.Delete(path);
			}
		}
	}
}
