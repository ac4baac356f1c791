/*
 * Holds one mesh vertex as a 20-byte record: three float coordinates, three short normal
 * components, then a flag byte and a bevel-weight byte.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class MeshVertex : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 72u;

        public float[] Position { get; set; } = new float[3];
        public short[] Normal { get; set; } = new short[3];
        public byte Flag { get; set; }
        public byte BevelWeight { get; set; }

        /// <summary>
        /// Indexes elements 0 to 2, so a shorter array throws IndexOutOfRangeException and extra
        /// elements are never written.
        /// </summary>
        public sealed override void Write(System.IO.BinaryWriter writer) {
            for (var i = 0; i < 3; ++i) {
                writer.Write(Position[i]);
            }
            for (var i = 0; i < 3; ++i) {
                writer.Write(Normal[i]);
            }
            writer.Write(Flag);
            writer.Write(BevelWeight);
        }

        /// <summary>
        /// Fills the arrays in place; their initializers allocate them before a reading constructor runs.
        /// </summary>
        public sealed override void Read(System.IO.BinaryReader reader) {
            for (var i = 0; i < 3; ++i) {
                Position[i] = reader.ReadSingle();
            }
            for (var i = 0; i < 3; ++i) {
                Normal[i] = reader.ReadInt16();
            }
            Flag = reader.ReadByte();
            BevelWeight = reader.ReadByte();
        }

        /// <summary>
        /// Relies on the property initializers for both arrays, which leave the vertex at the
        /// origin with a zero normal.
        /// </summary>
        public MeshVertex() { }

        public MeshVertex(System.IO.BinaryReader reader) : base(reader) { }

        public MeshVertex(byte[] body) : base(body) { }
    }
}
