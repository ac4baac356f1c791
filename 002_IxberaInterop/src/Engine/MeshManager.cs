/*
 * Maps managed meshes to the native meshes created for them. Each native mesh is created on first
 * use and then shared with later users through a reference count keyed by the mesh's UniqueId.
 * Adding a mesh subscribes to its change event, and removing its last reference unsubscribes and
 * drops the mapping, so each AddMesh call should be matched by one RemoveMesh. Change events that
 * arrive while data events are not synchronous are handed to DataEvents.Defer to call the same
 * handler again. When the handler runs, the changed data is pushed to the native mesh only if the
 * mesh is still mapped.
 */
using Ixbera.Base;
using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using System;
using System.Collections.Generic;

namespace Ixbera.Interop.Engine
{
    // The mesh manager keeps track of mesh-to-renderMesh mappings.

    public class MeshManager
    {
        private readonly RenderSystem _renderSystem;
        private readonly Dictionary<IRenderMesh, SingularMesh> _singularMeshes;
        private readonly Dictionary<ICompositeMesh, CompositeMesh> _compositeMeshes;
        /// <summary>
        /// One count table serves both singular and composite meshes. Each entry is added and
        /// removed together with the mesh's entry in its map.
        /// </summary>
        private readonly Dictionary<UniqueId, UInt64> _referenceCount;

        private RenderSystem RenderSystem { get { return _renderSystem; } }
        private Dictionary<IRenderMesh, SingularMesh> SingularMeshes { get { return _singularMeshes; } }
        private Dictionary<ICompositeMesh, CompositeMesh> CompositeMeshes { get { return _compositeMeshes; } }
        private Dictionary<UniqueId, UInt64> ReferenceCount { get { return _referenceCount; } }

        public MeshManager(RenderSystem renderSystem)
        {            
            _renderSystem = renderSystem;
            _singularMeshes = new Dictionary<IRenderMesh, SingularMesh>();
            _compositeMeshes = new Dictionary<ICompositeMesh, CompositeMesh>();
            _referenceCount = new Dictionary<UniqueId, UInt64>();
        }

        


        public SingularMesh AddMesh(IRenderMesh renderMesh)
        {
            if (!SingularMeshes.TryGetValue(renderMesh, out SingularMesh mesh))
            {
                mesh = RenderSystem.CreateSingularMesh();

                // Subscribing only on the first add means there is one handler per mesh however
                // many callers share it. For example, two AddMesh calls give a count of 2 but only
                // one subscription.
                renderMesh.OnDataChanged += HandleSingularMeshDataChanged;

                SingularMeshes[renderMesh] = mesh;
                ReferenceCount[renderMesh.Id] = 1;
            }
            else
            {
                ReferenceCount[renderMesh.Id] = ReferenceCount[renderMesh.Id] + 1;
            }
            return mesh;
        }

        public CompositeMesh AddMesh(ICompositeMesh compositeMesh)
        {
            if (!CompositeMeshes.TryGetValue(compositeMesh, out CompositeMesh mesh))
            {
                // The native composite is sized from BlockCount when it is created. A later
                // AddMesh of the same mesh reuses it unchanged.
                mesh = RenderSystem.CreateCompositeMesh(compositeMesh.BlockCount);

                compositeMesh.OnBlockDataChanged += HandleCompositeMeshDataChanged;

                CompositeMeshes[compositeMesh] = mesh;
                ReferenceCount[compositeMesh.Id] = 1;
            }
            else
            {
                ReferenceCount[compositeMesh.Id] = ReferenceCount[compositeMesh.Id] + 1;
            }
            return mesh;
        }

        public void RemoveMesh(IRenderMesh mesh)
        {
            // The indexer throws KeyNotFoundException for a mesh that was never added. Tracing two
            // adds: the first RemoveMesh lowers the count from 2 to 1 and keeps everything, and
            // the second finds 1, unsubscribes and removes both entries.
            UInt64 refCount = ReferenceCount[mesh.Id];
            if (1 == refCount)
            {
                mesh.OnDataChanged -= HandleSingularMeshDataChanged;

                SingularMeshes.Remove(mesh);
                ReferenceCount.Remove(mesh.Id);
            }
            else
            {
                ReferenceCount[mesh.Id] = refCount - 1;
            }

        }

        public void RemoveMesh(ICompositeMesh mesh)
        {
            UInt64 refCount = ReferenceCount[mesh.Id];
            if (1 == refCount)
            {
                mesh.OnBlockDataChanged -= HandleCompositeMeshDataChanged;

                CompositeMeshes.Remove(mesh);
                ReferenceCount.Remove(mesh.Id);
            }
            else
            {
                ReferenceCount[mesh.Id] = refCount - 1;
            }

        }



        private void HandleSingularMeshDataChanged(Object sender)
        {
            if (!Ixbera.Main.Application.Instance.DataEvents.Synchronous)
            {
                // Defer takes a two-argument callback, so the lambda drops the null argument and
                // calls this handler again with the same sender.
                Ixbera.Main.Application.Instance.DataEvents.Defer<Object>((s, e) => HandleSingularMeshDataChanged(s), sender, null);
                return;
            }

            var mesh = sender as IRenderMesh;
            // The mesh may have been removed between a deferred event and its replay.
            if (SingularMeshes.TryGetValue(mesh, out SingularMesh singularMesh))
                singularMesh.Update(mesh);
        }

        private void HandleCompositeMeshDataChanged(Object sender, BlockDataChangedArgs e)
        {
            if (!Ixbera.Main.Application.Instance.DataEvents.Synchronous)
            {
                Ixbera.Main.Application.Instance.DataEvents.Defer<BlockDataChangedArgs>(
                    HandleCompositeMeshDataChanged, sender, e);
                return;
            }

            var mesh = sender as ICompositeMesh;
            // Only the changed block is pushed to the native mesh, not the whole composite. The
            // mesh may have been removed between a deferred event and its replay.
            if (CompositeMeshes.TryGetValue(mesh, out CompositeMesh compositeMesh))
                compositeMesh.Update(e.BlockIndex, e.BlockMesh);
        }
    }
}
