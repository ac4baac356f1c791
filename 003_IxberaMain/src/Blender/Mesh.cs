using System;
using Ixbera.Base;
using Ixbera.Main.Blender.Types;

namespace Ixbera.Main.Blender
{
    public sealed class Mesh : IMesh
    {
        /// <summary>
        /// Holds the blocks for one added object. The writer emits them in a fixed order, and the
        /// optional ones may be null.
        /// </summary>
        public String Name { get; set; }

        public UniqueId Id { get; }

        // Mesh without Geometry
        public FileData.FileBlock MeshBlock { get; set; }

        // Layers .. mandatory
        public FileData.FileBlock VertexLayerBlock { get; set; }

        // Vertices
        public FileData.FileBlock VertexBlock { get; set; }

        // Layers .. mandatory
        public FileData.FileBlock EdgeLayerBlock { get; set; }

        // Edges
        public FileData.FileBlock EdgeBlock { get; set; }

        // Layers .. mandatory
        public FileData.FileBlock LoopLayerBlock { get; set; }

        // UV Maps
        public FileData.FileBlock LoopUVBlock { get; set; }

        // Loop .. optional (skipped for layer only meshes)
        public FileData.FileBlock LoopBlock { get; set; }

        // Layers .. mandatory
        public FileData.FileBlock PolyLayerBlock { get; set; }

        // Polygons .. optional (skipped for layer only meshes)
        public FileData.FileBlock PolyBlock { get; set; }

        // Normals .. optional (skipped for layer only meshes)
        public FileData.FileBlock NormalBlock { get; set; }

        // Object
        public FileData.FileBlock ObjectBlock { get; set; }

        public Mesh(UniqueId id)
        {
            Id = id;
        }
    }
}
