using System;
using System.Collections.Generic;
using System.IO;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// ℤ4
    /// </summary>
    public struct Integer4 : IComparable<Integer4>, IEquatable<Integer4>
    {
        #region PROPERTIES - PRIVATE, READONLY

        /// <summary>
        /// First component.
        /// </summary>
        private readonly long _n1;

        /// <summary>
        /// Second component.
        /// </summary>
        private readonly long _n2;

        /// <summary>
        /// Third component.
        /// </summary>
        private readonly long _n3;

        /// <summary>
        /// Fourth component.
        /// </summary>
        private readonly long _n4;

        #endregion

        #region PROPERTIES - PUBLIC
        /// <summary>
        /// Getter for the value of the first component.
        /// </summary>
        public long N1 { get { return _n1; } }

        /// <summary>
        /// Getter for the value of the second component.
        /// </summary>
        public long N2 { get { return _n2; } }

        /// <summary>
        /// Getter for the value of the third component.
        /// </summary>
        public long N3 { get { return _n3; } }

        /// <summary>
        /// Getter for the value of the fourth component.
        /// </summary>
        public long N4 { get { return _n4; } }

        /// <summary>
        /// Synonyme for N1.
        /// </summary>
        public long I { get { return _n1; } }

        /// <summary>
        /// Synonyme for N2.
        /// </summary>
        public long J { get { return _n2; } }

        /// <summary>
        /// Synonyme for N3.
        /// </summary>
        public long K { get { return _n3; } }

        /// <summary>
        /// Synonyme for N4.
        /// </summary>
        public long L { get { return _n4; } }

        /// <summary>
        /// Synonyme for N1.
        /// </summary>
        public long X { get { return _n1; } }

        /// <summary>
        /// Synonyme for N2.
        /// </summary>
        public long Y { get { return _n2; } }

        /// <summary>
        /// Synonyme for N3.
        /// </summary>
        public long Z { get { return _n3; } }

        /// <summary>
        /// Synonyme for N4.
        /// </summary>
        public long W { get { return _n4; } }

        /// <summary>
        /// Two components of X, Y.
        /// </summary>
        public Integer2 XY { get { return new Integer2(N1, N2); } }

        /// <summary>
        /// Three components of X, Y and Z.
        /// </summary>
        public Integer3 XYZ { get { return new Integer3(N1, N2, N3); } }

        /// <summary>
        /// Four components of X, Y, Z and W.
        /// </summary>
        public Integer4 XYZW { get { return new Integer4(N1, N2, N3, N4); } }

        /// <summary>
        /// Component accessor (indexed).
        /// </summary>
        /// <param name="index">The index of a component (0 to 3).</param>
        /// <returns>The value of some component.</returns>
        /// <exception cref="ArgumentException">Thrown if the index is not valid.</exception>
        public long this[ulong index] { get { switch (index) { case 0: return N1; case 1: return N2; case 2: return N3; case 3: return N4; default: throw new ArgumentException(); } } }
        #endregion

        #region PROPERTIES - PUBLIC, STATIC
        /// <summary>
        /// Zeroes.
        /// <para>
        /// <c>(0, 0, 0, 0)</c>
        /// </para>
        /// </summary>
        public static Integer4 Zero { get { return new Integer4(0, 0, 0, 0); } }

        /// <summary>
        /// Ones.
        /// <para>
        /// <c>(1, 1, 1, 1)</c>
        /// </para>
        /// </summary>
        public static Integer4 One { get { return new Integer4(1, 1, 1, 1); } }

        /// <summary>
        /// Minimum possible value.
        /// <para>
        /// <c>(-∞, -∞, -∞, -∞)</c>
        /// </para>
        /// </summary>
        public static Integer4 MinValue { get { return All(long.MinValue); } }

        /// <summary>
        /// Maximum possible value.
        /// <para>
        /// <c>(+∞, +∞, +∞, +∞)</c>
        /// </para>
        /// </summary>
        public static Integer4 MaxValue { get { return All(long.MaxValue); } }

        /// <summary>
        /// X-axis unit vector.
        /// <para>
        /// <c>(1, 0, 0, 0)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Positive direction. Synonyme for X.
        /// </para>
        public static Integer4 AxisX { get { return new Integer4(1, 0, 0, 0); } }

        /// <summary>
        /// Y-axis unit vector.
        /// <para>
        /// <c>(0, 1, 0, 0)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Positive direction. Synonyme for Y.
        /// </para>
        public static Integer4 AxisY { get { return new Integer4(0, 1, 0, 0); } }

        /// <summary>
        /// Z-axis unit vector.
        /// <para>
        /// <c>(0, 0, 1, 0)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Positive direction. Synonyme for Z.
        /// </para>
        public static Integer4 AxisZ { get { return new Integer4(0, 0, 1, 0); } }

        /// <summary>
        /// W-axis unit vector.
        /// <para>
        /// <c>(0, 0, 0, 1)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Positive direction. Synonyme for W.
        /// </para>
        public static Integer4 AxisW { get { return new Integer4(0, 0, 0, 1); } }

        /// <summary>
        /// X-axis unit vector.
        /// <para>
        /// <c>(-1, 0, 0, 0)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Negative direction. Synonyme for -X.
        /// </para>
        public static Integer4 AxisNegativeX { get { return new Integer4(-1, 0, 0, 0); } }

        /// <summary>
        /// Y-axis unit vector.
        /// <para>
        /// <c>(0, -1, 0, 0)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Negative direction. Synonyme for -Y.
        /// </para>
        public static Integer4 AxisNegativeY { get { return new Integer4(0, -1, 0, 0); } }

        /// <summary>
        /// Z-axis unit vector.
        /// <para>
        /// <c>(0, 0, -1, 0)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Negative direction. Synonyme for -Z.
        /// </para>
        public static Integer4 AxisNegativeZ { get { return new Integer4(0, 0, -1, 0); } }

        /// <summary>
        /// W-axis unit vector.
        /// <para>
        /// <c>(0, 0, 0, -1)</c>
        /// </para>
        /// </summary>
        /// <para>
        /// Negative direction. Synonyme for -W.
        /// </para>
        public static Integer4 AxisNegativeW { get { return new Integer4(0, 0, 0, -1); } }

        /// <summary>
        /// Indices.
        /// <para>
        /// <c>(0, 1, 2, 3)</c>
        /// </para>
        /// </summary>
        public static Integer4 Indices { get { return new Integer4(0, 1, 2, 3); } }
        #endregion

        #region PROPERTIES - PUBLIC, DYNAMIC
        /// <summary>
        /// Gets the minimum component of this four-dimensonal signed long integer vector.
        /// </summary>
        /// <returns>The minimum component of this four-dimensonal signed long integer vector.</returns>
        public long ComponentMin { get { return Function.ComponentMin(this); } }

        /// <summary>
        /// Gets the maximum component of this four-dimensonal signed long integer vector.
        /// </summary>
        /// <returns>The maximum component of this four-dimensonal signed long integer vector.</returns>
        public long ComponentMax { get { return Function.ComponentMax(this); } }

        /// <summary>
        /// Gets the sum of all components of this four-dimensonal signed long integer vector.
        /// </summary>
        /// <returns>The sum of all components of this four-dimensonal signed long integer vector.</returns>
        public long ComponentSum { get { return Function.ComponentSum(this); } }

        /// <summary>
        /// Gets the product of all components of this four-dimensonal signed long integer vector.
        /// </summary>
        /// <returns>The product of all components of this four-dimensonal signed long integer vector.</returns>
        public long ComponentProduct { get { return Function.ComponentProduct(this); } }

        /// <summary>
        /// Gets the absolute value of this four-dimensonal signed long integer vector.
        /// </summary>
        /// <returns>The absolute value of this four-dimensonal signed long integer vector.</returns>
        public Integer4 Unsigned { get { return Function.Abs(this); } }

        /// <summary>
        /// Gets the additive inverse of this four-dimensonal signed long integer vector.
        /// </summary>
        /// <returns>The additive inverse of this four-dimensonal signed long integer vector.</returns>
        public Integer4 Reversed { get { return Function.Negation(this); } }

        /// <summary>
        /// Gets whether this four-dimensonal signed long integer vector is equal to <c>(0, 0, 0, 0)</c>.
        /// </summary>
        /// <returns><c>true</c> if this four-dimensonal signed long integer vector is equal to <c>(0, 0, 0, 0)</c>; otherwise, <c>false</c>.</returns>
        public bool IsZero { get { return Function.IsZero(this); } }

        /// <summary>
        /// Gets whether this four-dimensonal signed long integer vector is a unit vector.
        /// </summary>
        /// <returns><c>true</c> if this four-dimensonal signed long integer vector is a unit vector; otherwise, <c>false</c>.</returns>
        public bool IsUnit { get { return Function.IsUnit(this); } }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Converts this four-dimensional signed long integer vector to an array.
        /// </summary>
        /// <returns>An array representation of this four-dimensional vector.</returns>
        public long[] ToArray() { return new[] { N1, N2, N3, N4 }; }
        #endregion

        #region EQUALITY
        /// <summary>
        /// Determines whether this four-dimensional signed long integer vector is equal to some other.
        /// </summary>
        /// <param name="other">Some four-dimensional signed long integer vector.</param>
        /// <returns><c>true</c> if this four-dimensional signed long integer vector is equal to the other; otherwise, <c>false</c>.</returns>
        public bool Equals(Integer4 other)
        {
            return Function.IsEqual(this, other);
        }

        /// <summary>
        /// Determines whether this four-dimensional signed long integer vector is equal to <c>null</c>, some other four-dimensional signed long integer vector
        /// or any other object.
        /// </summary>
        /// <param name="other"><c>null</c>, a four-dimensional signed long integer vector or some other object to check against.</param>
        /// <returns><c>true</c> if this four-dimensional signed long integer vector is equal to this special case;
        /// otherwise, <c>false</c>.</returns>
        public override bool Equals(object other)
        {
            return (other is Integer4) && Equals((Integer4)other);
        }
        #endregion

        #region COMPARISON
        public int CompareTo(Integer4 other)
        {
            if (N1 < other.N1 &&
                N2 < other.N2 &&
                N3 < other.N3 &&
                N4 < other.N4)
                return -1;

            if (N1 > other.N1 &&
                N2 > other.N2 &&
                N3 > other.N3 &&
                N4 > other.N4)
                return 1;

            return 0;
        }

        public int CompareTo(object other) { if (other is Integer4) return CompareTo((Integer4)other); else throw new ArgumentException(); }
        #endregion 

        #region HASHING
        /// <summary>
        /// Obtains the hash code for this four-dimensional signed long integer vector.
        /// </summary>
        /// <returns>The hash code for this four-dimensional signed long integer vector.</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 1;
                hash = (hash * 397) ^ N1.GetHashCode();
                hash = (hash * 397) ^ N2.GetHashCode();
                hash = (hash * 397) ^ N3.GetHashCode();
                hash = (hash * 397) ^ N4.GetHashCode();
                return hash;
            }
        }
        #endregion

        #region STRING CONVERSION
        /// <summary>
        /// Obtains the string representation of this four-dimensional signed long integer vector.
        /// </summary>
        /// <returns>The string representation of this four-dimensional signed long integer vector.</returns>
        public override string ToString()
        {
            return string.Format("( {0} | {1} | {2} | {3} )", N1, N2, N3, N4);
        }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the <see cref="Integer4"/> struct.
        /// </summary>
        /// <param name="v">Three-dimensional vector component; not optional.</param>
        /// <param name="n4">Fourth component; optional (default zero).</param>
        public Integer4(Integer3 v, long n4 = 0) { _n1 = v.N1; _n2 = v.N2; _n3 = v.N3; _n4 = n4; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Integer4"/> struct.
        /// </summary>
        /// <param name="v">Two-dimensional vector component; not optional.</param>
        /// <param name="n3">Third component; optional (default zero).</param>
        /// <param name="n4">Fourth component; optional (default zero).</param>
        public Integer4(Integer2 v, long n3 = 0, long n4 = 0) { _n1 = v.N1; _n2 = v.N2; _n3 = n3; _n4 = n4; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Integer4"/> struct.
        /// </summary>
        /// <param name="n1">First component; not optional.</param>
        /// <param name="n2">Second component; not optional.</param>
        /// <param name="n3">Third component; not optional.</param>
        /// <param name="n4">Fourth component; not optional.</param>
        public Integer4(long n1, long n2, long n3, long n4) { _n1 = n1; _n2 = n2; _n3 = n3; _n4 = n4;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Integer4"/> struct.
        /// </summary>
        /// <param name="components">An array of all component values.</param>
        public Integer4(long[] components)
        {
            if (components != null)
            {
                if (components.Length == 4)
                {
                    _n1 = components[0]; _n2 = components[1]; _n3 = components[2]; _n4 = components[3];
                }
                else
                    throw new ArgumentException();
            }
            else
                throw new ArgumentException();
        }
        #endregion

        #region OPERATORS - UNARY PLUS
        /// <summary>
        /// Explicit identity for a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="v">Some four-dimensional vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is equal to <c>v</c> (unchanged).</returns>
        public static Integer4 operator +(Integer4 v) => v;
        #endregion

        #region OPERATORS - ADDITION
        /// <summary>
        /// Sum of two four-dimensional signed long integer vectors.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector.</param>
        /// <param name="v2">Second signed four-dimensional long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the sum.</returns>
        public static Integer4 operator +(Integer4 v1, Integer4 v2) => Function.SumStandard(v1, v2);

        /// <summary>
        /// Sum of a four-dimensional signed long integer vector and a signed long integer scalar.
        /// </summary>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <param name="n">A signed long integer scalar.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the sum.</returns>
        public static Integer4 operator +(Integer4 v, long n) => Function.SumScalar(v, n);

        /// <summary>
        /// Sum of a signed long integer scalar and a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="n">A signed long integer scalar.</param>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the sum.</returns>
        public static Integer4 operator +(long n, Integer4 v) => Function.SumScalar(n, v);
        #endregion

        #region OPERATORS - NEGATION
        /// <summary>
        /// Additive inverse of a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="v">Some four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is equal to the additive inverse of <c>v</c>,
        /// i.e. <c>-v</c>.</returns>
        public static Integer4 operator -(Integer4 v) => Function.Negation(v);
        #endregion

        #region OPERATORS - SUBTRACTION
        /// <summary>
        /// Difference of two four-dimensional signed long integer vectors.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector.</param>
        /// <param name="v2">Second four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the difference.</returns>
        public static Integer4 operator -(Integer4 v1, Integer4 v2) => Function.DifferenceStandard(v1, v2);

        /// <summary>
        /// Difference of a four-dimensional signed long integer vector and a signed long integer scalar.
        /// </summary>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <param name="n">A signed long integer scalar.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the difference.</returns>
        public static Integer4 operator -(Integer4 v, long n) => Function.DifferenceScalar(v, n);

        /// <summary>
        /// Difference of a signed long integer scalar and a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="n">A signed long integer scalar.</param>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the difference.</returns>
        public static Integer4 operator -(long n, Integer4 v) => Function.DifferenceScalar(n, v);
        #endregion

        #region OPERATORS - MULTIPLICATION
        /// <summary>
        /// Hadamard product of two four-dimensional signed long integer vectors.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector.</param>
        /// <param name="v2">Second four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the product.</returns>
        public static Integer4 operator *(Integer4 v1, Integer4 v2) => Function.ProductHadamard(v1, v2);

        /// <summary>
        /// Product of a four-dimensional signed long integer vector and a signed long integer scalar.
        /// </summary>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <param name="n">A signed long integer scalar.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the product.</returns>
        public static Integer4 operator *(Integer4 v, long n) => Function.ProductScalar(v, n);

        /// <summary>
        /// Product of a signed long integer scalar and a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="n">A signed long integer scalar.</param>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the product.</returns>
        public static Integer4 operator *(long n, Integer4 v) => Function.ProductScalar(n, v);
        #endregion

        #region OPERATORS - DIVISION
        /// <summary>
        /// Hadamard quotient of a four-dimensional signed long integer vector and another.
        /// </summary>
        /// <param name="v1">A four-dimensional signed long integer vector (dividend).</param>
        /// <param name="v2">Another four-dimensional signed long integer vector (divisor).</param>
        /// <returns>The four-dimensional real vector that is the result of the quotient.</returns>
        public static Real4 operator /(Integer4 v1, Integer4 v2) => Function.QuotientHadamard(v1, v2);

        /// <summary>
        /// Quotient of a four-dimensional signed long integer vector and a signed long integer scalar.
        /// </summary>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <param name="n">A signed long integer scalar.</param>
        /// <returns>The four-dimensional real vector that is the result of the quotient.</returns>
        public static Real4 operator /(Integer4 v, long n) => Function.QuotientScalar(v, n);

        /// <summary>
        /// Quotient of a signed long integer scalar and a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="n">A signed long integer scalar.</param>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <returns>The four-dimensional real vector that is the result of the quotient.</returns>
        public static Real4 operator /(long n, Integer4 v) => Function.QuotientScalar(n, v);
        #endregion

        #region OPERATORS - SHIFTS
        /// <summary>
        /// Left shift of a four-dimensional signed long integer vector by an integer amount.
        /// </summary>
        /// <param name="v">A four-dimensional signed long integer vector.</param>
        /// <param name="n">An integer amount.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the shift.</returns>
        public static Integer4 operator <<(Integer4 v, int n) => Function.ShiftLeft(v, n);

        /// <summary>
        /// Right shift of a four-dimensional signed long integer vector by an integer amount.
        /// </summary>
        /// <param name="v">A four-dimensional long vector.</param>
        /// <param name="n">An integer amount.</param>
        /// <returns>The four-dimensional signed long integer vector that is the result of the shift.</returns>
        public static Integer4 operator >>(Integer4 v, int n) => Function.ShiftRight(v, n);
        #endregion

        #region OPERATORS - RELATIONAL
        /// <summary>
        /// Less than relation for a four-dimensional signed long integer vector key.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector key.</param>
        /// <param name="v2">Second four-dimensional signed long integer vector key.</param>
        /// <returns><c>true</c> if <c>v1</c> is less than <c>v2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator <(Integer4 v1, Integer4 v2) => v1.CompareTo(v2) < 0;

        /// <summary>
        /// Greater than relation for a four-dimensional signed long integer vector key.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector key.</param>
        /// <param name="v2">Second four-dimensional signed long integer vector key.</param>
        /// <returns><c>true</c> if <c>v1</c> is greater than <c>v2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator >(Integer4 v1, Integer4 v2) => v1.CompareTo(v2) > 0;

        /// <summary>
        /// Less than or equal to relation for a four-dimensional signed long integer vector key.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector key.</param>
        /// <param name="v2">Second four-dimensional signed long integer vector key.</param>
        /// <returns><c>true</c> if <c>v1</c> is less than or equal to <c>v2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator <=(Integer4 v1, Integer4 v2) => v1.CompareTo(v2) <= 0;

        /// <summary>
        /// Greater than or equal to relation for a four-dimensional signed long integer vector key.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector key.</param>
        /// <param name="v2">Second four-dimensional signed long integer vector key.</param>
        /// <returns><c>true</c> if <c>v1</c> is greater than or equal to <c>v2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator >=(Integer4 v1, Integer4 v2) => v1.CompareTo(v2) >= 0;

        /// <summary>
        /// Equals relation for four-dimensional signed long integer vectors.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector key.</param>
        /// <param name="v2">Another four-dimensional signed long integer vector key.</param>
        /// <returns><c>true</c> if <c>v1</c> is equal to <c>v2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator ==(Integer4 v1, Integer4 v2) => v1.Equals(v2);

        /// <summary>
        /// Not equals relation for four-dimensional signed long integer vectors.
        /// </summary>
        /// <param name="v1">First four-dimensional signed long integer vector key.</param>
        /// <param name="v2">Another four-dimensional signed long integer vector key.</param>
        /// <returns><c>true</c> if <c>v1</c> is not equal to <c>v2</c>; otherwise, <c>false</c>.</returns>
        public static bool operator !=(Integer4 v1, Integer4 v2) => !v1.Equals(v2);
        #endregion

        #region OPERATORS - CONVERTERS
        /// <summary>
        /// Explicitly converts a four-dimensional unsigned long integer vector to a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="v">Some four-dimensional natural number vector.</param>
        /// <returns>The ‘componentwise as signed integral numeric type’ representation of the four-dimensional natural number vector.</returns>
        public static explicit operator Integer4(Natural4 v) => new Integer4((long)v.N1, (long)v.N2, (long)v.N3, (long)v.N4);

        /// <summary>
        /// Explicitly converts a four-dimensional general number vector to a four-dimensional signed long integer vector.
        /// </summary>
        /// <param name="v">Some four-dimensional general number vector.</param>
        /// <returns>The ‘componentwise long conversion’ representation of the four-dimensional general number vector.</returns>
        public static explicit operator Integer4(Real4 v) => new Integer4((long)v.X1, (long)v.X2, (long)v.X3, (long)v.X4);
        #endregion

        #region GENERICS
        /// <summary>
        /// Gets some component, by its index.
        /// </summary>
        /// <param name="v">Some four-dimensional signed long integer vector.</param>
        /// <param name="index">The index of a component (0 to 3).</param>
        /// <returns>The value of the component at the given index.</returns>
        public static long Get(Integer4 v, ulong index) => v[index];

        /// <summary>
        /// Sets some component, by its index.
        /// </summary>
        /// <param name="v">Some four-dimensional signed long integer vector.</param>
        /// <param name="index">The index of a component (0 to 3).</param>
        /// <param name="n">The new value of the component at the given index.</param>
        /// <returns>A new instance with the some component’s value replaced.</returns>
        public static Integer4 Set(Integer4 v, ulong index, long n) => new Integer4(index == 0 ? n : v.N1, index == 1 ? n : v.N2, index == 2 ? n : v.N3, index == 3 ? n : v.N4);
        #endregion

        #region STATIC METHODS
        /// <summary>
        /// Constructs a new four-dimensional signed long integer vector whose components are all equal to the given value.
        /// </summary>
        /// <param name="n">The value of the components.</param>
        /// <returns>The four-dimensional signed long integer vector whose components are all equal to the given value.</returns>
        public static Integer4 All(long n) => new Integer4(n, n, n, n);

        /// <summary>
        /// Constructs a (step-by-step) iterator between bounds (min to max; exclusive) advancing by step sizes.
        /// </summary>
        /// <param name="min">The lower bounds.</param>
        /// <param name="max">The upper bounds.</param>
        /// <param name="step">The step by which to advance.</param>
        /// <returns>An enumerator of four-dimensional vectors.</returns>
        public static IEnumerable<Integer4> Range(Integer4 min, Integer4 max, Integer4 step)
        {
            for (var n4 = min.N4; n4 < max.N4; n4 += step.N4)
                for (var n3 = min.N3; n3 < max.N3; n3 += step.N3)
                    for (var n2 = min.N2; n2 < max.N2; n2 += step.N2)
                        for (var n1 = min.N1; n1 < max.N1; n1 += step.N1)
                            yield return new Integer4(n1, n2, n3, n4);
        }

        /// <summary>
        /// Constructs an (unitwise) iterator between bounds (min to max; exclusive) advancing by unit steps.
        /// </summary>
        /// <param name="min">The lower bounds.</param>
        /// <param name="max">The upper bounds.</param>
        /// <returns>An enumerator of four-dimensional vectors.</returns>
        public static IEnumerable<Integer4> Range(Integer4 min, Integer4 max) => Range(min, max, One);
        #endregion

        #region SERIALIZATION
        public static void Serialize(Integer4 instance, BinaryWriter writer)
        {
            writer.Write(instance.N1);
            writer.Write(instance.N2);
            writer.Write(instance.N3);
            writer.Write(instance.N4);
        }

        public static Integer4 Deserialize(BinaryReader reader)
        {
            var N1 = reader.ReadInt64();
            var N2 = reader.ReadInt64();
            var N3 = reader.ReadInt64();
            var N4 = reader.ReadInt64();

            return new Integer4(N1, N2, N3, N4);
        }
        #endregion
    }
}
