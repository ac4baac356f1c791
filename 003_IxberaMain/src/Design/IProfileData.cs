/*
 * Declares the shared profile record used by IProfileBuilder, ISlopeBuilder and IStraightBuilder.
 * Each value is paired with a property object of matching kind (Real3, Logical, Enumeration, Real,
 * Real2), so the same data can be read or set directly or bound through that property. Input
 * values come first, then a block of result values, then two methods: CopyPropertiesTo and
 * Recalculate.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Cascade = Ixbera.Main.Cascade;
using Data = Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Design
{
	public interface IProfileData:
		IEntity,
		ISharedObject
	{
		Real3 Position { get; set; }
		IPropertyReal3 PositionProperty { get; }
		Real3 Tangent { get; set; }
		IPropertyReal3 TangentProperty { get; }
		Real3 Normal { get; set; }
		IPropertyReal3 NormalProperty { get; }
		bool FindNormal { get; set; }
		IPropertyLogical FindNormalProperty { get; }
		/// <summary>
		/// Sits beside FilletIncrement; ISlopeBuilder carries a FilletIncrement of its own, also
		/// exposed as a real property.
		/// </summary>
		bool UseGlobalFilletIncrement { get; set; }
		IPropertyLogical UseGlobalFilletIncrementProperty { get; }
		/// <summary>
		/// Pairs with TotalArea and TotalHeight below, the two inputs named by the
		/// ProfileCalculationBasis members.
		/// </summary>
		ProfileCalculationBasis CalculationBasis { get; set; }
		IPropertyEnumeration CalculationBasisProperty { get; }
		/// <summary>
		/// Typed as ProfileShape, whose zero member Generic is the default; bound through an
		/// enumeration property like CalculationBasis.
		/// </summary>
		ProfileShape Shape { get; set; }
		IPropertyEnumeration ShapeProperty { get; }
		double TotalArea { get; set; }
		IPropertyReal TotalAreaProperty { get; }
		double TotalHeight { get; set; }
		IPropertyReal TotalHeightProperty { get; }
		double PartingRatio { get; set; }
		IPropertyReal PartingRatioProperty { get; }
		Real2 DraftAngle { get; set; }
		IPropertyReal2 DraftAngleProperty { get; }
		double Diameter { get; set; }
		IPropertyReal DiameterProperty { get; }
		double FilletIncrement { get; set; }
		IPropertyReal FilletIncrementProperty { get; }
		Real2 FilletRatio { get; set; }
		IPropertyReal2 FilletRatioProperty { get; }
		/// <summary>
		/// The getter-only values from here on are results, but for OffsetFactor, an input set through
		/// its property. They change only through Recalculate or the setters, never by direct assignment.
		/// </summary>
		Real2 FilletRadius { get; }
		IPropertyReal2 FilletRadiusProperty { get; }
		Real2 FilletCenterHeight { get; }
		IPropertyReal2 FilletCenterHeightProperty { get; }
		Real2 Width { get; }
		IPropertyReal2 WidthProperty { get; }
		Real2 FilletInnerWidth { get; }
		IPropertyReal2 FilletInnerWidthProperty { get; }
		Real2 FilletOuterWidth { get; }
		IPropertyReal2 FilletOuterWidthProperty { get; }
		Real2 Height { get; }
		IPropertyReal2 HeightProperty { get; }
		Real2 FilletUpperHeight { get; }
		IPropertyReal2 FilletUpperHeightProperty { get; }
		Real2 FilletLowerHeight { get; }
		IPropertyReal2 FilletLowerHeightProperty { get; }
		double Circumference { get; }
		IPropertyReal CircumferenceProperty { get; }
		double OffsetFactor { get; }
		IPropertyReal OffsetFactorProperty { get; }
		/// <summary>
		/// Takes another IProfileData as the destination, so the copy runs from this record into
		/// target.
		/// </summary>
		void CopyPropertiesTo(IProfileData target);
		/// <summary>
		/// Takes no arguments and returns nothing, so its results are read afterward through the
		/// getters or their property objects.
		/// </summary>
		void Recalculate();
	}
}
