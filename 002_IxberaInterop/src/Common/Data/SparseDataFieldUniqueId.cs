using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data {

    /// <summary>
    /// Represents an unbounded, regular, sparse data field of unique IDs.
    /// </summary>
    public sealed class SparseDataFieldUniqueId : RegularField, ISparseDataField<UniqueId> {
        #region properties

        /// <inheritdoc />
        public IntPtr NativeHandle => _nativeHandle;

        /// <summary>
        /// Gets the range of natural grid cell coordinates within which this field has been set at least once per axis.
        /// </summary>
        /// <remarks>
        /// The returned range is defined by a position with the smallest grid cell coordinates <see cref="Natural3"/>
        /// and a position with the largest possible grid cell coordinates,
        /// within which this field has been set at least once per axis.
        /// </remarks>
        public RegularRange ContentRange => Native.GetContentRange(NativeHandle);

        /// <summary>
        /// The default value of this sparse data field.
        /// </summary>
        public UniqueId DefaultValue => Native.GetDefaultValue(NativeHandle);

        #endregion properties

        #region indexers

        /// <summary>
        /// Sets the data value associated with the cell specified by its unique <see cref="ulong"/> cell index.
        /// </summary>
        public UniqueId this[UInt64 cellIndex] { set => Native.SetValue_A(NativeHandle, cellIndex, value); }

        /// <summary>
        /// Sets the data value associated with the cell specified by its <paramref name="gridPosition"/>.
        /// </summary>
        public UniqueId this[Natural3 gridPosition] { set => Native.SetValue_B(NativeHandle, gridPosition, value); }

        /// <summary>
        /// Sets the data value for the cell specified by its 3D <paramref name="worldPosition"/>.
        /// </summary>
        public UniqueId this[Real3 worldPosition] { set => Native.SetValue_C(NativeHandle, worldPosition, value); }

        #endregion indexers

        #region methods

        /// <summary>
        /// Clears the field, removing all data values.
        /// </summary>
        public void Clear() {
            Native.Clear(NativeHandle);
        }

        /// <summary>
        /// Resets the target <see cref="IDenseDataField"/> back to its grid resolution,
        /// then applies the data values of this sparse data field to it.
        /// </summary>
        public void ApplyTo(IDenseDataField<UniqueId> targetField) {
            // Only the target's native handle is passed, so the target must be a native dense
            // field of the same value type.
            Native.ApplyTo(NativeHandle, targetField.NativeHandle);
        }

        #endregion methods

        #region create and release

        /// <summary>
        /// Initializes a new instance of this type, equivalent to the default.
        /// </summary>
        public SparseDataFieldUniqueId(AlignedBox worldBounds, Natural3 gridResolution, UniqueId defaultValue) :
            this(Native.Instantiate(worldBounds, gridResolution, defaultValue)) { }

        /// <summary>
        /// Initializes a new instance of this type using the given native handle.
        ///
        /// </summary>
        /// <remarks>
        /// This is only used internally for the instantiation of derived classes.
        /// </remarks>
        /// <param name="nativeHandle">The handle to the native type.</param>
        public SparseDataFieldUniqueId(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {
            // The base class receives the upcast handle, while this wrapper keeps the original
            // handle for its own calls.
            _nativeHandle = nativeHandle;
        }

        #endregion create and release

        #region private members

        // The name of the native type.
        private const String NativeLibrary = "Ixbera.Common.dll";
        /// <summary>
        /// Every entry point is this prefix followed by the member name through nameof, so renaming
        /// a Native member changes the native symbol that is looked up.
        /// </summary>
        private const String NativeType = "Ixbera_Common_Data_SparseDataFieldUniqueId_";

        // Handle to the native instance which this class wraps.
        private readonly IntPtr _nativeHandle;

        private static class Native {

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(GetContentRange))]
            public static extern RegularRange GetContentRange(IntPtr instance);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(GetDefaultValue))]
            public static extern UniqueId GetDefaultValue(IntPtr instance);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(SetValue_A))]
            public static extern void SetValue_A(IntPtr instance, UInt64 cellIndex, UniqueId value);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(SetValue_B))]
            public static extern void SetValue_B(IntPtr instance, Natural3 gridPosition, UniqueId value);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(SetValue_C))]
            public static extern void SetValue_C(IntPtr instance, Real3 worldPosition, UniqueId value);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(Clear))]
            public static extern void Clear(IntPtr instance);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(ApplyTo))]
            public static extern void ApplyTo(IntPtr instance, IntPtr handleTargetField);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(Instantiate))]
            public static extern IntPtr Instantiate(AlignedBox worldBounds, Natural3 gridResolution, UniqueId defaultValue);

            [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = NativeType + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion private members
    }
}
