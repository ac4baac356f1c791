using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ixbera.Main.Blender.Types;

namespace Ixbera.Main.Blender
{
    /// <summary>
    /// The blocks of a scene file in file order, up to and including the closing ENDB block. The
    /// DNA1 block is parsed so that every other block knows the structure it holds.
    /// </summary>
    public sealed class FileData : FileDataBase
    {
        #region Properties

        /// <summary>
        /// Three-digit version from the file header, e.g. "300".
        /// </summary>
        public string Version { get; }

        public List<FileBlock> FileBlocks { get; } = new List<FileBlock>();

        #endregion

        /// <summary>
        /// Reads all blocks. Blocks the filter rejects are skipped (null keeps all), and progress
        /// receives the read share of the stream after each block (null reports nothing).
        /// </summary>
        public FileData(FileReader reader, Predicate<FileBlock> filter, Action<double> progress) : base(reader)
        {
            Version = Reader.ReadHeader();

            Dna1Body dna = null;
            FileBlock block;

            do
            {
                block = FileBlock.Read(Reader);

                if (block.Body is Dna1Body body)
                {
                    dna = body;
                }

                if (filter == null || filter(block))
                {
                    FileBlocks.Add(block);
                }

                progress?.Invoke((double)Reader.BaseStream.Position / Reader.BaseStream.Length);
            }
            while (block.Code != "ENDB");

            // DNA1 comes near the end of the file, so structures are known only after all blocks.
            foreach (var fileBlock in FileBlocks)
            {
                if (dna != null && fileBlock.Code != "DNA1" && fileBlock.Code != "ENDB" && fileBlock.SdnaIndex < dna.Structs.Length)
                {
                    fileBlock.SdnaStruct = dna.Structs[fileBlock.SdnaIndex];
                }
            }
        }

        /// <summary>
        /// One block: a 24-byte header (code, size, old memory address, structure index, count)
        /// followed by Size bytes of body.
        /// </summary>
        public sealed class FileBlock
        {
            public string Code { get; private set; }

            public uint Size { get; private set; }

            /// <summary>
            /// The block's address, 8 bytes in machine byte order.
            /// </summary>
            public byte[] MemAddr { get; private set; }

            public uint SdnaIndex { get; private set; }

            public uint Count { get; private set; }

            /// <summary>
            /// A <see cref="Dna1Body"/> for the DNA1 block, otherwise the body bytes.
            /// </summary>
            public object Body { get; set; }

            /// <summary>
            /// The body bytes as read or created.
            /// </summary>
            public byte[] RawBody { get; private set; }

            /// <summary>
            /// The structure at SdnaIndex; null for blocks not read from a file and for DNA1 and
            /// ENDB.
            /// </summary>
            public SdnaStruct SdnaStruct { get; internal set; }

            internal static FileBlock Read(FileReader reader)
            {
                var code = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var size = reader.ReadUInt32();
                var memAddr = reader.ReadBytes(8);
                var sdnaIndex = reader.ReadUInt32();
                var count = reader.ReadUInt32();
                var body = reader.ReadBytes((int)size);

                var block = CreateDettached(code, size, BitConverter.ToUInt64(memAddr, 0), sdnaIndex, count, body);

                if (code == "DNA1")
                {
                    block.Body = new Dna1Body(body);
                }

                return block;
            }

            /// <summary>
            /// A block from its header values and body bytes, with no structure attached.
            /// </summary>
            public static FileBlock CreateDettached(string code, uint size, ulong memAddr, uint sdnaIndex, uint count, byte[] body)
            {
                return new FileBlock
                {
                    Code = code,
                    Size = size,
                    MemAddr = BitConverter.GetBytes(memAddr),
                    SdnaIndex = sdnaIndex,
                    Count = count,
                    Body = body,
                    RawBody = body
                };
            }

            /// <summary>
            /// A block at the given address holding the records one after another; code and
            /// structure index come from the first record.
            /// </summary>
            public static FileBlock FromData(ulong address, params FileBlockType[] items)
            {
                var stream = new MemoryStream();
                var writer = new BinaryWriter(stream);

                foreach (var item in items)
                {
                    item.Write(writer);
                }

                writer.Flush();
                var body = stream.ToArray();

                return CreateDettached(items.Length > 0 ? items[0].Code : "DATA", (uint)body.Length, address, items.Length > 0 ? items[0].SdnaIndex : 0u, (uint)items.Length, body);
            }
        }

        /// <summary>
        /// A structure of the file's DNA; Type is its type name, e.g. "TreeStore".
        /// </summary>
        public sealed class SdnaStruct
        {
            public string Type { get; }

            public SdnaStruct(string type)
            {
                Type = type;
            }
        }

        /// <summary>
        /// The parsed DNA1 body: sections SDNA, NAME, TYPE, TLEN and STRC, each name and type list
        /// zero-terminated and every section aligned to 4 bytes.
        /// </summary>
        public sealed class Dna1Body
        {
            public SdnaStruct[] Structs { get; }

            public Dna1Body(byte[] body)
            {
                var reader = new BinaryReader(new MemoryStream(body));

                Expect(reader, "SDNA");
                Expect(reader, "NAME");
                ReadStrings(reader, reader.ReadInt32());
                Align(reader);

                Expect(reader, "TYPE");
                var types = ReadStrings(reader, reader.ReadInt32());
                Align(reader);

                Expect(reader, "TLEN");
                reader.ReadBytes(2 * types.Length);
                Align(reader);

                Expect(reader, "STRC");
                Structs = new SdnaStruct[reader.ReadInt32()];

                for (int i = 0; i < Structs.Length; i++)
                {
                    Structs[i] = new SdnaStruct(types[reader.ReadInt16()]);

                    // Each field is a type index and a name index.
                    reader.ReadBytes(4 * reader.ReadInt16());
                }
            }

            private static void Expect(BinaryReader reader, string tag)
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != tag)
                {
                    throw new InvalidDataException(string.Format("DNA1 section '{0}' expected.", tag));
                }
            }

            private static string[] ReadStrings(BinaryReader reader, int count)
            {
                var strings = new string[count];

                for (int i = 0; i < count; i++)
                {
                    var text = new StringBuilder();

                    for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte())
                    {
                        text.Append((char)b);
                    }

                    strings[i] = text.ToString();
                }

                return strings;
            }

            private static void Align(BinaryReader reader)
            {
                reader.BaseStream.Position = (reader.BaseStream.Position + 3) & ~3L;
            }
        }
    }
}
