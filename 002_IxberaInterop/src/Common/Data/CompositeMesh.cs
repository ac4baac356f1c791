/*
 * Wraps a native composite mesh, a grid of blocks that are each exposed as a managed render-mesh
 * wrapper, and raises one block-level event when any block's data changes. Blocks are found in
 * native code by flat index, by grid cell or by world position, and each lookup goes through the
 * shared type registry to get a managed RenderMesh. Both constructors reach the handle-taking one,
 * which walks every block once, keeps its wrapper in a list and hooks its data-changed event. A
 * change to any of those blocks is then raised again through OnBlockDataChanged with the block and
 * its index.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Data
{

public class CompositeMesh
    : Binding.Entity,
      Main.Data.ICompositeMesh
{
    ///////////////////////////////////////////////////////////////////
    #region NATIVE IMPORTS

    private static class Native
    {
        [DllImport( NativeLibrary, EntryPoint = NativeType + "OnBlockDataChangedSubscribe" )]  public static extern
        void
        OnBlockDataChangedSubscribe( System.IntPtr instance, BlockDataChangedHandler handler );

        [DllImport( NativeLibrary, EntryPoint = NativeType + "OnBlockDataChangedUnsubscribe" )]  public static extern
        void
        OnBlockDataChangedUnsubscribe( System.IntPtr instance, BlockDataChangedHandler handler );

        //

        [DllImport( NativeLibrary, EntryPoint = NativeType + "GetBlockCount" )]  public static extern
        ulong
        GetBlockCount( System.IntPtr instance );

        [DllImport( NativeLibrary, EntryPoint = NativeType + "GetBlock_A" )]  public static extern
        System.IntPtr
        GetBlock_A( System.IntPtr instance, ulong cellIndex );

        [DllImport( NativeLibrary, EntryPoint = NativeType + "GetBlock_B" )]  public static extern
        System.IntPtr
        GetBlock_B( System.IntPtr instance, Natural3 gridPosition );

        [DllImport( NativeLibrary, EntryPoint = NativeType + "GetBlock_C" )]  public static extern
        System.IntPtr
        GetBlock_C( System.IntPtr instance, Real3 worldPosition );

        //

        [DllImport( NativeLibrary, EntryPoint = NativeType + "Instantiate" )]  public static extern
        System.IntPtr
        Instantiate( AlignedBox worldBounds, Natural3 gridResolution );

        [DllImport( NativeLibrary, EntryPoint = NativeType + "Upcast" )]  public static extern
        System.IntPtr
        Upcast( System.IntPtr instance );


        //

        public delegate void BlockDataChangedHandler( System.IntPtr sender, ulong blockIndex );
    };

    #endregion
    ///////////////////////////////////////////////////////////////////
    #region PUBLIC / INTERFACE

    public event Main.Data.BlockDataChangedHandler
    OnBlockDataChanged
    {
        // Handlers are only stored in the private delegate. The relays set up at construction read
        // that field when a block fires, so handlers added after construction are still reached.
        add    { _blockDataChanged += value; }
        remove { _blockDataChanged -= value; }
    }


    public System.IntPtr NativeHandle { get {return _nativeHandle;} }


    /// <summary>
    /// Asks native code on every read and caches nothing, so the value always follows the native
    /// grid.
    /// </summary>
    public ulong
    BlockCount { get { return Native.GetBlockCount( NativeHandle ); } }


    public IEnumerable<Main.Data.IRenderMesh>
    Blocks
    {
        get
        {
            // BlockCount is read again on each pass, so each step makes a native count call plus a
            // block lookup; with zero blocks nothing is yielded. As an iterator, none of this runs
            // until the sequence is enumerated.
            for( ulong blockIndex = 0; blockIndex < BlockCount; ++blockIndex )
                yield return this[blockIndex];
        }
    }


    public Main.Data.IRenderMesh
    this[ ulong cellIndex ]
    {
        get
        {
            // The native call returns a raw handle, which the registry entry named RenderMesh
            // turns into a managed reference. The as-cast yields null if what comes back is not a
            // RenderMesh.
            var nativeHandle = Native.GetBlock_A( NativeHandle, cellIndex );
            return SharedTypeRegistry.CreateReference("RenderMesh",nativeHandle) as RenderMesh;
        }
    }


    public Main.Data.IRenderMesh
    this[ Natural3 gridPosition ]
    {
        get
        {
            // Same path as the index lookup; only the selection key, a three-part grid coordinate,
            // differs.
            var nativeHandle = Native.GetBlock_B( NativeHandle, gridPosition );
            return SharedTypeRegistry.CreateReference("RenderMesh",nativeHandle) as RenderMesh;
        }
    }


    public Main.Data.IRenderMesh
    this[ Real3 worldPosition ]
    {
        get
        {
            // Same path again, with the block chosen by native code from a world-space point.
            var nativeHandle = Native.GetBlock_C( NativeHandle, worldPosition );
            return SharedTypeRegistry.CreateReference("RenderMesh",nativeHandle) as RenderMesh;
        }
    }

    #endregion
    ///////////////////////////////////////////////////////////////////
    #region PRIVATE / IMPLEMENTATION

    private const string NativeLibrary = "Ixbera.Common.dll";
    private const string NativeType    = "Ixbera_Common_Data_CompositeMesh_";
    /// <summary>
    /// Handle for the native composite mesh itself, kept apart from the upcast handle given to the
    /// base class.
    /// </summary>
    private readonly System.IntPtr _nativeHandle;

    /// <summary>
    /// Backing field for OnBlockDataChanged. It is null while nobody is subscribed, which the relay
    /// lambdas check before invoking it.
    /// </summary>
    private Main.Data.BlockDataChangedHandler _blockDataChanged;
    /// <summary>
    /// Holds every block wrapper hooked at construction, in index order, so each wrapper carrying a
    /// relay stays referenced by this object.
    /// </summary>
    private List<Main.Data.IRenderMesh> _meshes;

    private void
    ForwardBlockDataChangedEvent( System.IntPtr sender, ulong blockIndex )
    {
    }

    private void
    SubscribeBlockDataChangedEvent()
    {
    }

    private void
    UnsubscribeBlockDataChangedEvent()
    {
    }

    private void
    RelayBlockDataChangedEvent()
    {
        // Built once, from the block count at construction time; blocks that native code adds
        // later get no relay.
        _meshes = new List<Main.Data.IRenderMesh>();

        for( ulong b = 0; b < BlockCount; ++b )
        {
            var mesh = this[b];
            _meshes.Add(mesh);

            // The arguments are created once per block and captured, so every firing for a block
            // hands out the same instance. For example, block 3's relay always reports index 3 and
            // that block's mesh.
            var _capture = new Main.Data.BlockDataChangedArgs( mesh, b );

            // The change argument x is ignored, and the relay re-raises with this composite as
            // sender. Reading _blockDataChanged inside the lambda rather than outside it picks up
            // subscribers added later.
            mesh.OnDataChanged +=
                x => { if( _blockDataChanged != null ) _blockDataChanged( this, _capture ); };
        }
    }

    #endregion
    ///////////////////////////////////////////////////////////////////
    #region CONSTRUCTION

    public
    CompositeMesh( AlignedBox worldBounds, Natural3 gridResolution )
        : this( Native.Instantiate(worldBounds,gridResolution) )
    {
    }

    /// <summary>
    /// Native.Upcast hands the base-type handle to the base constructor. The body then stores the
    /// original handle, and this must happen before RelayBlockDataChangedEvent, because BlockCount
    /// and the indexers all read NativeHandle.
    /// </summary>
    public
    CompositeMesh( System.IntPtr nativeHandle )
        : base( Native.Upcast(nativeHandle) )
    {
        _nativeHandle = nativeHandle;
        RelayBlockDataChangedEvent();
    }

    #endregion
};

} // namespace Ixbera.Interop.Common.Data
