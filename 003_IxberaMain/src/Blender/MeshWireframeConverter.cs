using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Blender.Types;

using Function = Ixbera.Main.Blender.Utility.Function;

namespace Ixbera.Main.Blender
{

    /// <summary>
    /// Provides a wireframe mesh with the same functionality as <see cref="MeshSurfaceConverter"/>.
    /// </summary>
    public class MeshWireframeConverter
    {
        // File specific members
        public ulong BaseAddress              { get; }
        /// <summary>
        /// The object block comes last at offset 8, so addresses BaseAddress through BaseAddress +
        /// 8 belong to this converter.
        /// </summary>
        public ulong MaxAddress               => BaseAddress + ObjectOffset;

        // MeshConverter specific members
        public Mesh Data                      { get; }

        private IRenderMesh RenderMesh        { get; }
        private Real4x4 Transform             { get; }

        private List<MeshEdge>   MEdgeInstances        { get; set; }
        private List<MeshVertex> MVertInstances        { get; set; }

        private ulong MeshOffset              { get; }
        private ulong MVertLayerOffset        { get; }
        private ulong MVertOffset             { get; }
        private ulong MEdgeLayerOffset        { get; }
        private ulong MEdgeOffset             { get; }
        /// <summary>
        /// The loop and UV offsets still reserve addresses, but no loop or UV blocks are written
        /// for a wireframe.
        /// </summary>
        private ulong MLoopLayerOffset        { get; }
        private ulong MLoopUVOffset           { get; }
        private ulong MLoopOffset             { get; }
        private ulong MPolyLayerOffset        { get; }
        private ulong ObjectOffset            { get; }

        //* Functions used when creating Blend-file representation
        private FileData.FileBlock CreateMVertLayerBlock()
        {
            // Create CustomDataLayer data block
            CustomDataLayer cdLayerMVERT = new CustomDataLayer
            {
                Data     = BaseAddress + MVertOffset
            };

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MVertLayerOffset, cdLayerMVERT);
        }
        private FileData.FileBlock CreateMEdgeLayerBlock()
        {
            // Create a block containing the CustomDataLayer for this mesh's edges
            CustomDataLayer cdLayerMEDGE = new CustomDataLayer
            {
                Type   = 3, // 3 denotes CD_MEDGE
                Data     = BaseAddress + MEdgeOffset
            };

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MEdgeLayerOffset, cdLayerMEDGE);
        }
        /// <summary>
        /// Only two layers are written, UV map and loop, with no data behind them; this matches
        /// LoopData.LayerCount of 2.
        /// </summary>
        private FileData.FileBlock CreateMLoopLayerBlock()
        {
            // Create CustomDataLayer for UV-maps
            CustomDataLayer cdLayerUVMap = new CustomDataLayer
            {
                Type   = 16, // 16 denotes CD_MLOOPUV
                Data     = 0UL // Unused
            };
            Function.StringToBytes("UVMap", cdLayerUVMap.Name);

            // Create CustomDataLayer for MLOOPs
            CustomDataLayer cdLayerMLOOP = new CustomDataLayer
            {
                Type   = 26, // 26 denotes CD_MLOOP
                Offset = sizeof(uint) * 3,
                Data     = 0u // Unused
            };
            Function.StringToBytes("NGon Face-Vertex", cdLayerMLOOP.Name);

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MLoopLayerOffset, cdLayerUVMap, cdLayerMLOOP);
        }
        private FileData.FileBlock CreateMPolyLayerBlock()
        {
            // Create CustomDataLayer for MPolys block
            CustomDataLayer cdLayerMPOLY = new CustomDataLayer
            {
                Type   = 25, // 25 denotes CD_MPOLY
                Data     = 0u // Unused
            };
            Function.StringToBytes("NGon Face", cdLayerMPOLY.Name);

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MPolyLayerOffset, cdLayerMPOLY);
        }
        private FileData.FileBlock CreateMEdgeBlock()
        {
            return FileData.FileBlock.FromData(BaseAddress + MEdgeOffset, MEdgeInstances.ToArray());
        }
        private FileData.FileBlock CreateMeshBlock()
        {
            // Initialize desciptive datablock
            Types.Mesh mesh = new Types.Mesh();

            // Initialize shared identifier
            mesh.Id = new Types.Id();
            // The "ME" prefix is added in front of the label for the ID name.
            Function.StringToBytes("ME" + Data.Name, mesh.Id.Name);

            // Initialize wireframe references
            mesh.Vertices      = BaseAddress + MVertOffset;
            mesh.Edges         = BaseAddress + MEdgeOffset;

            // Intialize facesets references
            mesh.Loops         = BaseAddress + MLoopOffset;
            mesh.LoopUVs       = BaseAddress + MLoopUVOffset;

            // Initialize reference to wireframe vertices array
            mesh.VertexData.Layers    = BaseAddress + MVertLayerOffset; // offset MVertLayers 
            mesh.VertexData.LayerCount = 1;
            mesh.VertexData.LayerArraySize = 1;
            mesh.VertexData.TotalSize = sizeof(float) * 3 + sizeof(uint) + sizeof(short) * 2; // Position, Length, Reserved
   
            // Initialize reference to wireframe edges array
            mesh.EdgeData.Layers      = BaseAddress + MEdgeLayerOffset; // offset MEdgeLayers
            mesh.EdgeData.LayerCount = 1;
            mesh.EdgeData.LayerArraySize = 1;
            mesh.EdgeData.TotalSize = 12;

            // Initialize reference to facesets array
            mesh.PolyData.Layers      = BaseAddress + MPolyLayerOffset;  // offset MPolyLayers
            mesh.PolyData.LayerCount = 1;
            mesh.PolyData.LayerArraySize = 1;
            mesh.PolyData.TotalSize = sizeof(uint) * 2 + sizeof(short) * 2; // Start index, Face count, Material index, Bit flags

            // Initialize reference to array for face traversal
            mesh.LoopData.Layers      = BaseAddress + MLoopLayerOffset; // offset MLoopLayers (one for loops and one for uv-map)
            // Two layers with a total size of 20, since the 4-byte normal layer is left out.
            mesh.LoopData.LayerCount = 2; // UV-map and MLoop
            mesh.LoopData.LayerArraySize = 2; // UV-map and MLoop
            mesh.LoopData.TotalSize = 20; // UV-map and MLoop

            // Initialize edge/vertice count...
            mesh.VertexCount = (int)RenderMesh.WireframeEdgeCount * 2;
            mesh.EdgeCount   = (int)RenderMesh.WireframeEdgeCount;
            mesh.FaceCount   = 0;
            mesh.SelectionCount = 0;
            // ...and the polygon count...
            mesh.PolyCount   = 0;
            mesh.LoopCount   = 0;
            mesh.ActiveFace = -1;

            // Initialize spatial layout 
            mesh.TextureSpaceSize = new float[] 
                { 1.0f, 1.0f, 1.0f };
            mesh.TextureFlag = 3;

            // Initialize flag memebers
            mesh.Flag = 0;
            mesh.AutoSmoothingThreshold = (float)(30.0 / 180.0 * System.Math.PI);
            mesh.EditFlag = 1;
            mesh.RemeshVoxelSize = 0.1f;

            // Initialize facesets
            mesh.FaceSetsColorSeed = -255131623;
            mesh.FaceSetsColorDefault = 1;

            return FileData.FileBlock.FromData(BaseAddress + MeshOffset, mesh);
        }
        private FileData.FileBlock CreateMVertBlock()
        {
            return FileData.FileBlock.FromData(BaseAddress + MVertOffset, MVertInstances.ToArray());
        }
        private FileData.FileBlock CreateObjectBlock()
        {
            // First, decompose transform
            Real3 scale = default, pos = default;
            Quaternion rot = default;
            Transform.DecomposeTransformation(out scale, out rot, out pos); 

            // Convert quaternion to eulers
            Real3 euls = Quaternion.ToEulerAngles(rot);

            // Address to the mesh data
            ulong meshAddress = BaseAddress + MeshOffset;

            // Create object instance
            Types.Object obj = new Types.Object(Data.Name, 1, meshAddress)
            {
                DScale    = { [0] = (float)scale.X, [1] = (float)scale.Y, [2] = (float)scale.Z },
                Location  = new float[3] { (float)pos.X,   (float)pos.Y,   (float)pos.Z },
                Rotation  = new float[3] { (float)euls.X,  (float)euls.Y,  (float)euls.Z },
                BoundType = 1,
                DrawType  = 1
            };

            // Return datablock
            return FileData.FileBlock.FromData(BaseAddress + ObjectOffset, obj);
        }

        // Convert the mesh
        private void CreateMVertInstances()
        {
            // Prevent excessive memory allocation by initializing the list with capacity as multiple of 2.
            // Note this has to be multiples of 2, since we are inserting vertex pairs.
            MVertInstances = new List<MeshVertex>((int)RenderMesh.SurfaceTriangleCount * 2);

            for (ulong i = 0u; i < RenderMesh.WireframeEdgeCount; i++)
            {
                // Fetch reference to the wireframe edge
                Natural2 t = RenderMesh.GetWireframeEdge(i);

                // Extract position for each vertex and create its instance
                Real3 v = RenderMesh.GetVertexPosition(t.N1);
                MeshVertex x, y;
                x = new MeshVertex { Position = new float[] { (float)v.X, (float)v.Y, (float)v.Z } };
              
                v = RenderMesh.GetVertexPosition(t.N2);
                y = new MeshVertex { Position = new float[] { (float)v.X, (float)v.Y, (float)v.Z } };

                // Add those 2 vertices to the collection
                // As both members of the same edge, Blender will duplicate
                // this data depending upon it's being referenced by different
                // neighbouring entities.
                MVertInstances.Add(x);
                MVertInstances.Add(y);
            }
        }
        /// <summary>
        /// Edge i joins vertices 2i and 2i+1, which relies on the pair order from
        /// CreateMVertInstances.
        /// </summary>
        private void CreateMEdgeInstances()
        {
            // Initialize collection
            MEdgeInstances = new List<MeshEdge>((int)RenderMesh.WireframeEdgeCount);

            // Loop over all edges in the mesh...
            for (ulong i = 0u; i < RenderMesh.WireframeEdgeCount; i++)
            {
                // Flag 128 is set on every wireframe edge.
                MeshEdge e = new MeshEdge { VertexStart = (int)i * 2, VertexEnd = (int)i * 2 + 1, Flag = 128 };
                // Add the edge to the collection
                MEdgeInstances.Add(e);
            }
        }


        //* The constructor for this class
        public MeshWireframeConverter(ulong baseAddress, IRenderMesh mesh, Real4x4 transform, string label)
        {
            // Avoid conflict between getter and getters
            this.RenderMesh = mesh;
            this.Transform = transform;
            this.BaseAddress = baseAddress;

            // Store the offsets so that we can update the pointers during parsing

            this.MeshOffset = 0ul;
            this.MVertLayerOffset = this.MeshOffset + 1u; // mvert layer after mesh
            this.MVertOffset = this.MVertLayerOffset + 1u; // mvert after mvert layer
            this.MEdgeLayerOffset = this.MVertOffset + 1u; // .. etc.
            this.MEdgeOffset = this.MEdgeLayerOffset + 1u;
            this.MLoopLayerOffset = this.MEdgeOffset + 1u;
            this.MLoopUVOffset = this.MLoopLayerOffset + 1u;
            this.MLoopOffset = this.MLoopUVOffset + 1u;
            this.MPolyLayerOffset = this.MLoopOffset + 1u;
            this.ObjectOffset = this.MPolyLayerOffset + 1u;

            // Create each instance
            this.CreateMVertInstances();
            this.CreateMEdgeInstances();
          
            // Create each block
            this.Data = new Mesh(UniqueId.CreateFromPRNG());
            this.Data.Name = label;
            this.Data.MeshBlock       = CreateMeshBlock();
            this.Data.VertexLayerBlock  = CreateMVertLayerBlock();
            this.Data.EdgeLayerBlock  = CreateMEdgeLayerBlock();
            this.Data.LoopLayerBlock  = CreateMLoopLayerBlock();
            this.Data.PolyLayerBlock  = CreateMPolyLayerBlock();
            this.Data.EdgeBlock       = CreateMEdgeBlock();
            this.Data.VertexBlock     = CreateMVertBlock();
            this.Data.ObjectBlock     = CreateObjectBlock();
        }
    }
}
