using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Immutable 3×3 matrix of ulong, stored row-major. * and / between two matrices work element
    /// by element.
    /// </summary>
    public struct Natural3x3 : IComparable<Natural3x3>, IEquatable<Natural3x3>
    {
        private readonly ulong _n11, _n12, _n13, _n21, _n22, _n23, _n31, _n32, _n33;

        public ulong N11 { get { return _n11; } }
        public ulong N12 { get { return _n12; } }
        public ulong N13 { get { return _n13; } }
        public ulong N21 { get { return _n21; } }
        public ulong N22 { get { return _n22; } }
        public ulong N23 { get { return _n23; } }
        public ulong N31 { get { return _n31; } }
        public ulong N32 { get { return _n32; } }
        public ulong N33 { get { return _n33; } }

        /// <summary>
        /// Row-major flattening: the index is row * 3 + column. For example, row 2, column 1 gives
        /// index 7, which is N32. Only the flattened index is range-checked.
        /// </summary>
        public ulong this[ulong row, ulong column] { get { return this[row * 3 + column]; } }

        public ulong this[ulong index]
        {
            get
            {
                switch (index)
                {
                    case 0: return N11;
                    case 1: return N12;
                    case 2: return N13;
                    case 3: return N21;
                    case 4: return N22;
                    case 5: return N23;
                    case 6: return N31;
                    case 7: return N32;
                    case 8: return N33;
                    default: throw new ArgumentException();
                }
            }
        }

        public ulong Trace { get { return Function.Trace(this); } }
        public ulong Determinant { get { return Function.Determinant(this); } }
        public ulong ComponentMin { get { return Function.ComponentMin(this); } }
        public ulong ComponentMax { get { return Function.ComponentMax(this); } }
        public ulong ComponentSum { get { return Function.ComponentSum(this); } }
        public ulong ComponentProduct { get { return Function.ComponentProduct(this); } }
        public Integer3x3 Negated { get { return Function.Negation(this); } }
        public Natural3x3 Transposed { get { return Function.Transpose(this); } }
        public bool IsZero { get { return Function.IsZero(this); } }
        public bool IsIdentity { get { return Function.IsIdentity(this); } }
        public bool IsSymmetric { get { return Function.IsSymmetric(this); } }
        public bool IsOrthogonal { get { return Function.IsOrthogonal(this); } }

        public static Natural3x3 Zero { get { return new Natural3x3(0, 0, 0, 0, 0, 0, 0, 0, 0); } }
        public static Natural3x3 Identity { get { return new Natural3x3(1, 0, 0, 0, 1, 0, 0, 0, 1); } }

        public Natural3 GetColumn(ulong index)
        {
            switch (index)
            {
                case 0: return new Natural3(N11, N21, N31);
                case 1: return new Natural3(N12, N22, N32);
                case 2: return new Natural3(N13, N23, N33);
                default: throw new ArgumentException();
            }
        }

        public Natural3 GetRow(ulong index)
        {
            switch (index)
            {
                case 0: return new Natural3(N11, N12, N13);
                case 1: return new Natural3(N21, N22, N23);
                case 2: return new Natural3(N31, N32, N33);
                default: throw new ArgumentException();
            }
        }

        public ulong[] ToArray()
        {
            return new ulong[] { N11, N12, N13, N21, N22, N23, N31, N32, N33 };
        }

        public bool Equals(Natural3x3 other) { return Function.IsEqual(this, other); }
        public override bool Equals(object other) { return (other is Natural3x3) && Equals((Natural3x3)other); }

        /// <summary>
        /// Same partial order as the vector and 2×2 types: it returns -1 or 1 only when all nine
        /// entries are strictly smaller or strictly larger, and otherwise 0. A single entry that
        /// differs in the other direction makes the result 0.
        /// </summary>
        public int CompareTo(Natural3x3 other)
        {
            if ((N11.CompareTo(other.N11) == -1) && (N12.CompareTo(other.N12) == -1) && (N13.CompareTo(other.N13) == -1) &&
                (N21.CompareTo(other.N21) == -1) && (N22.CompareTo(other.N22) == -1) && (N23.CompareTo(other.N23) == -1) &&
                (N31.CompareTo(other.N31) == -1) && (N32.CompareTo(other.N32) == -1) && (N33.CompareTo(other.N33) == -1)) return -1;
            if ((N11.CompareTo(other.N11) == 1) && (N12.CompareTo(other.N12) == 1) && (N13.CompareTo(other.N13) == 1) &&
                (N21.CompareTo(other.N21) == 1) && (N22.CompareTo(other.N22) == 1) && (N23.CompareTo(other.N23) == 1) &&
                (N31.CompareTo(other.N31) == 1) && (N32.CompareTo(other.N32) == 1) && (N33.CompareTo(other.N33) == 1)) return 1;
            return 0;
        }

        public int CompareTo(object other)
        {
            if (other is Natural3x3) return CompareTo((Natural3x3)other);
            throw new ArgumentException();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Nine rounds of multiply-by-397 and xor in row-major order. unchecked lets the
                // int arithmetic wrap instead of throwing on overflow.
                return (((((((((1 * 397) ^ N11.GetHashCode()) * 397 ^ N12.GetHashCode()) * 397 ^ N13.GetHashCode()) * 397 ^ N21.GetHashCode()) * 397 ^ N22.GetHashCode()) * 397 ^ N23.GetHashCode()) * 397 ^ N31.GetHashCode()) * 397 ^ N32.GetHashCode()) * 397 ^ N33.GetHashCode();
            }
        }

        /// <summary>
        /// Same boxed layout as the 2×2 version, with three right-aligned cells per row. All cells
        /// share the digit width of the largest entry; for example, a maximum of 100 gives width 3.
        /// </summary>
        public override string ToString()
        {
            int minLength = string.Format("{0}", ComponentMin).Length, maxLength = string.Format("{0}", ComponentMax).Length;
            int length = maxLength > minLength ? maxLength : minLength;
            string space = new string('─', length);
            string format = "," + length;
            return string.Format("┌─" + space + "─" + space + "─" + space + "─┐\n│ {0" + format + "} {1" + format + "} {2" + format + "} │\n│ {3" + format + "} {4" + format + "} {5" + format + "} │\n│ {6" + format + "} {7" + format + "} {8" + format + "} │\n└─" + space + "─" + space + "─" + space + "─┘", N11, N12, N13, N21, N22, N23, N31, N32, N33);
        }

        /// <summary>
        /// Each argument becomes a column, so the constructor receives c1.N1, c2.N1, c3.N1 as the
        /// first row.
        /// </summary>
        public static Natural3x3 FromColumns(Natural3 c1, Natural3 c2, Natural3 c3)
        {
            return new Natural3x3(c1.N1, c2.N1, c3.N1, c1.N2, c2.N2, c3.N2, c1.N3, c2.N3, c3.N3);
        }

        public static Natural3x3 FromRows(Natural3 r1, Natural3 r2, Natural3 r3)
        {
            return new Natural3x3(r1.N1, r1.N2, r1.N3, r2.N1, r2.N2, r2.N3, r3.N1, r3.N2, r3.N3);
        }

        /// <summary>
        /// Places d on the main diagonal and fills every other entry with 0. Passing One therefore
        /// gives Identity.
        /// </summary>
        public static Natural3x3 FromDiagonal(Natural3 d)
        {
            return new Natural3x3(d.N1, 0, 0, 0, d.N2, 0, 0, 0, d.N3);
        }

        public static Natural3x3 operator +(Natural3x3 m1, Natural3x3 m2) { return Function.SumStandard(m1, m2); }
        public static Natural3x3 operator +(Natural3x3 m, ulong n) { return Function.SumScalar(m, n); }
        public static Natural3x3 operator +(ulong n, Natural3x3 m) { return Function.SumScalar(n, m); }
        public static Natural3x3 operator -(Natural3x3 m1, Natural3x3 m2) { return Function.DifferenceStandard(m1, m2); }
        public static Natural3x3 operator -(Natural3x3 m, ulong n) { return Function.DifferenceScalar(m, n); }
        public static Natural3x3 operator -(ulong n, Natural3x3 m) { return Function.DifferenceScalar(n, m); }
        public static Natural3x3 operator *(Natural3x3 m1, Natural3x3 m2) { return Function.ProductHadamard(m1, m2); }
        public static Natural3x3 operator *(Natural3x3 m, ulong n) { return Function.ProductScalar(m, n); }
        public static Natural3x3 operator *(ulong n, Natural3x3 m) { return Function.ProductScalar(n, m); }
        public static Natural3x3 operator /(Natural3x3 m1, Natural3x3 m2) { return Function.QuotientHadamard(m1, m2); }
        public static Natural3x3 operator /(Natural3x3 m, ulong n) { return Function.QuotientScalar(m, n); }
        public static Natural3x3 operator /(ulong n, Natural3x3 m) { return Function.QuotientScalar(n, m); }
        public static Natural3x3 operator %(Natural3x3 v1, Natural3x3 v2) { return Function.Modulo(v1, v2); }
        public static Natural3x3 operator <<(Natural3x3 m, int n) { return Function.ShiftLeft(m, n); }
        public static Natural3x3 operator >>(Natural3x3 m, int n) { return Function.ShiftRight(m, n); }
        /// <summary>
        /// These operators use CompareTo, so mixed matrices satisfy both &lt;= and &gt;=.
        /// </summary>
        public static bool operator <=(Natural3x3 m1, Natural3x3 m2) { return m1.CompareTo(m2) <= 0; }
        public static bool operator >=(Natural3x3 m1, Natural3x3 m2) { return m1.CompareTo(m2) >= 0; }
        public static bool operator ==(Natural3x3 m1, Natural3x3 m2) { return m1.Equals(m2); }
        public static bool operator !=(Natural3x3 m1, Natural3x3 m2) { return !m1.Equals(m2); }

        /// <summary>
        /// Writes 72 bytes: nine ulongs in row-major order. Deserialize must read them in the same
        /// sequence.
        /// </summary>
        public static void Serialize(Natural3x3 instance, BinaryWriter writer)
        {
            writer.Write(instance.N11);
            writer.Write(instance.N12);
            writer.Write(instance.N13);
            writer.Write(instance.N21);
            writer.Write(instance.N22);
            writer.Write(instance.N23);
            writer.Write(instance.N31);
            writer.Write(instance.N32);
            writer.Write(instance.N33);
        }
        public static Natural3x3 Deserialize(BinaryReader reader)
        {
            // Reads happen left to right within each declaration and row by row across the three
            // statements, which matches the order Serialize writes.
            ulong i_N11 = reader.ReadUInt64(), i_N12 = reader.ReadUInt64(), i_N13 = reader.ReadUInt64();
            ulong i_N21 = reader.ReadUInt64(), i_N22 = reader.ReadUInt64(), i_N23 = reader.ReadUInt64();
            ulong i_N31 = reader.ReadUInt64(), i_N32 = reader.ReadUInt64(), i_N33 = reader.ReadUInt64();
            return new Natural3x3(i_N11, i_N12, i_N13, i_N21, i_N22, i_N23, i_N31, i_N32, i_N33);
        }

        public Natural3x3(ulong N11, ulong N12, ulong N13, ulong N21, ulong N22, ulong N23, ulong N31, ulong N32, ulong N33)
        {
            _n11 = N11; _n12 = N12; _n13 = N13;
            _n21 = N21; _n22 = N22; _n23 = N23;
            _n31 = N31; _n32 = N32; _n33 = N33;
        }

        /// <summary>
        /// Expects the row-major order produced by ToArray. Any length other than 9 throws
        /// ArgumentException.
        /// </summary>
        public Natural3x3(ulong[] array)
        {
            if (array.Length != 9) throw new ArgumentException();
            _n11 = array[0]; _n12 = array[1]; _n13 = array[2];
            _n21 = array[3]; _n22 = array[4]; _n23 = array[5];
            _n31 = array[6]; _n32 = array[7]; _n33 = array[8];
        }
    }
}
