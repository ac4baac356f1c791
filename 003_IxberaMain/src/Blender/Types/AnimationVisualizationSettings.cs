/*
 * Moves one 32-byte record of five 16-bit settings and four 32-bit values; Write and Read walk the
 * fields in the same order, so a change to one must be matched in the other.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class AnimationVisualizationSettings : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public short ReCalc { get; set; }
		public short PathType { get; set; }
		public short PathStep { get; set; }
		public short PathViewFlag { get; set; }
		public short PathBakeFlag { get; set; }
		public int PathSf { get; set; }
		public int PathEf { get; set; }
		public int PathBc { get; set; }
		public int PathAc { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(ReCalc);
			writer.Write(PathType);
			writer.Write(PathStep);
			writer.Write(PathViewFlag);
			writer.Write(PathBakeFlag);
			// The five shorts fill 10 bytes, and six zero bytes bring the four ints to offset 16.
			// Read skips the same six bytes, so dropping either side shifts every later int.
			writer.Write(new byte[6]);
			writer.Write(PathSf);
			writer.Write(PathEf);
			writer.Write(PathBc);
			writer.Write(PathAc);
		}

		public override void Read(BinaryReader reader)
		{
			ReCalc = reader.ReadInt16();
			PathType = reader.ReadInt16();
			PathStep = reader.ReadInt16();
			PathViewFlag = reader.ReadInt16();
			PathBakeFlag = reader.ReadInt16();
			reader.ReadBytes(6);
			PathSf = reader.ReadInt32();
			PathEf = reader.ReadInt32();
			PathBc = reader.ReadInt32();
			PathAc = reader.ReadInt32();
		}

		public AnimationVisualizationSettings()
		{
		}

		public AnimationVisualizationSettings(BinaryReader reader): base(reader)
		{
		}

		public AnimationVisualizationSettings(byte[] body): base(body)
		{
		}
	}
}
