/*
 * Defines four fixed-layout data blocks: a custom-data header with a 52-entry type map, a
 * per-layer record with a 64-byte name, a five-mask record and a two-value list header. Each Write
 * mirrors its Read field by field. The array and name fields are written at whatever length they
 * hold, so they must keep the lengths Read expects.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	/// <summary>
	/// A 248-byte header: 8 bytes of Layers, 208 bytes of TypeMap, 4 zero bytes, three ints ending
	/// at offset 232, then Pool and External.
	/// </summary>
	public sealed class CustomData : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public ulong Layers { get; set; }
		public int[] TypeMap { get; set; } //52 ints
		public int LayerCount { get; set; }
		public int LayerArraySize { get; set; }
		public int TotalSize { get; set; }
		public ulong Pool { get; set; }
		public ulong External { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(Layers);
			foreach (int i in TypeMap)
				writer.Write(i);
			// The padding comes after TypeMap, covering offsets 216 to 219 before the three ints.
			// Read skips the same four bytes at the same place.
			writer.Write(new byte[4]);
			writer.Write(LayerCount);
			writer.Write(LayerArraySize);
			writer.Write(TotalSize);
			writer.Write(Pool);
			writer.Write(External);
		}

		public override void Read(BinaryReader bs)
		{
			Layers = bs.ReadUInt64();
			TypeMap = new int[52];
			for (int i = 0; i < 52; ++i)
				TypeMap[i] = bs.ReadInt32();
			bs.ReadBytes(4);
			LayerCount = bs.ReadInt32();
			LayerArraySize = bs.ReadInt32();
			TotalSize = bs.ReadInt32();
			Pool = bs.ReadUInt64();
			External = bs.ReadUInt64();
		}

		/// <summary>
		/// Allocates the 52-entry TypeMap so Write works on a new instance; all other fields start
		/// at zero.
		/// </summary>
		public CustomData()
		{
			TypeMap = new int[52];
		}

		public CustomData(BinaryReader reader): base(reader)
		{
		}

		public CustomData(byte[] body): base(body)
		{
		}
	}

	/// <summary>
	/// A 112-byte layer record: eight ints (32 bytes), the 64-byte Name, then Data and AnonymousId.
	/// </summary>
	public sealed class CustomDataLayer : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 559;
		public int Type { get; set; }
		public int Offset { get; set; }
		public int Flag { get; set; }
		public int Active { get; set; }
		public int ActiveRender { get; set; }
		public int ActiveClone { get; set; }
		public int ActiveMask { get; set; }
		public int UniqueId { get; set; }
		public byte[] Name { get; set; } //64 chars
		public ulong Data { get; set; }
		public ulong AnonymousId { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(Type);
			writer.Write(Offset);
			writer.Write(Flag);
			writer.Write(Active);
			writer.Write(ActiveRender);
			writer.Write(ActiveClone);
			writer.Write(ActiveMask);
			writer.Write(UniqueId);
			// Name is written at its own length, and Read takes exactly 64 bytes, so it must stay
			// 64 bytes long. A null Name makes BinaryWriter throw ArgumentNullException.
			writer.Write(Name);
			writer.Write(Data);
			writer.Write(AnonymousId);
		}

		public override void Read(BinaryReader reader)
		{
			Type = reader.ReadInt32();
			Offset = reader.ReadInt32();
			Flag = reader.ReadInt32();
			Active = reader.ReadInt32();
			ActiveRender = reader.ReadInt32();
			ActiveClone = reader.ReadInt32();
			ActiveMask = reader.ReadInt32();
			UniqueId = reader.ReadInt32();
			// At end of stream ReadBytes returns fewer bytes instead of throwing. A short body can
			// therefore leave Name under 64 bytes, and the following ReadUInt64 calls then throw
			// EndOfStreamException.
			Name = reader.ReadBytes(64);
			Data = reader.ReadUInt64();
			AnonymousId = reader.ReadUInt64();
		}

		public CustomDataLayer()
		{
			Name = new byte[64];
		}

		public CustomDataLayer(BinaryReader reader): base(reader)
		{
		}

		public CustomDataLayer(byte[] body): base(body)
		{
		}
	}

	public sealed class CustomDataMeshMasks : FileBlockType
	{
		public override string Code => "DATA";
		public override uint SdnaIndex => 0;
		public ulong VMask { get; set; }
		public ulong EMask { get; set; }
		public ulong FMask { get; set; }
		public ulong PMask { get; set; }
		public ulong LMask { get; set; }

		public override void Write(BinaryWriter writer)
		{
			writer.Write(VMask);
			writer.Write(EMask);
			writer.Write(FMask);
			writer.Write(PMask);
			writer.Write(LMask);
		}

		public override void Read(BinaryReader reader)
		{
			VMask = reader.ReadUInt64();
			EMask = reader.ReadUInt64();
			FMask = reader.ReadUInt64();
			PMask = reader.ReadUInt64();
			LMask = reader.ReadUInt64();
		}

		public CustomDataMeshMasks()
		{
		}

		public CustomDataMeshMasks(BinaryReader reader): base(reader)
		{
		}

		public CustomDataMeshMasks(byte[] body): base(body)
		{
		}
	}

	/// <summary>
	/// A 16-byte two-value header with the same layout as ListBase.
	/// </summary>
	public sealed class DrawDataList : FileBlockType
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

		public DrawDataList()
		{
		}

		public DrawDataList(BinaryReader bs): base(bs)
		{
		}

		public DrawDataList(byte[] body): base(body)
		{
		}
	}
}
