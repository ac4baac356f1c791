/*
 * Wraps a native face tree built over a render mesh's faces, with read-only statistics that are
 * queried fresh on every access. The tree is filled by the static ParseMesh, which takes a mesh
 * and a tree and passes their handles in that order. It is queried with FindIntersections, which
 * returns nothing to managed code. Unlike the other wrappers here, it names its library with a
 * literal DLL name, and it registers no factory.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data
{
    public sealed class FaceTree : SharedObject, IFaceTree
    {
        private const string NativeLibrary = "Ixbera.Common.dll";
        private const string NativeType = "Ixbera_Common_Data_FaceTree_";

        private readonly nint _nativeHandle;

        /// <summary>
        /// The underlying handle before upcasting, passed to every native call. The base
        /// SharedObject receives the upcast form instead.
        /// </summary>
        public nint NativeHandle => _nativeHandle;

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetCount")]
            public static extern ulong GetCount(nint instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetDepth")]
            public static extern ulong GetDepth(nint instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetItemCount")]
            public static extern ulong GetItemCount(nint instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetNodeCount")]
            public static extern ulong GetNodeCount(nint instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Clear")]
            public static extern void Clear(nint instance);

            [DllImport(NativeLibrary, EntryPoint = NativeType + "FindIntersections")]
            public static extern void FindIntersections(nint selfHandle, nint meshHandle, AlignedRay ray);

            /// <summary>
            /// The mesh handle comes first and the tree handle second, the reverse of
            /// FindIntersections, which puts the tree first.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "ParseMesh")]
            public static extern void ParseMesh(nint instanceMesh, nint InstanceTree);


            [DllImport(NativeLibrary, EntryPoint = NativeType + "Instantiate")]
            public static extern nint Instantiate();

            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern nint Upcast(nint instance);
        }

        public ulong Count => Native.GetCount(NativeHandle);

        public ulong Depth => Native.GetDepth(NativeHandle);

        public ulong ItemCount => Native.GetItemCount(NativeHandle);

        public ulong NodeCount => Native.GetNodeCount(NativeHandle);

        public void Clear() { Native.Clear(NativeHandle); }
        /// <summary>
        /// Dereferences mesh.NativeHandle, so a null mesh throws before the native call.
        /// </summary>
        public void FindIntersections(IRenderMesh mesh, AlignedRay ray) { Native.FindIntersections(NativeHandle, mesh.NativeHandle, ray); }
        /// <summary>
        /// Static, so it can fill any IFaceTree implementation, not only this class. Both arguments
        /// are used only through their NativeHandle.
        /// </summary>
        public static void ParseMesh(IRenderMesh mesh, IFaceTree tree) { Native.ParseMesh(mesh.NativeHandle, tree.NativeHandle); }

        public FaceTree() : this(Native.Instantiate()) { }

        /// <summary>
        /// Keeps the original handle for its own calls and gives the upcast one to the base.
        /// </summary>
        public FaceTree(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }
    }
}
