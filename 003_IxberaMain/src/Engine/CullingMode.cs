/*
 * Enumerates face culling: None at zero, back faces, or front faces.
 */
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Engine
{
	public enum CullingMode : ulong
	{
		None,
		BackFaces,
		FrontFaces
	}
}
