using System;
using System.Runtime.InteropServices;
using Ixbera.Main.Design;
using Ixbera.Main.Cascade;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Operations;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Design
{
    /// <summary>
    /// This builder constructs a vertical sprue between both profiles.
    /// 
    /// The sprue is defined by
    /// - the upper and lower profile and
    /// - the volume flow: The volume flow is the maximum overlap area.
    /// </summary>
    public sealed class DownsprueBuilder : PatternBuilder, Ixbera.Main.Design.IDownsprueBuilder
    {
        /// <summary>
        /// Hides the base NativeHandle; the base one holds the handle this constructor upcast.
        /// </summary>
        public nint NativeHandle { get; }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Geometry_Design_DownsprueBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// Upper or lower profile, as the gravity direction suggests; null if the value is not an
        /// IProfileData.
        /// </summary>
        public Ixbera.Main.Design.IProfileData Profile0 { get => Profile0Property.Value as Ixbera.Main.Design.IProfileData; set => Profile0Property.Value = value; }

        public Ixbera.Main.Design.IProfileData Profile1 { get => Profile1Property.Value as Ixbera.Main.Design.IProfileData; set => Profile1Property.Value = value; }

        /// <summary>
        /// The volume flow specifies the equivalnet circular pipe which will be
        /// cut out of the profil sketch to construct the sprue.
        /// </summary>
        public double /* Positive */ VolumeFlow { get => VolumeFlowProperty.Value; set => VolumeFlowProperty.Value = value; }

        /// <summary>
        /// The positive offset defines a free space around the sprue.
        /// </summary>
        public Ixbera.Base.Math.Real2 Offset { get => OffsetProperty.Value; set => OffsetProperty.Value = value; }

        /// <summary>
        /// This direction gives a hint at the location of both profiles.
        /// </summary>
        public Ixbera.Base.Math.Real3 GravityDirection { get => GravityDirectionProperty.Value; set => GravityDirectionProperty.Value = value; }

        public Ixbera.Base.Binding.IPropertyEntity Profile0Property { get; }

        public Ixbera.Base.Binding.IPropertyEntity Profile1Property { get; }

        /// <summary>
        /// The volume flow specifies the equivalnet circular pipe which will be
        /// cut out of the profil sketch to construct the sprue.
        /// </summary>
        public Ixbera.Base.Binding.IPropertyReal VolumeFlowProperty { get; }

        /// <summary>
        /// The positive offset defines a free space around the sprue.
        /// </summary>
        public Ixbera.Base.Binding.IPropertyReal2 OffsetProperty { get; }

        /// <summary>
        /// This direction gives a hint at the location of both profiles.
        /// </summary>
        public Ixbera.Base.Binding.IPropertyReal3 GravityDirectionProperty { get; }

        /// <summary>
        /// Factory the registry uses to wrap native handles of this type.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new DownsprueBuilder(nativeHandle);
        }

        public DownsprueBuilder()
          : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// Upcasts to the PatternBuilder handle, which the base then upcasts to Entity.
        /// </summary>
        public DownsprueBuilder(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            // Base features are already found at this point; these add the sprue-specific ones.
            Profile0Property = FindFeature<PropertyEntity>("Profile0");
            Profile1Property = FindFeature<PropertyEntity>("Profile1");
            // Marked Positive; values outside that range are left to the property to handle.
            VolumeFlowProperty = FindFeature<PropertyReal>("VolumeFlow");
            OffsetProperty = FindFeature<PropertyReal2>("Offset");
            GravityDirectionProperty = FindFeature<PropertyReal3>("GravityDirection");
        }

        static DownsprueBuilder()
        {
            // Lets the registry wrap native handles of this type by name.
            SharedTypeRegistry.RegisterFactory("DownsprueBuilder", Create);
        }
    }
}
