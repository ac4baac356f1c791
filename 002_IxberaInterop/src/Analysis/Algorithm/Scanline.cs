/*
 * Passes a geometry map, a displacement map, a parity map and a face tree to a single native
 * routine of the analysis library, together with a grid range and one geometry id. Only the native
 * handles of the managed objects cross the boundary, so the work itself runs on the native side.
 * The instance side keeps the raw native handle and gives the shared base the form returned by
 * Upcast.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Integer = System.Int64;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class Scanline : SharedObject
    {
        #region Native

        /// <summary>
        /// Holds the same file name as NativeDependency.Analysis, so these imports bind to the same
        /// native library as the other algorithm wrappers.
        /// </summary>
        private const string NativeLibrary = "Ixbera.Analysis.dll";
        /// <summary>
        /// Prepended to every entry point name below. The result must match an exported symbol
        /// exactly, or the first call fails with EntryPointNotFoundException.
        /// </summary>
        private const string NativeType = "Ixbera_Analysis_Algorithm_Scanline_";

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "CrashTheGame")]
            internal static extern IntPtr CrashTheGame();

            [DllImport(NativeLibrary, EntryPoint = NativeType + "CreateAsync")]
            internal static extern void CreateAsync(IntPtr handleGeometryMap, IntPtr handleDisplacementMap, IntPtr handleParityMap, IntPtr handleFaceTree, RegularRange gridRange, UniqueId geometryId);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        /// <summary>
        /// NativeHandle is read from each argument before the call. A null field or face tree
        /// therefore throws NullReferenceException here, and nothing reaches the native side.
        /// </summary>
        public static void RegularDiscretization(

            IDenseDataField<UniqueId> geometryMap,
            IDenseVectorField<Real3> displacementMap,
            IDenseScalarField<Integer> parityMap,
            IFaceTree meshFaces,
            RegularRange gridRange,
            UniqueId geometryId)
        {
            Native.CreateAsync(geometryMap.NativeHandle, displacementMap.NativeHandle, parityMap.NativeHandle, meshFaces.NativeHandle, gridRange, geometryId);
        }

        /// <summary>
        /// The base receives the handle returned by Upcast, while the handle as passed in is stored
        /// separately for NativeHandle.
        /// </summary>
        public Scanline(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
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
