/*
 * Holds an object's line-art settings as an 8-byte record of two 16-bit fields and a float, which
 * Write and Read walk in one fixed order with no padding.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixbera.Main.Blender.Types
{
    public sealed class ObjectLineArt : FileBlockType
    {
        //Optional. Prebuilt in Blender.
        public override string Code { get { return "DATA"; } }
        //Optional. Prebuilt in Blender.
        public override uint SdnaIndex { get { return 0x00; } }
        // Bitflags such as INCLUDE_OBJECT.
        public short Usage { get; set; }
        public short Flags { get; set; }
        // Internal value used rather than CollectionLineart::crease_threshold.
        public float CreaseThreshold { get; set; }

        /// <summary>
        /// Object writes this record between Preview and eight padding bytes, so it must stay 8
        /// bytes long for Runtime to land where Object.Read expects it.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(Usage);
            writer.Write(Flags);
            writer.Write(CreaseThreshold);
        }

        public override void Read(BinaryReader reader)
        {
            Usage = reader.ReadInt16();
            Flags = reader.ReadInt16();
            CreaseThreshold = reader.ReadSingle();
        }

        public ObjectLineArt() { }

        public ObjectLineArt(BinaryReader reader) : base(reader) { }

        public ObjectLineArt(byte[] body) : base(body) { }
    }
}
