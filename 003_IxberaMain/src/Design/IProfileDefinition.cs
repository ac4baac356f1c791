/*
 * Declares a native, cloneable profile record whose settable members match IProfileConfiguration
 * without its shape and alignment flag, while getter-only members report fillet, width and height
 * values, some split into Above and Below variants. IProfileGenerator holds one as Definition.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface IProfileDefinition:
		INativeEntity
	{
		Real3 Position { get; set; }
		Real3 Tangent { get; set; }
		Real3 Normal { get; set; }
		double Area { get; set; }
		double TotalHeight { get; set; }
		double PartingRatio { get; set; }
		Real2 DraftAngle { get; set; }
		double Diameter { get; set; }
		double FilletIncrement { get; set; }
		Real2 FilletRatio { get; set; }
		Real2 FilletRadius { get; }
		Real2 FilletDistance { get; }
		Real2 Width { get; }
		Real2 WidthAbove { get; }
		Real2 WidthBelow { get; }
		Real2 Height { get; }
		Real2 HeightBelow { get; }
		IProfileDefinition Clone();
	}
}
