/*
 * Holds a 24-byte record of two raw 64-bit values followed by two ints, Length then Capacity, read
 * and written in that order; MeshRuntime reads and writes it inline inside its own record.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class MeshLoopTriangleStore : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 0u;

        public ulong Array { get; set; }
        public ulong ArrayWip { get; set; }
        /// <summary>
        /// Length and Capacity are stored as given; nothing here checks Length against Capacity or
        /// the 64-bit values.
        /// </summary>
        public int Length { get; set; }
        public int Capacity { get; set; }

        public sealed override void Write(System.IO.BinaryWriter writer) {
            writer.Write(Array);
            writer.Write(ArrayWip);
            writer.Write(Length);
            writer.Write(Capacity);
        }

        public sealed override void Read(System.IO.BinaryReader reader) {
            Array = reader.ReadUInt64();
            ArrayWip = reader.ReadUInt64();
            Length = reader.ReadInt32();
            Capacity = reader.ReadInt32();
        }

        public MeshLoopTriangleStore() { }

        public MeshLoopTriangleStore(System.IO.BinaryReader reader) : base(reader) { }

        public MeshLoopTriangleStore(byte[] body) : base(body) { }
    }
}
