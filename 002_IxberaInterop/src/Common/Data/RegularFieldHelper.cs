/*
 * Wraps a native helper object whose single operation, Lerp, works on three dense double scalar
 * fields given by their handles. The bool clamp flag is converted to the native Logical type, and
 * the double the native Lerp returns is not passed back to the caller. A static constructor
 * registers a factory so SharedTypeRegistry can wrap existing helper handles.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data
{
    public sealed class RegularFieldHelper : SharedObject, IRegularFieldHelper
    {
        public nint NativeHandle { get; }

        #region Native

        private static class Native
        {
            public const string NativeLibrary = NativeDependency.Common;
            public const string TypePrefix = "Ixbera_Common_Data_RegularFieldHelper_";

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Lerp")]
            public static extern double Lerp(nint handleSelf, nint handleF, nint handleF1, nint handleF2, double t, Logical clamp);

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Instantiate")]
            public static extern nint Instantiate();

            [DllImport(NativeLibrary, EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint instance);
        }
        #endregion

        /// <summary>
        /// Reads NativeHandle from f, f1 and f2, so a null field throws before the native call.
        /// Their order and t are passed through unchanged.
        /// </summary>
        public void Lerp(IDenseScalarField<double> f, IDenseScalarField<double> f1, IDenseScalarField<double> f2, double t, bool clamp)
        {
            Native.Lerp(NativeHandle, f.NativeHandle, f1.NativeHandle, f2.NativeHandle, t, Conversion.ToLogical(clamp));
        }

        private static SharedObject Create(nint nativeHandle)
        {
            return new RegularFieldHelper(nativeHandle);
        }

        /// <summary>
        /// Runs once, on first use of the type, and registers Create under the class name.
        /// </summary>
        static RegularFieldHelper()
        {
            SharedTypeRegistry.RegisterFactory(nameof(RegularFieldHelper), Create);
        }

        public RegularFieldHelper() : this(Native.Instantiate()) { }

        /// <summary>
        /// Stores the handle before upcasting for native calls, and the base receives the upcast
        /// handle.
        /// </summary>
        public RegularFieldHelper(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }
    }
}
