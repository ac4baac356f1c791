/*
 * Moves one 16-byte pair of 64-bit values, first and last, with Write and Read in that order;
 * Camera embeds one as its BGImages list.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class ListBase : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public ulong First { get; set; }
		public ulong Last { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(First);
			writer.Write(Last);
		}

		public override void Read(BinaryReader reader)
		{
			First = reader.ReadUInt64();
			Last = reader.ReadUInt64();
		}

		public ListBase()
		{
		}

		public ListBase(BinaryReader reader): base(reader)
		{
		}

		public ListBase(byte[] body): base(body)
		{
		}
	}
}
