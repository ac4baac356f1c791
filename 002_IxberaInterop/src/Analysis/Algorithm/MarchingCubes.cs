/*
 * Exposes three native surface-extraction routines as static calls. One works from a sampled
 * scalar field and a threshold, one from a displacement map and a geometry map filtered by a
 * geometry mask, and one takes both sets of inputs. Each method turns its field and mesh arguments
 * into raw handles, sending IntPtr.Zero for any null reference. It passes the grid range,
 * threshold, mask and Logical switches through unchanged. The mesh and the surface-area and
 * cell-volume fields are passed in by the caller, since the methods return nothing. The
 * constructor only wraps an existing native handle.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Data;

using Ixbera.Base;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class MarchingCubes : SharedObject
	{
		private const string NativeLibrary = NativeDependency.Analysis;
		/// <summary>
		/// Each entry point is this prefix plus the C# method name, for example
		/// Ixbera_Analysis_Algorithm_MarchingCubes_IsoSurfaceExtraction.
		/// </summary>
		private const string NativeType = "Ixbera_Analysis_Algorithm_MarchingCubes_";

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================
		
		private readonly IntPtr _nativeHandle;

		/// <summary>
		/// Hides the base NativeHandle. It returns the handle given to the constructor, while the
		/// base holds the handle after Upcast.
		/// </summary>
		public new IntPtr NativeHandle { get => _nativeHandle; }

		//-----------------------------------------------------------------------------
		// Static Native Functions
		//-----------------------------------------------------------------------------

		// Surface Extraction from Generic Data =======================================

		public static void IsoSurfaceExtraction(IDenseScalarField<double> fieldSamplingData, IDenseVectorField<Integer3> indexMap, RegularRange gridRange, Double surfaceThreshold, Logical averagedNormals, IRenderMesh meshExtractedSurface)
		{
			// Every reference argument may be null, including the mesh. A null becomes
			// IntPtr.Zero, so the managed call itself does not throw and the native side receives
			// a zero handle in that slot.
			Native.IsoSurfaceExtraction(fieldSamplingData != null ? fieldSamplingData.NativeHandle : IntPtr.Zero, indexMap != null ? indexMap.NativeHandle : IntPtr.Zero, gridRange, surfaceThreshold, averagedNormals, meshExtractedSurface != null ? meshExtractedSurface.NativeHandle : IntPtr.Zero);
		}

		// Surface Extraction from Geometries =========================================

		public static void GeoSurfaceExtraction(IDenseVectorField<Real3> fieldDisplacementMap, IDenseDataField<UniqueId> fieldGeometryMap, IDenseVectorField<Integer3> indexMap, RegularRange gridRange, UniqueId geometryMask, Logical createMeshData, Logical averagedNormals, Logical displacedVertices, IDenseScalarField<double> fieldSurfaceArea, IDenseScalarField<double> fieldCellVolume, IRenderMesh meshExtractedSurface)
		{
			// Argument order must match the Native declaration exactly, because P/Invoke binds by
			// position. indexMap comes before the grid range, and the three Logical flags follow
			// the geometry mask in the order create, averaged, displaced.
			Native.GeoSurfaceExtraction(
				fieldDisplacementMap != null ? fieldDisplacementMap.NativeHandle : IntPtr.Zero,
				fieldGeometryMap != null ? fieldGeometryMap.NativeHandle : IntPtr.Zero,
				indexMap != null ? indexMap.NativeHandle : IntPtr.Zero,
				gridRange, geometryMask, createMeshData, averagedNormals, displacedVertices,
				fieldSurfaceArea != null ? fieldSurfaceArea.NativeHandle : IntPtr.Zero,
				fieldCellVolume != null ? fieldCellVolume.NativeHandle : IntPtr.Zero,
				meshExtractedSurface != null ? meshExtractedSurface.NativeHandle : IntPtr.Zero
				);
		}

		// Surface Extraction from Combined Data ======================================

		public static void JointSurfaceExtraction(IDenseScalarField<double> fieldSamplingData, IDenseVectorField<Real3> fieldDisplacementMap, IDenseDataField<UniqueId> fieldGeometryMap, IDenseVectorField<Integer3> indexMap, RegularRange gridRange, UniqueId geometryMask, Double surfaceThreshold, Logical createMeshData, Logical averagedNormals, Logical displacedVertices, IDenseScalarField<double> fieldSurfaceArea, IDenseScalarField<double> fieldCellVolume, IRenderMesh meshExtractedSurface)
		{
			// Uses the same null-to-zero mapping as the other two variants, with surfaceThreshold
			// placed between geometryMask and the Logical flags. Two neighbouring arguments of the
			// same type, such as the surface-area and cell-volume fields, would still compile if
			// swapped but would reach the wrong native parameter.
			Native.JointSurfaceExtraction(
				fieldSamplingData != null ? fieldSamplingData.NativeHandle : IntPtr.Zero,
				fieldDisplacementMap != null ? fieldDisplacementMap.NativeHandle : IntPtr.Zero,
				fieldGeometryMap != null ? fieldGeometryMap.NativeHandle : IntPtr.Zero,
				indexMap != null ? indexMap.NativeHandle : IntPtr.Zero,
				gridRange, geometryMask, surfaceThreshold, createMeshData, averagedNormals, displacedVertices,
				fieldSurfaceArea != null ? fieldSurfaceArea.NativeHandle : IntPtr.Zero,
				fieldCellVolume != null ? fieldCellVolume.NativeHandle : IntPtr.Zero,
				meshExtractedSurface != null ? meshExtractedSurface.NativeHandle : IntPtr.Zero
				);
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Internal ===================================================================

		public MarchingCubes(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// The base receives the handle after Upcast, and this field keeps the original
			// MarchingCubes handle.
			_nativeHandle = nativeHandle;
		}

		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------
		
		private static class Native
		{
			// Surface Extraction from Generic Data =======================================

			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(IsoSurfaceExtraction))] public static extern void IsoSurfaceExtraction(IntPtr handleFieldSamplingData, IntPtr handleIndexMap, RegularRange gridRange, Double surfaceThreshold, Logical averagedNormals, IntPtr handleMeshExtractedSurface);

			// Surface Extraction from Geometries =========================================

			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(GeoSurfaceExtraction))] public static extern void GeoSurfaceExtraction(IntPtr handleFieldDisplacementMap, IntPtr handleFieldGeometryMap, IntPtr indexMap, RegularRange gridRange, UniqueId geometryMask, Logical createMeshData, Logical averagedNormals, Logical displacedVertices, IntPtr handleFieldSurfaceArea, IntPtr handleFieldCellVolume, IntPtr handleMeshExtractedSurface);

			// Surface Extraction from Combined Data ======================================

			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(JointSurfaceExtraction))] public static extern void JointSurfaceExtraction(IntPtr handleFieldSamplingData, IntPtr handleFieldDisplacementMap, IntPtr handleFieldGeometryMap, IntPtr handleIndexMap, RegularRange gridRange, UniqueId geometryMask, Double surfaceThreshold, Logical createMeshData, Logical averagedNormals, Logical displacedVertices, IntPtr handleFieldSurfaceArea, IntPtr handleFieldCellVolume, IntPtr handleMeshExtractedSurface);

			// Integrated Functions =======================================================
			
			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}
	}
}
