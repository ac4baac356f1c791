/*
 * Holds the runtime record that Mesh writes inline at the end of its block, reading and writing
 * its fields in one fixed order with padding in between. Most fields are raw 64-bit values kept as
 * they are. The triangle store and the mask set are nested records that serialize themselves
 * inline. The parameterless constructor allocates both nested records so that Write can run on a
 * fresh instance.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class MeshRuntime : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 0u;

        public ulong MeshEval { get; set; }
        public ulong EvalMutex { get; set; }
        public ulong EditData { get; set; }
        public ulong BatchCache { get; set; }
        public ulong SubdivCcg { get; set; }
        public int SubdivCcgLevelCount { get; set; }
        public long DirtyVertices { get; set; }
        public long DirtyEdges { get; set; }
        public long DirtyLoops { get; set; }
        public long DirtyPolys { get; set; }
        public MeshLoopTriangleStore Triangulation { get; set; }
        public ulong BvhCache { get; set; }
        public ulong ShrinkWrapData { get; set; }
        public byte DeformedOnly { get; set; }
        public byte IsOriginal { get; set; }
        public byte WrapperType { get; set; }
        public byte WrapperTypeFinalize { get; set; }
        public CustomDataMeshMasks MaskExtra { get; set; }
        public ulong RenderMutex { get; set; }

        public sealed override void Write(System.IO.BinaryWriter writer) {
            writer.Write(MeshEval);
            writer.Write(EvalMutex);
            writer.Write(EditData);
            writer.Write(BatchCache);
            writer.Write(SubdivCcg);
            // Eight zero bytes follow SubdivCcg and four follow the level count; Read skips the
            // same widths, so the dirty values start 56 bytes into the record.
            writer.Write(new byte[8]);
            writer.Write(SubdivCcgLevelCount);
            writer.Write(new byte[4]);
            writer.Write(DirtyVertices);
            writer.Write(DirtyEdges);
            writer.Write(DirtyLoops);
            writer.Write(DirtyPolys);
            // The 24-byte triangle store follows the four 8-byte dirty values and ends at offset
            // 112.
            Triangulation.Write(writer);
            writer.Write(BvhCache);
            writer.Write(ShrinkWrapData);
            writer.Write(DeformedOnly);
            writer.Write(IsOriginal);
            writer.Write(WrapperType);
            writer.Write(WrapperTypeFinalize);
            // Four zero bytes after the four flag bytes put MaskExtra at offset 136.
            writer.Write(new byte[4]);
            MaskExtra.Write(writer);
            writer.Write(RenderMutex);
            // The record closes with RenderMutex and eight zero bytes, 16 bytes after MaskExtra.
            writer.Write(new byte[8]);
        }

        public sealed override void Read(System.IO.BinaryReader reader) {
            MeshEval = reader.ReadUInt64();
            EvalMutex = reader.ReadUInt64();
            EditData = reader.ReadUInt64();
            BatchCache = reader.ReadUInt64();
            SubdivCcg = reader.ReadUInt64();
            reader.ReadBytes(8);
            SubdivCcgLevelCount = reader.ReadInt32();
            reader.ReadBytes(4);
            DirtyVertices = reader.ReadInt64();
            DirtyEdges = reader.ReadInt64();
            DirtyLoops = reader.ReadInt64();
            DirtyPolys = reader.ReadInt64();
            Triangulation = new MeshLoopTriangleStore(reader);
            BvhCache = reader.ReadUInt64();
            ShrinkWrapData = reader.ReadUInt64();
            DeformedOnly = reader.ReadByte();
            IsOriginal = reader.ReadByte();
            WrapperType = reader.ReadByte();
            WrapperTypeFinalize = reader.ReadByte();
            reader.ReadBytes(4);
            MaskExtra = new CustomDataMeshMasks(reader);
            RenderMutex = reader.ReadUInt64();
            reader.ReadBytes(8);
        }

        public MeshRuntime() {
            Triangulation = new MeshLoopTriangleStore();
            MaskExtra = new CustomDataMeshMasks();
        }

        /// <summary>
        /// This path skips the parameterless constructor's body, so Triangulation and MaskExtra are
        /// set only if the base constructor leads to Read.
        /// </summary>
        public MeshRuntime(System.IO.BinaryReader reader) : base(reader) { }

        public MeshRuntime(byte[] body) : base(body) { }
    }
}
