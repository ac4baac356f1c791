/*
 * Wraps a native end builder from Ixbera.Geometry.dll as a pattern builder whose inputs are
 * exposed as named bound properties. Creating an instance asks the native library for an object,
 * passes its upcast handle to the PatternBuilder base, and then looks up each property feature by
 * name. The typed accessors read and write through those property objects. A static registration
 * maps the name "EndBuilder" to a factory, so native handles can be wrapped as this type.
 */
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
    public sealed class EndBuilder : PatternBuilder, Ixbera.Main.Design.IEndBuilder
    {
        public nint NativeHandle { get; }

        /// <summary>
        /// Each entry point name is TypePrefix joined with the function name, so the prefix must
        /// match the exported names exactly.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Geometry_Design_EndBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// The "as" cast returns null when the stored entity is empty or is not profile data.
        /// </summary>
        public Ixbera.Main.Design.IProfileData Profile { get => ProfileProperty.Value as Ixbera.Main.Design.IProfileData; set => ProfileProperty.Value = value; }

        public Ixbera.Base.Math.Real3 Position { get => PositionProperty.Value; set => PositionProperty.Value = value; }

        public Ixbera.Base.Math.Real2 DraftLength { get => DraftLengthProperty.Value; set => DraftLengthProperty.Value = value; }

        public double SharedRadius { get => SharedRadiusProperty.Value; set => SharedRadiusProperty.Value = value; }

        /// <summary>
        /// The enumeration property stores a ulong, and both directions convert by numeric value,
        /// so EndShape members must use the same numbering as the native side.
        /// </summary>
        public Ixbera.Main.Design.EndShape Shape { get => (Ixbera.Main.Design.EndShape)ShapeProperty.Value; set => ShapeProperty.Value = (ulong)value; }

        public Ixbera.Base.Binding.IPropertyEntity ProfileProperty { get; }

        public Ixbera.Base.Binding.IPropertyReal3 PositionProperty { get; }

        public Ixbera.Base.Binding.IPropertyReal2 DraftLengthProperty { get; }

        public Ixbera.Base.Binding.IPropertyReal SharedRadiusProperty { get; }

        public Ixbera.Base.Binding.IPropertyEnumeration ShapeProperty { get; }

        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new EndBuilder(nativeHandle);
        }

        public EndBuilder()
          : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// NativeHandle keeps the handle as passed in, while the base gets the upcast one. The base
        /// constructor finishes before the five FindFeature lookups run.
        /// </summary>
        public EndBuilder(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            ProfileProperty = FindFeature<PropertyEntity>("Profile");
            PositionProperty = FindFeature<PropertyReal3>("Position");
            DraftLengthProperty = FindFeature<PropertyReal2>("DraftLength");
            SharedRadiusProperty = FindFeature<PropertyReal>("SharedRadius");
            ShapeProperty = FindFeature<PropertyEnumeration>("Shape");
        }

        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, so the
        /// factory is registered only after the class has been touched.
        /// </summary>
        static EndBuilder()
        {
            SharedTypeRegistry.RegisterFactory("EndBuilder", Create);
        }
    }
}
