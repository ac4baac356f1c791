/*
 * Enumerates curve axes: the parameter T, the zero default, then values X, Y, Z and W.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Plotting
{
	public enum CurveAxis : ulong
	{
		ParameterT,
		ValueX,
		ValueY,
		ValueZ,
		ValueW
	}
}
