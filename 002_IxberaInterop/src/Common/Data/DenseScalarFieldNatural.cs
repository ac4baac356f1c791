/*
 * Wraps a native dense scalar field with one unsigned 64-bit value per cell of a regular grid.
 * Cell access by flat index, grid position or world point, whole-field and ranged fills, and Clear
 * all become calls into the nested Native class carrying NativeHandle. The min, max, default and
 * average properties query native code on each read, so two reads can differ if cells changed in
 * between. Both convenience constructors create the native object first and then pass its handle
 * to the handle constructor, which upcasts it for RegularField. Static attributed methods hook the
 * type into entity construction and persistence, and sparse deltas are rejected.
 */
namespace Ixbera.Interop.Common.Data
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Main.Data;

    /// <summary>
    /// Representation of a dense scalar field.
    /// </summary>
    public sealed class DenseScalarFieldNatural : RegularField, IDenseScalarField<ulong>
    {
        /// <inheritdoc/>
        public nint NativeHandle { get; }

        /// <inheritdoc/>
        public ulong MinValue => Native.GetMinValue(NativeHandle);

        /// <inheritdoc/>
        public ulong MaxValue => Native.GetMaxValue(NativeHandle);

        /// <inheritdoc/>
        public ulong DefaultValue => Native.GetDefaultValue(NativeHandle);

        /// <inheritdoc/>
        public ulong AverageValue => Native.GetAverageValue(NativeHandle);

        /// <inheritdoc/>
        public ulong this[ulong cellIndex]
        {
            // No range check happens on the managed side; the index goes to native code unchanged,
            // as do the grid position and world point in the indexers below.
            get => Native.GetValue_A(NativeHandle, cellIndex);
            set => Native.SetValue_A(NativeHandle, cellIndex, value);
        }

        /// <inheritdoc/>
        public ulong this[Natural3 gridPosition]
        {
            get => Native.GetValue_B(NativeHandle, gridPosition);
            set => Native.SetValue_B(NativeHandle, gridPosition, value);
        }

        /// <inheritdoc/>
        public ulong this[Real3 worldPosition]
        {
            // Resolving a Real3 point to a cell is left to the native GetValue_C and SetValue_C.
            get => Native.GetValue_C(NativeHandle, worldPosition);
            set => Native.SetValue_C(NativeHandle, worldPosition, value);
        }

        /// <inheritdoc/>
        public void Fill(ulong value)
        {
            // Fill sends one value to the native object in a single call; FillRange below also
            // sends the range to limit the write.
            Native.Fill(NativeHandle, value);
        }

        /// <inheritdoc/>
        public void FillRange(RegularRange range, ulong value)
        {
            Native.FillRange(NativeHandle, range, value);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            Native.Clear(NativeHandle);
        }

        /// <inheritdoc/>
        public void ApplyDelta(ISparseScalarField<ulong> source)
        {
            // Unsupported for this field: every call throws NotSupportedException before the
            // source is looked at.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Used by the shared type registry to wrap an existing native handle of this type.
        /// </summary>
        private static SharedObject Create(nint nativeHandle)
        {
            return new DenseScalarFieldNatural(nativeHandle);
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Only an exact match on DenseScalarFieldNatural builds an instance, from
            // context.EntityId through Instantiate_A; every other type yields null.
            entity = context.EntityType == typeof(DenseScalarFieldNatural) ? new DenseScalarFieldNatural(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // A non-matching entity is ignored without error.
            if (entity is DenseScalarFieldNatural item)
            {
                // The context's blob step acts on Buffer first, and the field then reads its own
                // state from that buffer.
                context.ExperimentalDeserializeBLOB(context.Buffer);
                item.Deserialize(context.Buffer);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is DenseScalarFieldNatural item)
            {
                // Writing runs opposite to reading: Serialize fills the buffer, then the blob step
                // takes it together with DataSize converted to int.
                item.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)item.DataSize);
            }
        }

        /// <summary>
        /// Initializes a new instance based on the specified unique identifier.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public DenseScalarFieldNatural(UniqueId id)
            : this(Native.Instantiate_A(id))
        {
        }

        /// <summary>
        /// Initializes a new instance based on the specified parameters.
        /// </summary>
        /// <param name="worldBounds">World bounds.</param>
        /// <param name="gridResolution">Grid resolution.</param>
        /// <param name="defaultValue">Default value.</param>
        public DenseScalarFieldNatural(AlignedBox worldBounds, Natural3 gridResolution, ulong defaultValue)
            : this(Native.Instantiate_B(worldBounds, gridResolution, defaultValue))
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">Handle to the native instance.</param>
        public DenseScalarFieldNatural(nint nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Every Native call in this class receives this original handle; only the base
            // constructor gets the upcast one.
            NativeHandle = nativeHandle;
        }

        /// <summary>
        /// Performs native interop.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Entry points resolve to this prefix joined with the method name in
            /// Ixbera.Common.dll, so renaming a method here requires the same export to exist
            /// there.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Data_DenseScalarFieldNatural_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMinValue")]
            public static extern ulong GetMinValue(nint instance);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMaxValue")]
            public static extern ulong GetMaxValue(nint instance);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDefaultValue")]
            public static extern ulong GetDefaultValue(nint instance);

            /// <summary>
            /// Returns ulong like the other statistics, so the average is delivered as an unsigned
            /// whole number.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetAverageValue")]
            public static extern ulong GetAverageValue(nint instance);

            /// <summary>
            /// A, B and C separate the flat-index, grid-position and world-position variants, and
            /// the setters that follow repeat the same split.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_A")]
            public static extern ulong GetValue_A(nint instance, ulong cellIndex);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_B")]
            public static extern ulong GetValue_B(nint instance, Natural3 gridPosition);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_C")]
            public static extern ulong GetValue_C(nint instance, Real3 worldPosition);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_A")]
            public static extern void SetValue_A(nint instance, ulong cellIndex, ulong value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_B")]
            public static extern void SetValue_B(nint instance, Natural3 gridPosition, ulong value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_C")]
            public static extern void SetValue_C(nint instance, Real3 worldPosition, ulong value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Fill")]
            public static extern void Fill(nint instance, ulong value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "FillRange")]
            public static extern void FillRange(nint instance, RegularRange range, ulong value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")]
            public static extern void Clear(nint instance);

            /// <summary>
            /// The two Instantiate entries each create a native object and return its handle for
            /// the managed constructors to wrap.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern nint Instantiate_A(UniqueId id);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern nint Instantiate_B(AlignedBox worldBounds, Natural3 gridResolution, ulong defaultValue);

            /// <summary>
            /// Produces the handle form needed by the RegularField base from this type's own
            /// handle.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint instance);
        }

        static DenseScalarFieldNatural()
        {
            // Runs on first use of the type, after which the registry can map this name to Create.
            SharedTypeRegistry.RegisterFactory("DenseScalarFieldNatural", Create);
        }
    }
}
