/*
 * Moves one 72-byte record of link values, flags and an object reference. Write emits the fields
 * with zero padding, and Read takes the same layout but discards the padding bytes, so their
 * contents are not kept across a round trip.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class Base : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 756;
		public ulong Next { get; set; }
		public ulong Previous { get; set; }
		public short FlagFromCollection { get; set; }
		public short Flag { get; set; }
		public short LocalViewBits { get; set; }
		public short Sx { get; set; }
		public short Sy { get; set; }
		public ulong Object { get; set; }
		public int Lay { get; set; }
		public int FlagLegacy { get; set; }
		public short LocalCollectionsBits { get; set; }
		public ulong BaseOrig { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(Next);
			writer.Write(Previous);
			writer.Write(FlagFromCollection);
			writer.Write(Flag);
			writer.Write(LocalViewBits);
			writer.Write(Sx);
			writer.Write(Sy);
			// Two 8-byte values plus five shorts reach 16 + 10 = 26 bytes; six zero bytes pad to
			// 32 so Object starts on an 8-byte boundary.
			writer.Write(new byte[6]);
			writer.Write(Object);
			writer.Write(Lay);
			writer.Write(FlagLegacy);
			writer.Write(LocalCollectionsBits);
			// LocalCollectionsBits ends at offset 50. Six bytes bring BaseOrig to 56, and eight
			// trailing bytes end the record at 72.
			writer.Write(new byte[6]);
			writer.Write(BaseOrig);
			writer.Write(new byte[8]);
		}

		public override void Read(BinaryReader reader)
		{
			Next = reader.ReadUInt64();
			Previous = reader.ReadUInt64();
			FlagFromCollection = reader.ReadInt16();
			Flag = reader.ReadInt16();
			LocalViewBits = reader.ReadInt16();
			Sx = reader.ReadInt16();
			Sy = reader.ReadInt16();
			reader.ReadBytes(6);
			Object = reader.ReadUInt64();
			Lay = reader.ReadInt32();
			FlagLegacy = reader.ReadInt32();
			LocalCollectionsBits = reader.ReadInt16();
			reader.ReadBytes(6);
			BaseOrig = reader.ReadUInt64();
			reader.ReadBytes(8);
		}

		public Base()
		{
			// A new instance starts with both flag fields at the same value, while the reader
			// constructors keep what was read.
			FlagFromCollection = 214;
			Flag = 214;
		}

		public Base(BinaryReader reader) : base(reader)
		{
		}

		public Base(byte[] body) : base(body)
		{
		}
	}
}
