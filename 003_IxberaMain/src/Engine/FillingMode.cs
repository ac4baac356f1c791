/*
 * Enumerates fill modes: Faces, the zero default, or Edges.
 */
namespace Ixbera.Main.Engine
{
	public enum FillingMode : ulong
	{
		Faces,
		Edges
	}
}
