using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Immutable 2×2 matrix of ulong, stored row-major. Arithmetic operators delegate to Function,
    /// and * and / between two matrices work element by element rather than as a matrix product.
    /// </summary>
    public struct Natural2x2 : IComparable<Natural2x2>, IEquatable<Natural2x2>
    {
        private readonly ulong _n11, _n12, _n21, _n22;

        public ulong N11 { get { return _n11; } }
        public ulong N12 { get { return _n12; } }
        public ulong N21 { get { return _n21; } }
        public ulong N22 { get { return _n22; } }

        /// <summary>
        /// Row-major flattening: the index is row * 2 + column. For example, row 1, column 0 gives
        /// index 2, which is N21. Only the flattened index is range-checked.
        /// </summary>
        public ulong this[ulong row, ulong column] { get { return this[row * 2 + column]; } }

        public ulong this[ulong index]
        {
            get
            {
                switch (index)
                {
                    case 0: return N11;
                    case 1: return N12;
                    case 2: return N21;
                    case 3: return N22;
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
        public Integer2x2 Negated { get { return Function.Negation(this); } }
        public Natural2x2 Transposed { get { return Function.Transpose(this); } }
        public bool IsZero { get { return Function.IsZero(this); } }
        public bool IsIdentity { get { return Function.IsIdentity(this); } }
        public bool IsSymmetric { get { return Function.IsSymmetric(this); } }
        public bool IsOrthogonal { get { return Function.IsOrthogonal(this); } }

        public static Natural2x2 Zero { get { return new Natural2x2(0, 0, 0, 0); } }
        public static Natural2x2 Identity { get { return new Natural2x2(1, 0, 0, 1); } }

        public Natural2 GetColumn(ulong index)
        {
            switch (index)
            {
                case 0: return new Natural2(N11, N21);
                case 1: return new Natural2(N12, N22);
                default: throw new ArgumentException();
            }
        }

        public Natural2 GetRow(ulong index)
        {
            switch (index)
            {
                case 0: return new Natural2(N11, N12);
                case 1: return new Natural2(N21, N22);
                default: throw new ArgumentException();
            }
        }

        public ulong[] ToArray()
        {
            return new ulong[] { N11, N12, N21, N22 };
        }

        public bool Equals(Natural2x2 other) { return Function.IsEqual(this, other); }
        public override bool Equals(object other) { return (other is Natural2x2) && Equals((Natural2x2)other); }

        /// <summary>
        /// This is a partial order, not a total one. It returns -1 only when all four entries are
        /// strictly smaller, and 1 only when all four are strictly greater. Any mix gives 0, so 0
        /// does not mean equal. For example, entries (1,5,0,0) against (2,3,1,1) give 0.
        /// </summary>
        public int CompareTo(Natural2x2 other)
        {
            if ((N11.CompareTo(other.N11) == -1) && (N12.CompareTo(other.N12) == -1) && (N21.CompareTo(other.N21) == -1) && (N22.CompareTo(other.N22) == -1))
                return -1;
            if ((N11.CompareTo(other.N11) == 1) && (N12.CompareTo(other.N12) == 1) && (N21.CompareTo(other.N21) == 1) && (N22.CompareTo(other.N22) == 1))
                return 1;
            return 0;
        }

        public int CompareTo(object other)
        {
            if (other is Natural2x2) return CompareTo((Natural2x2)other);
            throw new ArgumentException();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The multiply-by-397-then-xor chain makes the hash depend on entry order, so a
                // matrix and its transpose usually hash differently. unchecked lets the int
                // product wrap silently instead of throwing.
                return ((((1 * 397) ^ N11.GetHashCode()) * 397 ^ N12.GetHashCode()) * 397 ^ N21.GetHashCode()) * 397 ^ N22.GetHashCode();
            }
        }

        /// <summary>
        /// Draws a box with every cell right-aligned to a shared width. The ",length" alignment
        /// pads each number on the left. For example, entries 7 and 1234 give width 4, so each cell
        /// spans four box-drawing dashes and 7 prints as "   7".
        /// </summary>
        public override string ToString()
        {
            // The width is taken from the digit counts of the smallest and largest entries. For
            // ulong, the largest value has at least as many digits as any other entry, so every
            // entry fits.
            int minLength = string.Format("{0}", ComponentMin).Length, maxLength = string.Format("{0}", ComponentMax).Length;
            int length = maxLength > minLength ? maxLength : minLength;
            string space = new string('─', length);
            string format = "," + length;
            return string.Format("┌─" + space + "─" + space + "─┐\n│ {0" + format + "} {1" + format + "} │\n│ {2" + format + "} {3" + format + "} │\n└─" + space + "─" + space + "─┘", N11, N12, N21, N22);
        }

        /// <summary>
        /// Each argument becomes a column, so c1.N2 lands in row 2, column 1 (N21).
        /// </summary>
        public static Natural2x2 FromColumns(Natural2 c1, Natural2 c2)
        {
            return new Natural2x2(c1.N1, c2.N1, c1.N2, c2.N2);
        }

        public static Natural2x2 FromRows(Natural2 r1, Natural2 r2)
        {
            return new Natural2x2(r1.N1, r1.N2, r2.N1, r2.N2);
        }

        public static Natural2x2 FromDiagonal(Natural2 d)
        {
            return new Natural2x2(d.N1, 0, 0, d.N2);
        }

        public static Natural2x2 operator +(Natural2x2 m1, Natural2x2 m2) { return Function.SumStandard(m1, m2); }
        public static Natural2x2 operator +(Natural2x2 m, ulong n) { return Function.SumScalar(m, n); }
        public static Natural2x2 operator +(ulong n, Natural2x2 m) { return Function.SumScalar(n, m); }
        public static Natural2x2 operator -(Natural2x2 m1, Natural2x2 m2) { return Function.DifferenceStandard(m1, m2); }
        public static Natural2x2 operator -(Natural2x2 m, ulong n) { return Function.DifferenceScalar(m, n); }
        public static Natural2x2 operator -(ulong n, Natural2x2 m) { return Function.DifferenceScalar(n, m); }
        public static Natural2x2 operator *(Natural2x2 m1, Natural2x2 m2) { return Function.ProductHadamard(m1, m2); }
        public static Natural2x2 operator *(Natural2x2 m, ulong n) { return Function.ProductScalar(m, n); }
        public static Natural2x2 operator *(ulong n, Natural2x2 m) { return Function.ProductScalar(n, m); }
        public static Natural2x2 operator /(Natural2x2 m1, Natural2x2 m2) { return Function.QuotientHadamard(m1, m2); }
        public static Natural2x2 operator /(Natural2x2 m, ulong n) { return Function.QuotientScalar(m, n); }
        public static Natural2x2 operator /(ulong n, Natural2x2 m) { return Function.QuotientScalar(n, m); }
        public static Natural2x2 operator %(Natural2x2 v1, Natural2x2 v2) { return Function.Modulo(v1, v2); }
        public static Natural2x2 operator <<(Natural2x2 m, int n) { return Function.ShiftLeft(m, n); }
        public static Natural2x2 operator >>(Natural2x2 m, int n) { return Function.ShiftRight(m, n); }
        /// <summary>
        /// These operators inherit the partial order from CompareTo. For example, m1 &lt;= m2 is
        /// true whenever the entries are mixed, even if neither matrix dominates the other.
        /// </summary>
        public static bool operator <(Natural2x2 m1, Natural2x2 m2) { return m1.CompareTo(m2) < 0; }
        public static bool operator >(Natural2x2 m1, Natural2x2 m2) { return m1.CompareTo(m2) > 0; }
        public static bool operator <=(Natural2x2 m1, Natural2x2 m2) { return m1.CompareTo(m2) <= 0; }
        public static bool operator >=(Natural2x2 m1, Natural2x2 m2) { return m1.CompareTo(m2) >= 0; }
        public static bool operator ==(Natural2x2 m1, Natural2x2 m2) { return m1.Equals(m2); }
        public static bool operator !=(Natural2x2 m1, Natural2x2 m2) { return !m1.Equals(m2); }

        /// <summary>
        /// Writes 32 bytes: four ulongs in row-major order. Deserialize must read them back in
        /// exactly this order.
        /// </summary>
        public static void Serialize(Natural2x2 instance, BinaryWriter writer)
        {
            writer.Write(instance.N11);
            writer.Write(instance.N12);
            writer.Write(instance.N21);
            writer.Write(instance.N22);
        }
        public static Natural2x2 Deserialize(BinaryReader reader)
        {
            // Declarators in one statement run left to right, so the reads happen in the same N11,
            // N12, N21, N22 order the values were written.
            ulong i_N11 = reader.ReadUInt64(), i_N12 = reader.ReadUInt64(), i_N21 = reader.ReadUInt64(), i_N22 = reader.ReadUInt64();
            return new Natural2x2(i_N11, i_N12, i_N21, i_N22);
        }

        public Natural2x2(ulong N11, ulong N12, ulong N21, ulong N22)
        {
            _n11 = N11; _n12 = N12;
            _n21 = N21; _n22 = N22;
        }

        /// <summary>
        /// Expects the row-major layout that ToArray produces. Any length other than 4 throws
        /// ArgumentException.
        /// </summary>
        public Natural2x2(ulong[] array)
        {
            if (array.Length != 4) throw new ArgumentException();
            _n11 = array[0]; _n12 = array[1];
            _n21 = array[2]; _n22 = array[3];
        }
    }
}
