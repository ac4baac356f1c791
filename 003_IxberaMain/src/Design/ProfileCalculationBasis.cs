using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	/// <summary>
	/// Picks which input drives the profile. Area is zero and is the default.
	/// </summary>
	public enum ProfileCalculationBasis : ulong
	{
		Area,
		Height
	}
}
