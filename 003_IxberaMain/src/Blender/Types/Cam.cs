/*
 * Builds and serialises a camera record and its nested settings blocks. Camera.Write and
 * Camera.Read walk one fixed order and hand the Id, depth-of-field, list, stereo and runtime parts
 * to those types' own Write and Read, giving 576 bytes while the runtime arrays keep their read
 * lengths. Each nested type must therefore keep its own byte size. The name constructor fills
 * every field with defaults and fresh nested objects, while the reader and byte-array constructors
 * leave everything to Read.
 */
using System.Text;
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public sealed class Camera : FileBlockType
	{
		public override string Code => "CA  ";
		public override uint SdnaIndex => 37;
		public Id Id { get; set; }
		public ulong AnimData { get; set; }
		public byte Type { get; set; }
		public byte Dtx { get; set; }
		public short Flag { get; set; }
		public float PassepartoutAlpha { get; set; }
		public float ClipStart { get; set; }
		public float ClipEnd { get; set; }
		public float Lens { get; set; }
		public float OrthoScale { get; set; }
		public float DrawSize { get; set; }
		public float SensorX { get; set; }
		public float SensorY { get; set; }
		public float ShiftX { get; set; }
		public float ShiftY { get; set; }
		public float YFDofDistance { get; set; }
		public ulong Ipo { get; set; }
		public ulong DofObject { get; set; }
		public GPUDOFSettings GPUDof { get; set; }
		public CameraDOFSettings Dof { get; set; }
		public ListBase BGImages { get; set; }
		public byte SensorFit { get; set; }
		public CameraStereoSettings Stereo { get; set; }
		public CameraRuntime Runtime { get; set; }

		/// <summary>
		/// Id, GPUDof, Dof, BGImages, Stereo and Runtime must be non-null, or the call on them
		/// throws NullReferenceException. A camera made by the name constructor or by Read meets
		/// this.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			Id.Write(writer);
			writer.Write(AnimData);
			writer.Write(Type);
			writer.Write(Dtx);
			writer.Write(Flag);
			writer.Write(PassepartoutAlpha);
			writer.Write(ClipStart);
			writer.Write(ClipEnd);
			writer.Write(Lens);
			writer.Write(OrthoScale);
			writer.Write(DrawSize);
			writer.Write(SensorX);
			writer.Write(SensorY);
			writer.Write(ShiftX);
			writer.Write(ShiftY);
			writer.Write(YFDofDistance);
			writer.Write(Ipo);
			writer.Write(DofObject);
			GPUDof.Write(writer);
			Dof.Write(writer);
			BGImages.Write(writer);
			writer.Write(SensorFit);
			// SensorFit sits at offset 328, and seven zero bytes bring Stereo to 336. Read skips
			// the same seven bytes.
			writer.Write(new byte[7]);
			Stereo.Write(writer);
			Runtime.Write(writer);
		}

		public override void Read(BinaryReader reader)
		{
			// Read creates a new Id and new nested objects rather than filling the existing ones,
			// so references held to earlier nested instances no longer belong to this camera.
			Id = new Id(reader);
			AnimData = reader.ReadUInt64();
			Type = reader.ReadByte();
			Dtx = reader.ReadByte();
			Flag = reader.ReadInt16();
			PassepartoutAlpha = reader.ReadSingle();
			ClipStart = reader.ReadSingle();
			ClipEnd = reader.ReadSingle();
			Lens = reader.ReadSingle();
			OrthoScale = reader.ReadSingle();
			DrawSize = reader.ReadSingle();
			SensorX = reader.ReadSingle();
			SensorY = reader.ReadSingle();
			ShiftX = reader.ReadSingle();
			ShiftY = reader.ReadSingle();
			YFDofDistance = reader.ReadSingle();
			Ipo = reader.ReadUInt64();
			DofObject = reader.ReadUInt64();
			GPUDof = new GPUDOFSettings(reader);
			Dof = new CameraDOFSettings(reader);
			BGImages = new ListBase(reader);
			SensorFit = reader.ReadByte();
			reader.ReadBytes(7);
			Stereo = new CameraStereoSettings(reader);
			Runtime = new CameraRuntime(reader);
		}

		public Camera(string name)
		{
			Id = new Id();
			// Names longer than 64 characters are cut so that "CA" plus the name fits the 66-byte
			// Id.Name. A null name throws here.
			if (name.Length > 64)
				name = name.Substring(0, 64);
			// Encoding.ASCII turns any non-ASCII character into '?'. Bytes past the name stay
			// zero; for example, "Main" gives the six bytes of "CAMain" and leaves 60 zeros.
			byte[] nameBytes = Encoding.ASCII.GetBytes("CA" + name);
			for (int i = 0; i < nameBytes.Length; ++i)
				Id.Name[i] = nameBytes[i];
			AnimData = 0;
			Type = 0;
			Dtx = 0;
			Flag = 4;
			PassepartoutAlpha = 0.5f;
			ClipStart = 0.1f;
			ClipEnd = 1000;
			Lens = 50;
			OrthoScale = 6;
			DrawSize = 1;
			SensorX = 36;
			SensorY = 24;
			ShiftX = 0;
			ShiftY = 0;
			YFDofDistance = 0;
			Ipo = 0;
			DofObject = 0;
			// The nested blocks are created here so Write can run on a fresh camera without
			// further setup.
			GPUDof = new GPUDOFSettings();
			Dof = new CameraDOFSettings();
			BGImages = new ListBase();
			SensorFit = 0;
			Stereo = new CameraStereoSettings();
			Runtime = new CameraRuntime();
		}

		/// <summary>
		/// The base constructor runs Read, and this body adds nothing, so every field comes from
		/// the stream.
		/// </summary>
		public Camera(BinaryReader reader): base(reader)
		{
		}

		public Camera(byte[] body): base(body)
		{
		}
	}

	/// <summary>
	/// A 32-byte block made of an 8-byte focus-object value, four floats and a blade count, which
	/// reach offset 28, plus a short flag.
	/// </summary>
	public sealed class CameraDOFSettings : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public ulong FocusObject { get; set; }
		public float FocusDistance { get; set; }
		public float ApertureFStop { get; set; }
		public float ApertureRotation { get; set; }
		public float ApertureRatio { get; set; }
		public int ApertureBlades { get; set; }
		public short Flag { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(FocusObject);
			writer.Write(FocusDistance);
			writer.Write(ApertureFStop);
			writer.Write(ApertureRotation);
			writer.Write(ApertureRatio);
			writer.Write(ApertureBlades);
			writer.Write(Flag);
			// Two zero bytes after the short Flag bring the block to 32 bytes. Read skips them.
			writer.Write(new byte[2]);
		}

		public override void Read(BinaryReader reader)
		{
			FocusObject = reader.ReadUInt64();
			FocusDistance = reader.ReadSingle();
			ApertureFStop = reader.ReadSingle();
			ApertureRotation = reader.ReadSingle();
			ApertureRatio = reader.ReadSingle();
			ApertureBlades = reader.ReadInt32();
			Flag = reader.ReadInt16();
			reader.ReadBytes(2);
		}

		public CameraDOFSettings()
		{
			FocusObject = 0;
			FocusDistance = 10;
			ApertureFStop = 2.8f;
			ApertureRotation = 1;
			ApertureRatio = 1;
			ApertureBlades = 0;
			Flag = 0;
		}

		public CameraDOFSettings(BinaryReader reader): base(reader)
		{
		}

		public CameraDOFSettings(byte[] body): base(body)
		{
		}
	}

	/// <summary>
	/// Five float arrays written back to back: 16 + 4 + 2 + 16 + 16 = 54 floats, or 216 bytes.
	/// </summary>
	public sealed class CameraRuntime : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public float[] DrawCorners { get; set; } //2 * 2 * 4 floats
		public float[] DrawTriangulation { get; set; } //4 floats
		public float[] DrawDepth { get; set; } //2 floats
		public float[] DrawFocusMatrix { get; set; } //4 * 4 floats
		public float[] DrawNormalMatrix { get; set; } //4 * 4 floats

		/// <summary>
		/// Write emits each array at its current length, but Read always takes 16, 4, 2, 16 and 16
		/// floats. The arrays must keep those lengths for a written block to read back with the
		/// same layout.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			foreach (float f in DrawCorners)
				writer.Write(f);
			foreach (float f in DrawTriangulation)
				writer.Write(f);
			foreach (float f in DrawDepth)
				writer.Write(f);
			foreach (float f in DrawFocusMatrix)
				writer.Write(f);
			foreach (float f in DrawNormalMatrix)
				writer.Write(f);
		}

		public override void Read(BinaryReader reader)
		{
			DrawCorners = new float[16];
			for (int i = 0; i < 16; ++i)
				DrawCorners[i] = reader.ReadSingle();
			DrawTriangulation = new float[4];
			for (int i = 0; i < 4; ++i)
				DrawTriangulation[i] = reader.ReadSingle();
			DrawDepth = new float[2];
			for (int i = 0; i < 2; ++i)
				DrawDepth[i] = reader.ReadSingle();
			DrawFocusMatrix = new float[16];
			for (int i = 0; i < 16; ++i)
				DrawFocusMatrix[i] = reader.ReadSingle();
			DrawNormalMatrix = new float[16];
			for (int i = 0; i < 16; ++i)
				DrawNormalMatrix[i] = reader.ReadSingle();
		}

		/// <summary>
		/// Allocates zero-filled arrays at the lengths Read uses, so a new instance writes 216 zero
		/// bytes.
		/// </summary>
		public CameraRuntime()
		{
			DrawCorners = new float[16];
			DrawTriangulation = new float[4];
			DrawDepth = new float[2];
			DrawFocusMatrix = new float[16];
			DrawNormalMatrix = new float[16];
		}

		public CameraRuntime(BinaryReader reader): base(reader)
		{
		}

		public CameraRuntime(byte[] body): base(body)
		{
		}
	}

	/// <summary>
	/// A 24-byte block. The three shorts occupy offsets 8 to 13, and two zero bytes bring the angle
	/// floats to offset 16.
	/// </summary>
	public sealed class CameraStereoSettings : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public float InterocularDistance { get; set; }
		public float ConvergenceDistance { get; set; }
		public short ConvergenceMode { get; set; }
		public short Pivot { get; set; }
		public short Flag { get; set; }
		public float PoleMergeAngleFrom { get; set; }
		public float PoleMergeAngleTo { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(InterocularDistance);
			writer.Write(ConvergenceDistance);
			writer.Write(ConvergenceMode);
			writer.Write(Pivot);
			writer.Write(Flag);
			writer.Write(new byte[2]);
			writer.Write(PoleMergeAngleFrom);
			writer.Write(PoleMergeAngleTo);
		}

		public override void Read(BinaryReader bs)
		{
			InterocularDistance = bs.ReadSingle();
			ConvergenceDistance = bs.ReadSingle();
			ConvergenceMode = bs.ReadInt16();
			Pivot = bs.ReadInt16();
			Flag = bs.ReadInt16();
			bs.ReadBytes(2);
			PoleMergeAngleFrom = bs.ReadSingle();
			PoleMergeAngleTo = bs.ReadSingle();
		}

		public CameraStereoSettings()
		{
			InterocularDistance = 0.065f;
			ConvergenceDistance = 1.95f;
			ConvergenceMode = 0;
			Pivot = 0;
			Flag = 0;
			PoleMergeAngleFrom = 1.0472f;
			PoleMergeAngleTo = 1.309f;
		}

		public CameraStereoSettings(byte[] body): base(body)
		{
		}

		public CameraStereoSettings(BinaryReader reader): base(reader)
		{
		}
	}
}
