/*
 * Stores a 2×2 matrix of longs in four fields in row-major order, with flat and row-column
 * indexers, row and column extraction, and factories that build a matrix from rows, columns or a
 * diagonal. Trace, determinant, predicates and every operator are forwarded to static Function
 * helpers; * between two matrices calls ProductHadamard rather than a matrix product, and division
 * yields Real2x2. Comparison is component-wise and is nonzero only when all four entries agree in
 * direction. ToString draws a framed text grid, and Serialize and Deserialize pass the entries
 * through a binary stream in row-major order.
 */
using System;
using System.IO;

using static Ixbera.Base.Math.Function;

namespace Ixbera.Base.Math
{
    public struct Integer2x2 : IComparable<Integer2x2>, IEquatable<Integer2x2>
    {
        /// <summary>
        /// Field names give row then column, so _n21 is row 2, column 1.
        /// </summary>
        private readonly long _n11;
        private readonly long _n12;
        private readonly long _n21;
        private readonly long _n22;

        public long N11 => _n11;
        public long N12 => _n12;
        public long N21 => _n21;
        public long N22 => _n22;

        /// <summary>
        /// Maps (row, column) to the flat row-major index row * 2 + column, e.g. (1, 0) gives 2 and
        /// reads N21. Only the flat index is range-checked, so (0, 2) also gives 2 and reads N21
        /// rather than throwing.
        /// </summary>
        public long this [ulong row, ulong column]
        {
            get
            {
                return this[row * 2 + column]; // Row-major order.
            }
        }

        /// <summary>
        /// Flat indices 0 to 3 follow the order N11, N12, N21, N22, matching ToArray and the array
        /// constructor; 4 and above throw ArgumentException.
        /// </summary>
        public long this [ulong index]
        {
            get
            {
                switch (index)
                {
                case 0: // N11.
                    return N11;
                
                case 1: // N12.
                    return N12;

                case 2: // N21.
                    return N21;

                case 3: // N22.
                    return N22;

                default:
                    throw new ArgumentException();
                }
            }
        }

        public long Trace => Function.Trace(this);
        public long Determinant => Function.Determinant(this);

        public long ComponentMin => Function.ComponentMin(this);
        public long ComponentMax => Function.ComponentMax(this);
        public long ComponentSum => Function.ComponentSum(this);
        public long ComponentProduct => Function.ComponentProduct(this);

        public Integer2x2 Negated => Negation(this);
        public Integer2x2 Transposed => Transpose(this);

        public bool IsZero => Function.IsZero(this);
        public bool IsIdentity => Function.IsIdentity(this);
        public bool IsSymmetric => Function.IsSymmetric(this);
        public bool IsAntiSymmetric => Function.IsAntiSymmetric(this);
        public bool IsOrthogonal => Function.IsOrthogonal(this);

        public static Integer2x2 Zero { get { return new Integer2x2(0, 0, 0, 0); } }
        public static Integer2x2 Identity { get { return new Integer2x2(1, 0, 0, 1); } }

        /// <summary>
        /// Column c is the pair (N1c, N2c); other indices throw ArgumentException. FromColumns is
        /// the inverse.
        /// </summary>
        public Integer2 GetColumn(ulong index)
        {
            switch (index)
            {
            case 0: // C1.
                return new Integer2(N11, N21);

            case 1: // C2.
                return new Integer2(N12, N22);

            default:
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Row r is the pair (Nr1, Nr2), the inverse of FromRows; other indices throw
        /// ArgumentException.
        /// </summary>
        public Integer2 GetRow(ulong index)
        {
            switch (index)
            {
            case 0: // R1.
                return new Integer2(N11, N12);

            case 1: // R2.
                return new Integer2(N21, N22);

            default:
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Emits entries in row-major order, so new Integer2x2(m.ToArray()) rebuilds m.
        /// </summary>
        public long[] ToArray()
        {
            return new[] { N11, N12, N21, N22 };
        }

        public bool Equals(Integer2x2 other)
        {
            return IsEqual(this, other);
        }

        public override bool Equals(object other)
        {
            return other is Integer2x2 && Equals((Integer2x2)other);
        }

        /// <summary>
        /// Returns -1 only if all four entries are strictly smaller and 1 only if all four are
        /// strictly larger; a single equal or opposite entry makes it 0, which the relational
        /// operators then read as both &lt;= and &gt;=.
        /// </summary>
        public int CompareTo(Integer2x2 other)
        {
            if ((N11.CompareTo(other.N11) == -1) && (N12.CompareTo(other.N12) == -1) && (N21.CompareTo(other.N21) == -1) && (N22.CompareTo(other.N22) == -1))
            {
                return -1;
            }
            else
            if ((N11.CompareTo(other.N11) == 1) && (N12.CompareTo(other.N12) == 1) && (N21.CompareTo(other.N21) == 1) && (N22.CompareTo(other.N22) == 1))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public int CompareTo(object other)
        {
            if (other is Integer2x2)
            {
                return CompareTo((Integer2x2)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Uses the same seed-1, multiply-by-397, XOR steps as the vector types, applied to the
        /// entries in row-major order.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1;

            hashCode = (hashCode * 397) ^ N11.GetHashCode();
            hashCode = (hashCode * 397) ^ N12.GetHashCode();
            hashCode = (hashCode * 397) ^ N21.GetHashCode();
            hashCode = (hashCode * 397) ^ N22.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            // The longest decimal text among the entries belongs to either the smallest value,
            // when it is negative, or the largest, so measuring these two gives the column width.
            // For entries 5, -12, 3, 100 both -12 and 100 are three characters, so the width is 3.
            var formatMinLength = string.Format("{0}", ComponentMin).Length;
            var formatMaxLength = string.Format("{0}", ComponentMax).Length;
            var formatLength = formatMaxLength > formatMinLength ? formatMaxLength : formatMinLength;

            var columnWidth = new string('─', formatLength);
            // A format item alignment of ,width right-aligns each number in a field of that many
            // characters.
            var columnFormat = "," + formatLength.ToString();

            // Builds four lines: top border, the two rows and bottom border, each row being the
            // frame edge, the two padded entries separated by one space, and the edge. With width
            // 3 and rows (5, -12) and (3, 100) the first row prints as │   5 -12 │ under a top
            // border of ┌, nine ─ and ┐.
            return string.Format("┌─" + columnWidth + "─" + columnWidth + "─┐\n│ {0" + columnFormat + "} {1" + columnFormat + "} │\n│ {2" + columnFormat + "} {3" + columnFormat + "} │\n└─" + columnWidth + "─" + columnWidth + "─┘", N11, N12, N21, N22);
        }

        /// <summary>
        /// c1 becomes the first column, so c1.N2 lands in N21 and GetColumn(0) returns c1 again.
        /// </summary>
        public static Integer2x2 FromColumns(Integer2 c1, Integer2 c2)
        {
            return new Integer2x2(c1.N1, c2.N1,
                                  c1.N2, c2.N2);
        }

        /// <summary>
        /// r1 becomes the first row as given, matching the row-major constructor.
        /// </summary>
        public static Integer2x2 FromRows(Integer2 r1, Integer2 r2)
        {
            return new Integer2x2(r1.N1, r1.N2,
                                  r2.N1, r2.N2);
        }

        /// <summary>
        /// Places d on the main diagonal and zeros elsewhere, so FromDiagonal(Integer2.One) equals
        /// Identity.
        /// </summary>
        public static Integer2x2 FromDiagonal(Integer2 d)
        {
            return new Integer2x2(d.N1, 0,
                                  0,    d.N2);
        }

        public static Integer2x2 operator +(Integer2x2 m) // Unary plus operator.
        {
            return m;
        }

        public static Integer2x2 operator +(Integer2x2 m1, Integer2x2 m2) // Standard sum.
        {
            return SumStandard(m1, m2);
        }

        public static Integer2x2 operator +(Integer2x2 m, long n) // Scalar sum.
        {
            return SumScalar(m, n);
        }

        public static Integer2x2 operator +(long n, Integer2x2 m) // Scalar sum, swap order.
        {
            return SumScalar(n, m);
        }

        public static Integer2x2 operator -(Integer2x2 m) // Unary minus operator.
        {
            return Negation(m);
        }

        public static Integer2x2 operator -(Integer2x2 m1, Integer2x2 m2) // Standard difference.
        {
            return DifferenceStandard(m1, m2);
        }

        public static Integer2x2 operator -(Integer2x2 m, long n) // Scalar difference.
        {
            return DifferenceScalar(m, n);
        }

        public static Integer2x2 operator -(long n, Integer2x2 m) // Scalar difference, swap order.
        {
            return DifferenceScalar(n, m);
        }

        public static Integer2x2 operator *(Integer2x2 m1, Integer2x2 m2) // Hadamard product.
        {
            return ProductHadamard(m1, m2);
        }

        public static Integer2x2 operator *(Integer2x2 m, long n) // Scalar product.
        {
            return ProductScalar(m, n);
        }

        public static Integer2x2 operator *(long n, Integer2x2 m) // Scalar product, swap order.
        {
            return ProductScalar(n, m);
        }

        public static Real2x2 operator /(Integer2x2 m1, Integer2x2 m2) // Hadamard quotient.
        {
            return QuotientHadamard(m1, m2);
        }

        public static Real2x2 operator /(Integer2x2 m, long n) // Scalar quotient.
        {
            return QuotientScalar(m, n);
        }

        public static Real2x2 operator /(long n, Integer2x2 m) // Scalar quotient, swap order.
        {
            return QuotientScalar(n, m);
        }

        public static Integer2x2 operator <<(Integer2x2 m, int n) // Bit shifting left.
        {
            return ShiftLeft(m, n);
        }

        public static Integer2x2 operator >>(Integer2x2 m, int n) // Bit shifting right.
        {
            return ShiftRight(m, n);
        }

        public static bool operator <(Integer2x2 m1, Integer2x2 m2)
        {
            return m1.CompareTo(m2) < 0;
        }

        public static bool operator >(Integer2x2 m1, Integer2x2 m2)
        {
            return m1.CompareTo(m2) > 0;
        }

        public static bool operator <=(Integer2x2 m1, Integer2x2 m2)
        {
            return m1.CompareTo(m2) <= 0;
        }

        public static bool operator >=(Integer2x2 m1, Integer2x2 m2)
        {
            return m1.CompareTo(m2) >= 0;
        }

        public static bool operator ==(Integer2x2 m1, Integer2x2 m2)
        {
            return m1.Equals(m2);
        }

        public static bool operator !=(Integer2x2 m1, Integer2x2 m2)
        {
            return !m1.Equals(m2);
        }

        /// <summary>
        /// Writes the four entries as Int64 values in row-major order, 32 bytes in all, since
        /// BinaryWriter writes a long as 8 bytes.
        /// </summary>
        public static void Serialize(Integer2x2 instance, BinaryWriter writer)
        {
            writer.Write(instance.N11);
            writer.Write(instance.N12);
            writer.Write(instance.N21);
            writer.Write(instance.N22);
        }

        /// <summary>
        /// Reads the four Int64 values back in the order Serialize wrote them; any other read order
        /// would transpose or scramble the matrix. A stream that ends early makes BinaryReader
        /// throw EndOfStreamException.
        /// </summary>
        public static Integer2x2 Deserialize(BinaryReader reader)
        {
            var N11 = reader.ReadInt64();
            var N12 = reader.ReadInt64();
            var N21 = reader.ReadInt64();
            var N22 = reader.ReadInt64();

            return new Integer2x2(N11, N12,
                                  N21, N22);
        }

        /// <summary>
        /// Arguments are taken row by row, so new Integer2x2(1, 2, 3, 4) has first row (1, 2).
        /// </summary>
        public Integer2x2(long N11, long N12, long N21, long N22)
        {
            _n11 = N11; // Row-major order.
            _n12 = N12;
            _n21 = N21;
            _n22 = N22;
        }

        /// <summary>
        /// The array must hold exactly four entries in row-major order; any other length throws
        /// ArgumentException.
        /// </summary>
        public Integer2x2(long[] array)
        {
            if (array.Length == 4)
            {
                _n11 = array[0]; // Row-major order.
                _n12 = array[1];
                _n21 = array[2];
                _n22 = array[3];
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
