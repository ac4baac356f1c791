/*
 * Holds the editable settings for wireframe rendering as bindable property objects registered on a
 * presentable entity. Each public value property is a thin getter and setter over the matching
 * Property object's Value, so code and anything bound to the Property objects share one storage.
 * Enum settings are stored as unsigned numbers in PropertyEnumeration and converted in the
 * accessor. The constructor creates every Property object with its default and registers it. Each
 * instance is given an id from UniqueId.CreateFromPRNG.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Engine
{
	public sealed class WireframeConfig : PresentableEntity
	{
		public Color Tint
		{
			get => TintProperty.Value;
			set => TintProperty.Value = value;
		}

		public double Thickness
		{
			get => ThicknessProperty.Value;
			set => ThicknessProperty.Value = value;
		}

		public double DashLength
		{
			get => DashLengthProperty.Value;
			set => DashLengthProperty.Value = value;
		}

		public Logical Clipped
		{
			get => ClippedProperty.Value;
			set => ClippedProperty.Value = value;
		}

		public Logical Dashed
		{
			get => DashedProperty.Value;
			set => DashedProperty.Value = value;
		}

		public Logical Visible
		{
			get => VisibleProperty.Value;
			set => VisibleProperty.Value = value;
		}

		public Real3 DirectionVector
		{
			get => DirectionVectorProperty.Value;
			set => DirectionVectorProperty.Value = value;
		}

		public Real3 PlaneNormal
		{
			get => PlaneNormalProperty.Value;
			set => PlaneNormalProperty.Value = value;
		}

		public Real3 PlaneSupport
		{
			get => PlaneSupportProperty.Value;
			set => PlaneSupportProperty.Value = value;
		}

		/// <summary>
		/// MappingProperty stores the enum as a ulong: the getter casts the stored number back to
		/// MappingMode and the setter widens it. The cast keeps whatever number is stored, whether
		/// or not it names a member. Blending and Bounding follow the same pattern with their own
		/// enum types.
		/// </summary>
		public MappingMode Mapping
		{
			get => (MappingMode)MappingProperty.Value;
			set => MappingProperty.Value = (ulong)value;
		}

		public Logical Outlined
		{
			get => OutlinedProperty.Value;
			set => OutlinedProperty.Value = value;
		}

		public Logical Billboard
		{
			get => BillboardProperty.Value;
			set => BillboardProperty.Value = value;
		}

		public BlendingMode Blending
		{
			get => (BlendingMode)BlendingProperty.Value;
			set => BlendingProperty.Value = (ulong)value;
		}

		public BoundingMode Bounding
		{
			get => (BoundingMode)BoundingProperty.Value;
			set => BoundingProperty.Value = (ulong)value;
		}

		public AlignedBox Bounds
		{
			get => BoundsProperty.Value;
			set => BoundsProperty.Value = value;
		}

		public PropertyColor TintProperty { get; }
		public PropertyReal ThicknessProperty { get; }
		public PropertyReal DashLengthProperty { get; }
		public PropertyLogical ClippedProperty { get; }
		public PropertyLogical DashedProperty { get; }
		public PropertyLogical VisibleProperty { get; }
		public PropertyReal3 DirectionVectorProperty { get; }
		public PropertyReal3 PlaneNormalProperty { get; }
		public PropertyReal3 PlaneSupportProperty { get; }
		public PropertyEnumeration MappingProperty { get; }
		public PropertyLogical OutlinedProperty { get; }
		public PropertyLogical BillboardProperty { get; }
		public PropertyEnumeration BlendingProperty { get; }
		public PropertyEnumeration BoundingProperty { get; }
		public PropertyAlignedBox BoundsProperty { get; }
		/// <summary>
		/// RenderLayer and RenderIndex are plain ulong pass-throughs over PropertyNatural values,
		/// with no cast, unlike the enum-backed settings above.
		/// </summary>
		public ulong RenderLayer
		{
			get => RenderLayerProperty.Value;
			set => RenderLayerProperty.Value = value;
		}
		public PropertyNatural RenderLayerProperty { get; }
		public ulong RenderIndex
		{
			get => RenderIndexProperty.Value;
			set => RenderIndexProperty.Value = value;
		}
		public PropertyNatural RenderIndexProperty { get; }

		public WireframeConfig()
			: base(UniqueId.CreateFromPRNG())
		{
			// The defaults are tint White, thickness 1.0 and dash length 10.0. Every Logical flag
			// starts at Logical.False, Visible included.
			Name = "Wireframe Rendering Configuration";

			TintProperty = new PropertyColor { Caption = "Tint", Value = Color.White };
			// Every feature is added with the same second argument, -1. Features are registered in
			// the order of these calls, which differs from the declaration order above: Outlined
			// comes before Visible, and Billboard comes after Mapping.
			AddFeature(TintProperty, -1);

			ThicknessProperty = new PropertyReal { Caption = "Thickness", Value = 1.0 };
			AddFeature(ThicknessProperty, -1);

			DashLengthProperty = new PropertyReal { Caption = "DashLength", Value = 10.0 };
			AddFeature(DashLengthProperty, -1);

			ClippedProperty = new PropertyLogical { Caption = "Clipped", Value = Logical.False };
			AddFeature(ClippedProperty, -1);

			DashedProperty = new PropertyLogical { Caption = "Dashed", Value = Logical.False };
			AddFeature(DashedProperty, -1);

			OutlinedProperty = new PropertyLogical { Caption = "Outlined", Value = Logical.False };
			AddFeature(OutlinedProperty, -1);

			VisibleProperty = new PropertyLogical { Caption = "Visible", Value = Logical.False };
			AddFeature(VisibleProperty, -1);

			// The direction vector and the plane normal both default to Real3.PositiveX1, while
			// the plane support point defaults to Real3.Zero.
			DirectionVectorProperty = new PropertyReal3 { Caption = "DirectionVector", Value = Real3.PositiveX1 };
			AddFeature(DirectionVectorProperty, -1);

			PlaneNormalProperty = new PropertyReal3 { Caption = "PlaneNormal", Value = Real3.PositiveX1 };
			AddFeature(PlaneNormalProperty, -1);

			PlaneSupportProperty = new PropertyReal3 { Caption = "PlaneSupport", Value = Real3.Zero };
			AddFeature(PlaneSupportProperty, -1);

			// Type tells the enumeration property which enum its stored number belongs to. Value 0
			// is that enum's numeric zero, whichever member carries it; Blending and Bounding
			// start the same way.
			MappingProperty = new PropertyEnumeration { Type = typeof(MappingMode), Caption = "Mapping", Value = 0 };
			AddFeature(MappingProperty, -1);

			BillboardProperty = new PropertyLogical { Caption = "Billboard", Value = Logical.False };
			AddFeature(BillboardProperty, -1);

			BlendingProperty = new PropertyEnumeration { Type = typeof(BlendingMode), Caption = "Blending", Value = 0 };
			AddFeature(BlendingProperty, -1);

			BoundingProperty = new PropertyEnumeration { Type = typeof(BoundingMode), Caption = "Bounding", Value = 0 };
			AddFeature(BoundingProperty, -1);

			// Bounds starts as AlignedBox.All.
			BoundsProperty = new PropertyAlignedBox { Caption = "Bounds", Value = AlignedBox.All };
			AddFeature(BoundsProperty, -1);

			// These two captions come from Format.Caption applied to the member name, whereas the
			// features above use literal caption strings.
			RenderLayerProperty = new PropertyNatural { Caption = Format.Caption(nameof(RenderLayer)), Value = 0 };
			AddFeature(RenderLayerProperty, -1);

			RenderIndexProperty = new PropertyNatural { Caption = Format.Caption(nameof(RenderIndex)), Value = 0 };
			AddFeature(RenderIndexProperty, -1);
		}
	}
}
