using System;
using System.IO;
using System.Text;

namespace Ixbera.Main.Blender
{
    /// <summary>
    /// Reads a scene file with 64-bit pointers in little-endian byte order, the only layout the
    /// writer produces.
    /// </summary>
    public sealed class FileReader : BinaryReader
    {
        /// <summary>
        /// Reads the 12-byte file header and returns the three-digit version, e.g. "300".
        /// </summary>
        public string ReadHeader()
        {
            var header = Encoding.ASCII.GetString(ReadBytes(12));

            if (!header.StartsWith("BLENDER-v"))
            {
                throw new InvalidDataException(string.Format("Unsupported file header '{0}'.", header));
            }

            return header.Substring(9);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FileReader(Stream input) : base(input)
        {
        }
    }
}
