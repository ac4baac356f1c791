/*
 * Enumerates five tessellation detail levels, from Lowest, the zero default, to Highest.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Modeling
{
	public enum MeshTesselationDetail : ulong
	{
	 Lowest,
	 Low,
	 Medium,
		High,
		Highest
	}
}
