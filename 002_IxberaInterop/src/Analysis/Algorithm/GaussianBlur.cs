/*
 * Exposes a native Gaussian blur as a static call. The call forwards the handles of three scalar
 * fields, plus the kernel radius, standard deviation and grid range, to the analysis library. No
 * native object is built from managed inputs here: Execute needs no instance, and the constructor
 * only wraps a handle made elsewhere.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;

using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class GaussianBlur : SharedObject
	{
		/// <summary>
		/// Each entry point is this prefix plus the C# method name, so Execute binds to
		/// Ixbera_Analysis_Algorithm_GaussianBlur_Execute. Renaming a Native method changes the
		/// symbol it looks for.
		/// </summary>
		private const string TypeName = "Ixbera_Analysis_Algorithm_GaussianBlur_";

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------
		// Native Access ==============================================================
		
		public new IntPtr NativeHandle { get; }

		//-----------------------------------------------------------------------------
		// Static Native Functions
		//-----------------------------------------------------------------------------

		public static void Execute(IDenseScalarField<double> inputField, IDenseScalarField<double> outputField, IDenseScalarField<double> tempField, UInt64 kernelRadius, Double standardDeviation, RegularRange gridRange)
		{
			// None of the three fields is null-checked, so a null argument throws
			// NullReferenceException while its handle is read, before the native call.
			Native.Execute(inputField.NativeHandle, outputField.NativeHandle, tempField.NativeHandle, kernelRadius, standardDeviation, gridRange);
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Internal ===================================================================

		public GaussianBlur(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// The base receives the upcast handle. This hiding property keeps the original,
			// type-specific handle.
			this.NativeHandle = nativeHandle;
		}

		//-----------------------------------------------------------------------------
		// Integrated Functions
		//-----------------------------------------------------------------------------

		private static class Native
		{
			[DllImport(NativeDependency.Analysis, EntryPoint = TypeName + nameof(Execute))] public static extern void Execute(IntPtr handleInputField, IntPtr handleOutputField, IntPtr handleTempField, UInt64 kernelRadius, Double standardDeviation, RegularRange gridRange);

			[DllImport(NativeDependency.Analysis, EntryPoint = TypeName + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}
	}
}
