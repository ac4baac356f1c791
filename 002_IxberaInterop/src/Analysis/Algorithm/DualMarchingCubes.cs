/*
 * Wraps a native DualMarchingCubes object that is created from seven inputs: the handles of five
 * dense fields, a scalar buffer and a domain id. Native Instantiate creates the object, and the
 * internal constructor hands the upcast handle to SharedObject. Execute does no work right away.
 * It builds a ParallelTask whose body calls native Execute with this object's handle and a
 * TaskInfo created for that task. The caller must run the returned task.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Threading;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class DualMarchingCubes : SharedObject, IDualMarchingCubes
    {
        /// <summary>
        /// Gets the native handle of this instance which can be passed to a native method call.
        /// </summary>
        public IntPtr NativeHandle { get; }
        
        /// <summary>
        /// The task is returned without being started. Each call creates its own TaskInfo, so two
        /// tasks from one instance never share a native task context.
        /// </summary>
        public ITask Execute()
        {
            var nativeContext = new TaskInfo();
            return new ParallelTask(Format.Caption("DualMarchingCubes"), nativeContext, info =>
            {
                // Passes the handle of the TaskInfo built above, the one also given to the
                // ParallelTask constructor.
                Native.Execute(NativeHandle, nativeContext.NativeHandle);
            });
        }
        
        /// <summary>
        /// Chains to the handle constructor with the native instance created from the input
        /// handles. Any null input throws before the native object exists.
        /// </summary>
        public DualMarchingCubes(IDenseScalarField<UInt64> partitionMap, IDenseVectorField<Real3> interfaceMap, IDenseVectorField<Real3> displacementMap, IDenseVectorField<Real3> dualDisplacementMap, IDenseDataField<UniqueId> dualDomainMap, IDenseScalarField<double> scalarBuffer, UniqueId domainId) : this(Native.Instantiate(partitionMap.NativeHandle, interfaceMap.NativeHandle, displacementMap.NativeHandle, dualDisplacementMap.NativeHandle, dualDomainMap.NativeHandle, scalarBuffer.NativeHandle, domainId))
        {
        }
        
        /// <summary>
        /// Internal constructor with native handle parameter.
        /// </summary>
        public DualMarchingCubes(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // Stores the handle Instantiate returned. The base holds Upcast's result.
            NativeHandle = nativeHandle;
        }
        
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Analysis_Algorithm_DualMarchingCubes_";
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Execute")]
            public static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate(IntPtr handlePartitionMap, IntPtr handleInterfaceMap, IntPtr handleDisplacementMap, IntPtr handleDualDisplacementMap, IntPtr handleDualDomainMap, IntPtr handleScalarBuffer, UniqueId domainId);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);
        }
    }
}
