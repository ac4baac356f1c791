using System.IO;
using System.IO.Compression;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Raw deflate compression of archive payloads.
    /// </summary>
    internal static class Deflate
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // leaveOpen keeps output usable after the deflate stream is disposed. Disposing is
                // what flushes the last block before ToArray.
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Expects raw deflate data without a zlib or gzip header, as Compress writes.
        /// </summary>
        public static byte[] Decompress(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                deflate.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
