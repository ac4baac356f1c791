using System.Runtime.InteropServices;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data;

/// <summary>
/// C# shared VertexOctree.
/// </summary>
public sealed class VertexOctree : SharedObject, IVertexOctree
{
    #region Constructors

    /// <summary>
    /// VertexOctree.
    /// </summary>
    public VertexOctree(ulong maxDepth, AlignedBox bounds) : this(Native.Instantiate(maxDepth, bounds)) 
    { }

    /// <summary>
    /// VertexOctree.
    /// </summary>
    public VertexOctree(nint nativeHandle) : base(Native.Upcast(nativeHandle))
    {
        // Kept apart from the upcast base handle because ParseMesh must get the octree's own
        // pointer.
        _nativeHandle = nativeHandle;
    }

    #endregion

    #region Dynamic Library Interface

    private const string NativeLibrary = "Ixbera.Common.dll";
    private const string NativeType = "Ixbera_Common_Data_VertexOctree_";

    /// <summary>
    /// The native instance.
    /// </summary>
    private readonly nint _nativeHandle;
    public nint NativeHandle => _nativeHandle;


    /// <summary>
    /// Native methods.
    /// </summary>
    private static class Native
    {
        /// <summary>
        /// Both handles are passed without a null check, so a null mesh or tree throws before the
        /// native call; the returned pointer is discarded by ParseMesh.
        /// </summary>
        [DllImport(NativeLibrary, EntryPoint = NativeType + "ParseMesh")]
        public static extern nint ParseMesh(nint instanceMesh, nint InstanceTree);
        [DllImport(NativeLibrary, EntryPoint = NativeType + "Instantiate")]
        public static extern nint Instantiate(ulong maxDepth, AlignedBox bounds);
        [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
        public static extern nint Upcast(nint instance);
    }

    #endregion

    #region Parse Mesh

    /// <summary>
    /// Parses a mesh into a vertex tree.
    /// </summary>
    /// <param name="mesh"> The render mesh to parse </param>
    /// <param name="tree"> The vertex tree to fill </param>
    public static void ParseMesh(IRenderMesh mesh, IVertexOctree tree) => Native.ParseMesh(mesh.NativeHandle, tree.NativeHandle);

    #endregion
}
