/*
 * Creates a native undercut detection object from a demolding info list, an entity field, an
 * undercut field and a marking depth, then runs it through a task. Construction and execution are
 * split. Instantiate binds the handles once, and Execute later passes only the object's own handle
 * and a fresh task info. The managed object keeps the native handle for those later calls.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Text;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Threading;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

using Real = System.Double;

namespace Ixbera.Interop.Analysis.Algorithm
{
    public sealed class UndercutDetection : SharedObject, IUndercutDetection
    {
        #region Native

        private static class Native
        {
            [DllImport(NativeDependency.Analysis, EntryPoint = TypeName + "Execute")]
            internal static extern void Execute(IntPtr handleSelf, IntPtr handleTaskInfo);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypeName + "Instantiate")]
            internal static extern IntPtr Instantiate(IntPtr handleDemoldingInfoList, IntPtr handleEntityField, IntPtr handleUndercutField, UInt64 markingDepth);

            [DllImport(NativeDependency.Analysis, EntryPoint = TypeName + "Upcast")]
            internal static extern IntPtr Upcast(IntPtr instance);
        }

        /// <summary>
        /// Declared after Native but usable inside it, because constants are resolved by name, not
        /// by their position in the file.
        /// </summary>
        private const string TypeName = "Ixbera_Analysis_Algorithm_UndercutDetection_";

        #endregion

        #region Construction

        /// <summary>
        /// Chains to the handle constructor, so the native object is created first and then upcast
        /// for the base. A null list or field throws NullReferenceException before Instantiate
        /// runs.
        /// </summary>
        public UndercutDetection(EntityList demoldingInfoList, IDenseDataField<UniqueId> entityField, IDenseScalarField<Real> undercutField, UInt64 markingDepth) : this(Native.Instantiate(demoldingInfoList.NativeHandle, entityField.NativeHandle, undercutField.NativeHandle, markingDepth))
        {
        }

        public UndercutDetection(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Hides the base member of the same name and returns the handle as it was before Upcast,
        /// which is the one Execute passes to the native side.
        /// </summary>
        public new IntPtr NativeHandle { get; }

        #region Api Method: Execute

        /// <summary>
        /// Each call builds a new TaskInfo and ParallelTask. The lambda uses the captured ti and
        /// NativeHandle, not its info parameter. Unlike StartComputation in
        /// VolumetricHotspotDetection, the task is returned without Execute being called on it.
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
