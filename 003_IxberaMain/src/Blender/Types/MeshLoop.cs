/*
 * Holds one mesh loop as an 8-byte record of two ints, a vertex index then an edge index, read and
 * written in that order.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class MeshLoop : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 75u;

        public int Vertex { get; set; }
        /// <summary>
        /// Stored unchecked; nothing here ties it to the edge array.
        /// </summary>
        public int Edge { get; set; }

        public sealed override void Write(System.IO.BinaryWriter writer) {
            writer.Write(Vertex);
            writer.Write(Edge);
        }

        public sealed override void Read(System.IO.BinaryReader reader) {
            Vertex = reader.ReadInt32();
            Edge = reader.ReadInt32();
        }

        public MeshLoop() { }

        public MeshLoop(System.IO.BinaryReader reader) : base(reader) { }

        public MeshLoop(byte[] body) : base(body) { }
    }
}
