using System;

namespace Ixbera.Main
{
    /// <summary>
    /// Contract of a shared object.
    /// </summary>
    public interface ISharedObject : IDisposable
    {
        /// <summary>
        /// Gets the native handle.
        /// </summary>
        IntPtr NativeHandle
        { get; }

        /// <summary>
        /// Gets the total number of references.
        /// </summary>
        int ReferenceCount
        { get; }

        /// <summary>
        /// Locks the access to the shared object.
        /// </summary>
        void LockAccess();

        /// <summary>
        /// Tries to lock the access to the shared object.
        /// </summary>
        /// <returns>Returns true if access could be locked, otherwise false</returns>
        bool TryLockAccess();

        /// <summary>
        /// Unlocks the access to the shared object.
        /// </summary>
        void UnlockAccess();
    }
}
