/*
 * Lets native code lock managed wrappers with the .NET Monitor. The static constructor registers
 * two callbacks with native code. Each one resolves a native handle to its wrapper through
 * SharedTypeRegistry and then enters or exits that wrapper's monitor. Because CreateReference
 * returns the cached wrapper, the acquire and the release for one native object reach the same
 * monitor.
 */
using Ixbera.Interop.Common;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ixbera.Interop.Common.Threading
{
    public static class SharedLock
    {
        /// <summary>
        /// Monitor is re-entrant per thread, so repeated acquires add the wrapper several times and
        /// each Release removes one entry; Monitor.Exit must also run on the thread that entered.
        /// </summary>
        private static void Acquire(SharedObject obj)
        {
            Monitor.Enter(obj);
            lock (_held) { _held.Add(obj); }
        }

        private static void Release(SharedObject obj)
        {
            lock (_held) { _held.Remove(obj); }
            Monitor.Exit(obj);
        }

        /// <summary>
        /// Keeps each locked wrapper reachable until native code unlocks it.
        /// </summary>
        private static readonly List<SharedObject> _held = new List<SharedObject>();

        static SharedLock()
        {
            _callbackAcquire = (handle) => { Acquire(SharedTypeRegistry.CreateReference(SharedObject.FindDerivedTypename(handle), SharedObject.FindDerivedHandle(handle))); };
            _callbackRelease = (handle) => { Release(SharedTypeRegistry.CreateReference(SharedObject.FindDerivedTypename(handle), SharedObject.FindDerivedHandle(handle))); };

            Native.InitializeType(_callbackAcquire, _callbackRelease);
        }

        private static class Native
        {
            public delegate void ActionManagedHandle(IntPtr handleObj);

            public const string TypePrefix = "Ixbera_Common_Threading_SharedLock_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "InitializeType")]
            public static extern IntPtr InitializeType(ActionManagedHandle callbackAcquire, ActionManagedHandle callbackRelease);
        }
        private static Native.ActionManagedHandle _callbackAcquire;
        private static Native.ActionManagedHandle _callbackRelease;
    }
}
