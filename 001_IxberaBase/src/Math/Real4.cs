/*
 * Immutable four-component double vector laid out like Real3, with a fourth component X4 that is
 * aliased as W and A. Arithmetic, derived properties and equality hand off to Function, while
 * indexing, component replacement, ordering and hashing are computed inline. Constructors take raw
 * values, an array, or a Real3 or Real2 with the remaining components appended. Ordering is the
 * partial all-components rule that the relational operators build on.
 */
using System;

namespace Ixbera.Base.Math 
{
    public struct Real4 : IComparable<Real4>, IEquatable<Real4> 
    {
        #region Fields

        /// <summary>
        /// Readonly storage. X/Y/Z/W and R/G/B/A are aliases for these four fields.
        /// </summary>
        private readonly double _x1, _x2, _x3, _x4;

        #endregion

        #region Properties

        public double X1 => _x1;
        public double X2 => _x2;
        public double X3 => _x3;
        public double X4 => _x4;
        public double X => _x1;
        public double Y => _x2;
        public double Z => _x3;
        public double W => _x4;
        public double R => _x1;
        public double G => _x2;
        public double B => _x3;
        public double A => _x4;
        public Real2 XY => new Real2(X1, X2);
        public Real3 XYZ => new Real3(X1, X2, X3);
        public Real4 XYZW => new Real4(X1, X2, X3, X4);

        /// <summary>
        /// Indices 0..3 map to X1..X4. Because the index is unsigned, only values above 3 need
        /// rejecting, and they throw ArgumentException.
        /// </summary>
        public double this [ulong index] => 
            index <= 3 ? index == 0 ? X1 : index == 1 ? X2 : index == 2 ? X3 : X4 : throw new ArgumentException();

        public double ComponentMin => Function.ComponentMin(this);
        public double ComponentMax => Function.ComponentMax(this);
        public double ComponentSum => Function.ComponentSum(this);
        public double ComponentProduct => Function.ComponentProduct(this);
        public double MagnitudeSquared => Function.MagnitudeSquared(this);
        public double Magnitude => Function.Magnitude(this);
        public Real4 Unsigned => Function.Abs(this);
        public Real4 Reversed => Function.Negation(this);
        public Real4 Inverted => Function.Inverse(this);
        public Real4 Normalized => Function.Normalization(this);
        /// <summary>
        /// Zero and One are the bounds passed to Function.Clamp.
        /// </summary>
        public Real4 Clamped => Function.Clamp(this, Zero, One);
        public Real4 Rounded => Function.Round(this);
        public Real4 Ceiling => Function.Ceiling(this);
        public Real4 Floor => Function.Floor(this);
        public bool IsZero => Function.IsZero(this);
        public bool IsUnit => Function.IsUnit(this);
        public bool IsValid => Function.IsValid(this);
        /// <summary>
        /// Uses a fixed tolerance of 1e-06, while IsApproxUnit passes none.
        /// </summary>
        public bool IsApproxZero => Function.IsApproxZero(this, 1e-06);
        public bool IsApproxUnit => Function.IsApproxUnit(this);

        #endregion

        #region Static Properties

        public static Real4 Zero => new Real4(
                0, 0, 0, 0);

        public static Real4 One => new Real4(
                1, 1, 1, 1);
        
        public static Real4 Half => new Real4(
                0.5, 0.5, 0.5, 0.5);

        /// <summary>
        /// Each component is double.MinValue, the most negative finite double.
        /// </summary>
        public static Real4 MinValue => All(double.MinValue);
        public static Real4 MaxValue => All(double.MaxValue);
        /// <summary>
        /// Unit vectors along each of the four components, in positive and negative forms. There is
        /// no Axis or Direction enum lookup for them here.
        /// </summary>
        public static Real4 AxisX => new Real4(+1, 0, 0, 0);
        public static Real4 AxisY => new Real4(0, +1, 0, 0);
        public static Real4 AxisZ => new Real4(0, 0, +1, 0);
        public static Real4 AxisW => new Real4(0, 0, 0, +1);
        public static Real4 AxisNegativeX => new Real4(-1, 0, 0, 0);
        public static Real4 AxisNegativeY => new Real4(0, -1, 0, 0);
        public static Real4 AxisNegativeZ => new Real4(0, 0, -1, 0);
        public static Real4 AxisNegativeW => new Real4(0, 0, 0, -1);

        #endregion

        #region Public Methods

        public double[] ToArray() =>
            new[] { X1, X2, X3, X4 };

        #endregion

        #region IEquatable<Real4> Methods

        public bool Equals(Real4 other) =>
            Function.IsEqual(this, other);

        public override bool Equals(object other) =>
            other is Real4 value && Equals(value);

        #endregion

        #region IComparable<Real4> Methods

        /// <summary>
        /// Returns -1 or +1 only when all four comparisons agree strictly. For example, (0,0,0,1)
        /// against (1,1,1,0) gives 0 because X4 is larger while the rest are smaller.
        /// </summary>
        public int CompareTo(Real4 other) =>
            X1.CompareTo(other.X1) == -1 && X2.CompareTo(other.X2) == -1 && X3.CompareTo(other.X3) == -1 && X4.CompareTo(other.X4) == -1 ? -1 :
            X1.CompareTo(other.X1) == +1 && X2.CompareTo(other.X2) == +1 && X3.CompareTo(other.X3) == +1 && X4.CompareTo(other.X4) == +1 ? +1 : 0;

        /// <summary>
        /// Any argument that is not a Real4, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object other) =>
            other is Real4 value ? CompareTo(value) : throw new ArgumentException();

        #endregion
        
        #region Object Overrides

        /// <summary>
        /// Starts from 397, then multiplies by 397 and XORs in each component's hash in the order
        /// X1..X4.
        /// </summary>
        public override int GetHashCode() =>
            unchecked(((((1 * 397) ^ X1.GetHashCode()) * 397 ^ X2.GetHashCode()) * 397 ^ X3.GetHashCode()) * 397 ^ X4.GetHashCode());

        /// <summary>
        /// At most two decimals are shown and trailing zeros are dropped, so (0.5, 1, -2.75, 4)
        /// prints "( 0.5 | 1 | -2.75 | 4 )".
        /// </summary>
        public override string ToString() =>
            string.Format("( {0:0.##} | {1:0.##} | {2:0.##} | {3:0.##} )", X1, X2, X3, X4);

        #endregion

        #region Each Methods

        public static double Get(Real4 v, ulong index) =>
            v[index];

        /// <summary>
        /// Replaces one component. An index above 3 matches no test and returns v unchanged instead
        /// of throwing.
        /// </summary>
        public static Real4 Set(Real4 v, ulong index, double x) =>
            new Real4(
                    index == 0 ? x : v.X1, 
                    index == 1 ? x : v.X2, 
                    index == 2 ? x : v.X3, 
                    index == 3 ? x : v.X4);

        /// <summary>
        /// Copies the same value into all four components, as MinValue and MaxValue rely on.
        /// </summary>
        public static Real4 All(double x) =>
            new Real4(
                    x, x, x, x);

        #endregion

        #region Operators

        public static Real4 operator + (Real4 v) =>
            v;

        /// <summary>
        /// Operators only forward to Function; Real4 * Real4 and Real4 / Real4 use the Hadamard
        /// routines.
        /// </summary>
        public static Real4 operator + (Real4 v1, Real4 v2) =>
            Function.SumStandard(v1, v2);

        public static Real4 operator + (Real4 v, double x) =>
            Function.SumScalar(v, x);

        public static Real4 operator + (double x, Real4 v) =>
            Function.SumScalar(x, v);

        public static Real4 operator - (Real4 v) =>
            Function.Negation(v);

        public static Real4 operator - (Real4 v1, Real4 v2) =>
            Function.DifferenceStandard(v1, v2);

        public static Real4 operator - (Real4 v, double x) =>
            Function.DifferenceScalar(v, x);

        public static Real4 operator - (double x, Real4 v) =>
            Function.DifferenceScalar(x, v);

        public static Real4 operator * (Real4 v1, Real4 v2) =>
            Function.ProductHadamard(v1, v2);

        public static Real4 operator * (Real4 v, double x) =>
            Function.ProductScalar(v, x);

        public static Real4 operator * (double x, Real4 v) =>
            Function.ProductScalar(x, v);

        public static Real4 operator / (Real4 v1, Real4 v2) =>
            Function.QuotientHadamard(v1, v2);

        public static Real4 operator / (Real4 v, double x) =>
            Function.QuotientScalar(v, x);

        public static Real4 operator / (double x, Real4 v) =>
            Function.QuotientScalar(x, v);

        /// <summary>
        /// These relations inherit CompareTo's partial rule, so for mixed vectors &lt;= and &gt;=
        /// both hold.
        /// </summary>
        public static bool operator < (Real4 v1, Real4 v2) =>
            v1.CompareTo(v2) < 0;
        
        public static bool operator > (Real4 v1, Real4 v2) =>
            v1.CompareTo(v2) > 0;
        
        public static bool operator <= (Real4 v1, Real4 v2) =>
            v1.CompareTo(v2) <= 0;
        
        public static bool operator >= (Real4 v1, Real4 v2) =>
            v1.CompareTo(v2) >= 0;

        /// <summary>
        /// Equality goes through Function.IsEqual, not CompareTo.
        /// </summary>
        public static bool operator == (Real4 v1, Real4 v2) =>
            v1.Equals(v2);
        
        public static bool operator != (Real4 v1, Real4 v2) =>
            !v1.Equals(v2);

        /// <summary>
        /// Copies N1..N4 into X1..X4. The conversion is explicit because it changes the component
        /// type.
        /// </summary>
        public static explicit operator Real4(Natural4 v) =>
            new Real4(v.N1, v.N2, v.N3, v.N4);

        public static explicit operator Real4(Integer4 v) =>
            new Real4(v.N1, v.N2, v.N3, v.N4);

        #endregion

        #region Constructors

        /// <summary>
        /// Appends x4 to a Real3; for example, (1,2,3) with 1 gives (1,2,3,1).
        /// </summary>
        public Real4(Real3 v, double x4) {
            _x1 = v.X1;
            _x2 = v.X2;
            _x3 = v.X3;
            _x4 = x4;
        }

        /// <summary>
        /// Appends x3 and x4 to a Real2's two components.
        /// </summary>
        public Real4(Real2 v, double x3, double x4) {
            _x1 = v.X1;
            _x2 = v.X2;
            _x3 = x3;
            _x4 = x4;
        }

        public Real4(double x1, double x2, double x3, double x4) {
            _x1 = x1;
            _x2 = x2;
            _x3 = x3;
            _x4 = x4;            
        }

        /// <summary>
        /// Null or any length other than 4 throws ArgumentException before the fields are read.
        /// </summary>
        public Real4(double[] components) {
            if (components == null || components.Length != 4)
                throw new ArgumentException();
            
            _x1 = components[0];
            _x2 = components[1];
            _x3 = components[2];
            _x4 = components[3];
        }

        #endregion
    }
}
