/*
 * Wraps a native feeder-builder object so that its named parameters can be read and written as
 * typed C# properties. The constructor receives a handle for this level and passes the result of
 * Native.Upcast to PatternBuilder. It keeps the original handle in NativeHandle, then fetches one
 * property object per parameter with FindFeature and a fixed string key. Each value property, such
 * as Position or HeadVolume, forwards get and set to its property object, so no value is cached on
 * the managed side. The class is abstract and has no Instantiate entry, so it is only built
 * through a derived builder's constructor.
 */
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;
using NativeType = System.IntPtr;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Design;

namespace Ixbera.Interop.Geometry.Design {
    public abstract class FeederBuilder : PatternBuilder, IFeederBuilder {
        /// <summary>
        /// Entry points are resolved in Ixbera.Geometry.dll by joining TypePrefix with the member
        /// name, so the prefix must match the exported symbol names exactly; a mismatch only shows
        /// up when the method is first called.
        /// </summary>
        private static class Native {
            public const string TypePrefix = "Ixbera_Geometry_Design_FeederBuilder_";

            /// <summary>
            /// Converts a handle of this level into the handle the base class expects; it runs as
            /// part of the base-constructor chain, before the constructor body.
            /// </summary>
            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern NativeType Upcast(NativeType handleSelf);
        }

        /// <summary>
        /// Holds the handle as received, not the upcast one given to PatternBuilder. A derived
        /// class that declares its own NativeHandle hides this one, so which handle a caller sees
        /// depends on the static type of the reference.
        /// </summary>
        public NativeType NativeHandle { get; }

        public Real3 Position {
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }

        public Real3 Normal {
            get => NormalProperty.Value;
            set => NormalProperty.Value = value;
        }

        public Real3 Tangent {
            get => TangentProperty.Value;
            set => TangentProperty.Value = value;
        }

        public double PartModulus {
            get => PartModulusProperty.Value;
            set => PartModulusProperty.Value = value;
        }

        public Real3 LocationOfFeedingDomain {
            get => LocationOfFeedingDomainProperty.Value;
            set => LocationOfFeedingDomainProperty.Value = value;
        }

        public double HeadModulusFactor {
            get => HeadModulusFactorProperty.Value;
            set => HeadModulusFactorProperty.Value = value;
        }

        public double NeckModulusFactor {
            get => NeckModulusFactorProperty.Value;
            set => NeckModulusFactorProperty.Value = value;
        }

        public double FilletIncrement {
            get => FilletIncrementProperty.Value;
            set => FilletIncrementProperty.Value = value;
        }

        /// <summary>
        /// Reading uses 'as', so a stored entity that is not IProfileData, or no entity at all,
        /// yields null. Writing casts to IEntity, so null passes through, but an IProfileData that
        /// is not also an IEntity throws InvalidCastException.
        /// </summary>
        public IProfileData ProfileNeck {
            get => ProfileNeckProperty.Value as IProfileData;
            set => ProfileNeckProperty.Value = (IEntity)value;
        }

        /// <summary>
        /// Profile0 through Profile3 use the same read and write casts as ProfileNeck.
        /// </summary>
        public IProfileData Profile0 {
            get => Profile0Property.Value as IProfileData;
            set => Profile0Property.Value = (IEntity)value;
        }

        public IProfileData Profile1 {
            get => Profile1Property.Value as IProfileData;
            set => Profile1Property.Value = (IEntity)value;
        }

        public IProfileData Profile2 {
            get => Profile2Property.Value as IProfileData;
            set => Profile2Property.Value = (IEntity)value;
        }

        public IProfileData Profile3 {
            get => Profile3Property.Value as IProfileData;
            set => Profile3Property.Value = (IEntity)value;
        }

        /// <summary>
        /// Backed by an integer property and exposed as long; nothing in this class ties its value
        /// to how many of Profile0 to Profile3 are set.
        /// </summary>
        public long ProfilesSize {
            get => ProfilesSizeProperty.Value;
            set => ProfilesSizeProperty.Value = value;
        }

        public double PartingRatio {
            get => PartingRatioProperty.Value;
            set => PartingRatioProperty.Value = value;
        }

        public double HeightRatio {
            get => HeightRatioProperty.Value;
            set => HeightRatioProperty.Value = value;
        }

        public double VerticalNeckRatio {
            get => VerticalNeckRatioProperty.Value;
            set => VerticalNeckRatioProperty.Value = value;
        }

        public double ActualModulus {
            get => ActualModulusProperty.Value;
            set => ActualModulusProperty.Value = value;
        }

        public double HeadVolume {
            get => HeadVolumeProperty.Value;
            set => HeadVolumeProperty.Value = value;
        }

        /// <summary>
        /// Assigned only in the constructor and without setters, so the forwarding properties above
        /// use the same instances for the life of the builder.
        /// </summary>
        public IPropertyReal3 PositionProperty { get; }
        public IPropertyReal3 NormalProperty { get; }
        public IPropertyReal3 TangentProperty { get; }
        public IPropertyReal PartModulusProperty { get; }
        public IPropertyReal3 LocationOfFeedingDomainProperty { get; }
        public IPropertyReal HeadModulusFactorProperty { get; }
        public IPropertyReal NeckModulusFactorProperty { get; }
        public IPropertyReal FilletIncrementProperty { get; }
        public IPropertyEntity ProfileNeckProperty { get; }
        public IPropertyEntity Profile0Property { get; }
        public IPropertyEntity Profile1Property { get; }
        public IPropertyEntity Profile2Property { get; }
        public IPropertyEntity Profile3Property { get; }
        public IPropertyInteger ProfilesSizeProperty { get; }
        public IPropertyReal PartingRatioProperty { get; }
        public IPropertyReal HeightRatioProperty { get; }
        public IPropertyReal VerticalNeckRatioProperty { get; }
        public IPropertyReal ActualModulusProperty { get; }
        public IPropertyReal HeadVolumeProperty { get; }

        /// <summary>
        /// C# runs the base constructor first, so PatternBuilder is already set up with the upcast
        /// handle when the FindFeature lookups below run on this.
        /// </summary>
        public FeederBuilder(NativeType nativeHandle) : base(Native.Upcast(nativeHandle)) {
            NativeHandle = nativeHandle;

            // Each key must match the parameter name; the generic argument picks the concrete
            // wrapper, which is stored through the matching interface type.
            PositionProperty = this.FindFeature<PropertyReal3>("Position");
            NormalProperty = this.FindFeature<PropertyReal3>("Normal");
            TangentProperty = this.FindFeature<PropertyReal3>("Tangent");
            PartModulusProperty = this.FindFeature<PropertyReal>("PartModulus");
            LocationOfFeedingDomainProperty = this.FindFeature<PropertyReal3>("LocationOfFeedingDomain");
            HeadModulusFactorProperty = this.FindFeature<PropertyReal>("HeadModulusFactor");
            NeckModulusFactorProperty = this.FindFeature<PropertyReal>("NeckModulusFactor");
            FilletIncrementProperty = this.FindFeature<PropertyReal>("FilletIncrement");
            ProfileNeckProperty = this.FindFeature<PropertyEntity>("ProfileNeck");
            Profile0Property = this.FindFeature<PropertyEntity>("Profile0");
            Profile1Property = this.FindFeature<PropertyEntity>("Profile1");
            Profile2Property = this.FindFeature<PropertyEntity>("Profile2");
            Profile3Property = this.FindFeature<PropertyEntity>("Profile3");
            ProfilesSizeProperty = this.FindFeature<PropertyInteger>("ProfilesSize");
            PartingRatioProperty = this.FindFeature<PropertyReal>("PartingRatio");
            HeightRatioProperty = this.FindFeature<PropertyReal>("HeightRatio");
            VerticalNeckRatioProperty = this.FindFeature<PropertyReal>("VerticalNeckRatio");
            ActualModulusProperty = this.FindFeature<PropertyReal>("ActualModulus");
            HeadVolumeProperty = this.FindFeature<PropertyReal>("HeadVolume");
        }
    }
}
