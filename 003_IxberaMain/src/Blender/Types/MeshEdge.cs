/*
 * Holds one mesh edge as a 12-byte record: two int vertex indices, a crease byte, a bevel-weight
 * byte and a short flag, read and written in the same order with no padding.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class MeshEdge : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 73u;

        /// <summary>
        /// Vertex indices are stored as given; nothing here checks them against a vertex count.
        /// </summary>
        public int VertexStart { get; set; }
        public int VertexEnd { get; set; }
        public byte Crease { get; set; }
        public byte BevelWeight { get; set; }
        /// <summary>
        /// Edge flag, see MeshEdgeFlags.
        /// </summary>
        public short Flag { get; set; }

        public sealed override void Write(System.IO.BinaryWriter writer) {
            writer.Write(VertexStart);
            writer.Write(VertexEnd);
            writer.Write(Crease);
            writer.Write(BevelWeight);
            writer.Write(Flag);
        }

        public sealed override void Read(System.IO.BinaryReader reader) {
            VertexStart = reader.ReadInt32();
            VertexEnd = reader.ReadInt32();
            Crease = reader.ReadByte();
            BevelWeight = reader.ReadByte();
            Flag = reader.ReadInt16();
        }

        public MeshEdge() {
            // Zero is already the default for a short, so this constructor leaves the record all
            // zeros.
            Flag = 0;
        }

        public MeshEdge(System.IO.BinaryReader reader) : base(reader) { }

        public MeshEdge(byte[] body) : base(body) { }
    }
}
