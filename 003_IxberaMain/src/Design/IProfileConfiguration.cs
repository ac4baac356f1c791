/*
 * Declares a native, cloneable set of profile inputs: placement as position, tangent and normal
 * vectors, an alignment flag, a shape, and area, height, ratio, angle, diameter and fillet values.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface IProfileConfiguration:
		INativeEntity
	{
		Real3 Position { get; set; }
		Real3 Tangent { get; set; }
		Real3 Normal { get; set; }
		bool AutoAlignment { get; set; }
		ProfileShape Shape { get; set; }
		double Area { get; set; }
		double TotalHeight { get; set; }
		double PartingRatio { get; set; }
		Real2 DraftAngle { get; set; }
		double Diameter { get; set; }
		double FilletIncrement { get; set; }
		Real2 FilletRatio { get; set; }
		/// <summary>
		/// Returns another IProfileConfiguration, the same type IProfileGenerator takes through its
		/// Configuration property.
		/// </summary>
		IProfileConfiguration Clone();
	}
}
