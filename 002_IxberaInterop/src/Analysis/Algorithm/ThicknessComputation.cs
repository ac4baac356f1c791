/*
 * Hands a cell volume field, a face tree of cavity faces, a grid range and a thickness field to
 * one native routine. The library name comes from NativeDependency.Analysis rather than a local
 * constant, and the instance part keeps the raw handle next to the upcast one.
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
    public sealed class ThicknessComputation : SharedObject
    {
        #region Native

        /// <summary>
        /// Only the symbol prefix is local; the DllImport attributes take the library file from
        /// NativeDependency.Analysis.
        /// </summary>
        private const string NativeType = "Ixbera_Analysis_Algorithm_ThicknessComputation_";

        private static class Native
        {
            [DllImport(NativeDependency.Analysis, EntryPoint = NativeType + "Execute")]
            internal static extern void Execute(IntPtr handleCellVolumeField, IntPtr handleCavityFaces, RegularRange gridRange, IntPtr handleThicknessField);

            [DllImport(NativeDependency.Analysis, EntryPoint = NativeType + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        /// <summary>
        /// No validation is done in managed code. Both fields and the face tree are dereferenced
        /// for their handles, so a null one throws before the native call.
        /// </summary>
        public static void Execute(

            IDenseScalarField<Real> cellVolumeField,
            IFaceTree cavityFaces,
            RegularRange gridRange,
            IDenseScalarField<Real> thicknessField)
        {
            Native.Execute(cellVolumeField.NativeHandle, cavityFaces.NativeHandle, gridRange, thicknessField.NativeHandle);
        }

        /// <summary>
        /// Keeps the handle as passed in, while the base receives the Upcast result.
        /// </summary>
        public ThicknessComputation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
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
