/*
 * Exposes two native sampling routines over a regular grid range. One takes geometry, proximity,
 * displacement and parity fields plus a face tree for a single geometry id; the other takes only a
 * proximity field and the face tree. Both take a profile radius as an unsigned 64-bit value and
 * pass only native handles and plain values across, so the managed side holds no state. The
 * instance part follows the same upcast-and-keep-handle pattern as the other algorithm wrappers.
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
using Real = System.Double;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class SurfaceSampling : SharedObject
    {
        #region Native

        private const string NativeLibrary = "Ixbera.Analysis.dll";
        private const string NativeType = "Ixbera_Analysis_Algorithm_SurfaceSampling_";

        private static class Native
        {
            /// <summary>
            /// The nine parameters must line up position by position with the native export. An
            /// order or size mismatch, for example in the Logical flag, is not detected at compile
            /// time.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SampleGeometry")]
            internal static extern void SampleGeometry(
                IntPtr handleGeometryField,
                IntPtr handleProximityField,
                IntPtr handleDisplacementField,
                IntPtr handleParityField,
                IntPtr handleFaceTree,
                Logical ignoreSuperimposingFaces,
                RegularRange gridRange,
                UniqueId geometryId,
                UInt64 profileRadius);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "SampleProximity")]
            internal static extern void SampleProximity(IntPtr handleProximityField, IntPtr handleFaceTree, RegularRange gridRange, UInt64 profileRadius);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        /// <summary>
        /// ignoreSuperimposingFaces and profileRadius are forwarded unchanged with no range check,
        /// so a radius of zero reaches the native routine as zero.
        /// </summary>
        public static void SampleGeometry(

            IDenseDataField<UniqueId> geometryField,
            IDenseScalarField<Real> proximityField,
            IDenseVectorField<Real3> displacementField,
            IDenseScalarField<Integer> parityField,
            IFaceTree meshFaces,
            Logical ignoreSuperimposingFaces,
            RegularRange gridRange,
            UniqueId geometryId,
            UInt64 profileRadius)
        {
            Native.SampleGeometry(geometryField.NativeHandle, proximityField.NativeHandle, displacementField.NativeHandle, parityField.NativeHandle, meshFaces.NativeHandle, ignoreSuperimposingFaces, gridRange, geometryId, profileRadius);
        }

        /// <summary>
        /// Forwards its arguments the same way as SampleGeometry, but without the geometry,
        /// displacement and parity fields or an id. A null field or face tree throws
        /// NullReferenceException before the native call.
        /// </summary>
        public static void SampleProximity(

            IDenseScalarField<Real> proximityField,
            IFaceTree meshFaces,
            RegularRange gridRange,
            UInt64 profileRadius)
        {
            Native.SampleProximity(proximityField.NativeHandle, meshFaces.NativeHandle, gridRange, profileRadius);
        }

        /// <summary>
        /// The raw handle is stored; the base gets the handle returned by Upcast.
        /// </summary>
        public SurfaceSampling(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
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
