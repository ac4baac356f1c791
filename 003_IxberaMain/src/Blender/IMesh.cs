/*
 * Named, uniquely identified mesh backed by FileData blocks: one for the mesh, layer and data
 * blocks for vertices, edges, loops and polygons, a loop UV block, a normal block and an object
 * block.
 */
using Ixbera.Base;

namespace Ixbera.Main.Blender
{
    public interface IMesh : INamedObject, IUniqueObject
    {
        FileData.FileBlock MeshBlock
        {
            get;
        }

        FileData.FileBlock VertexLayerBlock
        {
            get;
        }

        FileData.FileBlock VertexBlock
        {
            get;
        }

        FileData.FileBlock EdgeLayerBlock
        {
            get;
        }

        FileData.FileBlock EdgeBlock
        {
            get;
        }

        FileData.FileBlock LoopLayerBlock
        {
            get;
        }

        FileData.FileBlock LoopUVBlock
        {
            get;
        }

        FileData.FileBlock LoopBlock
        {
            get;
        }

        FileData.FileBlock PolyLayerBlock
        {
            get;
        }

        /// <summary>
        /// PolyBlock is the only block with a setter, so the polygon data block can be replaced
        /// while every other block stays fixed.
        /// </summary>
        FileData.FileBlock PolyBlock
        {
            get;
            set;
        }

        FileData.FileBlock NormalBlock
        {
            get;
        }

        FileData.FileBlock ObjectBlock
        {
            get;
        }
    }
}
