/*
 * Describes a counted array of tree-store elements by an element count, an allocated capacity and
 * a 64-bit address, serialized as a 16-byte record in field order.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Ixbera.Main.Blender.Types
{
    public sealed class TreeStore : FileBlockType
    {
        // Optional. Prebuilt in Blender.
        public override string Code { get { return "DATA"; } }
        // Optional. Prebuilt in Blender.
        public override uint SdnaIndex { get { return 0x158; } }
        // Number of TreeStoreElements.
        public int ElementCount { get; set; }
        // Total number of allocated elements.
        public int Capacity { get; set; }
        // Pointer to TreeStoreElements.
        public ulong Data { get; set; }

        /// <summary>
        /// The two 32-bit counts fill 8 bytes, so Data starts 8-aligned and no padding is written;
        /// Read must consume the fields in this same order.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(ElementCount);
            writer.Write(Capacity);
            writer.Write(Data);
        }

        public override void Read(BinaryReader reader)
        {
            ElementCount = reader.ReadInt32();
            Capacity = reader.ReadInt32();
            Data = reader.ReadUInt64();
        }

        public TreeStore() { }

        public TreeStore(BinaryReader reader) : base(reader) { }

        public TreeStore(byte[] body) : base(body) { }
    }
}
