/*
 * Moves one 32-byte block of six floats and two ints, written and read in the same order with no
 * padding, which the camera record embeds.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class GPUDOFSettings : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public float FocusDistance { get; set; }
		public float FStop { get; set; }
		public float FocalLength { get; set; }
		public float Sensor { get; set; }
		public float Rotation { get; set; }
		public float Ratio { get; set; }
		public int BladesCount { get; set; }
		public int HighQuality { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(FocusDistance);
			writer.Write(FStop);
			writer.Write(FocalLength);
			writer.Write(Sensor);
			writer.Write(Rotation);
			writer.Write(Ratio);
			writer.Write(BladesCount);
			writer.Write(HighQuality);
		}

		public override void Read(BinaryReader reader)
		{
			FocusDistance = reader.ReadSingle();
			FStop = reader.ReadSingle();
			FocalLength = reader.ReadSingle();
			Sensor = reader.ReadSingle();
			Rotation = reader.ReadSingle();
			Ratio = reader.ReadSingle();
			BladesCount = reader.ReadInt32();
			HighQuality = reader.ReadInt32();
		}

		/// <summary>
		/// Sets every field to zero, the value the fields already hold, so a new instance writes 32
		/// zero bytes.
		/// </summary>
		public GPUDOFSettings()
		{
			FocusDistance = 0;
			FStop = 0;
			FocalLength = 0;
			Sensor = 0;
			Rotation = 0;
			Ratio = 0;
			BladesCount = 0;
			HighQuality = 0;
		}

		/// <summary>
		/// Consumes exactly 32 bytes from the reader's current position.
		/// </summary>
		public GPUDOFSettings(BinaryReader reader): base(reader)
		{
		}

		public GPUDOFSettings(byte[] body): base(body)
		{
		}
	}
}
