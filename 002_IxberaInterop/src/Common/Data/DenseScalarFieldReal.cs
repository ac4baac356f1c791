/*
 * Wraps a native dense grid of double values so managed code can read statistics, read and write
 * single cells, fill all or part of the grid, and merge a sparse delta. Each member forwards the
 * stored handle and its arguments to one exported function of Ixbera.Common.dll. All three
 * constructors end in the handle constructor, which keeps the typed handle for this class's calls
 * and passes the upcast handle to RegularField. A static constructor registers a handle-based
 * factory with SharedTypeRegistry, and three attribute-marked static methods let entity
 * persistence construct, serialize and deserialize instances.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data;

public sealed class DenseScalarFieldReal : RegularField, IDenseScalarField<double>
{
    /// <summary>
    /// Typed handle used for every call into this class's native entry points. It hides the base
    /// class's handle, which receives the value returned by Upcast instead.
    /// </summary>
    public new nint NativeHandle { get; }

    /// <summary>
    /// Each statistic getter calls native code on every read, and the wrapper keeps no copy of the
    /// result.
    /// </summary>
    public double MinValue
    {
        get => Native.GetMinValue(NativeHandle);
    }
    public double MaxValue
    {
        get => Native.GetMaxValue(NativeHandle);
    }
    public double DefaultValue
    {
        get => Native.GetDefaultValue(NativeHandle);
    }
    public double AverageValue
    {
        get => Native.GetAverageValue(NativeHandle);
    }

    /// <summary>
    /// The three indexers reach cells by a flat cell index, an integer grid position, or a
    /// world-space position. Each get or set is a single native call with no bounds check on the
    /// managed side.
    /// </summary>
    public double this[ulong cellIndex]
    {
        get => Native.GetValue_A(NativeHandle, cellIndex);
        set => Native.SetValue_A(NativeHandle, cellIndex, value);
    }
    public double this[Natural3 gridPosition]
    {
        get => Native.GetValue_B(NativeHandle, gridPosition);
        set => Native.SetValue_B(NativeHandle, gridPosition, value);
    }
    public double this[Real3 worldPosition]
    {
        get => Native.GetValue_C(NativeHandle, worldPosition);
        set => Native.SetValue_C(NativeHandle, worldPosition, value);
    }

    public void Fill(double value)
    {
        Native.Fill(NativeHandle, value);
    }
    /// <summary>
    /// The range and value are passed through unchanged, with no managed validation.
    /// </summary>
    public void FillRange(RegularRange range, double value)
    {
        Native.FillRange(NativeHandle, range, value);
    }
    public void Clear()
    {
        Native.Clear(NativeHandle);
    }
    /// <summary>
    /// The cast throws InvalidCastException before any native call if source does not implement
    /// ISharedObject. A null source throws NullReferenceException when NativeHandle is read.
    /// </summary>
    public void ApplyDelta(ISparseScalarField<double> source)
    {
        Native.ApplyDelta(
            NativeHandle,
            ((ISharedObject)source).NativeHandle);
    }

    /// <summary>
    /// Every EntryPoint is TypePrefix plus the method name, so Fill, for example, binds to
    /// "Ixbera_Common_Data_DenseScalarFieldReal_Fill".
    /// </summary>
    private static class Native
    {
        public const string TypePrefix = "Ixbera_Common_Data_DenseScalarFieldReal_";

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMinValue")]
        public static extern double GetMinValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMaxValue")]
        public static extern double GetMaxValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDefaultValue")]
        public static extern double GetDefaultValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetAverageValue")]
        public static extern double GetAverageValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_A")]
        public static extern double GetValue_A(nint instance, ulong cellIndex);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_B")]
        public static extern double GetValue_B(nint instance, Natural3 gridPosition);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_C")]
        public static extern double GetValue_C(nint instance, Real3 worldPosition);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_A")]
        public static extern void SetValue_A(nint instance, ulong cellIndex, double value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_B")]
        public static extern void SetValue_B(nint instance, Natural3 gridPosition, double value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_C")]
        public static extern void SetValue_C(nint instance, Real3 worldPosition, double value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Fill")]
        public static extern void Fill(nint instance, double value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "FillRange")]
        public static extern void FillRange(nint instance, RegularRange range, double value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")]
        public static extern void Clear(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "ApplyDelta")]
        public static extern void ApplyDelta(nint handleSelf, nint handleSource);

        /// <summary>
        /// Both Instantiate functions return a new native handle, which the public constructors
        /// hand straight to the handle constructor.
        /// </summary>
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
        public static extern nint Instantiate_A(UniqueId id);
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
        public static extern nint Instantiate_B(AlignedBox worldBounds, Natural3 gridResolution, double defaultValue);
        /// <summary>
        /// Maps the typed handle to the handle stored by the RegularField base.
        /// </summary>
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
        public static extern nint Upcast(nint instance);
    }

    /// <summary>
    /// Handle-based factory that the static constructor gives to SharedTypeRegistry.
    /// </summary>
    private static SharedObject Create(nint nativeHandle) => new DenseScalarFieldReal(nativeHandle);

    /// <summary>
    /// Sets entity to null instead of throwing when the requested type is not exactly this class.
    /// Otherwise it builds the native object from the entity id.
    /// </summary>
    [EntityConstructionAttribute]
    public static void Create(IEntityConstructionContext context, out IEntity? entity)
    {
        entity = context.EntityType == typeof(DenseScalarFieldReal)
            ? new DenseScalarFieldReal(context.EntityId)
            : null;
    }

    /// <summary>
    /// Entities of any other type are skipped without error. The BLOB step runs on the buffer
    /// before the instance reads from it.
    /// </summary>
    [EntityDeserializationAttribute]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
        if (entity is DenseScalarFieldReal instance)
        {
            context.ExperimentalDeserializeBLOB(context.Buffer);
            instance.Deserialize(context.Buffer);
        }
    }

    /// <summary>
    /// Writes the instance's data into the buffer first, then passes the buffer to the BLOB step
    /// with DataSize cast to int.
    /// </summary>
    [EntitySerializationAttribute]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
        if (entity is DenseScalarFieldReal instance)
        {
            instance.Serialize(context.Buffer);
            context.ExperimentalSerializeBLOB(context.Buffer, (int)instance.DataSize);
        }
    }

    /// <summary>
    /// Each public constructor obtains a native handle first and then chains to the handle
    /// constructor.
    /// </summary>
    public DenseScalarFieldReal(UniqueId id) : this(
        Native.Instantiate_A(id))
    { }
    public DenseScalarFieldReal(
        AlignedBox worldBounds,
        Natural3 gridResolution,
        double defaultValue) : this(
            Native.Instantiate_B(worldBounds, gridResolution, defaultValue))
    { }

    /// <summary>
    /// Wraps an existing native handle. The base receives the upcast handle, while this class keeps
    /// the original for its own calls.
    /// </summary>
    public DenseScalarFieldReal(nint nativeHandle) : base(
        Native.Upcast(nativeHandle))
    {
        NativeHandle = nativeHandle;
    }

    /// <summary>
    /// Runs once, before the first instance is created or any static member is used. This means the
    /// factory is registered under "DenseScalarFieldReal" only after the type is first touched.
    /// </summary>
    static DenseScalarFieldReal()
    {
        SharedTypeRegistry.RegisterFactory("DenseScalarFieldReal", Create);
    }
}
