/*
 * Moves one 24-byte link record of three 64-bit values (next, previous and attached object), which
 * Write and Read handle in the same order with no padding.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class CollectionObject : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 346;
		public ulong Next { get; set; }
		public ulong Prev { get; set; }
		public ulong AttachedObject { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(Next);
			writer.Write(Prev);
			writer.Write(AttachedObject);
		}

		public override void Read(BinaryReader reader)
		{
			Next = reader.ReadUInt64();
			Prev = reader.ReadUInt64();
			AttachedObject = reader.ReadUInt64();
		}

		public CollectionObject()
		{
		}

		public CollectionObject(BinaryReader reader): base(reader)
		{
		}

		public CollectionObject(byte[] body): base(body)
		{
		}
	}
}
