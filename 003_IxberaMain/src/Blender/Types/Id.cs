/*
 * Moves the 176-byte identity header that opens named records such as the camera. The header holds
 * five 64-bit values, a 66-byte name, a short flag, seven 32-bit fields and five more 64-bit
 * values, all moved by Write and Read in one order without padding.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class Id : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public ulong Next { get; set; }
		public ulong Previous { get; set; }
		public ulong NewId { get; set; }
		public ulong Library { get; set; }
		public ulong AssetData { get; set; }
		public byte[] Name { get; set; }
		public short Flag { get; set; }
		public int Tag { get; set; }
		public int Us { get; set; }
		public int IconId { get; set; }
		public int Recalc { get; set; }
		public int RecalcUpToUndoPush { get; set; }
		public int RecalcAfterUndoPush { get; set; }
		public uint SessionUuid { get; set; }
		public ulong Properties { get; set; }
		public ulong OverrideLibrary { get; set; }
		public ulong OriginalId { get; set; }
		public ulong PyInstance { get; set; }
		public ulong LibraryWeakReference { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(Next);
			writer.Write(Previous);
			writer.Write(NewId);
			writer.Write(Library);
			writer.Write(AssetData);
			// Name is written at its own length, and Read always takes 66 bytes. Name must stay 66
			// bytes long for the later fields to land at the same offsets.
			writer.Write(Name);
			writer.Write(Flag);
			writer.Write(Tag);
			writer.Write(Us);
			writer.Write(IconId);
			writer.Write(Recalc);
			writer.Write(RecalcUpToUndoPush);
			writer.Write(RecalcAfterUndoPush);
			writer.Write(SessionUuid);
			writer.Write(Properties);
			writer.Write(OverrideLibrary);
			writer.Write(OriginalId);
			writer.Write(PyInstance);
			writer.Write(LibraryWeakReference);
		}

		public override void Read(BinaryReader reader)
		{
			Next = reader.ReadUInt64();
			Previous = reader.ReadUInt64();
			NewId = reader.ReadUInt64();
			Library = reader.ReadUInt64();
			AssetData = reader.ReadUInt64();
			// The 66-byte name leaves Flag at offset 106 and the 32-bit fields starting at 108.
			Name = reader.ReadBytes(66);
			Flag = reader.ReadInt16();
			Tag = reader.ReadInt32();
			Us = reader.ReadInt32();
			IconId = reader.ReadInt32();
			Recalc = reader.ReadInt32();
			RecalcUpToUndoPush = reader.ReadInt32();
			RecalcAfterUndoPush = reader.ReadInt32();
			SessionUuid = reader.ReadUInt32();
			Properties = reader.ReadUInt64();
			OverrideLibrary = reader.ReadUInt64();
			OriginalId = reader.ReadUInt64();
			PyInstance = reader.ReadUInt64();
			LibraryWeakReference = reader.ReadUInt64();
		}

		public Id()
		{
			// Only Name is allocated; every numeric field starts at zero.
			Name = new byte[66];
		}

		public Id(BinaryReader reader) : base(reader)
		{
		}

		public Id(byte[] body) : base(body)
		{
		}
	}
}
