/*
 * Wraps a native vertical feeder builder, adding a head profile, lengths and fillet radii to the
 * parameters inherited from FeederBuilder. A static constructor registers a factory that wraps
 * existing handles, and the parameterless constructor creates a native object through Instantiate.
 * The handle constructor upcasts the handle for the base and fetches each property object by name.
 */
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;
using NativeType = System.IntPtr;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Design;

namespace Ixbera.Interop.Geometry.Design {
    public sealed class FeederVerticalBuilder : FeederBuilder, IFeederVerticalBuilder {
        /// <summary>
        /// Wraps an already existing handle for SharedTypeRegistry; it never creates a native
        /// object.
        /// </summary>
        private static SharedObject Create(NativeType nativeHandle) => new FeederVerticalBuilder(nativeHandle);

        static FeederVerticalBuilder() => SharedTypeRegistry.RegisterFactory(nameof(FeederVerticalBuilder), Create);

        private static class Native {
            public const string TypePrefix = "Ixbera_Geometry_Design_FeederVerticalBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern NativeType Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern NativeType Upcast(NativeType handleSelf);
        }

        /// <summary>
        /// Hides the base NativeHandle; this one is the handle as passed in, before Upcast.
        /// </summary>
        public NativeType NativeHandle { get; }

        /// <summary>
        /// Uses the same casts as the inherited profiles: reading yields null for an entity that is
        /// not IProfileData, and writing throws InvalidCastException for a value that is not an
        /// IEntity.
        /// </summary>
        public IProfileData ProfileHead {
            get => ProfileHeadProperty.Value as IProfileData;
            set => ProfileHeadProperty.Value = (IEntity)value;
        }

        public double Length {
            get => LengthProperty.Value;
            set => LengthProperty.Value = value;
        }

        public double OffsetLength {
            get => OffsetLengthProperty.Value;
            set => OffsetLengthProperty.Value = value;
        }

        public Real2 DraftLength {
            get => DraftLengthProperty.Value;
            set => DraftLengthProperty.Value = value;
        }

        public double SharedFilletRadius {
            get => SharedFilletRadiusProperty.Value;
            set => SharedFilletRadiusProperty.Value = value;
        }

        public double SharedFilletRadiusNeck {
            get => SharedFilletRadiusNeckProperty.Value;
            set => SharedFilletRadiusNeckProperty.Value = value;
        }

        public IPropertyEntity ProfileHeadProperty { get; }
        public IPropertyReal LengthProperty { get; }
        public IPropertyReal OffsetLengthProperty { get; }
        public IPropertyReal2 DraftLengthProperty { get; }
        public IPropertyReal SharedFilletRadiusProperty { get; }
        public IPropertyReal SharedFilletRadiusNeckProperty { get; }

        public FeederVerticalBuilder() : this(Native.Instantiate()) { }

        /// <summary>
        /// The body runs after the FeederBuilder constructor has fetched the inherited properties,
        /// so both sets are available once construction finishes.
        /// </summary>
        public FeederVerticalBuilder(NativeType nativeHandle) : base(Native.Upcast(nativeHandle)) {
            NativeHandle = nativeHandle;

            ProfileHeadProperty = this.FindFeature<PropertyEntity>("ProfileHead");
            LengthProperty = this.FindFeature<PropertyReal>("Length");
            OffsetLengthProperty = this.FindFeature<PropertyReal>("OffsetLength");
            DraftLengthProperty = this.FindFeature<PropertyReal2>("DraftLength");
            SharedFilletRadiusProperty = this.FindFeature<PropertyReal>("SharedFilletRadius");
            SharedFilletRadiusNeckProperty = this.FindFeature<PropertyReal>("SharedFilletRadiusNeck");
        }
    }
}
