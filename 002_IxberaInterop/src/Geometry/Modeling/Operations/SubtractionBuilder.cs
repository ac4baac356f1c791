/*
 * Wraps a native subtraction operation from Ixbera.Geometry.dll that has exactly two inputs, a
 * minuend and a subtrahend. Each input is a named entity property found after the OperationBuilder
 * base is built. The typed accessors forward to those properties. A static constructor registers
 * "SubtractionBuilder" so native handles can be turned into this wrapper.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Ixbera.Main.Cascade;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Modeling.Operations
{
    /// <summary>
    /// This operation subtracts the subtrahend from the minuend.
    /// </summary>
    public sealed class SubtractionBuilder : OperationBuilder, Ixbera.Main.Modeling.Operations.SubtractionBuilder
    {
        public nint NativeHandle { get; }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Geometry_Modeling_Operations_SubtractionBuilder_";

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// The getter returns null when the property is unset or holds something other than model
        /// data. The same holds for Subtrahend.
        /// </summary>
        public Ixbera.Main.Cascade.IModelData Minuend { get => MinuendProperty.Value as Ixbera.Main.Cascade.IModelData; set => MinuendProperty.Value = value; }

        public Ixbera.Main.Cascade.IModelData Subtrahend { get => SubtrahendProperty.Value as Ixbera.Main.Cascade.IModelData; set => SubtrahendProperty.Value = value; }

        public Ixbera.Base.Binding.IPropertyEntity MinuendProperty { get; }

        public Ixbera.Base.Binding.IPropertyEntity SubtrahendProperty { get; }

        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new SubtractionBuilder(nativeHandle);
        }

        public SubtractionBuilder()
          : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// The handle is upcast for the base, and the unconverted handle is kept in NativeHandle.
        /// The lookups use the exact feature names "Minuend" and "Subtrahend", which must match the
        /// native object.
        /// </summary>
        public SubtractionBuilder(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            MinuendProperty = FindFeature<PropertyEntity>("Minuend");
            SubtrahendProperty = FindFeature<PropertyEntity>("Subtrahend");
        }

        /// <summary>
        /// Runs once before the type is first used, so the factory exists only after the class has
        /// been touched.
        /// </summary>
        static SubtractionBuilder()
        {
            SharedTypeRegistry.RegisterFactory("SubtractionBuilder", Create);
        }
    }
}
