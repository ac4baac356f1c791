/*
 * Holds a surface's rendering settings as bound property objects that can be edited one by one.
 * The constructor builds each setting as a typed property with a caption and a default value,
 * keeps it in a get-only member, and registers it through AddFeature. A plain wrapper property
 * then reads and writes that object's Value, so the property objects are the only storage.
 * Enumerated settings are kept as System.UInt64 inside PropertyEnumeration, and their wrappers
 * cast to and from the enum type on every access.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Engine
{
    /// <summary>
    /// The base constructor receives an identifier from UniqueId.CreateFromPRNG, so every new
    /// SurfaceConfig gets its own freshly generated id rather than a shared or fixed one.
    /// </summary>
    public sealed class SurfaceConfig : PresentableEntity
    {
        /// <summary>
        /// None of these wrappers has a backing field. Tint just returns TintProperty.Value, so a
        /// change made through the wrapper or directly on the property object is seen through both.
        /// </summary>
        public Color Tint { get => TintProperty.Value; set => TintProperty.Value = value; }
        public Logical Graticule { get => GraticuleProperty.Value; set => GraticuleProperty.Value = value; }
        public Logical Pointer { get => PointerProperty.Value; set => PointerProperty.Value = value; }
        public Logical Clipped { get => ClippedProperty.Value; set => ClippedProperty.Value = value; }
        public Logical Visible { get => VisibleProperty.Value; set => VisibleProperty.Value = value; }
        public Real3 DirectionVector { get => DirectionVectorProperty.Value; set => DirectionVectorProperty.Value = value; }
        public Real3 PlaneNormal { get => PlaneNormalProperty.Value; set => PlaneNormalProperty.Value = value; }
        public Real3 PlaneSupport { get => PlaneSupportProperty.Value; set => PlaneSupportProperty.Value = value; }
        /// <summary>
        /// The stored value is a raw number cast in both directions. If some code writes a number
        /// straight to MappingProperty that matches no MappingMode member, this getter still
        /// returns it, as an unnamed enum value.
        /// </summary>
        public MappingMode Mapping { get => (MappingMode)MappingProperty.Value; set => MappingProperty.Value = (System.UInt64)value; }
        public Logical Rescaling { get => RescalingProperty.Value; set => RescalingProperty.Value = value; }
        public Logical Billboard { get => BillboardProperty.Value; set => BillboardProperty.Value = value; }
        public Logical PlaneProjection { get => PlaneProjectionProperty.Value; set => PlaneProjectionProperty.Value = value; }
        public Logical Outlined { get => OutlinedProperty.Value; set => OutlinedProperty.Value = value; }
        public Logical Hatched { get => HatchedProperty.Value; set => HatchedProperty.Value = value; }
        /// <summary>
        /// HatchSpacing and HatchThickness are plain doubles that default to 20.0 and 2.0. Nothing
        /// here checks their range, so zero or negative values are stored as given.
        /// </summary>
        public System.Double HatchSpacing { get => HatchSpacingProperty.Value; set => HatchSpacingProperty.Value = value; }
        public System.Double HatchThickness { get => HatchThicknessProperty.Value; set => HatchThicknessProperty.Value = value; }
        public FillingMode Filling { get => (FillingMode)FillingProperty.Value; set => FillingProperty.Value = (System.UInt64)value; }
        public CullingMode Culling { get => (CullingMode)CullingProperty.Value; set => CullingProperty.Value = (System.UInt64)value; }
        public BlendingMode Blending { get => (BlendingMode)BlendingProperty.Value; set => BlendingProperty.Value = (System.UInt64)value; }
        public LightingMode Lighting { get => (LightingMode)LightingProperty.Value; set => LightingProperty.Value = (System.UInt64)value; }
        public BoundingMode Bounding { get => (BoundingMode)BoundingProperty.Value; set => BoundingProperty.Value = (System.UInt64)value; }
        public AlignedBox Bounds { get => BoundsProperty.Value; set => BoundsProperty.Value = value; }
        /// <summary>
        /// RenderLayer and RenderIndex are unsigned 64-bit values backed by PropertyNatural, and
        /// both start at 0.
        /// </summary>
        public System.UInt64 RenderLayer { get => RenderLayerProperty.Value; set => RenderLayerProperty.Value = value; }
        public System.UInt64 RenderIndex { get => RenderIndexProperty.Value; set => RenderIndexProperty.Value = value; }

        /// <summary>
        /// Each property object is assigned only once, in the constructor. The same local that
        /// fills this member is also passed to AddFeature, so the registered feature and this
        /// member refer to the same property.
        /// </summary>
        public PropertyColor TintProperty { get; }

        public PropertyLogical GraticuleProperty { get; }

        public PropertyLogical PointerProperty { get; }

        public PropertyLogical ClippedProperty { get; }

        public PropertyLogical VisibleProperty { get; }

        public PropertyReal3 DirectionVectorProperty { get; }

        public PropertyReal3 PlaneNormalProperty { get; }

        public PropertyReal3 PlaneSupportProperty { get; }

        /// <summary>
        /// A PropertyEnumeration holds a UInt64 together with a Type. Mapping, Filling, Culling,
        /// Blending, Lighting and Bounding all use this form.
        /// </summary>
        public PropertyEnumeration MappingProperty { get; }

        public PropertyLogical RescalingProperty { get; }

        public PropertyLogical BillboardProperty { get; }

        public PropertyLogical PlaneProjectionProperty { get; }

        public PropertyLogical OutlinedProperty { get; }

        public PropertyLogical HatchedProperty { get; }

        public PropertyReal HatchSpacingProperty { get; }

        public PropertyReal HatchThicknessProperty { get; }

        public PropertyEnumeration FillingProperty { get; }

        public PropertyEnumeration CullingProperty { get; }

        public PropertyEnumeration BlendingProperty { get; }

        public PropertyEnumeration LightingProperty { get; }

        public PropertyEnumeration BoundingProperty { get; }

        public PropertyAlignedBox BoundsProperty { get; }

        public PropertyNatural RenderLayerProperty { get; }

        public PropertyNatural RenderIndexProperty { get; }

        /// <summary>
        /// Every setting below follows the same three steps: build it with a caption and a default,
        /// store it, then register it with AddFeature. Features are added in the order of these
        /// blocks, so moving a block changes the registration order.
        /// </summary>
        public SurfaceConfig() : base(UniqueId.CreateFromPRNG())
        {
            // This gives the entity a fixed display name. The id passed to the base constructor,
            // not this name, is what tells instances apart.
            Name = "Surface Rendering Configuration";

            // Tint starts as Color.White. Every Logical setting that follows, including Visible,
            // starts as Logical.False.
            var tintProperty = new PropertyColor { Caption = "Tint", Value = Color.White };
            TintProperty = tintProperty;
            AddFeature(tintProperty);

            var graticuleProperty = new PropertyLogical { Caption = "Graticule", Value = Logical.False };
            GraticuleProperty = graticuleProperty;
            AddFeature(graticuleProperty);

            var pointerProperty = new PropertyLogical { Caption = "Pointer", Value = Logical.False };
            PointerProperty = pointerProperty;
            AddFeature(pointerProperty);

            var clippedProperty = new PropertyLogical { Caption = "Clipped", Value = Logical.False };
            ClippedProperty = clippedProperty;
            AddFeature(clippedProperty);

            // Visible defaults to Logical.False, so a new configuration is marked not visible
            // until a caller sets it.
            var visibleProperty = new PropertyLogical { Caption = "Visible", Value = Logical.False };
            VisibleProperty = visibleProperty;
            AddFeature(visibleProperty);

            // DirectionVector and PlaneNormal both start as Real3.PositiveX1, and PlaneSupport
            // starts at Real3.Zero. Together the normal and the support point describe the plane
            // that PlaneProjection refers to.
            var directionVectorProperty = new PropertyReal3 { Caption = "DirectionVector", Value = Real3.PositiveX1 };
            DirectionVectorProperty = directionVectorProperty;
            AddFeature(directionVectorProperty);

            var planeNormalProperty = new PropertyReal3 { Caption = "PlaneNormal", Value = Real3.PositiveX1 };
            PlaneNormalProperty = planeNormalProperty;
            AddFeature(planeNormalProperty);

            var planeSupportProperty = new PropertyReal3 { Caption = "PlaneSupport", Value = Real3.Zero };
            PlaneSupportProperty = planeSupportProperty;
            AddFeature(planeSupportProperty);

            // Type tells the property which enum its number belongs to, and Value holds
            // MappingMode.None cast to UInt64. The Mapping wrapper reverses that cast when it is
            // read.
            var mappingProperty = new PropertyEnumeration { Type = typeof(MappingMode), Caption = "Mapping", Value = (System.UInt64)MappingMode.None };
            MappingProperty = mappingProperty;
            AddFeature(mappingProperty);

            var rescalingProperty = new PropertyLogical { Caption = "Rescaling", Value = Logical.False };
            RescalingProperty = rescalingProperty;
            AddFeature(rescalingProperty);

            var billboardProperty = new PropertyLogical { Caption = "Billboard", Value = Logical.False };
            BillboardProperty = billboardProperty;
            AddFeature(billboardProperty);

            var planeProjectionProperty = new PropertyLogical { Caption = "PlaneProjection", Value = Logical.False };
            PlaneProjectionProperty = planeProjectionProperty;
            AddFeature(planeProjectionProperty);

            var outlinedProperty = new PropertyLogical { Caption = "Outlined", Value = Logical.False };
            OutlinedProperty = outlinedProperty;
            AddFeature(outlinedProperty);

            var hatchedProperty = new PropertyLogical { Caption = "Hatched", Value = Logical.False };
            HatchedProperty = hatchedProperty;
            AddFeature(hatchedProperty);

            // The defaults of 20.0 for spacing and 2.0 for thickness are literal numbers. They
            // take effect only if Hatched is switched on.
            var hatchSpacingProperty = new PropertyReal { Caption = "HatchSpacing", Value = 20.0 };
            HatchSpacingProperty = hatchSpacingProperty;
            AddFeature(hatchSpacingProperty);

            var hatchThicknessProperty = new PropertyReal { Caption = "HatchThickness", Value = 2.0 };
            HatchThicknessProperty = hatchThicknessProperty;
            AddFeature(hatchThicknessProperty);

            // Default drawing uses FillingMode.Faces with CullingMode.BackFaces, no blending and
            // flat lighting.
            var fillingProperty = new PropertyEnumeration { Type = typeof(FillingMode), Caption = "Filling", Value = (System.UInt64)FillingMode.Faces };
            FillingProperty = fillingProperty;
            AddFeature(fillingProperty);

            var cullingProperty = new PropertyEnumeration { Type = typeof(CullingMode), Caption = "Culling", Value = (System.UInt64)CullingMode.BackFaces };
            CullingProperty = cullingProperty;
            AddFeature(cullingProperty);

            var blendingProperty = new PropertyEnumeration { Type = typeof(BlendingMode), Caption = "Blending", Value = (System.UInt64)BlendingMode.Opaque };
            BlendingProperty = blendingProperty;
            AddFeature(blendingProperty);

            var lightingProperty = new PropertyEnumeration { Type = typeof(LightingMode), Caption = "Lighting", Value = (System.UInt64)LightingMode.Unlit };
            LightingProperty = lightingProperty;
            AddFeature(lightingProperty);

            // Bounding starts as BoundingMode.None, and Bounds starts as AlignedBox.All. The box
            // is registered as its own feature whatever the bounding mode is.
            var boundingProperty = new PropertyEnumeration { Type = typeof(BoundingMode), Caption = "Bounding", Value = (System.UInt64)BoundingMode.None };
            BoundingProperty = boundingProperty;
            AddFeature(boundingProperty);

            var boundsProperty = new PropertyAlignedBox { Caption = "Bounds", Value = AlignedBox.All };
            BoundsProperty = boundsProperty;
            AddFeature(boundsProperty);

            // These two captions come from nameof passed through Format.Caption, while the earlier
            // ones are string literals. Renaming RenderLayer or RenderIndex therefore changes the
            // caption the user sees.
            var renderLayerProperty = new PropertyNatural { Caption = Ixbera.Base.Text.Format.Caption(nameof(RenderLayer)), Value = 0 };
            RenderLayerProperty = renderLayerProperty;
            AddFeature(renderLayerProperty);

            // RenderIndex is the last feature registered. It starts at 0, the same as RenderLayer.
            var renderIndexProperty = new PropertyNatural { Caption = Ixbera.Base.Text.Format.Caption(nameof(RenderIndex)), Value = 0 };
            RenderIndexProperty = renderIndexProperty;
            AddFeature(renderIndexProperty);
        }
    }
}
