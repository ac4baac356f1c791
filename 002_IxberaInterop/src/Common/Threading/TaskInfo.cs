/*
 * Exposes a native task record as an IParallelExecution. Progress, Result and Status are read and
 * written straight through to native code on each access, with the enums carried as ulong values,
 * while Output lives only in the managed object. The waiting methods block the calling thread with
 * Thread.Sleep and never call into native code. The parameterless constructor creates a new native
 * instance; the other one wraps an existing handle, keeps it for the task calls and passes the
 * upcast handle to SharedObject.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Interop.Common;
using Ixbera.Base.Async;
using Ixbera.Base;

namespace Ixbera.Interop.Common.Threading
{
    public sealed class TaskInfo : SharedObject, IParallelExecution
    {
        private const string NativeLibrary = "Ixbera.Common.dll";
        private const string NativeType = "Ixbera_Common_Threading_TaskInfo_";
        private readonly IntPtr _nativeHandle;
        /// <summary>
        /// Hides SharedObject.NativeHandle: through a TaskInfo reference this returns the task
        /// handle, and through a SharedObject reference it returns the upcast one.
        /// </summary>
        public IntPtr NativeHandle { get { return _nativeHandle; } }

        public double Progress
        {
            get { return Native.GetProgress(NativeHandle); }
            set { Native.SetProgress(NativeHandle, value); }
        }

        public Object Output { get; set; }

        public TaskResult Result
        {
            get { return (TaskResult)Native.GetResult(NativeHandle); }
            // The enum value is cast to ulong unchanged, so its numeric values must match the ones
            // native code expects.
            set { Native.SetResult(NativeHandle, (ulong)value); }
        }

        public TaskStatus Status
        {
            get { return (TaskStatus)Native.GetStatus(NativeHandle); }
            set { Native.SetStatus(NativeHandle, (ulong)value); }
        }

        public void CheckStatus()
        {
            Native.CheckStatus(NativeHandle);
        }

        public void Sleep(ulong milliseconds)
        {
            System.Threading.Thread.Sleep((int)milliseconds);
        }

        public void Wait(TimeSpan idleTime)
        {
            System.Threading.Thread.Sleep(idleTime);
        }

        /// <summary>
        /// Waits while the condition holds, polling every 50 ms, as ParallelExecution does.
        /// </summary>
        public void Wait(Func<bool> condition)
        {
            Wait(condition, TimeSpan.FromMilliseconds(50));
        }

        public void Wait(Func<bool> condition, TimeSpan updateInterval)
        {
            // A null condition returns at once. Otherwise the condition is checked before each
            // sleep, so a condition that is already false returns without sleeping.
            while (condition != null && condition())
                System.Threading.Thread.Sleep(updateInterval);
        }

        /// <summary>
        /// Native.Instantiate runs first and its handle goes through the other constructor, so the
        /// new wrapper also takes a SharedObject reference on it.
        /// </summary>
        public TaskInfo() : this(Native.Instantiate()) { }

        public TaskInfo(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            this._nativeHandle = nativeHandle;
        }

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetProgress")]
            public static extern double GetProgress(IntPtr instance);
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetProgress")]
            public static extern void SetProgress(IntPtr instance, double value);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetResult")]
            public static extern ulong GetResult(IntPtr instance);
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetResult")]
            public static extern void SetResult(IntPtr instance, ulong value);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetStatus")]
            public static extern ulong GetStatus(IntPtr instance);
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetStatus")]
            public static extern void SetStatus(IntPtr instance, ulong value);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "CheckStatus")]
            public static extern void CheckStatus(IntPtr instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Instantiate")]
            public static extern IntPtr Instantiate();
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);
        }
    }
}
