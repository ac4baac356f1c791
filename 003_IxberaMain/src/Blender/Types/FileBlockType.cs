/*
 * Serves as the base for fixed-layout records: subclasses pair Read with Write, and the reader and
 * byte-array constructors fill an instance by calling Read immediately.
 */
using System.IO;

namespace Ixbera.Main.Blender.Types
{
	public abstract class FileBlockType
	{
		public abstract string Code { get; }
		public abstract uint SdnaIndex { get; }

		public abstract void Write(BinaryWriter writer);
		public abstract void Read(BinaryReader reader);

		public FileBlockType() { }

		public FileBlockType(BinaryReader reader)
		{
			Read(reader);
		}

		public FileBlockType(byte[] body): this(new BinaryReader(new MemoryStream(body)))
		{
		}
	}
}
