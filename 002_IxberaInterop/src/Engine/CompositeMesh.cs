/*
 * Wraps a native composite-mesh handle so managed code can push a render mesh into one indexed
 * slot of it. The constructor passes an upcast of the handle to SharedObject and keeps the
 * original handle for its own native calls.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Interop.Common;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Engine
{
    public class CompositeMesh : SharedObject
    {
        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Update")]
            public static extern void Update(IntPtr instanceHandle, UInt64 index, IntPtr renderMeshHandle);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instanceHandle);
        }

        private const String NativeLibrary = "Ixbera.Engine.dll";

        /// <summary>
        /// Both names are constants so they can be joined inside the DllImport attributes, which
        /// gives entry points such as Ixbera_Engine_CompositeMesh_Update.
        /// </summary>
        private const String NativeType = "Ixbera_Engine_CompositeMesh_";

        private readonly IntPtr _nativeHandle;

        public IntPtr NativeHandle { get { return _nativeHandle; } }


        public void Update(UInt64 index, IRenderMesh mesh)
        {
            Native.Update(NativeHandle, index, mesh.NativeHandle);
        }

        public CompositeMesh(IntPtr nativeHandle) 
            : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }
    }
}
