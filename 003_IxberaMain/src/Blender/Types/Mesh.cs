/*
 * Maps one mesh block of a Blender file onto typed properties. Read takes each field from a
 * BinaryReader in a fixed order and Write emits them in the same order, so a block that is read
 * and written back keeps its layout. Nested records (Id, ListBase, the five CustomData sets and
 * MeshRuntime) read and write themselves inline at their place in that sequence. Padding bytes are
 * skipped on read and written as zeros. The parameterless constructor allocates every nested
 * record and array, so a fresh mesh can be written at once.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class Mesh : FileBlockType {
        /// <summary>
        /// The block code is four characters long, so the two trailing spaces are part of the
        /// value.
        /// </summary>
        public sealed override string Code => "ME  ";

        public sealed override uint SdnaIndex => 70u;

        public Id Id { get; set; }
        /// <summary>
        /// This and the other ulong fields up to EditMesh are kept as raw 64-bit values; this class
        /// never resolves them to other blocks, so they round-trip unchanged.
        /// </summary>
        public ulong AnimationData { get; set; }
        /// <summary>
        /// Old animation system, deprecated for 2.5.
        /// </summary>
        public ulong Ipo { get; set; }
        /// <summary>
        /// Key.
        /// </summary>
        public ulong Key { get; set; }
        public ulong Materials { get; set; }
        public ulong Selection { get; set; }
        public ulong Polys { get; set; }
        public ulong Loops { get; set; }
        public ulong LoopUVs { get; set; }
        public ulong LoopColors { get; set; }
        public ulong MeshFace { get; set; }
        public ulong MTFace { get; set; }
        public ulong TFace { get; set; }
        public ulong Vertices { get; set; }
        public ulong Edges { get; set; }
        public ulong DVert { get; set; }
        /// <summary>
        /// Names of the vertex groups.
        /// </summary>
        public ListBase VertexGroupNames { get; set; }
        public ulong MCol { get; set; }
        public ulong TexCoMesh { get; set; }
        public ulong EditMesh { get; set; }
        /// <summary>
        /// Array of verts.
        /// </summary>
        public CustomData VertexData { get; set; }
        /// <summary>
        /// Array of edges.
        /// </summary>
        public CustomData EdgeData { get; set; }
        /// <summary>
        /// Array of faces.
        /// </summary>
        public CustomData FaceData { get; set; }
        /// <summary>
        /// Array of polys.
        /// </summary>
        public CustomData PolyData { get; set; }
        /// <summary>
        /// Array of loops.
        /// </summary>
        public CustomData LoopData { get; set; }
        /// <summary>
        /// The counts are plain ints, and nothing in this class ties them to the data they count;
        /// Write stores whatever they hold, so a count changed without matching data goes unnoticed
        /// here.
        /// </summary>
        public int VertexCount { get; set; }
        public int EdgeCount { get; set; }
        public int FaceCount { get; set; }
        public int SelectionCount { get; set; }
        public int PolyCount { get; set; }
        public int LoopCount { get; set; }
        /// <summary>
        /// Active CustomData layer (MeshAttributeType arr).
        /// </summary>
        public int AttributesActiveIndex { get; set; }
        public int VertexGroupActiveIndex { get; set; }
        public int ActiveFace { get; set; }
        /// <summary>
        /// Read always allocates three elements, but Write writes every element present, so an
        /// array of any other length shifts all later fields in the output; TextureSpaceSize
        /// follows the same rule.
        /// </summary>
        public float[] TextureSpaceLocation { get; set; }
        public float[] TextureSpaceSize { get; set; }
        public short TextureFlag { get; set; }
        public short Flag { get; set; }
        public float AutoSmoothingThreshold { get; set; }
        /// <summary>
        /// One padding byte follows this field in the stream; Read skips it and Write fills it with
        /// zero.
        /// </summary>
        public byte CustomDataFlag { get; set; }
        public byte SubDiv { get; set; }
        public byte SubDivR { get; set; }
        public byte SubSurfType { get; set; }
        public byte EditFlag { get; set; }
        public short MaterialCount { get; set; }
        public float RemeshVoxelSize { get; set; }
        public float RemeshVoxelAdaptivity { get; set; }
        /// <summary>
        /// Mode defines how to preserve mesh attributes during remeshing: MESH_REMESH_PRESERVE_*.
        /// </summary>
        public byte RemeshMode { get; set; }
        /// <summary>
        /// Symmetry axes to enable when sculpting (X, Y, Z).
        /// </summary>
        public byte Symmetry { get; set; }
        /// <summary>
        /// These two ints come after two padding bytes and are followed by eight more before the
        /// runtime record.
        /// </summary>
        public int FaceSetsColorSeed { get; set; }
        public int FaceSetsColorDefault { get; set; }
        /// <summary>
        /// Serialized last and inline, after eight padding bytes.
        /// </summary>
        public MeshRuntime Runtime { get; set; }

        /// <summary>
        /// Emits every field in the order Read consumes it. Adding or moving a field means changing
        /// both methods at the same spot, or every later field lands at the wrong offset. A nested
        /// property left null throws NullReferenceException at its Write call.
        /// </summary>
        public sealed override void Write(System.IO.BinaryWriter writer) {
            Id.Write(writer);
            writer.Write(AnimationData);
            writer.Write(Ipo);
            writer.Write(Key);
            writer.Write(Materials);
            writer.Write(Selection);
            writer.Write(Polys);
            writer.Write(Loops);
            writer.Write(LoopUVs);
            writer.Write(LoopColors);
            writer.Write(MeshFace);
            writer.Write(MTFace);
            writer.Write(TFace);
            writer.Write(Vertices);
            writer.Write(Edges);
            writer.Write(DVert);
            VertexGroupNames.Write(writer);
            writer.Write(MCol);
            writer.Write(TexCoMesh);
            writer.Write(EditMesh);
            // The five attribute sets go out in a fixed order: vertex, edge, face, poly, loop.
            VertexData.Write(writer);
            EdgeData.Write(writer);
            FaceData.Write(writer);
            PolyData.Write(writer);
            LoopData.Write(writer);
            writer.Write(VertexCount);
            writer.Write(EdgeCount);
            writer.Write(FaceCount);
            writer.Write(SelectionCount);
            writer.Write(PolyCount);
            writer.Write(LoopCount);
            writer.Write(AttributesActiveIndex);
            writer.Write(VertexGroupActiveIndex);
            writer.Write(ActiveFace);
            foreach (var value in TextureSpaceLocation) {
                writer.Write(value);
            }
            foreach (var value in TextureSpaceSize) {
                writer.Write(value);
            }
            writer.Write(TextureFlag);
            writer.Write(Flag);
            writer.Write(AutoSmoothingThreshold);
            writer.Write(CustomDataFlag);
            // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, so this adds
            // exactly one zero byte, matching the single ReadByte in Read.
            writer.Write(new byte[1]);
            writer.Write(SubDiv);
            writer.Write(SubDivR);
            writer.Write(SubSurfType);
            writer.Write(EditFlag);
            writer.Write(MaterialCount);
            writer.Write(RemeshVoxelSize);
            writer.Write(RemeshVoxelAdaptivity);
            writer.Write(RemeshMode);
            writer.Write(Symmetry);
            // Two zero bytes after Symmetry keep FaceSetsColorSeed at the offset Read expects.
            writer.Write(new byte[2]);
            writer.Write(FaceSetsColorSeed);
            writer.Write(FaceSetsColorDefault);
            // Eight zero bytes, matching the ReadBytes(8) before MeshRuntime is read.
            writer.Write(new byte[8]);
            Runtime.Write(writer);
        }

        /// <summary>
        /// Allocates TextureSpaceLocation and TextureSpaceSize with three elements each and fills
        /// them from the stream.
        /// </summary>
        public sealed override void Read(System.IO.BinaryReader reader) {
            // Each nested record is built from the reader at the current position and consumes its
            // own bytes before the next field is read.
            Id = new Id(reader);
            AnimationData = reader.ReadUInt64();
            Ipo = reader.ReadUInt64();
            Key = reader.ReadUInt64();
            Materials = reader.ReadUInt64();
            Selection = reader.ReadUInt64();
            Polys = reader.ReadUInt64();
            Loops = reader.ReadUInt64();
            LoopUVs = reader.ReadUInt64();
            LoopColors = reader.ReadUInt64();
            MeshFace = reader.ReadUInt64();
            MTFace = reader.ReadUInt64();
            TFace = reader.ReadUInt64();
            Vertices = reader.ReadUInt64();
            Edges = reader.ReadUInt64();
            DVert = reader.ReadUInt64();
            VertexGroupNames = new ListBase(reader);
            MCol = reader.ReadUInt64();
            TexCoMesh = reader.ReadUInt64();
            EditMesh = reader.ReadUInt64();
            VertexData = new CustomData(reader);
            EdgeData = new CustomData(reader);
            FaceData = new CustomData(reader);
            PolyData = new CustomData(reader);
            LoopData = new CustomData(reader);
            VertexCount = reader.ReadInt32();
            EdgeCount = reader.ReadInt32();
            FaceCount = reader.ReadInt32();
            SelectionCount = reader.ReadInt32();
            PolyCount = reader.ReadInt32();
            LoopCount = reader.ReadInt32();
            AttributesActiveIndex = reader.ReadInt32();
            VertexGroupActiveIndex = reader.ReadInt32();
            ActiveFace = reader.ReadInt32();
            // New arrays replace any arrays assigned earlier, so references a caller kept to the
            // old ones are not updated.
            TextureSpaceLocation = new float[3];
            TextureSpaceSize = new float[3];
            for (var i = 0; i < 3; ++i) {
                TextureSpaceLocation[i] = reader.ReadSingle();
            }
            for (var i = 0; i < 3; ++i) {
                TextureSpaceSize[i] = reader.ReadSingle();
            }
            TextureFlag = reader.ReadInt16();
            Flag = reader.ReadInt16();
            AutoSmoothingThreshold = reader.ReadSingle();
            CustomDataFlag = reader.ReadByte();
            // Discards the padding byte; without this call SubDiv would take the pad, and
            // everything after it would shift by one.
            reader.ReadByte();
            SubDiv = reader.ReadByte();
            SubDivR = reader.ReadByte();
            SubSurfType = reader.ReadByte();
            EditFlag = reader.ReadByte();
            MaterialCount = reader.ReadInt16();
            RemeshVoxelSize = reader.ReadSingle();
            RemeshVoxelAdaptivity = reader.ReadSingle();
            RemeshMode = reader.ReadByte();
            Symmetry = reader.ReadByte();
            // Skips two padding bytes after Symmetry, and the ReadBytes(8) below skips eight
            // before the runtime record; both match the zeros Write emits.
            reader.ReadBytes(2);
            FaceSetsColorSeed = reader.ReadInt32();
            FaceSetsColorDefault = reader.ReadInt32();
            reader.ReadBytes(8);
            Runtime = new MeshRuntime(reader);
        }

        /// <summary>
        /// Allocates every nested record and fixed array so Write never meets a null.
        /// </summary>
        public Mesh() {
            Id = new Id();
            VertexGroupNames = new ListBase();
            VertexData = new CustomData();
            EdgeData = new CustomData();
            FaceData = new CustomData();
            PolyData = new CustomData();
            LoopData = new CustomData();
            // Three elements each, the same length Read allocates, so a fresh mesh writes the
            // expected number of floats.
            TextureSpaceLocation = new float[3];
            TextureSpaceSize = new float[3];
            Runtime = new MeshRuntime();
        }

        /// <summary>
        /// This path skips the parameterless constructor's body, so the nested records and arrays
        /// are set only if the base constructor leads to Read.
        /// </summary>
        public Mesh(System.IO.BinaryReader reader) : base(reader) { }

        public Mesh(byte[] body) : base(body) { }
    }
}
