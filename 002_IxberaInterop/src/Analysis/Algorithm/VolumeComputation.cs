/*
 * Binds a displacement map and a volume map to a native volume computation object at construction,
 * then runs that object through a task. The constructor that takes fields creates the native
 * instance and chains to the handle constructor. That constructor upcasts the instance for the
 * base and stores the original handle. Execute later passes only that handle and a new task info
 * to the native procedure.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Threading;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Real = System.Double;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class VolumeComputation : SharedObject, IVolumeComputation
    {
        #region Native

        private static class Native
        {
            /// <summary>
            /// Placed inside Native, so the prefix is visible only to the import declarations.
            /// </summary>
            public const string TypePrefix = "Ixbera_Analysis_Algorithm_VolumeComputation_";

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "Execute")]
            internal static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "Instantiate")]
            internal static extern IntPtr Instantiate(IntPtr handleDisplacementMap, IntPtr handleVolumeMap);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypePrefix + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        #endregion

        #region Construction

        /// <summary>
        /// Both maps are read for their handles before Instantiate, so a null one throws and no
        /// native object is created.
        /// </summary>
        public VolumeComputation(IDenseVectorField<Real3> displacementMap, IDenseScalarField<Real> volumeMap) : this(Native.Instantiate(displacementMap.NativeHandle, volumeMap.NativeHandle))
        {
        }

        public VolumeComputation(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }

        #endregion

        #region Overrides

        public new IntPtr NativeHandle { get; }

        #region Api Method: Execute

        /// <summary>
        /// A new TaskInfo is made on each call and captured by the lambda, which runs the native
        /// procedure with it. Execute is not called on the returned task here.
        /// </summary>
        public ITask Execute()
        {
            var ti = new TaskInfo();
            var ta = new ParallelTask(Format.Caption("VolumeComputation"), ti, info =>
            {
                Native.Execute(NativeHandle, ti.NativeHandle);
            });
            return (ta);
        }

        #endregion

        #endregion
    }
}
