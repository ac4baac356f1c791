/*
 * Wraps a native cone-shaped feeder builder, adding the cone's shape and dimension parameters to
 * those inherited from FeederBuilder. The parameterless constructor gets a new native object from
 * Native.Instantiate. The handle constructor wraps an existing handle, and the static Create
 * factory also uses it. The handle passes through Upcast to FeederBuilder, which upcasts it again
 * for PatternBuilder, so each level stores its own handle. Every public value property forwards to
 * a property object fetched by name in the constructor.
 */
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;
using NativeType = System.IntPtr;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Design;

namespace Ixbera.Interop.Geometry.Design {
    public sealed class FeederConeBuilder : FeederBuilder, IFeederConeBuilder {
        /// <summary>
        /// Factory handed to SharedTypeRegistry; it wraps an already existing handle and does not
        /// call Instantiate.
        /// </summary>
        private static SharedObject Create(NativeType nativeHandle) => new FeederConeBuilder(nativeHandle);

        /// <summary>
        /// Runs once, when the runtime initializes this type on first instance creation or static
        /// member access, so the factory is not registered until the class is touched. The key is
        /// the literal string FeederConeBuilder.
        /// </summary>
        static FeederConeBuilder() => SharedTypeRegistry.RegisterFactory(nameof(FeederConeBuilder), Create);

        private static class Native {
            public const string TypePrefix = "Ixbera_Geometry_Design_FeederConeBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern NativeType Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern NativeType Upcast(NativeType handleSelf);
        }

        /// <summary>
        /// Hides FeederBuilder.NativeHandle: through a FeederConeBuilder reference this is the
        /// cone-level handle, while through a FeederBuilder reference the upcast feeder-level
        /// handle is returned.
        /// </summary>
        public NativeType NativeHandle { get; }

        /// <summary>
        /// The enumeration is stored as ulong, and reading casts back without a check, so a stored
        /// number with no FeederConeShape member comes back as an unnamed enum value instead of
        /// failing.
        /// </summary>
        public FeederConeShape Shape {
            get => (FeederConeShape)ShapeProperty.Value;
            set => ShapeProperty.Value = (ulong)value;
        }

        public double Diameter {
            get => DiameterProperty.Value;
            set => DiameterProperty.Value = value;
        }

        public double CenterHeight {
            get => CenterHeightProperty.Value;
            set => CenterHeightProperty.Value = value;
        }

        public Real2 FilletRadius {
            get => FilletRadiusProperty.Value;
            set => FilletRadiusProperty.Value = value;
        }

        public double HeightAtInflectionPoint {
            get => HeightAtInflectionPointProperty.Value;
            set => HeightAtInflectionPointProperty.Value = value;
        }

        public double WidthAtInflectionPoint {
            get => WidthAtInflectionPointProperty.Value;
            set => WidthAtInflectionPointProperty.Value = value;
        }

        public double InnerWidth {
            get => InnerWidthProperty.Value;
            set => InnerWidthProperty.Value = value;
        }

        public Real2 WidthAbove {
            get => WidthAboveProperty.Value;
            set => WidthAboveProperty.Value = value;
        }

        public Real2 WidthBelow {
            get => WidthBelowProperty.Value;
            set => WidthBelowProperty.Value = value;
        }

        public Real2 Height {
            get => HeightProperty.Value;
            set => HeightProperty.Value = value;
        }

        public Real2 HeightBelow {
            get => HeightBelowProperty.Value;
            set => HeightBelowProperty.Value = value;
        }

        public Real2 FilletDistance {
            get => FilletDistanceProperty.Value;
            set => FilletDistanceProperty.Value = value;
        }

        public double SharedFilletRadius {
            get => SharedFilletRadiusProperty.Value;
            set => SharedFilletRadiusProperty.Value = value;
        }

        /// <summary>
        /// Unlike the other property objects, Shape and Diameter have public setters, so they can
        /// be swapped after construction; the Shape and Diameter properties then forward to the
        /// replacement.
        /// </summary>
        public IPropertyEnumeration ShapeProperty { get; set; }
        public IPropertyReal DiameterProperty { get; set; }
        public IPropertyReal CenterHeightProperty { get; }
        public IPropertyReal2 FilletRadiusProperty { get; }
        public IPropertyReal HeightAtInflectionPointProperty { get; }
        public IPropertyReal WidthAtInflectionPointProperty { get; }
        public IPropertyReal InnerWidthProperty { get; }
        public IPropertyReal2 WidthAboveProperty { get; }
        public IPropertyReal2 WidthBelowProperty { get; }
        public IPropertyReal2 HeightProperty { get; }
        public IPropertyReal2 HeightBelowProperty { get; }
        public IPropertyReal2 FilletDistanceProperty { get; }
        public IPropertyReal SharedFilletRadiusProperty { get; }

        /// <summary>
        /// Creates a fresh native object and wraps it through the handle constructor below.
        /// </summary>
        public FeederConeBuilder() : this(Native.Instantiate()) { }

        public FeederConeBuilder(NativeType nativeHandle) : base(Native.Upcast(nativeHandle)) {
            NativeHandle = nativeHandle;

            ShapeProperty = this.FindFeature<PropertyEnumeration>("Shape");
            DiameterProperty = this.FindFeature<PropertyReal>("Diameter");
            CenterHeightProperty = this.FindFeature<PropertyReal>("CenterHeight");
            FilletRadiusProperty = this.FindFeature<PropertyReal2>("FilletRadius");
            HeightAtInflectionPointProperty = this.FindFeature<PropertyReal>("HeightAtInflectionPoint");
            WidthAtInflectionPointProperty = this.FindFeature<PropertyReal>("WidthAtInflectionPoint");
            InnerWidthProperty = this.FindFeature<PropertyReal>("InnerWidth");
            WidthAboveProperty = this.FindFeature<PropertyReal2>("WidthAbove");
            WidthBelowProperty = this.FindFeature<PropertyReal2>("WidthBelow");
            HeightProperty = this.FindFeature<PropertyReal2>("Height");
            HeightBelowProperty = this.FindFeature<PropertyReal2>("HeightBelow");
            FilletDistanceProperty = this.FindFeature<PropertyReal2>("FilletDistance");
            SharedFilletRadiusProperty = this.FindFeature<PropertyReal>("SharedFilletRadius");
        }
    }
}
