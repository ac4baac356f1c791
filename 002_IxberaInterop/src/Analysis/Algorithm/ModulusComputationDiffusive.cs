/*
 * Creates a native diffusive modulus computation from modulus, proximity and scalar-buffer field
 * handles plus a device switch, and inherits Execute from ModulusComputationBase. A new handle
 * goes through two upcasts: this class's Upcast feeds the base constructor, which applies its own
 * before SharedObject.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;

using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class ModulusComputationDiffusive : ModulusComputationBase
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			public const string TypePrefix = NativeNamespace.AnalysisAlgorithm + "_ModulusComputationDiffusive_";

			/// <summary>
			/// Inside this class, Native names its own nested class. Instantiate and Upcast
			/// therefore bind to the ModulusComputationDiffusive entry points, not the base's.
			/// </summary>
			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Instantiate))] public static extern IntPtr Instantiate(IntPtr handleModulusField, IntPtr handleProximityField, IntPtr handleScalarBuffer, Logical useGraphicsDevice);

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================
		
		public new IntPtr NativeHandle { get; }

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Constructor ================================================================

		public ModulusComputationDiffusive(IDenseScalarField<double> modulusField, IDenseScalarField<double> proximityField, IDenseScalarField<double> scalarBuffer, bool useGraphicsDevice) : this(Native.Instantiate(
			modulusField.NativeHandle, proximityField.NativeHandle, scalarBuffer.NativeHandle, useGraphicsDevice.ToLogical()))
		{
		}

		// Internal ===================================================================

		public ModulusComputationDiffusive(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// The field constructor converts the bool flag with ToLogical before it crosses to
			// native code, and null-checks none of the three fields. This property keeps the
			// original handle, while the inherited one holds the upcast handle that Execute uses.
			this.NativeHandle = nativeHandle;
		}
	}
}
