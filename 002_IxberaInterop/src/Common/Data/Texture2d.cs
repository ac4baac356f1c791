using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data;

/// <summary>
/// C# Texture2d.
/// </summary>
public sealed class Texture2d : Entity, ITexture2d
{
    // ReSharper disable once NotAccessedField.Local
    event EventHandler? _DataChanged;
    /// <summary>
    /// The delegate passed to native code is kept in a field so the garbage collector cannot
    /// collect it while native code still holds the callback pointer.
    /// </summary>
    Native.DataChangedHandler? _NativeDataChanged;

    #region Dynamic Library Interface

    /// <summary>
    /// Native methods.
    /// </summary>
    private static class Native
    {
        //! Prefix for native functions.
        public const string TypePrefix = "Ixbera_Common_Data_Texture2d_";

        /// <summary>
        /// Native code raises this with its own handle; the managed handler ignores it and reports
        /// the wrapper itself as sender.
        /// </summary>
        public delegate void DataChangedHandler(nint sender);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeDataChanged")]
        public static extern void SubscribeDataChanged(nint handleSelf, DataChangedHandler handler);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeDataChanged")]
        public static extern void UnsubscribeDataChanged(nint handleSelf, DataChangedHandler handler);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDataSize")]
        public static extern ulong GetDataSize(nint instance);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Serialize")]
        public static extern void Serialize(nint instance, [Out] byte[] data);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Deserialize")]
        public static extern void Deserialize(nint instance, [In] byte[] data);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetAllocated")]
        public static extern Logical GetAllocated(nint instanceHandle);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetResolution")]
        public static extern Natural2 GetResolution(nint instanceHandle);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetSize")]
        public static extern ulong GetSize(nint instanceHandle);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDefaultValue")]
        public static extern Color GetDefaultValue(nint instanceHandle);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_A")]
        public static extern Color GetValue_A(nint instanceHandle, ulong index);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue_B")]
        public static extern Color GetValue_B(nint instanceHandle, Natural2 pixel);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_A")]
        public static extern void SetValue_A(nint instanceHandle, ulong index, Color value);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue_B")]
        public static extern void SetValue_B(nint instanceHandle, Natural2 pixel, Color value);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CopyTo_A")]
        public static extern void CopyTo_A(nint instanceHandle, [Out] Color[] data);

        /// <summary>
        /// The format is passed as a ulong, so PixelFormat values must match the numbering the
        /// native side uses.
        /// </summary>
        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CopyTo_B")]
        public static extern void CopyTo_B(nint instanceHandle, nint data, ulong format);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CopyFrom_A")]
        public static extern void CopyFrom_A(nint instanceHandle, [In] Color[] data);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CopyFrom_B")]
        public static extern void CopyFrom_B(nint instanceHandle, nint data, ulong format);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")]
        public static extern void Clear(nint instanceHandle);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "IndexToPixel")]
        public static extern Natural2 IndexToPixel(nint instanceHandle, ulong index);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "PixelToIndex")]
        public static extern ulong PixelToIndex(nint instanceHandle, Natural2 pixel);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CreateGradient")]
        public static extern nint CreateGradient(Natural2 resolution, Color colorTopLeft, Color colorTopRight, Color colorBottomLeft, Color colorBottomRight);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
        public static extern nint Instantiate_A(Natural2 resolution, Color defaultValue);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
        public static extern nint Instantiate_B(UniqueId id);

        [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
        public static extern nint Upcast(nint handleSelf);
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Occurs when a change to the data has been made.
    /// </summary>
    public event EventHandler? DataChanged
    {
        add => _DataChanged += value;
        remove => _DataChanged -= value;
    }

    /// <summary>
    /// Texture2d.
    /// </summary>
    public Texture2d(Natural2 resolution, Color defaultValue = default) : this(Native.Instantiate_A(resolution, defaultValue)) {  }

    /// <summary>
    /// Texture2d.
    /// </summary>
    public Texture2d(UniqueId id) : this(Native.Instantiate_B(id)) { }

    /// <summary>
    /// Texture2d.
    /// </summary>
    public Texture2d(nint nativeHandle) : base(Native.Upcast(nativeHandle))
    {
        // Subscribing in the constructor means every wrapper, including those created by the
        // registry factory, forwards native data changes to DataChanged.
        NativeHandle = nativeHandle;
        SubscribeNativeEvents();
    }

    /// <summary>
    /// Static Constructor
    /// </summary>
    static Texture2d()
    {
        // The factory key must match the name the shared registry looks up when wrapping a native
        // Texture2d.
        SharedTypeRegistry.RegisterFactory("Texture2d", Create);
    }

    /// <summary>
    /// Creates an instance from a native handle.
    /// </summary>
    private static SharedObject Create(nint nativeHandle) => new Texture2d(nativeHandle);

    #endregion


    #region Data Size and Serialization

    /// <summary>
    /// The handle to the instance.
    /// </summary>
    public nint NativeHandle { get; }

    /// <summary>
    /// The data size in bytes.
    /// </summary>
    public ulong DataSize => Native.GetDataSize(NativeHandle);


    /// <summary>
    /// Serializes the texture to a byte array.
    /// </summary>
    public void Serialize(byte[] data) => Native.Serialize(NativeHandle, data);


    /// <summary>
    /// Deserializes the texture from a byte array.
    /// </summary>
    public void Deserialize(byte[] data) => Native.Deserialize(NativeHandle, data);

    #endregion

    #region Data Resolution

    /// <summary>
    /// Gets whether texture has been allocated.
    /// </summary>
    public bool Allocated => Native.GetAllocated(NativeHandle).ToBoolean();

    /// <summary>
    /// Gets the resolution of the texture.
    /// </summary>
    public Natural2 Resolution => Native.GetResolution(NativeHandle);

    /// <summary>
    /// Gets the size of the texture.
    /// </summary>
    public ulong Size => Native.GetSize(NativeHandle);

    /// <summary>
    /// Gets the default value of this texture.
    /// </summary>
    public Color DefaultValue => Native.GetDefaultValue(NativeHandle);

    #endregion

    #region Data Indexing

    /// <summary>
    /// Contraption to access the data via index.
    /// </summary>
    public Color this[ulong index]
    {
        get => Native.GetValue_A(NativeHandle, index);
        // Index and pixel accessors reach the same data; IndexToPixel and PixelToIndex convert
        // between the two forms.
        set => Native.SetValue_A(NativeHandle, index, value);
    }


    /// <summary>
    /// Contraption to access the data via pixel.
    /// </summary>
    public Color this[Natural2 pixel]
    {
        get => Native.GetValue_B(NativeHandle, pixel);
        set => Native.SetValue_B(NativeHandle, pixel, value);
    }


    /// <summary>
    /// Contraption to access the data via pixel coordinates.
    /// </summary>
    public Color this[ulong x, ulong y]
    {
        get => Native.GetValue_B(NativeHandle, new Natural2(x, y));
        set => Native.SetValue_B(NativeHandle, new Natural2(x, y), value);
    }


    /// <summary>
    /// Gets the value at an index.
    /// </summary>
    public Color GetValue(ulong index) => Native.GetValue_A(NativeHandle, index);


    /// <summary>
    /// Gets the value at a pixel.
    /// </summary>
    public Color GetValue(Natural2 pixel) => Native.GetValue_B(NativeHandle, pixel);


    /// <summary>
    /// Sets the value at an index.
    /// </summary>
    public void SetValue(ulong index, Color value) => Native.SetValue_A(NativeHandle, index, value);


    /// <summary>
    /// Sets the value at a pixel.
    /// </summary>
    public void SetValue(Natural2 pixel, Color value) => Native.SetValue_B(NativeHandle, pixel, value);

    #endregion

    #region Data Management

    /// <summary>
    /// Copies to a data block.
    /// </summary>
    public void CopyTo(Color[] data) => Native.CopyTo_A(NativeHandle, data);


    /// <summary>
    /// Copies to a data block.
    /// </summary>
    public void CopyTo(nint data, PixelFormat format) => Native.CopyTo_B(NativeHandle, data, (ulong)format);


    /// <summary>
    /// Copies from a data block.
    /// </summary>
    public void CopyFrom(Color[] data) => Native.CopyFrom_A(NativeHandle, data);


    /// <summary>
    /// Copies from a data block.
    /// </summary>
    public void CopyFrom(nint data, PixelFormat format) => Native.CopyFrom_B(NativeHandle, data, (ulong)format);


    /// <summary>
    /// Sets all elements in the data to the default value.
    /// </summary>
    public void Clear() => Native.Clear(NativeHandle);

    #endregion

    #region Data Conversion and Extraction

    /// <summary>
    /// Converts an index to a pixel.
    /// </summary>
    public Natural2 IndexToPixel(ulong index) => Native.IndexToPixel(NativeHandle, index);


    /// <summary>
    /// Converts a pixel to an index.
    /// </summary>
    public ulong PixelToIndex(Natural2 pixel) => Native.PixelToIndex(NativeHandle, pixel);

    #endregion

    #region Factory

    /// <summary>
    /// Creates a texture containing a gradient.
    /// </summary>
    public static Texture2d CreateGradient(Natural2 resolution, Color colorTopLeft, Color colorTopRight, Color colorBottomLeft, Color colorBottomRight) => new(Native.CreateGradient(resolution, colorTopLeft, colorTopRight, colorBottomLeft, colorBottomRight));

    #endregion

    #region Debug

    /// <summary>
    /// Allocates a series of test textures.
    /// </summary>
    public static void Test()
    {
        for (var i = 0; i < 10; i++)
        {
            // Each pass makes a 1024 by 1024 texture, so ten passes allocate about ten million
            // pixels, and only pixel 0 is set.
            var tex = new Texture2d(new Natural2(1024, 1024));
            tex.SetValue(0, Color.Green);
        }
    }

    #endregion


    #region Events

    private void SubscribeNativeEvents()
    {
        // The lambda captures this, so the callback keeps raising events on this wrapper until
        // UnsubscribeNativeEvents runs.
        _NativeDataChanged = sender =>
        {
            _DataChanged?.Invoke(this, EventArgs.Empty);
        };

        Native.SubscribeDataChanged(NativeHandle, _NativeDataChanged);
    }


    private void UnsubscribeNativeEvents()
    {
        // The same delegate instance used to subscribe has to be passed here so native code can
        // find and remove it.
        Native.UnsubscribeDataChanged(NativeHandle, _NativeDataChanged);
        _NativeDataChanged = null;
    }

    #endregion

    #region Persistence

    /// <summary>
    /// Create the entity from context information.
    /// </summary>
    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
        if (context.EntityType == typeof(Texture2d))
            entity = new Texture2d(context.EntityId);
        else
            entity = null;
    }


    /// <summary>
    /// Deserializes the entity from a stream.
    /// </summary>
    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
        if (entity is Texture2d typedEntity)
        {
            // The blob is read into the shared context buffer first, then decoded by native code
            // from that buffer.
            context.ExperimentalDeserializeBLOB(context.Buffer);
            typedEntity.Deserialize(context.Buffer);
        }
    }


    /// <summary>
    /// Serializes the entity to a stream.
    /// </summary>
    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
        if (entity is Texture2d typedEntity)
        {
            // Native code writes the texture into the buffer first; then DataSize bytes of it are
            // written out, cast to int, so sizes above int.MaxValue do not fit.
            typedEntity.Serialize(context.Buffer);
            context.ExperimentalSerializeBLOB(context.Buffer, (int)typedEntity.DataSize);
        }
    }

    #endregion

    protected override void OnReleaseHandle()
    {
        // The base only unregisters the wrapper; SharedObject releases the native reference after
        // this returns, so NativeHandle is still valid for the unsubscribe call.
        base.OnReleaseHandle();
        UnsubscribeNativeEvents();
    }
}
