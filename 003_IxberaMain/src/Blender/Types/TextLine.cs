using System.IO;

namespace Ixbera.Main.Blender.Types
{
    /// <summary>
    /// One line of a text block, 40 bytes on disk: four 8-byte pointers, an int length and 4 pad
    /// bytes.
    /// </summary>
    public sealed class TextLine : FileBlockType
    {
        public ulong Next;               
        public ulong Prev;               
        public ulong Line;                   
        public ulong Format;                   
                                                       
        public int Length;
        // Code to identify a type of block.
        public override string Code { get { return "DATA"; } }
        //SDNA index - identifies the type of a block.
        public override uint SdnaIndex { get { return 0x1D; } }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Next);
            writer.Write(Prev);
            writer.Write(Line);
            // Format highlighting, not used anymore.
            writer.Write(Format);
            // Length of misc line.
            writer.Write(Length);
            // Pads the 4-byte Length to 8 so the 40-byte record size stays a multiple of 8.
            writer.Write(new byte[4]); // Padding.
        }

        public override void Read(BinaryReader reader)
        {
            Next = reader.ReadUInt64();
            Prev = reader.ReadUInt64();
            Line = reader.ReadUInt64();
            // Format highlighting, not used anymore.
            Format = reader.ReadUInt64();
            // Length of misc line.
            Length = reader.ReadInt32();
            reader.ReadBytes(4); // Padding.            
        }

        public TextLine() { }

        public TextLine(BinaryReader reader) : base(reader) { }

        public TextLine(byte[] body) : base(body) { }
    }

}
