using System;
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
    /// This operation decomposes a compound into the parts, defined by the lumps of
    /// the input boolean tree root.
    /// 
    /// Each part represents the input boolean tree root as a ModelData item. The Index
    /// defines which of the parts shall be decomposed.
    /// 
    /// If only 1 part is found, the Index will be reset to 0.
    /// </summary>
    public sealed class DecompositionBuilder : OperationBuilder, Ixbera.Main.Modeling.Operations.DecompositionBuilder
    {
        /// <summary>
        /// Handle as returned by Instantiate or passed in, before Upcast; the base class holds the
        /// upcast one.
        /// </summary>
        public nint NativeHandle { get; }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Geometry_Modeling_Operations_DecompositionBuilder_";

            /// <summary>
            /// Creates a new native instance; the parameterless constructor wraps its result.
            /// </summary>
            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        /// <summary>
        /// Yields null when the bound value is not an IModelData, not only when it is unset.
        /// </summary>
        public Ixbera.Main.Cascade.IModelData Compound { get => CompoundProperty.Value as Ixbera.Main.Cascade.IModelData; set => CompoundProperty.Value = value; }

        /// <summary>
        /// The part to decompose; if only one part is found it is reset to 0.
        /// </summary>
        public ulong /* Natural */ Index { get => IndexProperty.Value; set => IndexProperty.Value = value; }

        public Ixbera.Base.Binding.IPropertyEntity CompoundProperty { get; }

        public Ixbera.Base.Binding.IPropertyNatural IndexProperty { get; }

        private static SharedObject Create(IntPtr nativeHandle)
        {
            // Factory the registry uses to wrap native handles of this type.
            return new DecompositionBuilder(nativeHandle);
        }

        public DecompositionBuilder()
          : this(Native.Instantiate())
        {
        }

        public DecompositionBuilder(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;

            // Feature names must match the native property names exactly.
            CompoundProperty = FindFeature<PropertyEntity>("Compound");
            IndexProperty = FindFeature<PropertyNatural>("Index");
        }

        static DecompositionBuilder()
        {
            // Runs once, before first use of this type, so handles reach the registry only after
            // that.
            SharedTypeRegistry.RegisterFactory("DecompositionBuilder", Create);
        }
    }
}
