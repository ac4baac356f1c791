/*
 * Point in time stored as raw DateTime ticks in a ulong, with ordering, text forms, binary
 * encoding and creation from calendar parts. The tick count carries no DateTimeKind: Now records
 * local time, and ToDateTime returns an unspecified-kind DateTime. None and default(Timestamp) are
 * both tick 0, which ToDateTime shows as 0001-01-01 00:00.
 */
using System;
using System.IO;

namespace Ixbera.Base
{
    public struct Timestamp : IComparable<Timestamp>, IEquatable<Timestamp>
    {
        public ulong Ticks { get; }

        #region Construction
        public static Timestamp None
        {
            get
            {
                return new Timestamp(0);
            }
        }

        public static Timestamp Now
        {
            get
            {
                return new Timestamp(DateTime.Now);
            }
        }
        #endregion

        #region Equality and Ordering
        public bool Equals(Timestamp other)
        {
            return Ticks.Equals(other.Ticks);
        }

        public override bool Equals(Object other)
        {
            return other is Timestamp && Equals((Timestamp)other);
        }

        public int CompareTo(Timestamp other)
        {
            return Ticks.CompareTo(other.Ticks);
        }

        public int CompareTo(Object other)
        {
            if (other is Timestamp)
            {
                return CompareTo((Timestamp)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override int GetHashCode()
        {
            // Keeps only the low 32 bits of the tick count in the default unchecked context. Equal
            // timestamps still hash alike.
            return (int)Ticks;
        }

        public override string ToString()
        {
            return ToShortStringFormat();
        }
        #endregion

        public byte[] ToBytes()
        {
            return BitConverter.GetBytes(Ticks);
        }

        #region String Formatting
        /// <summary>
        /// All three formats go through ToDateTime and use the current culture for month and day
        /// names. ToString uses this short, minute-precision form, so two different timestamps can
        /// print identically.
        /// </summary>
        public string ToShortStringFormat()
        {
            return ToDateTime().ToString("yyyy-MM-dd, HH:mm");
        }

        public string ToMediumStringFormat()
        {
            return ToDateTime().ToString("yyyy MMM dd, HH:mm:ss");
        }

        public string ToLongStringFormat()
        {
            return ToDateTime().ToString("dddd, dd MMMM yyyy, HH:mm:ss");
        }

        /// <summary>
        /// Ticks outside DateTime's range make this throw ArgumentOutOfRangeException, and every
        /// formatting method inherits that behaviour.
        /// </summary>
        public DateTime ToDateTime()
        {
            return new DateTime((long)Ticks);
        }
        #endregion

        #region Creation
        /// <summary>
        /// The parts are cast to int and checked by DateTime, which throws for impossible dates
        /// such as month 13 or February 30. The result is midnight of that day.
        /// </summary>
        public static Timestamp CreateFromDate(ulong year, ulong month, ulong day)
        {
            DateTime dt = new DateTime((int)year, (int)month, (int)day, 0, 0, 0);

            return new Timestamp((ulong)dt.Ticks);
        }

        public static Timestamp CreateFromStructure(ulong year, ulong month, ulong day, ulong hour, ulong minute, ulong second)
        {
            DateTime dt = new DateTime((int)year, (int)month, (int)day, (int)hour, (int)minute, (int)second);

            return new Timestamp((ulong)dt.Ticks);
        }
        #endregion

        #region Operators
        public static bool operator <(Timestamp v1, Timestamp v2) { return v1.CompareTo(v2) < 0; }
        public static bool operator >(Timestamp v1, Timestamp v2) { return v1.CompareTo(v2) > 0; }
        public static bool operator <=(Timestamp v1, Timestamp v2) { return v1.CompareTo(v2) <= 0; }
        public static bool operator >=(Timestamp v1, Timestamp v2) { return v1.CompareTo(v2) >= 0; }
        public static bool operator ==(Timestamp v1, Timestamp v2) { return v1.Equals(v2); }
        public static bool operator !=(Timestamp v1, Timestamp v2) { return v1.Equals(v2) == false; }
        #endregion

        #region Serialisation
        /// <summary>
        /// Eight bytes, the tick count as BinaryWriter writes a ulong. Deserialize reads the same
        /// layout.
        /// </summary>
        public static void Serialize(BinaryWriter writer, Timestamp instance)
        {
            writer.Write(instance.Ticks);
        }

        public static void Deserialize(BinaryReader reader, out Timestamp instance)
        {
            ulong ticks = reader.ReadUInt64();
            instance = new Timestamp(ticks);
        }
        #endregion

        #region Constructors
        public Timestamp(ulong ticks)
        {
            Ticks = ticks;
        }

        /// <summary>
        /// Reads the first eight bytes in machine byte order, the layout ToBytes produces. Longer
        /// arrays are accepted and the rest ignored; shorter ones throw ArgumentException.
        /// </summary>
        public Timestamp(Byte[] data)
        {
            if (data.Length < 8)
            {
                throw new ArgumentException();
            }

            Ticks = BitConverter.ToUInt64(data, 0);
        }

        public Timestamp(DateTime dateTime) : this((ulong)dateTime.Ticks)
        {
        }
        #endregion
    }
}
