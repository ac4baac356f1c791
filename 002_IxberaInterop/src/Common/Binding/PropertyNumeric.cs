/*
 * Wraps a native numeric property handle and exposes its unit text and precision as managed
 * properties that read and write the native object on every access. The constructor passes an
 * upcast handle to the base Property and keeps the handle it was given for its own native calls.
 * The class is abstract, so concrete numeric properties add the value type and the rest.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public abstract class PropertyNumeric : Property, IPropertyNumeric
    {
        #region Native

        private static class Native
        {
            public const String TypePrefix = "Ixbera_Common_Binding_PropertyNumeric_";

            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyNumeric_GetUnit")]
            public static extern IntPtr GetUnit(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyNumeric_SetUnit")]
            public static extern void SetUnit(IntPtr handleSelf, IntPtr stringPointer);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyNumeric_GetPrecision")]
            public static extern Int64 GetPrecision(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyNumeric_SetPrecision")]
            public static extern void SetPrecision(IntPtr handleSelf, Int64 value);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyNumeric_Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion
        #region Construction
        /// <summary>
        /// Native.Upcast runs before the constructor body, so the base class receives the converted
        /// handle while NativeHandle keeps the original, which the PropertyNumeric entry points
        /// below expect.
        /// </summary>
        public PropertyNumeric(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }
        public IntPtr NativeHandle { get; private set; }
        #endregion
        #region Property Accessors
        public String Unit
        {
            get
            {
                // Nothing is cached: each get or set hands the native accessor and this handle to
                // StringHelper, so the text always reflects the native object at that moment.
                return StringHelper.GetNativeUTF8(
                    Native.GetUnit, NativeHandle);
            }
            set
            {
                StringHelper.SetNativeUTF8(
                    Native.SetUnit, NativeHandle, value);
            }
        }
        public Int64 Precision
        {
            get
            {
                // Precision is a 64-bit value passed straight through with no range check on
                // either side of the call.
                return Native.GetPrecision(NativeHandle);
            }
            set
            {
                Native.SetPrecision(NativeHandle, value);
            }
        }
        public NumericFormat Format
        {
            get
            {
                // Always Fixed, whatever Precision or Unit hold.
                return NumericFormat.Fixed;
            }
        }
        #endregion
    }
}
