/*
 * Enumerates wireframe detail levels: None at zero, Basic, then Full.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling
{
	public enum MeshWireframeDetail : ulong
	{
		None,
		Basic,
		Full
	}
}
