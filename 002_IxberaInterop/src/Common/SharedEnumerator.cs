/*
 * Wraps a native enumerator handle so native collections can be walked with foreach. MoveNext and
 * Reset forward to the native enumerator. The generic subclass reads the current element by
 * copying the memory at the native current pointer into a value of ObjectType. As in
 * SharedCollection, it keeps its own handle and gives the upcast handle to SharedObject.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common
{
    public abstract class SharedEnumerator : SharedObject
    {
        private const string NativeLibrary = "Ixbera.Common.dll";
        private const string NativeType = "Ixbera_Common_SharedEnumerator_";

        private readonly IntPtr _nativeHandle;
        public IntPtr NativeHandle { get { return _nativeHandle; } }

        protected IntPtr CurrentAsPointer { get { return Native.GetCurrent(NativeHandle); } }

        public bool MoveNext()
        {
            // Any positive native result counts as a successful move, and zero or a negative value
            // ends the enumeration.
            return (Native.MoveNext(NativeHandle) > 0);
        }
        public void Reset()
        {
            Native.Reset(NativeHandle);
        }

        public SharedEnumerator(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Reset")]
            public static extern void Reset(IntPtr handleSelf);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "MoveNext")]
            public static extern int MoveNext(IntPtr handleSelf);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetCurrent")]
            public static extern IntPtr GetCurrent(IntPtr handleSelf);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr nativeHandle);
        }
    }

    public class SharedEnumerator<ObjectType> : SharedEnumerator, System.Collections.Generic.IEnumerator<ObjectType>
    {
        public ObjectType Current
        {
            get
            {
                // Marshal.PtrToStructure copies on every read, so ObjectType needs a marshalable
                // layout, and changes to the returned value do not reach native memory.
                return (ObjectType)Marshal.PtrToStructure(CurrentAsPointer, typeof(ObjectType));
            }
        }

        object System.Collections.IEnumerator.Current { get { return Current; } }

        public SharedEnumerator(IntPtr nativeHandle) : base(nativeHandle) { }
    }
}
