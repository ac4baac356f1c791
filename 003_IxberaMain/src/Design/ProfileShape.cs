/*
 * Enumerates profile shapes used by IProfileData and IProfileConfiguration; Generic is zero and
 * the default.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public enum ProfileShape : ulong
	{
		Generic,
		Compact,
		Rectangular,
		Circular,
		Square,
		Diamond
	}
}
