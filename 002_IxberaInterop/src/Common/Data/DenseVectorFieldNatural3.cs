/*
 * Exposes a native dense grid of Natural3 vectors to managed code. Statistics, per-cell access,
 * fills, clearing and sparse-delta merging each become one call to an exported function of
 * Ixbera.Common.dll, carrying the stored typed handle. The id constructor and the bounds
 * constructor create the native object first, then pass its handle to the handle constructor. That
 * constructor gives RegularField an upcast handle and keeps the typed one. A static constructor
 * registers a factory with SharedTypeRegistry, and attribute-marked static methods plug the type
 * into entity construction and persistence.
 */
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data;

/// <summary>
/// Managed wrapper over a native dense field of Natural3 vectors on a regular grid; like the
/// Integer3 field it applies deltas natively.
/// </summary>
public sealed class DenseVectorFieldNatural3 : RegularField, IDenseVectorField<Natural3>
{
    /// <summary>
    /// Typed handle for this class's native calls. It hides the base class's handle, which is set
    /// from Upcast instead.
    /// </summary>
    public new nint NativeHandle { get; }

    /// <summary>
    /// Each statistic is fetched from native code on every read, and no value is stored on the
    /// managed side.
    /// </summary>
    public Natural3 MinValue
    {
        get => Native.GetMinValue(NativeHandle);
    }
    public Natural3 MaxValue
    {
        get => Native.GetMaxValue(NativeHandle);
    }
    public Natural3 DefaultValue
    {
        get => Native.GetDefaultValue(NativeHandle);
    }
    public Natural3 AverageValue
    {
        get => Native.GetAverageValue(NativeHandle);
    }

    /// <summary>
    /// The cell index, grid position and world position indexers each make a single native call for
    /// get and for set. No managed bounds check is made.
    /// </summary>
    public Natural3 this[ulong cellIndex]
    {
        get => Native.GetValue_A(NativeHandle, cellIndex);
        set => Native.SetValue_A(NativeHandle, cellIndex, value);
    }
    public Natural3 this[Natural3 gridPosition]
    {
        get => Native.GetValue_B(NativeHandle, gridPosition);
        set => Native.SetValue_B(NativeHandle, gridPosition, value);
    }
    public Natural3 this[Real3 worldPosition]
    {
        get => Native.GetValue_C(NativeHandle, worldPosition);
        set => Native.SetValue_C(NativeHandle, worldPosition, value);
    }

    public void Fill(Natural3 value)
    {
        Native.Fill(NativeHandle, value);
    }
    /// <summary>
    /// Passes range and value straight through, with no validation on the managed side.
    /// </summary>
    public void FillRange(RegularRange range, Natural3 value)
    {
        Native.FillRange(NativeHandle, range, value);
    }
    public void Clear()
    {
        Native.Clear(NativeHandle);
    }
    /// <summary>
    /// Takes the handle from the sparse field interface without a cast. A null source throws
    /// NullReferenceException before native code runs.
    /// </summary>
    public void ApplyDelta(ISparseVectorField<Natural3> source)
    {
        Native.ApplyDelta(NativeHandle, source.NativeHandle);
    }

    /// <summary>
    /// Every EntryPoint is TypePrefix plus the method name. For example, GetValue_B binds to
    /// "Ixbera_Common_Data_DenseVectorFieldNatural3_GetValue_B".
    /// </summary>
    private static class Native
    {
        public const string TypePrefix = "Ixbera_Common_Data_DenseVectorFieldNatural3_";

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMinValue")]
        public static extern Natural3 GetMinValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMaxValue")]
        public static extern Natural3 GetMaxValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDefaultValue")]
        public static extern Natural3 GetDefaultValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetAverageValue")]
        public static extern Natural3 GetAverageValue(nint instance);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_A")]
        public static extern Natural3 GetValue_A(nint instance, ulong cellIndex);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_B")]
        public static extern Natural3 GetValue_B(nint instance, Natural3 gridPosition);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_C")]
        public static extern Natural3 GetValue_C(nint instance, Real3 worldPosition);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_A")]
        public static extern void SetValue_A(nint instance, ulong cellIndex, Natural3 value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_B")]
        public static extern void SetValue_B(nint instance, Natural3 gridPosition, Natural3 value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_C")]
        public static extern void SetValue_C(nint instance, Real3 worldPosition, Natural3 value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Fill")]
        public static extern void Fill(nint instance, Natural3 value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "FillRange")]
        public static extern void FillRange(nint instance, RegularRange range, Natural3 value);

        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")]
        public static extern void Clear(nint instance);
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "ApplyDelta")]
        public static extern void ApplyDelta(nint instance, nint source);

        /// <summary>
        /// Returns a native handle for the object with the given id, used by the id constructor.
        /// </summary>
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
        public static extern nint Instantiate_A(UniqueId id);
        /// <summary>
        /// Returns a handle to a new native field with the given bounds, resolution and default
        /// value.
        /// </summary>
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
        public static extern nint Instantiate_B(AlignedBox worldBounds, Natural3 gridResolution, Natural3 defaultValue);
        /// <summary>
        /// Gives the handle that the RegularField base stores in place of the typed one.
        /// </summary>
        [DllImport(@"Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
        public static extern nint Upcast(nint instance);
    }

    /// <summary>
    /// Raw-handle factory that the static constructor registers with SharedTypeRegistry.
    /// </summary>
    private static SharedObject Create(nint nativeHandle) => new DenseVectorFieldNatural3(nativeHandle);

    /// <summary>
    /// Returns null through entity when the requested type is not exactly this class, rather than
    /// throwing. Otherwise it creates the wrapper from the entity id.
    /// </summary>
    [EntityConstructionAttribute]
    public static void Create(IEntityConstructionContext context, out IEntity? entity)
    {
        entity = context.EntityType == typeof(DenseVectorFieldNatural3)
            ? new DenseVectorFieldNatural3(context.EntityId)
            : null;
    }

    /// <summary>
    /// Silently skips entities of other types. The BLOB step fills the buffer before the instance
    /// deserializes from it.
    /// </summary>
    [EntityDeserializationAttribute]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
        if (entity is DenseVectorFieldNatural3 instance)
        {
            context.ExperimentalDeserializeBLOB(context.Buffer);
            instance.Deserialize(context.Buffer);
        }
    }

    /// <summary>
    /// Serializes the instance into the buffer first, then runs the BLOB step with DataSize cast to
    /// int.
    /// </summary>
    [EntitySerializationAttribute]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
        if (entity is DenseVectorFieldNatural3 instance)
        {
            instance.Serialize(context.Buffer);
            context.ExperimentalSerializeBLOB(context.Buffer, (int)instance.DataSize);
        }
    }

    /// <summary>
    /// Each public constructor creates a native object and chains its handle to the handle
    /// constructor.
    /// </summary>
    public DenseVectorFieldNatural3(UniqueId id) : this(
        Native.Instantiate_A(id))
    { }
    public DenseVectorFieldNatural3(
        AlignedBox worldBounds,
        Natural3 gridResolution,
        Natural3 defaultValue) : this(
            Native.Instantiate_B(worldBounds, gridResolution, defaultValue))
    { }

    /// <summary>
    /// Wraps an existing native handle. The base receives the Upcast result, while NativeHandle
    /// keeps the original.
    /// </summary>
    public DenseVectorFieldNatural3(nint nativeHandle) : base(
        Native.Upcast(nativeHandle))
    {
        NativeHandle = nativeHandle;
    }

    /// <summary>
    /// Runs once, before the type is first used. This registers the factory under
    /// "DenseVectorFieldNatural3" so SharedTypeRegistry can wrap handles of this type.
    /// </summary>
    static DenseVectorFieldNatural3()
    {
        SharedTypeRegistry.RegisterFactory("DenseVectorFieldNatural3", Create);
    }
}
