/*
 * Wraps a native interface computation built from three inputs: a domain map of UniqueId values, a
 * scalar surface map and a Real3 vector interface map. It runs the computation as a parallel task.
 * The field constructor creates the native object from the three handles, then hands the result to
 * the handle constructor. That constructor upcasts the handle for the base and keeps the original
 * for Execute.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Data;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
	public sealed class InterfaceComputation : SharedObject, IInterfaceComputation
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			public const string TypePrefix = NativeNamespace.AnalysisAlgorithm + "_InterfaceComputation_";

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Execute))] public static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

			/// <summary>
			/// Returns the handle of a new native object. The three handles arrive in the same
			/// order the field constructor reads them, and P/Invoke binds them by position.
			/// </summary>
			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Instantiate))] public static extern IntPtr Instantiate(IntPtr handleDomainMap, IntPtr handleSurfaceMap, IntPtr handleInterfaceMap);

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr instance);
		}

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================
		
		public new IntPtr NativeHandle { get; }

		//-----------------------------------------------------------------------------
		// Public Methods
		//-----------------------------------------------------------------------------

		// Execution ==================================================================

		public ITask Execute()
		{
			var taskInfo = new TaskInfo();

			// The caption comes from the class name through Format.Caption, so renaming the class
			// changes the task caption. The lambda passes the captured taskInfo handle rather than
			// its info parameter.
			return new ParallelTask(Format.Caption(nameof(InterfaceComputation)), taskInfo,
				info => Native.Execute(this.NativeHandle, taskInfo.NativeHandle));
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Constructor ================================================================

		public InterfaceComputation(IDenseDataField<UniqueId> domainMap, IDenseScalarField<double> surfaceMap, IDenseVectorField<Real3> interfaceMap) : this(Native.Instantiate(
			domainMap.NativeHandle, surfaceMap.NativeHandle, interfaceMap.NativeHandle))
		{
		}

		// Internal ===================================================================

		public InterfaceComputation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// Reached either with an existing handle or from the field constructor after
			// Instantiate returns. That constructor does not null-check the maps, so a null map
			// throws NullReferenceException before Instantiate runs. This hiding property stores
			// the original handle, while the base holds the upcast one.
			this.NativeHandle = nativeHandle;
		}
	}
}
