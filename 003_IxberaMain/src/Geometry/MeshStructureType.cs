/*
 * Enumerates mesh structure kinds with explicit int values: None 0, Edges 1, Faces 2.
 */
namespace Ixbera.Main.Geometry
{
	public enum MeshStructureType
	{
		None = 0,
		Edges = 1,
		Faces = 2
	}
}
