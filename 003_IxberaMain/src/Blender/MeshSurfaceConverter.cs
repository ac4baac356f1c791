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
    /// Provides utility methods for conversing meshes.
    /// </summary>
    public class MeshSurfaceConverter
    {
            // Initializations
        public ulong BaseAddress     { get; }
        /// <summary>
        /// The object block has the highest offset, so this is the last address this converter
        /// occupies; the next converter can start above it.
        /// </summary>
        public ulong MaxAddress           => BaseAddress + ObjectOffset;

        /// <summary>
        /// Filled in the constructor; CreateMeshBlock and CreateObjectBlock read Data.Name, so Name
        /// must be set before those run.
        /// </summary>
        public Mesh Data		{ get; }

        private  IRenderMesh RenderMesh		{ get; }
        private  Real4x4 Transform			{ get; }

        /// <summary>
        /// Every triangle gets its own three vertices, edges and loops, so all these lists hold
        /// three entries per triangle, in triangle order.
        /// </summary>
        private List<MeshEdge>    MEdgeInstances        { get; set; }
        private List<MeshVertex>  MVertInstances        { get; set; }
        private List<MeshLoop>    MLoopInstances        { get; set; }
        private List<MeshPolygon> MPolyInstances        { get; set; }

        /// <summary>
        /// Each offset is one more than the one before it, so every block gets its own address,
        /// BaseAddress plus its offset.
        /// </summary>
        private ulong MeshOffset           { get; }
        private ulong MVertLayerOffset     { get; }
        private ulong MVertOffset          { get; }
        private ulong MEdgeLayerOffset     { get; }
        private ulong MEdgeOffset          { get; }
        private ulong MLoopLayerOffset     { get; }
        private ulong MLoopUVOffset        { get; }
        private ulong MLoopOffset          { get; }
        private ulong MPolyLayerOffset     { get; }
        private ulong MPolyOffset          { get; }
        private ulong Vec2sOffset          { get; }
        private ulong ObjectOffset         { get; }


        // Abstraction
        private FileData.FileBlock CreateMVertLayerBlock()
        {
            // Create CustomDataLayer data block
            CustomDataLayer cdLayerMVERT = new CustomDataLayer
            {
                Data = BaseAddress + MVertOffset
            };

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MVertLayerOffset, cdLayerMVERT);
        }
        /// <summary>
        /// Edge layer with type 3, pointing at the edge array.
        /// </summary>
        private FileData.FileBlock CreateMEdgeLayerBlock()
        {
            // Create a block containing the CustomDataLayer for this mesh's edges
            CustomDataLayer cdLayerMEDGE = new CustomDataLayer
            {
                Type = 3,   // 3 denotes CD_MEDGE
                Data = BaseAddress + MEdgeOffset
            };

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MEdgeLayerOffset, cdLayerMEDGE);
        }
        /// <summary>
        /// The loop layer block holds three layers in this order: UV map, loop and custom normal.
        /// This must match LoopData.LayerCount of 3 and TotalSize of 24.
        /// </summary>
        private FileData.FileBlock CreateMLoopLayerBlock()
        {
            // Create CustomDataLayer for UV-maps
            CustomDataLayer cdLayerUVMap = new CustomDataLayer
            {
                Type = 16,  // 16 denotes CD_MLOOPUV
                Data = BaseAddress + MLoopUVOffset
            };
            // The layer name is written into the fixed Name buffer of the layer.
            Function.StringToBytes("UVMap", cdLayerUVMap.Name);

            // Create CustomDataLayer for MLOOPs
            CustomDataLayer cdLayerMLOOP = new CustomDataLayer
            {
                Type = 26,  // 26 denotes CD_MLOOP
                Offset = sizeof(uint) * 3,
                Data = BaseAddress + MLoopOffset
            };
            // Offset 12 places the loop data after the UV layer inside each 24-byte loop element.
            Function.StringToBytes("NGon Face-Vertex", cdLayerMLOOP.Name);

            // Create CustomDataLayer for normals
            CustomDataLayer cdLayerVec2s = new CustomDataLayer
            {
                Type = 41, // 41 denotes CD_CUSTOMLOOPNORMAL
                Offset = 20,
                Data = BaseAddress + Vec2sOffset
            };

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MLoopLayerOffset, cdLayerUVMap, cdLayerMLOOP, cdLayerVec2s);
        }
        private FileData.FileBlock CreateMPolyLayerBlock()
        {
            // Create CustomDataLayer for MPolys block
            CustomDataLayer cdLayerMPOLY = new CustomDataLayer
            {
                Type = 25,  // 25 denotes CD_MPOLY
                Data = BaseAddress + MPolyOffset
            };
            Function.StringToBytes("NGon Face", cdLayerMPOLY.Name);

            // Return a chunk with the data
            return FileData.FileBlock.FromData(BaseAddress + MPolyLayerOffset, cdLayerMPOLY);
        }
        /// <summary>
        /// One edge element per triangle side, written in the same order as MEdgeInstances.
        /// </summary>
        private FileData.FileBlock CreateMEdgeBlock()
        {
            return FileData.FileBlock.FromData(BaseAddress + MEdgeOffset, MEdgeInstances.ToArray());
        }
        private FileData.FileBlock CreateMeshBlock()
        {
            // Initialize desciptive datablock
            Types.Mesh mesh = new Types.Mesh();

            // Initialize shared identifier
            mesh.Id = new Id();
            // The "ME" prefix is added in front of the label to form the mesh ID name.
            Function.StringToBytes("ME" + Data.Name, mesh.Id.Name);

            // Initialize references for face sets
            mesh.Polys         = BaseAddress + MPolyOffset;
            // Loops and UVs have one entry per triangle corner, so both have SurfaceTriangleCount
            // * 3 entries.
            mesh.Loops         = BaseAddress + MLoopOffset;
            mesh.LoopUVs       = BaseAddress + MLoopUVOffset;

            // Initialize references for wireframe edges
            mesh.Vertices      = BaseAddress + MVertOffset;
            mesh.Edges         = BaseAddress + MEdgeOffset;

            // Initialize reference for vertex layer
            mesh.VertexData.Layers    = BaseAddress + MVertLayerOffset;
            // Only one vertex layer is written, so the count and the array size are both 1.
            mesh.VertexData.LayerCount = 1;
            mesh.VertexData.LayerArraySize = 1;
            // Worked size: 3 floats (12) + uint (4) + 2 shorts (4) = 20 bytes per vertex.
            mesh.VertexData.TotalSize = sizeof(float) * 3 + sizeof(uint) + sizeof(short) * 2; // Position, Length, Reserved
   
            // Initialize reference for wireframe vertices
            mesh.EdgeData.Layers      = BaseAddress + MEdgeLayerOffset;
            mesh.EdgeData.LayerCount = 1;
            mesh.EdgeData.LayerArraySize = 1;
            // 12 bytes per edge element, as stated for the edge custom data.
            mesh.EdgeData.TotalSize = 12;

            // Initialize reference for face set layers
            mesh.PolyData.Layers      = BaseAddress + MPolyLayerOffset;
            mesh.PolyData.LayerCount = 1;
            mesh.PolyData.LayerArraySize = 1;
            // Worked size: 2 uints (8) + 2 shorts (4) = 12 bytes per polygon.
            mesh.PolyData.TotalSize = sizeof(uint) * 2 + sizeof(short) * 2; // Start index, Face count, Material index, Bit flags

            // Initialize reference for face set traversal
            mesh.LoopData.Layers      = BaseAddress + MLoopLayerOffset;
            // These must match the three layers written by CreateMLoopLayerBlock.
            mesh.LoopData.LayerCount = 3; // UV-map, Loop-index and normals
            mesh.LoopData.LayerArraySize = 3; // UV-map, Loop-index and normals
            // 24 bytes per loop, covering all three layers; the normal layer starts at byte 20.
            mesh.LoopData.TotalSize = 24; // UV-map, Loop-index and normals

            // Initialize triangle count...
            mesh.VertexCount = (int)RenderMesh.SurfaceTriangleCount * 3;
            mesh.EdgeCount   = (int)RenderMesh.SurfaceTriangleCount * 3;
            // The legacy face count stays 0; faces are described only through polygons and loops.
            mesh.FaceCount   = 0;
            mesh.SelectionCount = 0;
            // ...and the polygon count...
            mesh.PolyCount   = (int)RenderMesh.SurfaceTriangleCount;
            // Every polygon is a triangle, so there are three loops per polygon.
            mesh.LoopCount   = (int)RenderMesh.SurfaceTriangleCount * 3;
            mesh.ActiveFace = -1;

            // Initialize spatial layout 
            mesh.TextureSpaceSize = new float[] { 1.0f, 1.0f, 1.0f };
            mesh.TextureFlag = 3;

            // Initialize flag memebers
            mesh.Flag = 32;
            // 30 degrees in radians, about 0.5236.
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
        private FileData.FileBlock CreateMLoopBlock()
        {
            return FileData.FileBlock.FromData(BaseAddress + MLoopOffset, MLoopInstances.ToArray());
        }
        private FileData.FileBlock CreateMLoopUVBlock()
        {
            // One default UV entry per loop, so this length must equal LoopCount.
            ulong t = RenderMesh.SurfaceTriangleCount * 3;
            MeshLoopUV[] loopUvs = new MeshLoopUV[t];

            for (ulong i = 0; i < t; i++)
            {
                loopUvs[i] = new MeshLoopUV();
            }

            return FileData.FileBlock.FromData(BaseAddress + MLoopUVOffset, loopUvs);
        }
        private FileData.FileBlock CreateMPolyBlock()
        {
            return FileData.FileBlock.FromData(BaseAddress + MPolyOffset, MPolyInstances.ToArray());
        }
        /// <summary>
        /// Positions are copied per triangle corner, in the order N1, N2, N3. The edges, loops and
        /// normals all depend on this 3i, 3i+1, 3i+2 ordering.
        /// </summary>
        private void CreateMVertInstances()
        {
            // Capacity is only a hint; the list ends up with 3 * SurfaceTriangleCount entries.
            MVertInstances = new List<MeshVertex>((int)RenderMesh.VertexCount);

            for (ulong i = 0u; i < RenderMesh.SurfaceTriangleCount; i++)
            {
                // Fetch reference to the normal triangle
                Natural3 t = RenderMesh.GetSurfaceTriangle(i);

                // Extract position for each vertex and create its instance
                Real3 v = RenderMesh.GetVertexPosition(t.N1);
                MeshVertex x, y, z;
                x = new MeshVertex { Position = new float[] { (float)v.X, (float)v.Y, (float)v.Z } };
              
                v = RenderMesh.GetVertexPosition(t.N2);
                y = new MeshVertex { Position = new float[] { (float)v.X, (float)v.Y, (float)v.Z } };

                v = RenderMesh.GetVertexPosition(t.N3);
                z = new MeshVertex { Position = new float[] { (float)v.X, (float)v.Y, (float)v.Z } };

                // Add those three vertices to the collection
                MVertInstances.Add(x);
                MVertInstances.Add(y);
                MVertInstances.Add(z);
            }
        }
        /// <summary>
        /// Each triangle gets a closed ring of three edges over its own three vertices, for example
        /// triangle 2 gives edges 6-7, 7-8 and 8-6.
        /// </summary>
        private void CreateMEdgeInstances()
        {
            // Initialize collection
            MEdgeInstances = new List<MeshEdge>((int)RenderMesh.SurfaceTriangleCount * 3);

            // Loop over all triangles in the mesh...
            for (ulong i = 0u; i < RenderMesh.SurfaceTriangleCount; i++)
            {
                // Create links for self-referential edges
                MeshEdge e1 = new MeshEdge { VertexStart = (int)i*3,   VertexEnd = (int)i*3+1 };
                MeshEdge e2 = new MeshEdge { VertexStart = (int)i*3+1, VertexEnd = (int)i*3+2 };
                MeshEdge e3 = new MeshEdge { VertexStart = (int)i*3+2, VertexEnd = (int)i*3 };

                // Add those three edges to the collection
                MEdgeInstances.Add(e1);
                MEdgeInstances.Add(e2);
                MEdgeInstances.Add(e3);
            }
        }
        /// <summary>
        /// Polygon i covers loops 3i to 3i+2, so LoopStart goes 0, 3, 6, and so on.
        /// </summary>
        private void CreateMPolyInstances()
        {
            // Initialize collection
            MPolyInstances = new List<MeshPolygon>((int)RenderMesh.SurfaceTriangleCount);

            // Initialize start-loop index
            int l = 0;

            // Loop over all triangles in the mesh...
            for (ulong i = 0u; i < RenderMesh.SurfaceTriangleCount; i++)
            {
                // Create the polygon instance
                MeshPolygon p = new MeshPolygon { LoopStart = l, LoopCount = 3 };

                // Add the polygon to the collection
                MPolyInstances.Add(p);

                // Increment start-loop index for the next polygon
                l += 3;
            }
        }
        /// <summary>
        /// Loop k points to vertex k and edge k; corner j of triangle i is k = 3i + j, which
        /// matches the vertex and edge order.
        /// </summary>
        private void CreateMLoopInstances()
        {
            // Initialize collection
            MLoopInstances = new List<MeshLoop>((int)RenderMesh.SurfaceTriangleCount * 3);

            // Loop over all triangles in the mesh...
            for (ulong i = 0u; i < RenderMesh.SurfaceTriangleCount; i++)
            {
                // Fetch reference to the normal triangle
                Natural3 t = RenderMesh.GetSurfaceTriangle(i);

                // Create loop instances consisting of normal and index pairs
                MeshLoop l1 = new MeshLoop();
                MeshLoop l2 = new MeshLoop();
                MeshLoop l3 = new MeshLoop();

                // Create references; note these are dummies
                l1.Vertex = (int)i * 3;
                l2.Vertex = (int)i * 3 + 1;
                l3.Vertex = (int)i * 3 + 2;
                l1.Edge   = (int)i * 3;
                l2.Edge   = (int)i * 3 + 1;
                l3.Edge   = (int)i * 3 + 2;

                // Add those three loops to the collection
                MLoopInstances.Add(l1);
                MLoopInstances.Add(l2);
                MLoopInstances.Add(l3);
            }
        }
        /// <summary>
        /// Custom normals are stored per loop, encoded relative to a local space built from the
        /// triangle at each corner. The output order must match the loop order.
        /// </summary>
        private FileData.FileBlock CreateVec2sBlock()
        {
            // First, create an array for extracting the triangle normals
            List<Vec2s> normals = new List<Vec2s>((int)RenderMesh.VertexCount);

            // Create the actual normal spaces
            for (ulong i = 0u; i < RenderMesh.SurfaceTriangleCount; i++)
            {
                // Fetch reference to the normal triangle
                Natural3 t = RenderMesh.GetSurfaceTriangle(i);
                
                // Extract position for each vertex
                Real3 v1 = RenderMesh.GetVertexPosition(t.X);
                Real3 v2 = RenderMesh.GetVertexPosition(t.Y);
                Real3 v3 = RenderMesh.GetVertexPosition(t.Z);

                // Create temporary array
                short[][] xys = new short[][] 
                { 
                    new short[2], 
                    new short[2], 
                    new short[2], 
                };

                // Create each normal space and extract xy coordinates
                for (ulong j = 0; j < 3; j++)
                {
                    // Fetch positions for vertex and its neighbours
                    Real3 u = RenderMesh.GetVertexPosition(t[(j+0)%3]);
                    Real3 v = RenderMesh.GetVertexPosition(t[(j+1)%3]);
                    Real3 w = RenderMesh.GetVertexPosition(t[(j+2)%3]);

                    // Compute tangent triangle vectors, these will serve as one axis of the normal space
                    Real3 tangent1 = (v - u).Normalized;
                    Real3 tangent2 = (w - u).Normalized;

                    // Compute normalspace 
                    MeshLoopNormalSpace normalspace = new MeshLoopNormalSpace(
                        Ixbera.Base.Math.Function.ProductCross(tangent1, tangent2).Normalized,
                        tangent1,
                        tangent2,
                        null);

                    // Fetch Normal
                    Real3 normal = RenderMesh.GetVertexNormal(t[j]);

                    // Encode and insert into array, returns as xy coordinates
                    xys[j] = Utility.NormalEncoder.Encode(normalspace, normal);
                }

                // Create Vec2s instances
                Vec2s a = new Vec2s()
                {
                    X = xys[0][0],
                    Y = xys[0][1]
                };
                Vec2s b = new Vec2s()
                {
                    X = xys[1][0],
                    Y = xys[1][1]
                };
                Vec2s c = new Vec2s()
                {
                    X = xys[2][0],
                    Y = xys[2][1]
                };

                // Add normals to normals array
                normals.Add(a);
                normals.Add(b);
                normals.Add(c);
            }

            // Return data block of normals
            return FileData.FileBlock.FromData(BaseAddress + Vec2sOffset, normals.ToArray());
        }
        /// <summary>
        /// Splits Transform into scale, rotation and position, because the object stores them
        /// separately, with the rotation as Euler angles.
        /// </summary>
        private FileData.FileBlock CreateObjectBlock()
        {
            // First, decompose transform
            Real3 scale = default, pos = default;
            Quaternion rot = default;
            // The decomposed values are written into the three locals passed by ref.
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


        // Construction
        /// <summary>
        /// Initializes this instance by creating a mesh using tringular faces.
        /// </summary>
        /// <param name="baseAddress">The starting id for this instance's false file block addresses.</param>
        /// <param name="renderMesh">The data to be constructed using triangles.</param>
        /// <param name="transform">A transformation matrix for aligning the mesh according to its bounding-box.</param>
        public MeshSurfaceConverter(ulong baseAddress, IRenderMesh renderMesh, Real4x4 transform, string label)
        {
            // Avoid conflict between getter and getters
            this.RenderMesh = renderMesh;
            // These must be set before the offsets and blocks are built, since the Create methods
            // read them.
            this.Transform = transform;
            this.BaseAddress = baseAddress;

            // Store the offsets so that we can update the pointers during parsing

            this.MeshOffset = 0u;
            this.MVertLayerOffset = this.MeshOffset + 1u;
            this.MVertOffset = this.MVertLayerOffset + 1u;
            this.MEdgeLayerOffset = this.MVertOffset + 1u;
            this.MEdgeOffset = this.MEdgeLayerOffset + 1u;
            this.MLoopLayerOffset = this.MEdgeOffset + 1u;
            this.MLoopUVOffset = this.MLoopLayerOffset + 1u;
            this.MLoopOffset = this.MLoopUVOffset + 1u;
            this.MPolyLayerOffset = this.MLoopOffset + 1u;
            this.MPolyOffset = this.MPolyLayerOffset + 1u;
            this.Vec2sOffset = this.MPolyOffset + 1u;
            this.ObjectOffset = this.Vec2sOffset + 1u;

            // Create each instance

            this.CreateMVertInstances();
            this.CreateMEdgeInstances();
            this.CreateMPolyInstances();
            this.CreateMLoopInstances();

            // Create each block

            this.Data = new Mesh(UniqueId.CreateFromPRNG());
            this.Data.Name = label;
            // The mesh block is created after Name is set, since it builds the ID from Data.Name.
            this.Data.MeshBlock = this.CreateMeshBlock();
            this.Data.VertexLayerBlock = this.CreateMVertLayerBlock();
            this.Data.EdgeLayerBlock = this.CreateMEdgeLayerBlock();
            this.Data.LoopLayerBlock = this.CreateMLoopLayerBlock();
            this.Data.PolyLayerBlock = this.CreateMPolyLayerBlock();
            this.Data.EdgeBlock = this.CreateMEdgeBlock();
            this.Data.LoopUVBlock = this.CreateMLoopUVBlock();
            this.Data.LoopBlock = this.CreateMLoopBlock();
            this.Data.PolyBlock = this.CreateMPolyBlock();
            this.Data.VertexBlock = this.CreateMVertBlock();
            this.Data.NormalBlock = this.CreateVec2sBlock();
            this.Data.ObjectBlock = this.CreateObjectBlock();
        }
    }
}
