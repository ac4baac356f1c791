using System;
using System.Text;

using Ixbera.Base.Math;
using Ixbera.Main.Blender.Types;

using MathFunction = Ixbera.Base.Math.Function;

namespace Ixbera.Main.Blender.Utility
{
    /// <summary>
    /// Conversion helpers shared by the file-writing code; NormalEncoder imports them statically.
    /// </summary>
    public static class Function
    {
        #region Public methods

        /// <summary>
        /// Convert the value to its equivalent ASCII characters.
        /// </summary>
        /// <param name="text">String to convert.</param>
        /// <param name="outputArray">Convert destination byte array.</param>
        public static void StringToBytes(string text, byte[] outputArray)
        {
            // Get corresponding array of ASCII code from string.
            var array = Encoding.ASCII.GetBytes(text);

            // Output array must be large enough to hold all bytes.
            if (outputArray.Length < array.Length)
            {
                // The check compares byte counts, so a too-long text throws before any byte of the
                // output is touched.
                throw new ArgumentException("Output array too short.");
            }

            // Copy bytes.
            for (int i = 0; i < array.Length; i++)
            {
                // Bytes past the text length keep their previous values and no terminating zero is
                // appended; Encoding.ASCII writes '?' for characters outside ASCII.
                outputArray[i] = array[i];
            }
        }

        /// <summary>
        /// Convert a unit float (in range: [-1; 1]) to a signed short (in range: [-32767; 32767]).
        /// </summary>
        /// <param name="val">Value to be converted.</param>
        /// <returns>Converted value.</returns>
        public static short UnitFloatToShort(float val)
        {
            // Rounds half up within [-1; 1]: 1 gives floor(32767.5) = 32767, 0.5 gives
            // floor(16384.0) = 16384, and -1 gives floor(-32766.5) = -32767.
            return (short)MathFunction.Floor(val * 32767.0f + 0.5f);
        }

        /// <summary>
        /// Extension method for <see cref="FileData"/> Find maximum address.
        /// </summary>
        public static ulong GetMaxAddress(this FileData data)
        {
            // With no file blocks the result stays 0.
            ulong maxAddress = 0;

            foreach (var b in data.FileBlocks)
            {
                // Only the first 8 bytes of MemAddr are read, in machine byte order, so each
                // MemAddr must hold at least 8 bytes.
                maxAddress = Math.Max(BitConverter.ToUInt64(b.MemAddr, 0), maxAddress);
            }
            return maxAddress;
        }

        /// <summary>
        /// Extension method for <see cref="FileData.FileBlock"/>
        /// Replace the address stored in block's body, at a specific offset.
        /// </summary>
        /// <param name="block">File block to edit.</param>
        /// <param name="offset">Body array index to be overwritten by new address.</param>
        /// <param name="newAddress">New address.</param>
        public static void ReplaceAddress(this FileData.FileBlock block, int offset, byte[] newAddress)
        {
            if (offset < 0)
            {
                // Offset start index cannot be negative.
                throw new ArgumentException(string.Format("Invalid {0} of '{1}'.", nameof(offset), offset));
            }
            if (newAddress == null)
            {
                // Param is null.
                throw new ArgumentException("newAddress is null.");
            }
            if (newAddress.Length != 8)
            {
                // New address are always 64 bit (8 bytes).
                throw new ArgumentException("newAddress must be 64 bits.");
            }
            // Body must be non-null here, because GetType is called on it.
            if (block.Body.GetType() != typeof(byte[]))
            {
                // Function only accept byte[] body type fileblock.
                throw new ArgumentException("block.Body is not a byte[].");
            }

            var newBody = block.Body as byte[];

            // The body is edited in place, must hold at least offset + 8 bytes, and gets the new
            // address bytes in their given order.
            newBody[offset + 0] = newAddress[0];
            newBody[offset + 1] = newAddress[1];
            newBody[offset + 2] = newAddress[2];
            newBody[offset + 3] = newAddress[3];
            newBody[offset + 4] = newAddress[4];
            newBody[offset + 5] = newAddress[5];
            newBody[offset + 6] = newAddress[6];
            newBody[offset + 7] = newAddress[7];
        }

        #endregion
    }
}
