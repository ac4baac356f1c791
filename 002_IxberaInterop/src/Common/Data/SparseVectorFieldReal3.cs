/*
 * Wraps a native sparse three-component vector field in the managed RegularField hierarchy, and
 * sends each member to an exported function in the common native library. An instance holds two
 * pointers: the derived handle in _nativeHandle, used for this type's own entry points, and the
 * upcast handle given to the RegularField base. The value constructor creates the native object
 * and then passes through the handle constructor, so both paths end with the same two pointers
 * set.
 */
namespace Ixbera.Interop.Common.Data
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Math;
    using Ixbera.Main.Data;
    using PersistenceContext = Ixbera.Base.Data.Persistence;

    public sealed class SparseVectorFieldReal3 : RegularField, ISparseVectorField<Real3>
    {
        #region Native Methods
        private const string NativeLibrary = "Ixbera.Common.dll";
        /// <summary>
        /// Each entry point is this prefix joined to the C# method name by nameof, so renaming a
        /// method below changes the exported symbol it binds to.
        /// </summary>
        private const string NativeType = "Ixbera_Common_Data_SparseVectorFieldReal3_";

        /// <summary>
        /// Every declaration except Instantiate takes the derived handle as its first argument, not
        /// the upcast one.
        /// </summary>
        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(GetContentRange))]
            public static extern RegularRange GetContentRange(IntPtr instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(GetMinValue))]
            public static extern Real3 GetMinValue(IntPtr instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(GetMaxValue))]
            public static extern Real3 GetMaxValue(IntPtr instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(GetDefaultValue))]
            public static extern Real3 GetDefaultValue(IntPtr instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(SetValue_A))]
            public static extern void SetValue_A(IntPtr instance, UInt64 cellIndex, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(SetValue_B))]
            public static extern void SetValue_B(IntPtr instance, Natural3 gridPosition, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(SetValue_C))]
            public static extern void SetValue_C(IntPtr instance, Real3 worldPosition, Real3 value);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(Clear))]
            public static extern void Clear(IntPtr instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(ApplyTo))]
            public static extern void ApplyTo(IntPtr instance, IntPtr handleTargetField);

            /// <summary>
            /// Returns the handle of a newly created native field; the value constructor passes it
            /// straight to the handle constructor.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(Instantiate))]
            public static extern IntPtr Instantiate(AlignedBox worldBounds, Natural3 gridResolution, Real3 defaultValue);

            [DllImport(NativeLibrary, EntryPoint = NativeType + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr instance);
        }
        #endregion

        /// <summary>
        /// Set once in the handle constructor and never changed afterwards; it is the pointer that
        /// every call into Native receives.
        /// </summary>
        private readonly IntPtr _nativeHandle;

        public IntPtr NativeHandle
        {
            get => _nativeHandle;
        }

        public RegularRange ContentRange
        {
            get => Native.GetContentRange(NativeHandle);
        }

        public Real3 MinValue
        {
            get => Native.GetMinValue(NativeHandle);
        }

        public Real3 MaxValue
        {
            get => Native.GetMaxValue(NativeHandle);
        }

        public Real3 DefaultValue
        {
            get => Native.GetDefaultValue(NativeHandle);
        }

        /// <summary>
        /// The three indexers have no getters. They differ only in how the cell is addressed: a
        /// flat index, an integer grid position, or a position in world space.
        /// </summary>
        public Real3 this[UInt64 cellIndex]
        {
            set => Native.SetValue_A(NativeHandle, cellIndex, value);
        }

        public Real3 this[Natural3 gridPosition]
        {
            set => Native.SetValue_B(NativeHandle, gridPosition, value);
        }

        public Real3 this[Real3 worldPosition]
        {
            set => Native.SetValue_C(NativeHandle, worldPosition, value);
        }

        public void Clear()
        {
            Native.Clear(NativeHandle);
        }

        /// <summary>
        /// The target's handle is read before the native call, so a null targetField throws on the
        /// managed side.
        /// </summary>
        public void ApplyTo(IDenseVectorField<Real3> targetField)
        {
            Native.ApplyTo(NativeHandle, targetField.NativeHandle);
        }

        public SparseVectorFieldReal3(AlignedBox worldBounds, Natural3 gridResolution, Real3 defaultValue) :
            this(Native.Instantiate(worldBounds, gridResolution, defaultValue))
        {
        }

        /// <summary>
        /// Adopts an existing native handle without creating a new object: the base constructor
        /// runs first with the upcast pointer, and then the derived pointer is stored.
        /// </summary>
        public SparseVectorFieldReal3(IntPtr nativeHandle) : 
            base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }
    }
}
