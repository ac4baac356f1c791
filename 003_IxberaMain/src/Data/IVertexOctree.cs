namespace Ixbera.Main.Data
{
	/// <summary>
	/// Provides an octree of mesh vertices.
	/// </summary>
	public interface IVertexOctree : ISharedObject
	{
	}
}
