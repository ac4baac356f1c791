/*
 * Holds one mesh UV entry as a 12-byte record: two floats followed by an int flag.
 */
namespace Ixbera.Main.Blender.Types {
    public sealed class MeshLoopUV : FileBlockType {
        public sealed override string Code => "DATA";

        public sealed override uint SdnaIndex => 85u;

        /// <summary>
        /// The initializer runs before any base constructor, so Read can fill UV in place; Write
        /// writes every element, so UV must keep a length of two.
        /// </summary>
        public float[] UV { get; set; } = new float[2];
        public int Flag { get; set; }

        public sealed override void Write(System.IO.BinaryWriter writer) {
            foreach (var value in UV) {
                writer.Write(value);
            }
            writer.Write(Flag);
        }

        public sealed override void Read(System.IO.BinaryReader reader) {
            for (var i = 0; i < 2; ++i) {
                UV[i] = reader.ReadSingle();
            }
            Flag = reader.ReadInt32();
        }

        public MeshLoopUV() {
            UV = new float[2];
        }

        public MeshLoopUV(System.IO.BinaryReader reader) : base(reader) { }

        public MeshLoopUV(byte[] body) : base(body) { }
    }
}
