/*
 * Abstract base for native modulus computations that share one Execute entry point. A subclass
 * creates its own native object, upcasts the handle and passes it down. This class keeps that
 * handle and applies its own Upcast before handing it on to SharedObject. Execute wraps the native
 * run in a ParallelTask with a fresh TaskInfo.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;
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
	public abstract class ModulusComputationBase : SharedObject, IModulusComputation
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			public const string TypePrefix = NativeNamespace.AnalysisAlgorithm + "_ModulusComputationBase_";

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Execute))] public static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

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

			// The caption comes from nameof(ModulusComputationBase), so every subclass shares it.
			// NativeHandle here is this class's property, not a subclass's hiding one. The native
			// Execute therefore receives the handle passed to this constructor, which is the
			// result of the subclass's Upcast.
			return new ParallelTask(Format.Caption(nameof(ModulusComputationBase)), taskInfo,
				info => Native.Execute(this.NativeHandle, taskInfo.NativeHandle));
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Internal ===================================================================

		public ModulusComputationBase(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// Stores the handle as received. Upcast is applied only to the value passed on to
			// SharedObject.
			this.NativeHandle = nativeHandle;
		}
	}
}
