/*
 * Wraps a native dense field that stores one UniqueId per cell of a regular grid. Every value
 * accessor and operation forwards to a P/Invoke in the nested Native class, passing NativeHandle,
 * so no cell values are held on the managed side. Instances are built from a native handle, either
 * one already in hand or one made by Instantiate_A or Instantiate_B. Each constructor path ends in
 * the handle constructor, which upcasts the handle for the RegularField base. Attributed static
 * methods let the entity persistence system create, serialize and deserialize the field, and the
 * static constructor registers a handle factory with the shared type registry.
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
    /// Representation of a dense data field.
    /// </summary>
    public sealed class DenseDataFieldUniqueId : RegularField, IDenseDataField<UniqueId>
    {
        /// <inheritdoc/>
        public nint NativeHandle { get; }

        /// <inheritdoc/>
        public UniqueId DefaultValue => Native.GetDefaultValue(NativeHandle);

        /// <inheritdoc/>
        public UniqueId this[ulong cellIndex]
        {
            // The three indexers reach the same cells in different ways: a flat cell index here,
            // an integer grid position next and a world-space point last. Each maps to its own
            // native entry point, with suffix A, B or C.
            get => Native.GetValue_A(NativeHandle, cellIndex);
            set => Native.SetValue_A(NativeHandle, cellIndex, value);
        }

        /// <inheritdoc/>
        public UniqueId this[Natural3 gridPosition]
        {
            get => Native.GetValue_B(NativeHandle, gridPosition);
            set => Native.SetValue_B(NativeHandle, gridPosition, value);
        }

        /// <inheritdoc/>
        public UniqueId this[Real3 worldPosition]
        {
            // The world position is passed as is; turning it into a cell happens inside the native
            // call.
            get => Native.GetValue_C(NativeHandle, worldPosition);
            set => Native.SetValue_C(NativeHandle, worldPosition, value);
        }

        /// <inheritdoc/>
        public void Fill(UniqueId value)
        {
            Native.Fill(NativeHandle, value);
        }

        /// <inheritdoc/>
        public void FillRange(RegularRange range, UniqueId value)
        {
            // Passes the range together with the value, and the native FillRange decides which
            // cells are written.
            Native.FillRange(NativeHandle, range, value);
        }

        /// <inheritdoc/>
        public void Clear()
        {
            Native.Clear(NativeHandle);
        }

        /// <inheritdoc/>
        public void ApplyDelta(ISparseDataField<UniqueId> source)
        {
            // Only the source's NativeHandle crosses the boundary, so the source must be backed by
            // a native object. A null source throws NullReferenceException here, before any native
            // call.
            Native.ApplyDelta(NativeHandle, source.NativeHandle);
        }

        /// <summary>
        /// Registry factory: it wraps a native handle that already exists and creates no new native
        /// object.
        /// </summary>
        private static SharedObject Create(nint nativeHandle)
        {
            return new DenseDataFieldUniqueId(nativeHandle);
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Yields null for any other requested type, so this handler claims only its own type.
            // On a match, the entity id goes through Instantiate_A to obtain the native object.
            entity = context.EntityType == typeof(DenseDataFieldUniqueId) ? new DenseDataFieldUniqueId(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Entities of any other type are skipped without error.
            if (entity is DenseDataFieldUniqueId item)
            {
                // The context's blob step on Buffer runs first, and only then does the field's own
                // Deserialize read from that same buffer.
                context.ExperimentalDeserializeBLOB(context.Buffer);
                item.Deserialize(context.Buffer);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is DenseDataFieldUniqueId item)
            {
                // The steps run in the reverse order of Deserialize: the field writes into the
                // buffer first, then the blob step gets the buffer with DataSize narrowed to int
                // as its length.
                item.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)item.DataSize);
            }
        }

        /// <summary>
        /// Initializes a new instance based on the specified unique identifier.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public DenseDataFieldUniqueId(UniqueId id)
            : this(Native.Instantiate_A(id))
        {
        }

        /// <summary>
        /// Initializes a new instance based on the specified parameters.
        /// </summary>
        /// <param name="worldBounds">World bounds.</param>
        /// <param name="gridResolution">Grid resolution.</param>
        /// <param name="defaultValue">Default value.</param>
        public DenseDataFieldUniqueId(AlignedBox worldBounds, Natural3 gridResolution, UniqueId defaultValue)
            : this(Native.Instantiate_B(worldBounds, gridResolution, defaultValue))
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">Handle to the native instance.</param>
        public DenseDataFieldUniqueId(nint nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // This type-specific handle is the one every Native call uses; the base receives the
            // upcast handle instead.
            NativeHandle = nativeHandle;
        }

        /// <summary>
        /// Performs native interop.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Each EntryPoint is this prefix plus the method name, and that combined name must
            /// match an export of Ixbera.Common.dll exactly.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Data_DenseDataFieldUniqueId_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDefaultValue")]
            public static extern UniqueId GetDefaultValue(nint instance);

            /// <summary>
            /// The A, B and C suffixes tell apart the cell-index, grid-position and world-position
            /// overloads, and the setters use the same suffixes.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_A")]
            public static extern UniqueId GetValue_A(nint instance, ulong cellIndex);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_B")]
            public static extern UniqueId GetValue_B(nint instance, Natural3 gridPosition);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_C")]
            public static extern UniqueId GetValue_C(nint instance, Real3 worldPosition);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_A")]
            public static extern void SetValue_A(nint instance, ulong cellIndex, UniqueId value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_B")]
            public static extern void SetValue_B(nint instance, Natural3 gridPosition, UniqueId value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_C")]
            public static extern void SetValue_C(nint instance, Real3 worldPosition, UniqueId value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Fill")]
            public static extern void Fill(nint instance, UniqueId value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "FillRange")]
            public static extern void FillRange(nint instance, RegularRange range, UniqueId value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")]
            public static extern void Clear(nint instance);

            /// <summary>
            /// Takes two raw handles, this field's own and the sparse source's.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "ApplyDelta")]
            public static extern void ApplyDelta(nint handleSelf, nint handleSource);

            /// <summary>
            /// Both Instantiate entries return a new native handle, which the managed constructors
            /// pass straight to the handle constructor.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern nint Instantiate_A(UniqueId id);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern nint Instantiate_B(AlignedBox worldBounds, Natural3 gridResolution, UniqueId defaultValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint instance);
        }

        /// <summary>
        /// Registration happens on first use of this type, and the name string is the key under
        /// which the registry finds Create.
        /// </summary>
        static DenseDataFieldUniqueId()
        {
            SharedTypeRegistry.RegisterFactory("DenseDataFieldUniqueId", Create);
        }
    }
}
