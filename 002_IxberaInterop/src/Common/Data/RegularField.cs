/*
 * Abstract base for fields laid out on a regular 3D grid. It forwards size, bounds, resolution,
 * serialization and conversions between cell index, grid coordinates and world position to native
 * functions, using the handle the subclass supplies. It also turns a native update callback into a
 * managed DataChanged event. The constructor subscribes one delegate to the native object, and
 * OnReleaseHandle unsubscribes that same delegate, so the subscription lasts as long as the handle
 * does.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Common.Data
{
    public abstract class RegularField : Entity, IRegularField
    {
        private static class Native
        {
            public const string NativeLibrary = NativeDependency.Common;
            public const string TypePrefix = "Ixbera_Common_Data_RegularField_";

            /// <summary>
            /// Marshalled as a function pointer that native code calls back with its own handle as
            /// sender and the changed range.
            /// </summary>
            public delegate void RegularFieldUpdateHandler(nint sender, RegularRange range);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "OnUpdateSubscribe")]
            public static extern void OnUpdateSubscribe(nint instance, RegularFieldUpdateHandler handler);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "OnUpdateUnsubscribe")]
            public static extern void OnUpdateUnsubscribe(nint instance, RegularFieldUpdateHandler handler);

            #region IRegularField

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetDataSize")]
            public static extern ulong GetDataSize(nint instance);

            /// <summary>
            /// The caller allocates the array, and because it is marked [Out] the native side fills
            /// it. In DenseVectorFieldReal3 the same buffer is then handed on with DataSize as its
            /// length.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Serialize")]
            public static extern void Serialize(nint instance, [Out] byte[] data);

            /// <summary>
            /// Marked [In], so array contents pass only into native code and native changes are not
            /// copied back.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Deserialize")]
            public static extern void Deserialize(nint instance, [In] byte[] data);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetWorldBounds")]
            public static extern AlignedBox GetWorldBounds(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetGridResolution")]
            public static extern Natural3 GetGridResolution(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetGridRange")]
            public static extern RegularRange GetGridRange(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetCellCount")]
            public static extern ulong GetCellCount(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetCellSize")]
            public static extern Real3 GetCellSize(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetSerialNumber")]
            public static extern ulong GetSerialNumber(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "SetSerialNumber")]
            public static extern void SetSerialNumber(nint instance, ulong value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GetKeyParameter")]
            public static extern double GetKeyParameter(nint instance);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "SetKeyParameter")]
            public static extern void SetKeyParameter(nint instance, double value);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "CellToGrid")]
            public static extern Natural3 CellToGrid(nint instance, ulong cellIndex);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "CellToWorld")]
            public static extern Real3 CellToWorld(nint instance, ulong cellIndex);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GridToCell")]
            public static extern ulong GridToCell(nint instance, Natural3 gridPosition);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "GridToWorld")]
            public static extern Real3 GridToWorld(nint instance, Natural3 gridPosition);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "WorldToCell")]
            public static extern ulong WorldToCell(nint instance, Real3 worldPosition);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "WorldToGrid")]
            public static extern Natural3 WorldToGrid(nint instance, Real3 worldPosition);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "RangeToBounds")]
            public static extern AlignedBox RangeToBounds(nint instance, RegularRange block);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Update")]
            public static extern void Update(nint instance, RegularRange range);

            #endregion

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint instance);
        }

        /// <summary>
        /// Managed subscribers to DataChanged. It is separate from the native callback, so adding
        /// or removing handlers never touches the native subscription.
        /// </summary>
        private RegularFieldUpdateHandler _DataChanged;
        /// <summary>
        /// Keeps the delegate given to native code reachable so the garbage collector does not
        /// collect it while native code still holds its function pointer. Unsubscribing also needs
        /// this same instance.
        /// </summary>
        private Native.RegularFieldUpdateHandler _NativeDataChanged;

        public event RegularFieldUpdateHandler DataChanged
        {
            add
            {
                _DataChanged += value;
            }
            remove
            {
                _DataChanged -= value;
            }
        }

        public nint NativeHandle { get; }

        public ulong DataSize => Native.GetDataSize(NativeHandle);

        public AlignedBox WorldBounds => Native.GetWorldBounds(NativeHandle);

        public Natural3 GridResolution => Native.GetGridResolution(NativeHandle);

        public RegularRange GridRange => Native.GetGridRange(NativeHandle);

        public ulong CellCount => Native.GetCellCount(NativeHandle);

        public Real3 CellSize => Native.GetCellSize(NativeHandle);

        /// <summary>
        /// SerialNumber and KeyParameter are the only settable values in this class, and each get
        /// or set is a separate native call.
        /// </summary>
        public ulong SerialNumber { get => Native.GetSerialNumber(NativeHandle); set => Native.SetSerialNumber(NativeHandle, value); }

        public double KeyParameter { get => Native.GetKeyParameter(NativeHandle); set => Native.SetKeyParameter(NativeHandle, value); }

        public void Serialize(byte[] data) => Native.Serialize(NativeHandle, data);
        public void Deserialize(byte[] data) => Native.Deserialize(NativeHandle, data);

        /// <summary>
        /// All six conversions and RangeToBounds are worked out natively from this field's grid.
        /// The wrapper does no arithmetic of its own.
        /// </summary>
        public Natural3 CellToGrid(ulong cellIndex) => Native.CellToGrid(NativeHandle, cellIndex);
        public Real3 CellToWorld(ulong cellIndex) => Native.CellToWorld(NativeHandle, cellIndex);
        public ulong GridToCell(Natural3 gridPosition) => Native.GridToCell(NativeHandle, gridPosition);
        public Real3 GridToWorld(Natural3 gridPosition) => Native.GridToWorld(NativeHandle, gridPosition);
        public ulong WorldToCell(Real3 worldPosition) => Native.WorldToCell(NativeHandle, worldPosition);
        public Natural3 WorldToGrid(Real3 worldPosition) => Native.WorldToGrid(NativeHandle, worldPosition);
        public AlignedBox RangeToBounds(RegularRange range) => Native.RangeToBounds(NativeHandle, range);
        public void Update(RegularRange range) => Native.Update(NativeHandle, range);

        /// <summary>
        /// Drops the native sender and raises DataChanged with this managed object as sender and
        /// the range wrapped in RegularFieldUpdateArgs. With no subscribers the ?. skips the call.
        /// </summary>
        private void ForwardNativeUpdateEvent(nint sender, RegularRange range)
        {
            _DataChanged?.Invoke(this, new RegularFieldUpdateArgs(range));
        }

        private void SubscribeNativeEvents()
        {
            // The method group becomes a delegate bound to this instance. It is stored in the
            // field before being passed to native code so the reference outlives the call.
            _NativeDataChanged = ForwardNativeUpdateEvent;
            Native.OnUpdateSubscribe(NativeHandle, _NativeDataChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // Passes the same delegate instance that was subscribed, and only after that clears
            // the field so the delegate can be collected.
            Native.OnUpdateUnsubscribe(NativeHandle, _NativeDataChanged);
            _NativeDataChanged = null;
        }

        public RegularField(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            // Runs after NativeHandle is assigned, because subscribing passes that handle to the
            // native call.
            SubscribeNativeEvents();
        }

        /// <summary>
        /// Calls the base release first and then unsubscribes with the stored handle, so no native
        /// update reaches this object's forwarder afterwards.
        /// </summary>
        protected override void OnReleaseHandle()
        {
            base.OnReleaseHandle();

            UnsubscribeNativeEvents();
        }
    }
}
