using System;
using System.IO;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// ℤ3x3
    /// </summary>
    public struct Integer3x3 : IComparable<Integer3x3>, IEquatable<Integer3x3>
    {
        #region PROPERTIES - PRIVATE, READONLY

        /// <summary>
        /// Element (1, 1)
        /// </summary>
        private readonly long _n11;

        /// <summary>
        /// Element (1, 2)
        /// </summary>
        private readonly long _n12;

        /// <summary>
        /// Element (1, 3)
        /// </summary>
        private readonly long _n13;

        /// <summary>
        /// Element (2, 1)
        /// </summary>
        private readonly long _n21;

        /// <summary>
        /// Element (2, 2)
        /// </summary>
        private readonly long _n22;

        /// <summary>
        /// Element (2, 3)
        /// </summary>
        private readonly long _n23;

        /// <summary>
        /// Element (3, 1)
        /// </summary>
        private readonly long _n31;

        /// <summary>
        /// Element (3, 2)
        /// </summary>
        private readonly long _n32;

        /// <summary>
        /// Element (3, 3)
        /// </summary>
        private readonly long _n33;

        #endregion

        #region PROPERTIES - PUBLIC

        public long N11 { get { return _n11; } }

        public long N12 { get { return _n12; } }

        public long N13 { get { return _n13; } }

        public long N21 { get { return _n21; } }

        public long N22 { get { return _n22; } }

        public long N23 { get { return _n23; } }

        public long N31 { get { return _n31; } }

        public long N32 { get { return _n32; } }

        public long N33 { get { return _n33; } }

        public long this[ulong row, ulong column] { get { return this[row * 3 + column]; } }

        public long this[ulong index] { get { switch (index) { case 0: return N11; case 1: return N12; case 2: return N13; case 3: return N21; case 4: return N22; case 5: return N23; case 6: return N31; case 7: return N32; case 8: return N33; default: throw new ArgumentException(); } } }

        #endregion

        #region PROPERTIES - PUBLIC, STATIC

        public static Integer3x3 Zero { get { return new Integer3x3(0, 0, 0, 0, 0, 0, 0, 0, 0); } }

        public static Integer3x3 Identity { get { return new Integer3x3(1, 0, 0, 0, 1, 0, 0, 0, 1); } }

        #endregion

        #region PROPERTIES - PUBLIC, DYNAMIC

        public long Trace { get { return Function.Trace(this); } }

        public long Determinant { get { return Function.Determinant(this); } }

        public long ComponentMin { get { return Function.ComponentMin(this); } }

        public long ComponentMax { get { return Function.ComponentMax(this); } }

        public long ComponentSum { get { return Function.ComponentSum(this); } }

        public long ComponentProduct { get { return Function.ComponentProduct(this); } }

        public Integer3x3 Negated { get { return Function.Negation(this); } }

        public Integer3x3 Transposed { get { return Function.Transpose(this); } }

        public bool IsZero { get { return Function.IsZero(this); } }

        public bool IsIdentity { get { return Function.IsIdentity(this); } }

        public bool IsSymmetric { get { return Function.IsSymmetric(this); } }

        public bool IsAntiSymmetric { get { return Function.IsAntiSymmetric(this); } }

        public bool IsOrthogonal { get { return Function.IsOrthogonal(this); } }

        #endregion

        #region FUNCTIONS

        public Integer3 GetColumn(ulong index) { switch (index) { case 0: return new Integer3(N11, N21, N31); case 1: return new Integer3(N12, N22, N32); case 2: return new Integer3(N13, N23, N33); default: throw new ArgumentException(); } }

        public Integer3 GetRow(ulong index) { switch (index) { case 0: return new Integer3(N11, N12, N13); case 1: return new Integer3(N21, N22, N23); case 2: return new Integer3(N31, N32, N33); default: throw new ArgumentException(); } }

        public long[] ToArray() { return new long[] { N11, N12, N13, N21, N22, N23, N31, N32, N33 }; }

        #endregion

        #region EQUALITY

        /// <summary>
        /// Determines whether this 3x3 integer matrix is equal to some other.
        /// </summary>
        /// <param name="other">Some other 3x3 integer matrix.</param>
        /// <returns><c>true</c> if this 3x3 integer matrix is equal to the other; otherwise, <c>false</c>.</returns>
        public bool Equals(Integer3x3 other) { return Function.IsEqual(this, other); }

        /// <summary>
        /// Determines whether this 3x3 integer matrix is equal to <c>null</c>, some other 3x3 integer matrix
        /// or any other object.
        /// </summary>
        /// <param name="other"><c>null</c>, a 3x3 integer matrix or some other object to check against.</param>
        /// <returns><c>true</c> if this 3x3 integer matrix is equal to this special case;
        /// otherwise, <c>false</c>.</returns>
        public override bool Equals(object other) { return (other is Integer3x3) && Equals((Integer3x3)other); }

        #endregion

        #region HASHING

        /// <summary>
        /// Obtains the hash code for this 3x3 integer matrix.
        /// </summary>
        /// <returns>The hash code for this 3x3 integer matrix.</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 1;
                hash = (hash * 397) ^ N11.GetHashCode();
                hash = (hash * 397) ^ N12.GetHashCode();
                hash = (hash * 397) ^ N13.GetHashCode();
                hash = (hash * 397) ^ N21.GetHashCode();
                hash = (hash * 397) ^ N22.GetHashCode();
                hash = (hash * 397) ^ N23.GetHashCode();
                hash = (hash * 397) ^ N31.GetHashCode();
                hash = (hash * 397) ^ N32.GetHashCode();
                hash = (hash * 397) ^ N33.GetHashCode();
                return hash;
            }
        }

        #endregion

        #region COMPARISON

        public int CompareTo(Integer3x3 other)
        {
            if (N11 < other.N11 &&
                N12 < other.N12 &&
                N13 < other.N13 &&
                N21 < other.N21 &&
                N22 < other.N22 &&
                N23 < other.N23 &&
                N31 < other.N31 &&
                N32 < other.N32 &&
                N33 < other.N33)
                return -1;

            if (N11 > other.N11 &&
                N12 > other.N12 &&
                N13 > other.N13 &&
                N21 > other.N21 &&
                N22 > other.N22 &&
                N23 > other.N23 &&
                N31 > other.N31 &&
                N32 > other.N32 &&
                N33 > other.N33)
                return 1;

            return 0;
        }

        public int CompareTo(object other) { if (other is Integer3x3) return CompareTo((Integer3x3)other); else throw new ArgumentException(); }

        #endregion

        #region STRING CONVERSION

        /// <summary>
        /// Obtains the string representation of this 3x3 integer matrix.
        /// </summary>
        /// <returns>The string representation of this 3x3 integer matrix.</returns>
        public override string ToString()
        {
            int wMin = string.Format("{0}", ComponentMin).Length,
                wMax = string.Format("{0}", ComponentMax).Length,
                wMinMax = wMax > wMin ? wMax : wMin;
            string r = new string('─', wMinMax);
            string f = "," + wMinMax;
            return string.Format(
                $"┌─{r}─{r}─{r}─┐\n" +
                $"│ {{0{f}}} {{1{f}}} {{2{f}}} │\n" +
                $"│ {{3{f}}} {{4{f}}} {{5{f}}} │\n" +
                $"│ {{6{f}}} {{7{f}}} {{8{f}}} │\n" +
                $"└─{r}─{r}─{r}─┘",
                N11, N12, N13,
                N21, N22, N23,
                N31, N32, N33
            );
        }

        #endregion

        #region CONSTRUCTORS

        public Integer3x3(long N11, long N12, long N13, long N21, long N22, long N23, long N31, long N32, long N33)
        {
            _n11 = N11; _n12 = N12; _n13 = N13; _n21 = N21; _n22 = N22; _n23 = N23; _n31 = N31; _n32 = N32; _n33 = N33;
        }

        public Integer3x3(long[] array)
        {
            if (array.Length == 9)
            {
                _n11 = array[0]; _n12 = array[1]; _n13 = array[2]; _n21 = array[3]; _n22 = array[4]; _n23 = array[5]; _n31 = array[6]; _n32 = array[7]; _n33 = array[8];
            }
            else
                throw new ArgumentException();
        }

        #endregion

        public static Integer3x3 FromColumns(Integer3 c1, Integer3 c2, Integer3 c3) { return new Integer3x3(c1.N1, c2.N1, c3.N1,
                                                                                                        c1.N2, c2.N2, c3.N2,
                                                                                                        c1.N3, c2.N3, c3.N3); }

        public static Integer3x3 FromRows(Integer3 r1, Integer3 r2, Integer3 r3) { return new Integer3x3(r1.N1, r1.N2, r1.N3,
                                                                                                      r2.N1, r2.N2, r2.N3,
                                                                                                      r3.N1, r3.N2, r3.N3); }

        public static Integer3x3 FromDiagonal(Integer3 d) { return new Integer3x3(d.N1, 0, 0,
                                                                                0, d.N2, 0,
                                                                                0, 0, d.N3); }

        #region OPERATORS - UNARY PLUS
        /// <summary>
        /// Explicit identity for a 3x3 integer matrix.
        /// </summary>
        /// <param name="m">Some 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is equal to <c>m</c> (unchanged).</returns>
        public static Integer3x3 operator +(Integer3x3 m) => m;
        #endregion

        #region OPERATORS - ADDITION
        /// <summary>
        /// Sum of two 3x3 integer matrices.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix.</param>
        /// <param name="m2">Second 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is the result of the sum.</returns>
        public static Integer3x3 operator +(Integer3x3 m1, Integer3x3 m2) => Function.SumStandard(m1, m2);

        /// <summary>
        /// Sum of a 3x3 integer matrix and an integer scalar.
        /// </summary>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <param name="n">An integer scalar.</param>
        /// <returns>The 3x3 integer matrix that is the result of the sum.</returns>
        public static Integer3x3 operator +(Integer3x3 m, long n) => Function.SumScalar(m, n);

        /// <summary>
        /// Sum of an integer scalar and a 3x3 integer matrix.
        /// </summary>
        /// <param name="n">An integer scalar.</param>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is the result of the sum.</returns>
        public static Integer3x3 operator +(long n, Integer3x3 m) => Function.SumScalar(n, m);
        #endregion

        #region OPERATORS - NEGATION
        /// <summary>
        /// Negation of a 3x3 integer matrix.
        /// </summary>
        /// <param name="m">Some 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is equal (but reversed) to <c>m</c>.</returns>
        public static Integer3x3 operator -(Integer3x3 m) => Function.Negation(m);
        #endregion

        #region OPERATORS - SUBTRACTION
        /// <summary>
        /// Difference of two 3x3 integer matrices.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix.</param>
        /// <param name="m2">Second 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is the result of the difference.</returns>
        public static Integer3x3 operator -(Integer3x3 m1, Integer3x3 m2) => Function.DifferenceStandard(m1, m2);

        /// <summary>
        /// Difference of a 3x3 integer matrix and an integer scalar.
        /// </summary>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <param name="n">An integer scalar.</param>
        /// <returns>The 3x3 integer matrix that is the result of the difference.</returns>
        public static Integer3x3 operator -(Integer3x3 m, long n) => Function.DifferenceScalar(m, n);

        /// <summary>
        /// Difference of an integer scalar and a 3x3 integer matrix.
        /// </summary>
        /// <param name="n">An integer scalar.</param>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is the result of the difference.</returns>
        public static Integer3x3 operator -(long n, Integer3x3 m) => Function.DifferenceScalar(n, m);
        #endregion

        #region OPERATORS - MULTIPLICATION
        /// <summary>
        /// Hadamard product of two 3x3 integer matrices.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix.</param>
        /// <param name="m2">Second 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is the result of the product.</returns>
        public static Integer3x3 operator *(Integer3x3 m1, Integer3x3 m2) => Function.ProductHadamard(m1, m2);

        /// <summary>
        /// Product of a 3x3 integer matrix and an integer scalar.
        /// </summary>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <param name="n">An integer scalar.</param>
        /// <returns>The 3x3 integer matrix that is the result of the product.</returns>
        public static Integer3x3 operator *(Integer3x3 m, long n) => Function.ProductScalar(m, n);

        /// <summary>
        /// Product of an integer scalar and a 3x3 integer matrix.
        /// </summary>
        /// <param name="n">An integer scalar.</param>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <returns>The 3x3 integer matrix that is the result of the product.</returns>
        public static Integer3x3 operator *(long n, Integer3x3 m) => Function.ProductScalar(n, m);
        #endregion

        #region OPERATORS - DIVISION
        /// <summary>
        /// Hadamard quotient of a 3x3 integer matrix and another.
        /// </summary>
        /// <param name="m1">A 3x3 integer matrix (dividend).</param>
        /// <param name="m2">Another 3x3 integer matrix (divisor).</param>
        /// <returns>The 3x3 real matrix that is the result of the quotient.</returns>
        public static Real3x3 operator /(Integer3x3 m1, Integer3x3 m2) => Function.QuotientHadamard(m1, m2);

        /// <summary>
        /// Quotient of a 3x3 integer matrix and an integer scalar.
        /// </summary>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <param name="n">An integer scalar.</param>
        /// <returns>The 3x3 real matrix that is the result of the quotient.</returns>
        public static Real3x3 operator /(Integer3x3 m, long n) => Function.QuotientScalar(m, n);

        /// <summary>
        /// Quotient of an integer scalar and a 3x3 integer matrix.
        /// </summary>
        /// <param name="n">An integer scalar.</param>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <returns>The 3x3 real matrix that is the result of the quotient.</returns>
        public static Real3x3 operator /(long n, Integer3x3 m) => Function.QuotientScalar(n, m);
        #endregion

        #region OPERATORS - SHIFTS
        /// <summary>
        /// Left shift of a 3x3 integer matrix by an integer amount.
        /// </summary>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <param name="n">An integer amount.</param>
        /// <returns>The 3x3 integer matrix that is the result of the shift.</returns>
        public static Integer3x3 operator <<(Integer3x3 m, int n) => Function.ShiftLeft(m, n);

        /// <summary>
        /// Right shift of a 3x3 integer matrix by an integer amount.
        /// </summary>
        /// <param name="m">A 3x3 integer matrix.</param>
        /// <param name="n">An integer amount.</param>
        /// <returns>The 3x3 integer matrix that is the result of the shift.</returns>
        public static Integer3x3 operator >>(Integer3x3 m, int n) => Function.ShiftRight(m, n);
        #endregion

        #region OPERATORS - RELATIONAL
        /// <summary>
        /// Less than relation for a 3x3 integer matrix key.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix key.</param>
        /// <param name="m2">Second 3x3 integer matrix key.</param>
        /// <returns><c>true</c> if <c>m1</c> is less than <c>m2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator <(Integer3x3 m1, Integer3x3 m2) => m1.CompareTo(m2) < 0;

        /// <summary>
        /// Greater than relation for a 3x3 integer matrix key.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix key.</param>
        /// <param name="m2">Second 3x3 integer matrix key.</param>
        /// <returns><c>true</c> if <c>m1</c> is greater than <c>m2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator >(Integer3x3 m1, Integer3x3 m2) => m1.CompareTo(m2) > 0;

        /// <summary>
        /// Less than or equal to relation for a 3x3 integer matrix key.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix key.</param>
        /// <param name="m2">Second 3x3 integer matrix key.</param>
        /// <returns><c>true</c> if <c>m1</c> is less than or equal to <c>m2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator <=(Integer3x3 m1, Integer3x3 m2) => m1.CompareTo(m2) <= 0;

        /// <summary>
        /// Greater than or equal to relation for a 3x3 integer matrix key.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix key.</param>
        /// <param name="m2">Second 3x3 integer matrix key.</param>
        /// <returns><c>true</c> if <c>m1</c> is greater than or equal to <c>m2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator >=(Integer3x3 m1, Integer3x3 m2) => m1.CompareTo(m2) >= 0;

        /// <summary>
        /// Equals relation for 3x3 integer matrices.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix key.</param>
        /// <param name="m2">Another 3x3 integer matrix key.</param>
        /// <returns><c>true</c> if <c>m1</c> is equal to <c>m2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator ==(Integer3x3 m1, Integer3x3 m2) => m1.Equals(m2);

        /// <summary>
        /// Not equals relation for 3x3 integer matrices.
        /// </summary>
        /// <param name="m1">First 3x3 integer matrix key.</param>
        /// <param name="m2">Another 3x3 integer matrix key.</param>
        /// <returns><c>true</c> if <c>m1</c> is not equal to <c>m2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator !=(Integer3x3 m1, Integer3x3 m2) => !m1.Equals(m2);
        #endregion

        #region SERIALIZATION
        public static void Serialize(Integer3x3 instance, BinaryWriter writer)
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

        public static Integer3x3 Deserialize(BinaryReader reader)
        {
            var N11 = reader.ReadInt64();
            var N12 = reader.ReadInt64();
            var N13 = reader.ReadInt64();
            var N21 = reader.ReadInt64();
            var N22 = reader.ReadInt64();
            var N23 = reader.ReadInt64();
            var N31 = reader.ReadInt64();
            var N32 = reader.ReadInt64();
            var N33 = reader.ReadInt64();

            return new Integer3x3(N11, N12, N13, N21, N22, N23, N31, N32, N33);
        }
        #endregion
    }
}
