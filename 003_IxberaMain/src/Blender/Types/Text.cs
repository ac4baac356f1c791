using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixbera.Main.Blender.Types
{
    /// <summary>
    /// Text block header; the lines themselves are separate TextLine blocks linked through Lines.
    /// </summary>
    public sealed class Text : FileBlockType
    {
        // Text is derived from ID, so ID must be listed as the first element.
        public Id Id;
        // The file path.
        public ulong Name;
        // Cache for faster Python compiling.
        public ulong Compiled;
        // Flags defining restoring behavior and storing 'dirty' status and compiled statuses.
        public int Flags;
        // The actual contents of a text block, stored as a linked list of textline's.
        public ListBase Lines;
        // Cursor line.
        public ulong Curl;
        // Selection line.
        public ulong Sell;
        // Cursor column.
        public int Curc;
        // Selection column.
        public int Selc;
        // Modification time of file when loaded.
        public double MTime;

        // Code to identify a type of block.
        public override string Code { get { return "TX  "; } }
        //SDNA index - identifies the type of a block.
        public override uint SdnaIndex { get { return 0x1E; } }

        public override void Write(BinaryWriter writer)
        {
            this.Id.Write(writer);
            writer.Write(Name);
            writer.Write(Compiled);
            writer.Write(Flags);
            // Four pad bytes after the int Flags so the list base starts on an 8-byte boundary.
            writer.Write(new byte[4]); // Padding.
            Lines.Write(writer);
            writer.Write(Curl);
            writer.Write(Sell);
            writer.Write(Curc);
            writer.Write(Selc);
            writer.Write(MTime);

        }

        public override void Read(BinaryReader reader)
        {
            Id = new Id(reader);
            Name = reader.ReadUInt64();
            Compiled = reader.ReadUInt64();
            Flags = reader.ReadInt32();
            reader.ReadBytes(4); // Padding.
            Lines = new Types.ListBase(reader);
            Curl = reader.ReadUInt64();
            Sell = reader.ReadUInt64();
            Curc = reader.ReadInt32();
            Selc = reader.ReadInt32();
            MTime = reader.ReadDouble();          
        }

        /// <summary>
        /// Creates a text block named "TX" plus at most 64 ASCII characters; the other pointers
        /// stay zero.
        /// </summary>
        public Text(string name)
        {
            Id = new Id { };

            if (name.Length > 64)
                name = name.Substring(0, 64);
            byte[] nameBytes = Encoding.ASCII.GetBytes("TX" + name);
            for (int i = 0; i < nameBytes.Length; i++)
                Id.Name[i] = nameBytes[i];

            // Default flag bits are set as a raw value; their meaning is not defined in this code.
            Flags = 0x405;
            Lines = new ListBase { };
        }

        public Text(BinaryReader reader) : base(reader) { }

        public Text(byte[] body) : base(body) { }
    }
}
