/*
 * Wraps a native hotspot detector. The constructor sends the value, distance and exclusion field
 * handles to the native side, along with a kernel radius, a result cap and two thresholds. Execute
 * runs the detection as a parallel task, and the results are read back as 64-bit indices. Reading
 * always follows two steps: ask for the count, then copy that many entries into a managed array. A
 * static constructor registers a factory under the key HotspotDetection, so a raw native handle
 * can be turned back into this wrapper.
 */
using System;
using System.Collections.Generic;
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
	public class HotspotDetection : Entity, IHotspotDetection
	{
		//-----------------------------------------------------------------------------
		// Native API
		//-----------------------------------------------------------------------------

		private static class Native
		{
			public const string TypePrefix = NativeNamespace.AnalysisAlgorithm + "_HotspotDetection_";

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Execute))] public static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(GetResultsCount))] public static extern UInt64 GetResultsCount(IntPtr instanceHandle);

			/// <summary>
			/// The Out attribute marks the array as written by the native side and copied back to
			/// the caller.
			/// </summary>
			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(CopyResults))] public static extern void CopyResults(IntPtr instanceHandle, [Out] UInt64[] data);
			
			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Instantiate))] public static extern IntPtr Instantiate(IntPtr handleValueField, IntPtr handleDistanceField, IntPtr handleExclusionField, UInt64 kernelRadius, UInt64 maximumResults, Double valueThreshold, Double distanceThreshold);
			
			[DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + nameof(Upcast))] public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		//-----------------------------------------------------------------------------
		// Public Properties
		//-----------------------------------------------------------------------------

		// Native Access ==============================================================
		
		public new IntPtr NativeHandle { get; }

		// Query Results ==============================================================

		public IEnumerable<UInt64> Results
		{
			// This getter is an iterator, so nothing is queried until enumeration starts. Each new
			// enumeration asks the native side for the count and copies the results again.
			get
			{
				UInt64 count = this.GetResultsCount();

				// The array is sized to exactly the reported count. A count of 0 gives an empty
				// array and the loop yields nothing; a count of 3 yields entries 0, 1 and 2 in
				// that order.
				UInt64[] indices = new UInt64[count];
				this.CopyResults(indices);

				for (UInt64 i = 0; i < count; i++)
				{
					yield return indices[i];
				}
			}
		}

		//-----------------------------------------------------------------------------
		// Public Methods
		//-----------------------------------------------------------------------------

		// Execution ==================================================================

		public ITask Execute()
		{
			var taskInfo = new TaskInfo();

			// The lambda ignores its info parameter and passes the handle of the captured
			// taskInfo, so the native call gets the same TaskInfo object that was handed to
			// ParallelTask.
			return new ParallelTask("Maximum Filter", taskInfo,
				info => Native.Execute(this.NativeHandle, taskInfo.NativeHandle));
		}

		// Query Results ==============================================================

		public UInt64 GetResultsCount()
		{
			return Native.GetResultsCount(this.NativeHandle);
		}

		/// <summary>
		/// Results calls this right after GetResultsCount. A direct caller should size the array
		/// from that count the same way.
		/// </summary>
		public void CopyResults(UInt64[] indexArray)
		{
			Native.CopyResults(this.NativeHandle, indexArray);
		}

		//-----------------------------------------------------------------------------
		// Instantiation
		//-----------------------------------------------------------------------------

		// Custom Initialization ======================================================

		private static SharedObject Create(IntPtr nativeHandle)
		{
			return new HotspotDetection(nativeHandle);
		}

		// Constructor ================================================================

		public HotspotDetection(IDenseScalarField<double> valueField, IDenseScalarField<double> distanceField, IDenseScalarField<double> exclusionField, UInt64 kernelRadius, UInt64 maximumResults, double valueThreshold, double distanceThreshold) : this(Native.Instantiate(valueField.NativeHandle, distanceField.NativeHandle, exclusionField.NativeHandle, kernelRadius, maximumResults, valueThreshold, distanceThreshold))
		{
		}

		// Internal ===================================================================

		public HotspotDetection(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			// The base gets the upcast handle, while this hiding property keeps the original one
			// used by Execute, GetResultsCount and CopyResults.
			this.NativeHandle = nativeHandle;
		}

		//-----------------------------------------------------------------------------
		// Integrated Functions
		//-----------------------------------------------------------------------------
		
		static HotspotDetection()
		{
			// C# runs this static constructor once, before the first instance is created or a
			// static member is used, so the factory is registered only after the type is first
			// touched.
			SharedTypeRegistry.RegisterFactory("HotspotDetection", HotspotDetection.Create);
		}
	}
}
