using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixbera.Main.Blender.Types
{
    /// <summary>
    /// One outliner tree entry, 16 bytes on disk: four shorts (8 bytes) followed by an 8-byte
    /// pointer, with no padding needed.
    /// </summary>
    public sealed class TreeStoreElement : FileBlockType
    {
        // Optional. Prebuilt in Blender.
        public override string Code { get { return "DATA"; } }
        // Optional. Prebuilt in Blender.
        public override uint SdnaIndex { get { return 0x157; } }
        // Element type.
        public short Type { get; set; }
        // The index for ordering (array index for id.).
        public short Nr { get; set; }
        public short Flag { get; set; }
        public short Used { get; set; }
        // Reference to the ID block.
        public ulong Id { get; set; }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Type); // signed short
            writer.Write(Nr); // signed short
            writer.Write(Flag); // signed short
            writer.Write(Used); // signed short
            writer.Write(Id); // a pointer
        }

        //Read members segments in the same order as writed.
        public override void Read(BinaryReader reader)
        {
            Type = reader.ReadInt16();
            Nr = reader.ReadInt16();
            Flag = reader.ReadInt16();
            Used = reader.ReadInt16();
            Id = reader.ReadUInt64();
        }

        public TreeStoreElement()
        {
            Type = 0;
            Nr = 0;
            Flag = 0;
            Used = 0;
            Id = 0;
        }

        public TreeStoreElement(BinaryReader reader) : base(reader) { }

        public TreeStoreElement(byte[] body) : base(body) { }
    }
}
