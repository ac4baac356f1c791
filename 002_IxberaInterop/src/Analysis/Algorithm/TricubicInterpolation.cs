/*
 * Forwards a resampling from one double-valued scalar field to another over a grid range to the
 * native analysis library. Only the two native handles and the range cross the boundary. The
 * instance side holds a native handle and passes its upcast form to the shared base.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Interop.Common;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Real = System.Double;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class TricubicInterpolation : SharedObject
    {
        #region Native

        private const string NativeType = "Ixbera_Analysis_Algorithm_TricubicInterpolation_";

        private static class Native
        {
            [DllImport(NativeDependency.Analysis, EntryPoint = NativeType + "Resampling")]
            internal static extern void Resampling(IntPtr handleInputField, IntPtr handleOutputField, RegularRange gridRange);

            [DllImport(NativeDependency.Analysis, EntryPoint = NativeType + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        /// <summary>
        /// inputField comes first and outputField second, matching the import. Both have the same
        /// type, so swapping them still compiles, and the order has to be kept by the caller.
        /// </summary>
        public static void Resampling(

            IDenseScalarField<Real> inputField,
            IDenseScalarField<Real> outputField,
            RegularRange gridRange)
        {
            Native.Resampling(inputField.NativeHandle, outputField.NativeHandle, gridRange);
        }

        /// <summary>
        /// Same pattern as the other wrappers: the upcast handle goes to the base, and the raw
        /// handle is kept.
        /// </summary>
        public TricubicInterpolation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        #endregion

        #region Overrides

        private readonly IntPtr _nativeHandle;

        public IntPtr NativeHandle
        {
            get { return (_nativeHandle); }
        }

        #endregion
    }
}
