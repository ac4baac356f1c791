/*
 * Wraps a native dense scalar field holding one 64-bit signed integer per cell of a regular grid.
 * The indexers, Fill, FillRange and Clear pass NativeHandle to matching entry points in the nested
 * Native class. The minimum, maximum, default and average are fetched from native code on every
 * read rather than cached. Building from an id, or from bounds, resolution and a default, creates
 * the native object and then upcasts its handle for RegularField. Static hooks serve entity
 * persistence and a static constructor registers the handle factory, while applying a sparse delta
 * is not supported.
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
    public sealed class DenseScalarFieldInteger : RegularField, IDenseScalarField<long>
    {
        /// <inheritdoc/>
        public nint NativeHandle { get; }

        /// <inheritdoc/>
        public long MinValue => Native.GetMinValue(NativeHandle);

        /// <inheritdoc/>
        public long MaxValue => Native.GetMaxValue(NativeHandle);

        /// <inheritdoc/>
        public long DefaultValue => Native.GetDefaultValue(NativeHandle);

        /// <inheritdoc/>
        public long AverageValue => Native.GetAverageValue(NativeHandle);

        /// <inheritdoc/>
        public long this[ulong cellIndex]
        {
            // Each indexer read or write is one native call, so touching many cells one at a time
            // means one boundary crossing per cell, whereas Fill and FillRange are a single call
            // each.
            get => Native.GetValue_A(NativeHandle, cellIndex);
            set => Native.SetValue_A(NativeHandle, cellIndex, value);
        }

        /// <inheritdoc/>
        public long this[Natural3 gridPosition]
        {
            get => Native.GetValue_B(NativeHandle, gridPosition);
            set => Native.SetValue_B(NativeHandle, gridPosition, value);
        }

        /// <inheritdoc/>
        public long this[Real3 worldPosition]
        {
            // A world point is given as Real3 and resolved to a cell by the native side.
            get => Native.GetValue_C(NativeHandle, worldPosition);
            set => Native.SetValue_C(NativeHandle, worldPosition, value);
        }

        /// <inheritdoc/>
        public void Fill(long value)
        {
            Native.Fill(NativeHandle, value);
        }

        /// <inheritdoc/>
        public void FillRange(RegularRange range, long value)
        {
            // The range goes to native code along with the value, and the cells actually written
            // are decided there.
            Native.FillRange(NativeHandle, range, value);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            Native.Clear(NativeHandle);
        }

        /// <inheritdoc/>
        public void ApplyDelta(ISparseScalarField<long> source)
        {
            // Throws NotSupportedException on every call, whatever the source, even null; the
            // Native class has no ApplyDelta entry for this type.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Registry factory for handles of this type; it wraps the handle and creates no new native
        /// object.
        /// </summary>
        private static SharedObject Create(nint nativeHandle)
        {
            return new DenseScalarFieldInteger(nativeHandle);
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // The comparison is on the exact type, so a request for any other type, a base type
            // included, gets null and is left to other handlers.
            entity = context.EntityType == typeof(DenseScalarFieldInteger) ? new DenseScalarFieldInteger(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Other entity types pass through untouched.
            if (entity is DenseScalarFieldInteger item)
            {
                // The blob step on the context buffer must run before item.Deserialize reads from
                // that buffer.
                context.ExperimentalDeserializeBLOB(context.Buffer);
                item.Deserialize(context.Buffer);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is DenseScalarFieldInteger item)
            {
                // The field fills the buffer first, then the blob step receives it with DataSize
                // cast to int as its length, the reverse of the order used when reading.
                item.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)item.DataSize);
            }
        }

        /// <summary>
        /// Initializes a new instance based on the specified unique identifier.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public DenseScalarFieldInteger(UniqueId id)
            : this(Native.Instantiate_A(id))
        {
        }

        /// <summary>
        /// Initializes a new instance based on the specified parameters.
        /// </summary>
        /// <param name="worldBounds">World bounds.</param>
        /// <param name="gridResolution">Grid resolution.</param>
        /// <param name="defaultValue">Default value.</param>
        public DenseScalarFieldInteger(AlignedBox worldBounds, Natural3 gridResolution, long defaultValue)
            : this(Native.Instantiate_B(worldBounds, gridResolution, defaultValue))
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">Handle to the native instance.</param>
        public DenseScalarFieldInteger(nint nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Stores the handle from before the upcast; every Native call below uses it, while the
            // base only sees the upcast value.
            NativeHandle = nativeHandle;
        }

        /// <summary>
        /// Performs native interop.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Entry point names are this prefix plus the method name. If one does not match the
            /// library's exports, the first call to it fails with EntryPointNotFoundException.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Data_DenseScalarFieldInteger_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMinValue")]
            public static extern long GetMinValue(nint instance);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMaxValue")]
            public static extern long GetMaxValue(nint instance);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDefaultValue")]
            public static extern long GetDefaultValue(nint instance);

            /// <summary>
            /// Like the other statistics this returns a long, so the average arrives already as a
            /// whole number.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetAverageValue")]
            public static extern long GetAverageValue(nint instance);

            /// <summary>
            /// Suffix A takes a flat cell index, B a grid position and C a world position, matching
            /// the three indexers; the setters follow the same scheme.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_A")]
            public static extern long GetValue_A(nint instance, ulong cellIndex);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_B")]
            public static extern long GetValue_B(nint instance, Natural3 gridPosition);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_C")]
            public static extern long GetValue_C(nint instance, Real3 worldPosition);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_A")]
            public static extern void SetValue_A(nint instance, ulong cellIndex, long value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_B")]
            public static extern void SetValue_B(nint instance, Natural3 gridPosition, long value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_C")]
            public static extern void SetValue_C(nint instance, Real3 worldPosition, long value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Fill")]
            public static extern void Fill(nint instance, long value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "FillRange")]
            public static extern void FillRange(nint instance, RegularRange range, long value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")]
            public static extern void Clear(nint instance);

            /// <summary>
            /// Instantiate_A and Instantiate_B each return a fresh native handle, which the managed
            /// constructors chain into the handle constructor.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern nint Instantiate_A(UniqueId id);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern nint Instantiate_B(AlignedBox worldBounds, Natural3 gridResolution, long defaultValue);

            /// <summary>
            /// Converts the type-specific handle into the one the RegularField base expects.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint instance);
        }

        static DenseScalarFieldInteger()
        {
            // Registered on first use of the type, keyed by this exact name.
            SharedTypeRegistry.RegisterFactory("DenseScalarFieldInteger", Create);
        }
    }
}
