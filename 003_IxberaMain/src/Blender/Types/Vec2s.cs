/*
 * Holds a pair of signed 16-bit values as a 4-byte record, X then Y, with no padding.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Ixbera.Main.Blender.Types
{
    public sealed class Vec2s : FileBlockType
    {
        // Optional. Prebuilt in Blender.
        public override string Code { get { return "DATA"; } }
        // Optional. Prebuilt in Blender.
        public override uint SdnaIndex { get { return 0x03; } }
        public short X { get; set; }
        public short Y { get; set; }

        /// <summary>
        /// Read consumes X before Y, so swapping the writes here would transpose the pair when it
        /// is read back.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(X);
            writer.Write(Y);
        }

        public override void Read(BinaryReader reader)
        {
            X = reader.ReadInt16();
            Y = reader.ReadInt16();
        }

        /// <summary>
        /// Zero is already the default for short; these assignments only make it explicit.
        /// </summary>
        public Vec2s()
        {
            X = 0;
            Y = 0;
        }

        public Vec2s(BinaryReader reader) : base(reader) { }

        public Vec2s(byte[] body) : base(body) { }
    }
}
