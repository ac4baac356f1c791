/*
 * Enumerates message severities from Report, the zero default, through Warning to Failure.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public enum MessageCategory : ulong
	{
		Report,
		Warning,
		Failure
	}
}
