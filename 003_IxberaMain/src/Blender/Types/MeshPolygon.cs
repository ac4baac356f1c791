namespace Ixbera.Main.Blender.Types {
    /// <summary>
    /// Polygon record: its loops are the LoopCount entries from LoopStart in the loop array.
    /// </summary>
    public sealed class MeshPolygon : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 74u;

        /// <summary>
        /// Offset into loop array and corresponding loop count.
        /// </summary>
        public int LoopStart { get; set; }
        /// <summary>
        /// Offset into loop array and corresponding loop count.
        /// </summary>
        public int LoopCount { get; set; }
        /// <summary>
        /// Material slot index.
        /// </summary>
        public short Material { get; set; }
        /// <summary>
        /// Poly flag, see MeshPolyFlags.
        /// </summary>
        public byte Flag { get; set; }

        /// <summary>
        /// Order must mirror Read; the trailing padding byte completes the twelve-byte record.
        /// </summary>
        public sealed override void Write(System.IO.BinaryWriter writer) {
            writer.Write(LoopStart);
            writer.Write(LoopCount);
            writer.Write(Material);
            writer.Write(Flag);
            writer.Write(new byte[1]);
        }

        public sealed override void Read(System.IO.BinaryReader bs) {
            LoopStart = bs.ReadInt32();
            LoopCount = bs.ReadInt32();
            Material = bs.ReadInt16();
            Flag = bs.ReadByte();
            // Skips the padding byte written after Flag.
            bs.ReadByte();
        }

        public MeshPolygon() { }

        public MeshPolygon(System.IO.BinaryReader reader) : base(reader) { }

        public MeshPolygon(byte[] body) : base(body) { }
    }
}
