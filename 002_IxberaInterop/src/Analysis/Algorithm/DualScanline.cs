/*
 * Wraps a native DualScanline object built from a domain map, a displacement map, a parity map, a
 * face tree of the mesh, a domain id and a flag. Native Instantiate creates it, and the upcast
 * handle goes to SharedObject. Execute returns an unstarted ParallelTask whose body calls native
 * Execute with a fresh TaskInfo. Nothing runs until the caller executes that task.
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
    public sealed class DualScanline : SharedObject, IDualScanline
    {
        /// <summary>
        /// Gets the native handle of this instance which can be passed to a native method call.
        /// </summary>
        public IntPtr NativeHandle { get; }
        
        /// <summary>
        /// Like DualMarchingCubes.Execute, this does not start the task. A new TaskInfo is made on
        /// every call.
        /// </summary>
        public ITask Execute()
        {
            var nativeContext = new TaskInfo();
            return new ParallelTask(Format.Caption("DualScanline"), nativeContext, info =>
            {
                Native.Execute(NativeHandle, nativeContext.NativeHandle);
            });
        }
        
        /// <summary>
        /// The bool goes through Conversion.ToLogical because the native signature takes a Logical,
        /// not a bool.
        /// </summary>
        public DualScanline(IDenseDataField<UniqueId> domainMap, IDenseVectorField<Real3> displacementMap, IDenseScalarField<Int64> parityMap, IFaceTree meshFaces, UniqueId domainId, bool ignoreOverlappingFaces) : this(Native.Instantiate(domainMap.NativeHandle, displacementMap.NativeHandle, parityMap.NativeHandle, meshFaces.NativeHandle, domainId, Conversion.ToLogical(ignoreOverlappingFaces)))
        {
        }
        
        /// <summary>
        /// Internal constructor with native handle parameter.
        /// </summary>
        public DualScanline(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // Stores the handle Instantiate returned. The base holds Upcast's result.
            NativeHandle = nativeHandle;
        }
        
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Analysis_Algorithm_DualScanline_";
            
            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Execute")]
            public static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate(IntPtr handleDomainMap, IntPtr handleDisplacementMap, IntPtr handleParityMap, IntPtr handleFaceTree, UniqueId domainId, Logical ignoreOverlappingFaces);

            [System.Runtime.InteropServices.DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);
        }
    }
}
