/*
 * 128-bit identifier held as two ulongs, created from randomness, time, a seed or a text hash,
 * with RFC 4122 version and variant bits. In the 16-byte form, Lower's bytes fill offsets 0 to 7
 * and Upper's fill 8 to 15, each in machine byte order. The byte and string constructors, ToBytes
 * and the creation methods all share that layout, which puts the version nibble in byte 9 and the
 * variant bits in byte 7. The static ClockSequence counter is shared by CreateFromPRNG and
 * CreateFromTime and advances on every call to either.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Ixbera.Base.Quality;

namespace Ixbera.Base
{
    public struct UniqueId : IComparable<UniqueId>, IEquatable<UniqueId>
    {
        /// <summary>
        /// Starts at 0 and wraps after 65535 in the default unchecked context. CreateFromPRNG adds
        /// 2 per call and CreateFromTime adds 1.
        /// </summary>
        private static UInt16 ClockSequence;

        public static UniqueId Nil
        {
            get { return new UniqueId(); }
        }

        public UInt64 Upper { get { return _Upper; } }
        private readonly UInt64 _Upper;

        public UInt64 Lower { get { return _Lower; } }
        private readonly UInt64 _Lower;

        /// <summary>
        /// Reads the top bits of byte 7 of the 16-byte form, which is Lower's most significant byte
        /// on a little-endian machine. CreateFromTime, CreateFromSeed and CreateFromText set it to
        /// 10xxxxxx, so their ids report 1. A byte starting with 111 returns -1.
        /// </summary>
        public Int32 Variant
        {
            get
            {
                byte[] dataL = BitConverter.GetBytes(Lower);

                if ((dataL[7] & 0x80) == 0x00) return 0; // 0xxx
                if ((dataL[7] & 0xC0) == 0x80) return 1; // 10xx
                if ((dataL[7] & 0xE0) == 0xC0) return 2; // 110x
                else return -1;
            }
        }

        /// <summary>
        /// Takes the high nibble of byte 9 of the 16-byte form, where CreateFromTime,
        /// CreateFromSeed and CreateFromText store 1, 4 and 5. Nibbles 0 and 6 to 15 return -1.
        /// CreateFromPRNG does not set this nibble, so its result depends on the random bits.
        /// </summary>
        public Int32 Version
        {
            get
            {
                byte[] dataU = BitConverter.GetBytes(Upper);

                var value = (dataU[1] & 0xF0) >> 4;
                if (1 <= value && value <= 5) return value;

                return -1;
            }
        }

        #region Equality and Ordering
        public bool Equals(UniqueId other)
        {
            if (Upper.Equals(other.Upper))
            {
                return Lower.Equals(other.Lower);
            }

            return false;
        }

        public override bool Equals(Object other)
        {
            return other is UniqueId && Equals((UniqueId)other);
        }

        /// <summary>
        /// Doubling Upper's -1, 0 or 1 lets it outweigh Lower's result. If Upper is smaller but
        /// Lower larger, the sum is 2*(-1)+1 = -1, so Lower decides only when the Uppers are equal.
        /// The sum is then clamped to -1, 0 or 1.
        /// </summary>
        public int CompareTo(UniqueId other)
        {
            var comparison = 2 * Upper.CompareTo(other.Upper) + Lower.CompareTo(other.Lower);
            if (comparison < 0) return -1;
            if (comparison > 0) return 1;
            return 0; // equivalence
        }

        public int CompareTo(Object other)
        {
            if (other is UniqueId)
            {
                return CompareTo((UniqueId)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (1 * 397 ^ Upper.GetHashCode()) * 397 ^ Lower.GetHashCode();
            }
        }

        public override string ToString()
        {
            return ToCanonicalFormat();
        }
        #endregion

        /// <summary>
        /// Inverse of the byte-array constructor: Lower fills bytes 0 to 7 and Upper fills 8 to 15.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] dataU = BitConverter.GetBytes(Upper);
            byte[] dataL = BitConverter.GetBytes(Lower);

            byte[] data = new byte[16];
            dataU.CopyTo(data, 8);
            dataL.CopyTo(data, 0);

            return data;
        }

        #region String Formatting
        public string ToNumericalFormat()
        {
            return ConvertToNumericalFormat(this);
        }

        public string ToCanonicalFormat()
        {
            return ConvertToCanonicalFormat(this);
        }

        public string ToMicrosoftFormat()
        {
            return ConvertToMicrosoftFormat(this);
        }
        #endregion

        #region Creation
        /// <summary>
        /// Seeds two System.Random instances from the clock. The high 32 bits of the tick count XOR
        /// 397 XOR the next counter value seed Upper; the low 32 bits XOR 397 XOR the value after
        /// that seed Lower. The first call in a process mixes in 1 and 2. No version or variant
        /// bits are set, and the same ticks with the same counter reproduce the same id.
        /// </summary>
        public static UniqueId CreateFromPRNG()
        {
            var ticks = DateTime.Now.Ticks;

            int randomSeedUpper = 0;
            int randomSeedLower = 0;

            int checkSeedUpper = 397;
            int checkSeedLower = 397;

            {
                randomSeedUpper = (int)(ticks >> 32);
                randomSeedLower = (int)(ticks &  0xFFFFFFFF);
            }

            {
                ClockSequence++;

                checkSeedUpper ^= randomSeedUpper;
                checkSeedUpper ^= ClockSequence;

                ClockSequence++;

                checkSeedLower ^= randomSeedLower;
                checkSeedLower ^= ClockSequence;
            }

            byte[] partU = new byte[8];
            new Random(checkSeedUpper).NextBytes(partU);
            UInt64 upper = BitConverter.ToUInt64(partU, 0);

            byte[] partL = new byte[8];
            new Random(checkSeedLower).NextBytes(partL);
            UInt64 lower = BitConverter.ToUInt64(partL, 0);

            return new UniqueId(upper, lower);
        }

        public static UniqueId CreateFromTime()
        {
            // clock sequence to avoid duplicates in the same session/millisecond
            ClockSequence++;

            // Bytes 0 to 7 get the tick count, bytes 8 and 9 the clock sequence, and bytes 10 to
            // 15 the node. The masks below then overwrite the top nibble of byte 9 and the top two
            // bits of byte 7.
            byte[] epoch = BitConverter.GetBytes(DateTime.Now.Ticks);

            byte[] clocksequence = BitConverter.GetBytes(ClockSequence);

            // MAC address or random if none are available
            byte[] node = SystemFingerprint.GetMacAddress();
            // Only a six-byte address is used. Null, empty and other lengths fall back to six
            // bytes from an unseeded Random.
            if (node == null || node.Length != 6)
            {
                node = new byte[6];
                new Random().NextBytes(node);
            }

            // full UUID
            byte[] data = new byte[16];
            epoch.CopyTo(data, 0);
            clocksequence.CopyTo(data, 8);
            node.CopyTo(data, 10);

            // Assign version and variant
            data[9] &= 0x0F; // 0000xxxx
            data[9] |= 0x10; // 0001xxxx

            data[7] &= 0x3F; // 10xxxxxx
            data[7] |= 0x80; // 10xxxxxx

            return new UniqueId(data);
        }

        public static UniqueId CreateFromSeed(int seed)
        {
            // full UUID
            byte[] data = new byte[16];
            // The same seed gives the same bytes from System.Random, and so the same id. Version 4
            // and the variant bits are then forced in the same way as in CreateFromTime.
            new Random(seed).NextBytes(data);

            // Assign version and variant
            data[9] &= 0x0F; // 0000xxxx
            data[9] |= 0x40; // 0100xxxx

            data[7] &= 0x3F; // 10xxxxxx
            data[7] |= 0x80; // 10xxxxxx

            return new UniqueId(data);
        }

        public static UniqueId CreateFromText(string text)
        {
            SHA1Managed cryptoHasher = new SHA1Managed();
            // SHA-1 yields 20 bytes, and the byte-array constructor uses only the first 16 once
            // the version-5 and variant bits are set. Equal text, compared as UTF-8 bytes, always
            // maps to the same id, which is what makes SystemFingerprint.GetUniqueId repeatable.
            byte[] hash = cryptoHasher.ComputeHash(Encoding.UTF8.GetBytes(text));

            if (hash.Length < 16) throw new CryptographicException("Unexpected hash size.");

            // Assign version and variant
            hash[9] &= 0x0F; // 0000xxxx
            hash[9] |= 0x50; // 0101xxxx

            hash[7] &= 0x3F; // 10xxxxxx
            hash[7] |= 0x80; // 10xxxxxx

            return new UniqueId(hash);
        }

        public static UniqueId CreateFromString(string value)
        {
            return new UniqueId(value);
        }
        #endregion

        #region Printing
        public static string ConvertToNumericalFormat(UniqueId id)
        {
            StringBuilder builder = new StringBuilder(32);

            builder.Append(id.Upper.ToString("x16"));
            builder.Append(id.Lower.ToString("x16"));

            return builder.ToString();
        }

        public static string ConvertToCanonicalFormat(UniqueId id)
        {
            StringBuilder builder = new StringBuilder(ConvertToNumericalFormat(id));

            // Each insert shifts the later characters, so positions 8, 13, 18 and 23 produce the
            // 8-4-4-4-12 grouping, 36 characters in all.
            builder.Insert(8 , '-');
            builder.Insert(13, '-');
            builder.Insert(18, '-');
            builder.Insert(23, '-');

            return builder.ToString();
        }

        public static string ConvertToMicrosoftFormat(UniqueId id)
        {
            string canonical = ConvertToCanonicalFormat(id);

            return '{' + canonical + '}';
        }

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
        /// text must hold at least 32 characters. Characters 30 and 31 become data[0] and
        /// characters 0 and 1 become data[15], reversing the printed byte order. A string ending in
        /// "02" therefore gives data[0] = 0x02, and on a little-endian machine the constructor
        /// reads bytes 0 to 7 back as Lower.
        /// </summary>
        private static bool TryParseHexCharacters(string text, out byte[] data)
        {
            data = new byte[16];

            for (int a = 0; a < 16; a++)
            {
                char h = text[31 - (2 * a + 1)];
                char l = text[31 - (2 * a + 0)];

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

        private static bool TryParseNumericalFormat(string text, out byte[] data)
        {
            if (text.Length == 32)
            {
                return TryParseHexCharacters(text, out data);
            }
            else
            {
                data = null;
                return false;
            }
        }

        /// <summary>
        /// Hyphens must sit exactly at 8, 13, 18 and 23. All hyphens are then removed, so a stray
        /// hyphen elsewhere leaves fewer than 32 characters and the numerical parse fails.
        /// </summary>
        private static bool TryParseCanonicalFormat(string text, out byte[] data)
        {
            if (text.Length == 36)
            {
                if (text[8] == '-' && text[13] == '-' && text[18] == '-' && text[23] == '-')
                {
                    return TryParseNumericalFormat(text.Replace("-", string.Empty), out data);
                }
            }

            data = null;
            return false;
        }

        private static bool TryParseMicrosoftFormat(string id, out byte[] data)
        {
            // Only the length is checked before trimming. The canonical parser then demands
            // exactly 36 characters with hyphens in place, so the braces must account for the two
            // extra characters.
            if (id.Length == 38)
            {
                return TryParseCanonicalFormat(id.TrimStart('{').TrimEnd('}'), out data);
            }
            else
            {
                data = null;
                return false;
            }
        }
        #endregion

        #region Operators
        public static bool operator <(UniqueId v1, UniqueId v2) { return v1.CompareTo(v2) < 0; }
        public static bool operator >(UniqueId v1, UniqueId v2) { return v1.CompareTo(v2) > 0; }
        public static bool operator <=(UniqueId v1, UniqueId v2) { return v1.CompareTo(v2) <= 0; }
        public static bool operator >=(UniqueId v1, UniqueId v2) { return v1.CompareTo(v2) >= 0; }
        public static bool operator ==(UniqueId v1, UniqueId v2) { return v1.Equals(v2); }
        public static bool operator !=(UniqueId v1, UniqueId v2) { return v1.Equals(v2) == false; }
        #endregion

        #region Serialisation
        /// <summary>
        /// 16 bytes: Upper then Lower, each written as BinaryWriter writes a ulong. This order
        /// differs from ToBytes, which puts Lower first.
        /// </summary>
        public static void Serialize(BinaryWriter writer, UniqueId instance)
        {
            writer.Write(instance.Upper);
            writer.Write(instance.Lower);
        }

        public static void Deserialize(BinaryReader reader, out UniqueId instance)
        {
            ulong upper = reader.ReadUInt64();
            ulong lower = reader.ReadUInt64();

            instance = new UniqueId(upper, lower);
        }
        #endregion

        #region Constructors
        public UniqueId(ulong upper, ulong lower)
        {
            _Upper = upper;
            _Lower = lower;
        }

        public UniqueId(Byte[] data)
        {
            if (data.Length < 16)
            {
                throw new ArgumentException();
            }

            _Upper = BitConverter.ToUInt64(data, 8);
            _Lower = BitConverter.ToUInt64(data, 0);
        }

        /// <summary>
        /// Tries the Microsoft, canonical and numerical forms in turn. Their length checks of 38,
        /// 36 and 32 mean at most one can match. Hex digits may be either case, and anything else
        /// throws ArgumentException.
        /// </summary>
        public UniqueId(String text)
        {
            byte[] data;
            if
            (
                TryParseMicrosoftFormat (text, out data) ||
                TryParseCanonicalFormat (text, out data) ||
                TryParseNumericalFormat (text, out data)
            )
            {
                _Upper = BitConverter.ToUInt64(data, 8);
                _Lower = BitConverter.ToUInt64(data, 0);
            }
            else
            {
                throw new ArgumentException();
            }
        }
        #endregion

        #region Unit tests
        /// <summary>
        /// Round-trips a random id through all three text forms and the string constructor. Calls
        /// to it are dropped unless DEBUG is defined, and it records the outcome in evaluation
        /// instead of throwing.
        /// </summary>
        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestStringConversion(UnitTestEvaluation evaluation)
        {
            UniqueId a = CreateFromPRNG();

            string an = a.ToNumericalFormat();
            string ac = a.ToCanonicalFormat();
            string am = a.ToMicrosoftFormat();

            UniqueId b = new UniqueId(an);
            UniqueId c = new UniqueId(ac);
            UniqueId m = new UniqueId(am);

            if (a == b && a == c && a == m)
            {
                evaluation.Result = UnitTestResult.Passed;
                evaluation.Comment = "All conversions ok.";
            }
            else
            {
                evaluation.Result  = UnitTestResult.Failed;
                evaluation.Comment = "One or more incorrect conversions.";
            }
        }
        #endregion
    }
}
