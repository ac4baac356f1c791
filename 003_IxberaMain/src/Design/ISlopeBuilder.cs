/*
 * Extends IPatternBuilder with five fixed profile slots, a profile count, a gravity direction, a
 * SlopeShape, a position and a fillet increment with its real property.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface ISlopeBuilder:
		IPatternBuilder
	{
		IProfileData Profile0 { get; set; }
		IProfileData Profile1 { get; set; }
		IProfileData Profile2 { get; set; }
		IProfileData Profile3 { get; set; }
		IProfileData Profile4 { get; set; }
		/// <summary>
		/// A signed long count kept beside the five fixed slots Profile0 to Profile4.
		/// </summary>
		long ProfilesSize { get; set; }
		Real3 GravityDirection { get; set; }
		SlopeShape Shape { get; set; }
		Real3 Position { get; set; }
		double FilletIncrement { get; set; }
		IPropertyReal FilletIncrementProperty { get; }
	}
}
