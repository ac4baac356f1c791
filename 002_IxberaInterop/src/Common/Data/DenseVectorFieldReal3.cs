/*
 * Wraps a native dense grid that stores one Real3 vector per cell, so managed code can read,
 * write, fill and merge it through a raw handle. Every property, indexer and method sends its
 * arguments and the stored handle to a native export, and results are never cached. Each
 * constructor ends in the handle constructor, which gives the upcast handle to the RegularField
 * base and keeps the original handle for this class's own calls. Before the type is first used,
 * its static constructor registers a factory with SharedTypeRegistry. The entity hooks build
 * instances and move their contents through the context buffer as a blob.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Data
{
    public sealed class DenseVectorFieldReal3 : RegularField, Main.Data.IDenseVectorField<Real3>
    {
        /// <summary>
        /// Each entry point name is TypePrefix plus the operation name, joined at compile time, so
        /// a renamed constant or method must still match an export in the native library.
        /// </summary>
        private static class Native
        {
            public const string NativeLibrary = NativeDependency.Common;
            public const string TypePrefix = "Ixbera_Common_Data_DenseVectorFieldReal3_";

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetMinValue")]
            public static extern Real3 GetMinValue(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetMaxValue")]
            public static extern Real3 GetMaxValue(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetDefaultValue")]
            public static extern Real3 GetDefaultValue(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetAverageValue")]
            public static extern Real3 GetAverageValue(nint instance);

            /// <summary>
            /// The _A, _B and _C overloads differ only by how a cell is addressed: a flat cell
            /// index, integer grid coordinates, or a world-space position.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetValue_A")]
            public static extern Real3 GetValue_A(nint instance, ulong cellIndex);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetValue_B")]
            public static extern Real3 GetValue_B(nint instance, Natural3 gridPosition);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetValue_C")]
            public static extern Real3 GetValue_C(nint instance, Real3 worldPosition);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "SetValue_A")]
            public static extern void SetValue_A(nint instance, ulong cellIndex, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "SetValue_B")]
            public static extern void SetValue_B(nint instance, Natural3 gridPosition, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "SetValue_C")]
            public static extern void SetValue_C(nint instance, Real3 worldPosition, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Fill")]
            public static extern void Fill(nint instance, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "FillRange")]
            public static extern void FillRange(nint instance, Main.Data.RegularRange range, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Clear")]
            public static extern void Clear(nint instance);

            /// <summary>
            /// Both arguments are raw handles: the first is this field and the second is the sparse
            /// source field.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "ApplyDelta")]
            public static extern void ApplyDelta(nint handleSelf, nint handleSource);


            /// <summary>
            /// Instantiate_A builds the native object from an id, and Instantiate_B builds it from
            /// bounds, resolution and a default value. Both return the derived handle that Upcast
            /// later converts.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Instantiate_A")]
            public static extern nint Instantiate_A(Base.UniqueId id);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Instantiate_B")]
            public static extern nint Instantiate_B(AlignedBox worldBounds, Natural3 gridResolution, Real3 defaultValue);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint instance);
        }
        /// <summary>
        /// Holds the handle before upcasting. Every call in this class uses it, while the base
        /// class works with the upcast handle.
        /// </summary>
        public nint NativeHandle { get; }

        /// <summary>
        /// Each read of these statistics is a new native call, so reading MinValue twice in a row
        /// crosses the interop boundary twice.
        /// </summary>
        public Real3 MinValue => Native.GetMinValue(NativeHandle);

        public Real3 MaxValue => Native.GetMaxValue(NativeHandle);

        public Real3 DefaultValue => Native.GetDefaultValue(NativeHandle);

        public Real3 AverageValue => Native.GetAverageValue(NativeHandle);


        /// <summary>
        /// Addresses a cell by its flat ulong index. Any range check happens in GetValue_A or
        /// SetValue_A, because this wrapper passes the index unchanged.
        /// </summary>
        public Real3 this[ulong cellIndex]
        {
            get
            {
                return Native.GetValue_A(NativeHandle, cellIndex);
            }
            set
            {
                Native.SetValue_A(NativeHandle, cellIndex, value);
            }
        }

        public Real3 this[Natural3 gridPosition]
        {
            get
            {
                return Native.GetValue_B(NativeHandle, gridPosition);
            }
            set
            {
                Native.SetValue_B(NativeHandle, gridPosition, value);
            }
        }

        /// <summary>
        /// The wrapper passes the world coordinates unchanged, so the step from a position to a
        /// cell happens inside the native _C functions.
        /// </summary>
        public Real3 this[Real3 worldPosition]
        {
            get
            {
                return Native.GetValue_C(NativeHandle, worldPosition);
            }
            set
            {
                Native.SetValue_C(NativeHandle, worldPosition, value);
            }
        }

        public void Fill(Real3 value)
        {
            Native.Fill(NativeHandle, value);
        }

        /// <summary>
        /// The range goes to the native call by value. How it is clipped against the grid is
        /// decided on the native side.
        /// </summary>
        public void FillRange(Main.Data.RegularRange range, Real3 value)
        {
            Native.FillRange(NativeHandle, range, value);
        }

        public void Clear()
        {
            Native.Clear(NativeHandle);
        }

        /// <summary>
        /// Reads source.NativeHandle directly, so a null source throws NullReferenceException
        /// before any native call.
        /// </summary>
        public void ApplyDelta(Main.Data.ISparseVectorField<Real3> source)
        {
            Native.ApplyDelta(NativeHandle, source.NativeHandle);
        }

        /// <summary>
        /// Factory that SharedTypeRegistry uses to wrap a handle it already holds. It runs the
        /// handle constructor, so upcasting and base setup happen as they do for any other
        /// instance.
        /// </summary>
        private static SharedObject Create(nint nativeHandle)
        {
            return new DenseVectorFieldReal3(nativeHandle);
        }

        /// <summary>
        /// Runs once, the first time the type is touched, so the factory is registered only after
        /// some code has referenced DenseVectorFieldReal3.
        /// </summary>
        static DenseVectorFieldReal3()
        {
            SharedTypeRegistry.RegisterFactory(nameof(DenseVectorFieldReal3), Create);
        }

        /// <summary>
        /// Sets entity to null unless the requested type is exactly this class. When it matches,
        /// the native object is created from the context's entity id.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out Base.Binding.IEntity entity)
        {
            entity = context.EntityType == typeof(DenseVectorFieldReal3) ? new DenseVectorFieldReal3(context.EntityId) : null;
        }

        /// <summary>
        /// Does nothing for entities of other types. The blob is first read into context.Buffer,
        /// and then the field loads itself from that buffer, so the two steps must stay in this
        /// order.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, Base.Binding.IEntity entity)
        {
            if (entity is DenseVectorFieldReal3 field)
            {
                context.ExperimentalDeserializeBLOB(context.Buffer);
                field.Deserialize(context.Buffer);
            }
        }

        /// <summary>
        /// Runs in the reverse order of Deserialize: the field writes itself into context.Buffer,
        /// and then that buffer is handed on as a blob. The unchecked cast keeps only the low 32
        /// bits of DataSize, so a size of 2^31 would be passed as int.MinValue.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, Base.Binding.IEntity entity)
        {
            if (entity is DenseVectorFieldReal3 field)
            {
                field.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, unchecked((int)field.DataSize));
            }
        }

        public DenseVectorFieldReal3(UniqueId id) : this(Native.Instantiate_A(id)) { }
        public DenseVectorFieldReal3(AlignedBox worldBounds, Natural3 gridResolution, Real3 defaultValue) : this(Native.Instantiate_B(worldBounds, gridResolution, defaultValue)) { }

        /// <summary>
        /// Upcast is applied only to the handle passed to the base. NativeHandle keeps the handle
        /// as given, for this class's own native calls.
        /// </summary>
        public DenseVectorFieldReal3(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }
    }
}
