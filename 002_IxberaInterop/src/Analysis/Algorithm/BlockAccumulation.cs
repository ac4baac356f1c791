/*
 * Exposes two native block accumulation routines from Ixbera.Analysis.dll as static methods. Each
 * method reads the NativeHandle of every dense scalar field it is given and passes those handles,
 * together with the grid range and block resolution, to the native export of the same name. The C#
 * side keeps no state between these calls. An instance only wraps a native handle that already
 * exists: its base receives the upcast handle, and the instance keeps the original handle.
 */
using System;

using Ixbera.Interop.Common;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Analysis.Algorithm
{

    public sealed class BlockAccumulation : SharedObject
    {
        /// <summary>
        /// Each DllImport entry point is this prefix plus a method name, as in the prefix followed
        /// by "Execute". The result must match an export in the DLL, or the first call throws
        /// EntryPointNotFoundException.
        /// </summary>
        private const string NativeType = "Ixbera_Analysis_Algorithm_BlockAccumulation_";

        /// <summary>
        /// Gets the shared management handle of this instance which can be passed to a native method call.
        /// </summary>
        public IntPtr NativeHandle { get { return _nativeHandle; } }
        /// <summary>
        /// Holds the handle exactly as it was passed in, while SharedObject receives the value
        /// returned by Native.Upcast.
        /// </summary>
        private readonly IntPtr _nativeHandle;

        /// <summary>
        /// The argument order differs from Execute: here surface area comes before cell volume.
        /// P/Invoke maps arguments by position only, so each call must follow its own native
        /// signature. A null field throws NullReferenceException on NativeHandle before any native
        /// code runs.
        /// </summary>
        public static void UpdateValues(IDenseScalarField<double> surfaceAreaBlockField, IDenseScalarField<double> surfaceAreaDetailField, IDenseScalarField<double> cellVolumeBlockField, IDenseScalarField<double> cellVolumeDetailField, RegularRange gridRange, Natural3 blockResolution)
        {
            Native.UpdateValues(surfaceAreaBlockField.NativeHandle, surfaceAreaDetailField.NativeHandle, cellVolumeBlockField.NativeHandle, cellVolumeDetailField.NativeHandle, gridRange, blockResolution);
        }

        public static void Execute(IDenseScalarField<double> cellVolumeDetailField, IDenseScalarField<double> surfaceAreaDetailField, IDenseScalarField<double> wallThicknessDetailField, IDenseScalarField<double> cellVolumeBlockField, IDenseScalarField<double> surfaceAreaBlockField, IDenseScalarField<double> wallThicknessBlockField, RegularRange gridRange, Natural3 blockResolution)
        {
            // The three detail fields come first, then the three block fields, in the order cell
            // volume, surface area, wall thickness.
            Native.Execute(cellVolumeDetailField.NativeHandle, surfaceAreaDetailField.NativeHandle, wallThicknessDetailField.NativeHandle, cellVolumeBlockField.NativeHandle, surfaceAreaBlockField.NativeHandle, wallThicknessBlockField.NativeHandle, gridRange, blockResolution);
        }

        /// <summary>
        /// Internal constructor with native instance handle parameter.
        /// </summary>
        public BlockAccumulation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // Runs after the base constructor has taken the upcast handle, so the two stored
            // handles can differ.
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = NativeType + "UpdateValues")]
            public static extern void UpdateValues(IntPtr handleSurfaceAreaBlockField, IntPtr handleSurfaceAreaDetailField, IntPtr handleCellVolumeBlockField, IntPtr handleCellVolumeDetailField, RegularRange gridRange, Natural3 blockResolution);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = NativeType + "Execute")]
            public static extern void Execute(IntPtr handleCellVolumeDetailField, IntPtr handleSurfaceAreaDetailField, IntPtr handleWallThicknessDetailField, IntPtr handleCellVolumeBlockField, IntPtr handleSurfaceAreaBlockField, IntPtr handleWallThicknessBlockField, RegularRange gridRange, Natural3 blockResolution);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);
        }
    }
}
