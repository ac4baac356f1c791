/*
 * Base for every managed wrapper around a reference-counted native object. The constructor takes a
 * native reference and registers the wrapper in SharedTypeRegistry under the derived handle.
 * ReleaseHandle, reached from Dispose or the finalizer, unregisters the wrapper and gives the
 * reference back at most once. NativeToManaged maps a raw handle to the cached wrapper, or to a
 * new one built by the factory registered for the native type name, and ManagedToNative goes the
 * other way. The lock methods forward to a native per-object lock.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;

namespace Ixbera.Interop.Common
{
    // ISharedObject is deriving from IDisposable so that the handle can be decomposed in a controlled manner;
    //  as a result of this behaviour, the object will be treated as a resource, and the user should therefore
    //  use the keyword "using" to ensure that the handle will be cleaned up no matter how the scope changes

    public abstract class SharedObject : Main.ISharedObject
    {
        public const string Separator = "_";

        private const string NativeLibrary = "Ixbera.Common.dll";
        private const string NativeType = "Ixbera_Common_SharedObject_";
        private IntPtr _nativeHandle;
        public IntPtr NativeHandle
        {
            get { return _nativeHandle; }
            private set { _nativeHandle = value; }
        }

        /// <summary>
        /// Each read asks native code for the type name and decodes it as UTF-8;
        /// FindDerivedTypename does the same for an arbitrary handle.
        /// </summary>
        public string NativeInstanceType
        {
            get { return StringHelper.FromNativeUTF8(Native.GetInstanceType(NativeHandle)); }
        }
        public IntPtr NativeInstanceHandle
        {
            get { return Native.GetInstanceHandle(NativeHandle); }
        }

        public Int32 ReferenceCount
        {
            get { return Native.GetReferenceCount(this.NativeHandle); }
        }

        /// <summary>
        /// Lookup uses the derived handle, so every call that resolves to the same derived handle
        /// returns the same wrapper until that wrapper is collected. A nonzero handle whose type
        /// has no registered factory ends in the exception below.
        /// </summary>
        public static SharedObject NativeToManaged(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;

            var instance = SharedTypeRegistry.CreateReference(SharedObject.FindDerivedTypename(handle), SharedObject.FindDerivedHandle(handle));
            if (instance != null)
                return instance;

            throw new Exception("Exception of doom and northern darkness!");
        }
        public static IntPtr ManagedToNative(Main.ISharedObject instance)
        {
            if (instance == null)
                return IntPtr.Zero;

            return instance.NativeHandle;
        }

        internal static string FindDerivedTypename(IntPtr nativeHandle)
        {
            return StringHelper.FromNativeUTF8(Native.GetInstanceType(nativeHandle));
        }
        internal static IntPtr FindDerivedHandle(IntPtr nativeHandle)
        {
            return Native.GetInstanceHandle(nativeHandle);
        }

        public void Dispose()
        {
            this.ReleaseHandle(true);
        }

        public void LockAccess()
        {
            Native.LockAccess(NativeHandle);
        }

        /// <summary>
        /// Returns true only when the native call returns Logical.True, and a successful try must
        /// be paired with UnlockAccess just like LockAccess.
        /// </summary>
        public bool TryLockAccess()
        {
            return (Native.TryLockAccess(NativeHandle) == Logical.True);
        }

        public void UnlockAccess()
        {
            Native.UnlockAccess(NativeHandle);
        }

        /// <summary>
        /// Overrides should call this base version, otherwise the wrapper stays keyed in the
        /// registry after its handle is released.
        /// </summary>
        protected virtual void OnReleaseHandle()
        {
            // Unsubscribe from the central type registry
            SharedTypeRegistry.UnregisterInstance(this);
        }

        private void ReleaseHandle(bool disposing)
        {
            // Zero marks a released wrapper, so a second Dispose, or the finalizer running after
            // Dispose, does nothing.
            if (this.NativeHandle != IntPtr.Zero)
            {
                // Unregistering comes first because it resolves the registry key from
                // NativeHandle, which must still be valid at that point.
                OnReleaseHandle();
                Native.ReleaseReference(this.NativeHandle);
                this.NativeHandle = IntPtr.Zero;
            }
            // Only the Dispose path suppresses finalization; the finalizer passes false because it
            // is already running.
            if (disposing)
                GC.SuppressFinalize(this);
        }

        public SharedObject(IntPtr nativeHandle)
        {
            this._nativeHandle = nativeHandle;
            // The native reference taken here is the one ReleaseHandle gives back, so each
            // constructed wrapper holds one reference of its own.
            Native.AcquireReference(nativeHandle);

            // Subscribe with the central type registry
            SharedTypeRegistry.RegisterInstance(this);
        }
        ~SharedObject()
        {
            this.ReleaseHandle(false);
        }

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetInstanceType")]
            public static extern IntPtr GetInstanceType(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetInstanceHandle")]
            public static extern IntPtr GetInstanceHandle(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "AcquireReference")]
            public static extern Int32 AcquireReference(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "ReleaseReference")]
            public static extern Int32 ReleaseReference(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetReferenceCount")]
            public static extern Int32 GetReferenceCount(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "LockAccess")]
            public static extern void LockAccess(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "TryLockAccess")]
            public static extern Logical TryLockAccess(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "UnlockAccess")]
            public static extern void UnlockAccess(IntPtr nativeHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "DestroyInstance")]
            public static extern void DestroyInstance(IntPtr nativeHandle);
        }
    }
}
