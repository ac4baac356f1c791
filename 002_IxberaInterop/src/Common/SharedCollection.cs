/*
 * Wraps a native collection handle as a managed enumerable. The abstract SharedCollection keeps
 * the collection-specific handle for its own native calls. The SharedObject base receives the
 * result of Upcast, so reference counting and registry lookup work on the common object handle.
 * The generic subclass turns each GetEnumerator call into a fresh SharedEnumerator over the
 * pointer that native code returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common
{
    public abstract class SharedCollection : SharedObject
    {
        private const string NativeLibrary = "Ixbera.Common.dll";
        private const string NativeType = "Ixbera_Common_SharedCollection_";

        private readonly IntPtr _nativeHandle;
        public IntPtr NativeHandle { get { return _nativeHandle; } }

        /// <summary>
        /// Gets the number of elements contained in this collection.
        /// </summary>
        public UInt64 Count { get { return Native.Count(NativeHandle); } }

        protected IntPtr GetEnumeratorAsPointer()
        {
            return Native.GetEnumerator(NativeHandle);
        }

        /// <summary>
        /// Upcast runs before the base constructor, so the base takes its reference on the upcast
        /// handle while this class keeps the original one.
        /// </summary>
        public SharedCollection(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Count")]
            public static extern UInt64 Count(IntPtr handleSelf);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetEnumerator")]
            public static extern IntPtr GetEnumerator(IntPtr handleSelf);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr nativeHandle);
        }
    }

    public class SharedCollection<ObjectType> : SharedCollection, System.Collections.Generic.IEnumerable<ObjectType>
    {
        /// <summary>
        /// Each call asks native code for a new enumerator, and foreach disposes it through
        /// SharedObject.Dispose, which releases its native reference.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ObjectType> GetEnumerator()
        {
            return new SharedEnumerator<ObjectType>(GetEnumeratorAsPointer());
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new SharedEnumerator<ObjectType>(GetEnumeratorAsPointer());
        }

        public SharedCollection(IntPtr nativeHandle) : base(nativeHandle) { }
    }
}
