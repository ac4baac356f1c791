/*
 * Exposes a native proximity computation as one static call. It takes a geometry field, a face
 * tree of cavity faces, a grid range, a profile radius and a geometry mask, and the caller
 * supplies the proximity field. The constructor only wraps a handle created elsewhere, upcasting
 * it for the base.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Data;

using Ixbera.Base;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class ProximityComputation : SharedObject
	{
		private const string NativeType = "Ixbera_Analysis_Algorithm_ProximityComputation_";

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================
		
		private readonly IntPtr _nativeHandle;

		public new IntPtr NativeHandle { get => _nativeHandle; }

		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------
		
		private static class Native
		{
			/// <summary>
			/// The proximity field handle is the last native argument, after the mask. The managed
			/// Execute keeps the same order, which P/Invoke relies on.
			/// </summary>
			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(Execute))] public static extern void Execute(IntPtr handleGeometryField, IntPtr handleCavityFaces, RegularRange gridRange, Double profileRadius, UniqueId geometryMask, IntPtr handleProximityField);
			
			[DllImport(NativeDependency.Analysis, EntryPoint = NativeType + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}

		//-----------------------------------------------------------------------------
		// Static Native Functions
		//-----------------------------------------------------------------------------

		// Static Execution of Proximity Computation ==================================

		public static void Execute(IDenseDataField<UniqueId> geometryField, IFaceTree cavityFaces, RegularRange gridRange, Double profileRadius, UniqueId geometryMask, IDenseScalarField<double> proximityField)
		{
			// No argument is null-checked, so a null geometry field, face tree or proximity field
			// throws NullReferenceException before the native call.
			Native.Execute(geometryField.NativeHandle, cavityFaces.NativeHandle, gridRange, profileRadius, geometryMask, proximityField.NativeHandle);
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Internal ===================================================================

		public ProximityComputation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// The base receives the upcast handle, and this field keeps the original one returned
			// by NativeHandle.
			_nativeHandle = nativeHandle;
		}
	}
}
