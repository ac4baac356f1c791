/*
 * Forwards two surface extraction routines to the native analysis library. One is driven by an
 * entity field and a proximity field; the other also takes a scalar sampling field and a
 * threshold. Both take an index map, a grid range and an entity id, and both hand a render mesh to
 * the native side, so the managed code keeps no state between calls. Only the first routine also
 * receives surface area and cell volume fields. The class instance carries a native handle and
 * passes its upcast form to the shared base.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Interop.Common;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Real = System.Double;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class SurfaceExtraction : SharedObject
    {
        #region Native

        private const string NativeLibrary = "Ixbera.Analysis.dll";
        private const string NativeType = "Ixbera_Analysis_Algorithm_SurfaceExtraction_";

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "ExtractSculptingSurface")]
            internal static extern void ExtractSculptingSurface(IntPtr handleEntityField, IntPtr handleProximityField, IntPtr handleIndexMap, RegularRange gridRange, UniqueId entityId, IntPtr handleRenderMesh, IntPtr handleSurfaceAreaField, IntPtr handleCellVolumeField);

            /// <summary>
            /// The export is spelled Isosurface while the managed method below is named IsoSurface.
            /// The EntryPoint string, not the C# name, selects the symbol.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "ExtractSculptingIsosurface")]
            internal static extern void ExtractSculptingIsosurface(IntPtr handleSamplingField, IntPtr handleEntityField, IntPtr handleProximityField, IntPtr handleIndexMap, RegularRange gridRange, UniqueId entityId, Real surfaceThreshold, IntPtr handleRenderMesh);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        /// <summary>
        /// Every argument's NativeHandle is read before the call, so a null field or mesh throws
        /// NullReferenceException and the native routine is not entered. The eight values go across
        /// in the import's order, which must match the native signature position by position,
        /// because a mismatch is not caught at compile time.
        /// </summary>
        public static void ExtractSculptingSurface(

            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<Real> proximityField,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId entityId,
            IRenderMesh renderMesh,
            IDenseScalarField<Real> surfaceAreaField,
            IDenseScalarField<Real> cellVolumeField)
        {
            Native.ExtractSculptingSurface(entityField.NativeHandle, proximityField.NativeHandle, indexMap.NativeHandle, gridRange, entityId, renderMesh.NativeHandle, surfaceAreaField.NativeHandle, cellVolumeField.NativeHandle);
        }

        /// <summary>
        /// surfaceThreshold is forwarded unchanged as a double. The argument order differs from
        /// ExtractSculptingSurface: the sampling field comes first and the render mesh last.
        /// </summary>
        public static void ExtractSculptingIsoSurface(

            IDenseScalarField<Real> samplingField,
            IDenseDataField<UniqueId> entityField,
            IDenseScalarField<Real> proximityField,
            IDenseVectorField<Integer3> indexMap,
            RegularRange gridRange,
            UniqueId entityId,
            Real surfaceThreshold,
            IRenderMesh renderMesh)
        {
            Native.ExtractSculptingIsosurface(samplingField.NativeHandle, entityField.NativeHandle, proximityField.NativeHandle, indexMap.NativeHandle, gridRange, entityId, surfaceThreshold, renderMesh.NativeHandle);
        }

        /// <summary>
        /// Upcast converts the handle for the SharedObject base; the raw handle is kept for
        /// NativeHandle.
        /// </summary>
        public SurfaceExtraction(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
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
