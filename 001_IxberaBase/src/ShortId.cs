/*
 * Two-byte identifier stored as a ushort, with random creation, four-digit hex text, ordering and
 * binary encoding. The string constructor parses exactly the text ToString produces, so an id
 * survives a round trip through its hex form. ToBytes and the byte-array constructor round-trip
 * the same way, because both use BitConverter in machine byte order. Nil and default(ShortId) are
 * both the value 0.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Ixbera.Base.Quality;

namespace Ixbera.Base
{
    public struct ShortId : IComparable<ShortId>, IEquatable<ShortId>
    {
        public static ShortId Nil
        {
            get { return new ShortId(); }
        }

        public ushort Value { get; }

        #region Equality and Ordering
        public bool Equals(ShortId other)
        {
            return Value.Equals(other.Value);
        }

        public override bool Equals(Object other)
        {
            return other is ShortId && Equals((ShortId)other);
        }

        /// <summary>
        /// Clamps the ushort comparison to -1, 0 or 1.
        /// </summary>
        public int CompareTo(ShortId other)
        {
            var comparison = Value.CompareTo(other.Value);
            if (comparison < 0) return -1;
            if (comparison > 0) return 1;
            return 0; // equivalence
        }

        public int CompareTo(Object other)
        {
            if (other is ShortId)
            {
                return CompareTo((ShortId)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override int GetHashCode()
        {
            // The ushort value itself is the hash, so distinct ids never share a hash code.
            return Value;
        }

        public override string ToString()
        {
            // Always four lowercase hex digits with leading zeros; for example, 0x00af prints as
            // 00af.
            return Value.ToString("x4");
        }

        public byte[] ToBytes()
        {
            return BitConverter.GetBytes(Value);
        }
        #endregion

        #region Creation
        /// <summary>
        /// Draws two bytes from RNGCryptoServiceProvider and passes them to the byte-array
        /// constructor. Any of the 65536 values can come out, including Nil.
        /// </summary>
        public static ShortId CreateFromPNRG()
        {
            byte[] data = new byte[2];
            using (RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider())
            {
                generator.GetBytes(data);
            }

            return new ShortId(data);
        }
        #endregion

        #region Printing
        /// <summary>
        /// Accepts 0-9, A-F and a-f. Any other character returns false with b set to 0.
        /// </summary>
        private static bool TryConvertHexCharacter(char c, out byte b)
        {
            if ('0' <= c && c <= '9')
            {
                b = (byte)(c - '0');
                return true;
            }

            if ('A' <= c && c <= 'F')
            {
                b = (byte)(c - 'A' + 10);
                return true;
            }

            if ('a' <= c && c <= 'f')
            {
                b = (byte)(c - 'a' + 10);
                return true;
            }

            b = 0;
            return false;
        }

        /// <summary>
        /// text must hold at least four characters, and only the first four are read. Byte 0 comes
        /// from the last two digits and byte 1 from the first two, so "1a2b" gives data {0x2b,
        /// 0x1a}, which BitConverter reads back as 0x1a2b on a little-endian machine. A bad digit
        /// anywhere returns false with data set to null.
        /// </summary>
        private static bool TryParseHexCharacters(string text, out byte[] data)
        {
            data = new byte[2];

            for (int a = 0; a < data.Length; a++)
            {
                char h = text[(3 - (2 * a + 1))];
                char l = text[(3 -  2 * a     )];

                byte bh, bl;
                if (TryConvertHexCharacter(h, out bh) && TryConvertHexCharacter(l, out bl))
                {
                    data[a] = (byte)((bh << 4) | bl);
                }
                else
                {
                    data = null;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only four-character strings are parsed, so a 0x prefix or surrounding spaces make
        /// parsing fail.
        /// </summary>
        private static bool TryParse(string text, out byte[] data)
        {
            if (text.Length == 4)
            {
                return TryParseHexCharacters(text, out data);
            }
            else
            {
                data = null;
                return false;
            }
        }
        #endregion

        #region Operators
        public static bool operator <(ShortId v1, ShortId v2) { return v1.CompareTo(v2) < 0; }
        public static bool operator >(ShortId v1, ShortId v2) { return v1.CompareTo(v2) > 0; }
        public static bool operator <=(ShortId v1, ShortId v2) { return v1.CompareTo(v2) <= 0; }
        public static bool operator >=(ShortId v1, ShortId v2) { return v1.CompareTo(v2) >= 0; }
        public static bool operator ==(ShortId v1, ShortId v2) { return v1.Equals(v2); }
        public static bool operator !=(ShortId v1, ShortId v2) { return v1.Equals(v2) == false; }
        #endregion

        #region Serialisation
        public static void Serialize(BinaryWriter writer, ShortId instance)
        {
            writer.Write(instance.Value);
        }

        public static void Unserialize(BinaryReader reader, out ShortId instance)
        {
            ushort value = reader.ReadUInt16();
            instance = new ShortId(value);
        }
        #endregion

        #region Constructors
        public ShortId(ushort value)
        {
            Value = value;
        }

        /// <summary>
        /// Needs exactly two bytes, read in machine byte order. Any other length throws
        /// ArgumentException.
        /// </summary>
        public ShortId(Byte[] bytes)
        {
            if (bytes.Length != 2)
            {
                throw new ArgumentException();
            }

            Value = BitConverter.ToUInt16(bytes, 0);
        }

        /// <summary>
        /// Throws ArgumentException unless text is exactly four hex digits, in either letter case.
        /// </summary>
        public ShortId(String text)
        {
            byte[] data;
            if (TryParse(text, out data))
            {
                Value = BitConverter.ToUInt16(data, 0);
            }
            else
            {
                throw new ArgumentException();
            }
        }
        #endregion
    }
}
