/*
 * Abstract matrix layer that stores its own handle and passes the upcast handle to
 * PropertyComposite.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common.Binding
{
    public abstract class PropertyMatrix : PropertyComposite, Ixbera.Base.Binding.IPropertyMatrix
    {
        /// <summary>
        /// A derived class that declares its own NativeHandle hides this one, which keeps the
        /// matrix-level handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        public PropertyMatrix(System.IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyMatrix_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
