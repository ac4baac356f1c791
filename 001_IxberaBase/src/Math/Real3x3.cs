/*
 * Immutable 3×3 double matrix held as nine readonly fields in row-major order. The flat indexer,
 * ToArray, the array constructor and binary serialization all share that order. Arithmetic, the
 * operators and derived properties hand off to Function, and the builders under Basis Matrices
 * combine those operators into the cross-product and axis-angle rotation matrices. Ordering uses
 * the same all-entries rule as the vector types, equality goes through Function.IsEqual, and
 * ToString draws a boxed grid sized from the smallest and largest entries.
 */
using System;
using System.IO;

namespace Ixbera.Base.Math 
{
    public struct Real3x3 : IComparable<Real3x3>, IEquatable<Real3x3> 
    {
        #region Fields

        /// <summary>
        /// Field names give the row first, then the column, so _x23 is row 2, column 3.
        /// </summary>
        private readonly double _x11, _x12, _x13;
        private readonly double _x21, _x22, _x23;
        private readonly double _x31, _x32, _x33;

        #endregion

        #region Properties

        public double X11 => _x11;
        public double X12 => _x12;
        public double X13 => _x13;
        public double X21 => _x21;
        public double X22 => _x22;
        public double X23 => _x23;
        public double X31 => _x31;
        public double X32 => _x32;
        public double X33 => _x33;

        /// <summary>
        /// Maps (row, column) to the row-major flat index row*3+column; for example [1,2] → 5 →
        /// X23. Only the combined index is checked, so [0,3] reads X21, and any pair that sums
        /// above 8 throws.
        /// </summary>
        public double this [ulong row, ulong column] =>
            this [row * 3 + column];

        /// <summary>
        /// The unsigned index needs only an upper bound. Indices 0..8 walk X11..X33 row by row, and
        /// larger values throw ArgumentException.
        /// </summary>
        public double this [ulong index] => 
            index <= 8 ? index == 0 ? X11 : index == 1 ? X12 : index == 2 ? X13 : index == 3 ? X21 : index == 4 ? X22 : index == 5 ? X23 : index == 6 ? X31 : index == 7 ? X32 : X33 : throw new ArgumentException();

        public double Trace => Function.Trace(this);
        public double Determinant => Function.Determinant(this);
        public double ComponentMin => Function.ComponentMin(this);
        public double ComponentMax => Function.ComponentMax(this);
        public double ComponentSum => Function.ComponentSum(this);
        public double ComponentProduct => Function.ComponentProduct(this);
        public Real3x3 Negated => Function.Negation(this);
        public Real3x3 Transposed => Function.Transpose(this);
        public Real3x3 Inverted => Function.Inverse(this);
        public bool IsZero => Function.IsZero(this);
        public bool IsIdentity => Function.IsIdentity(this);
        public bool IsSymmetric => Function.IsSymmetric(this);
        public bool IsAntiSymmetric => Function.IsAntiSymmetric(this);
        public bool IsOrthogonal => Function.IsOrthogonal(this);
        public bool IsValid => Function.IsValid(this);

        #endregion

        #region Static Properties

        /// <summary>
        /// Static properties build a new value on every access.
        /// </summary>
        public static Real3x3 Zero => new Real3x3(
                0, 0, 0, 
                0, 0, 0, 
                0, 0, 0);

        public static Real3x3 Identity => new Real3x3(
                1, 0, 0, 
                0, 1, 0, 
                0, 0, 1);

        #endregion

        #region Subscripts

        /// <summary>
        /// A column takes one position from each of the three rows, and a row takes three
        /// consecutive fields. Indices above 2 throw ArgumentException.
        /// </summary>
        public Real3 GetColumn(ulong index) =>
            index <= 2 ? index == 0 ? new Real3(X11, X21, X31) : index == 1 ? new Real3(X12, X22, X32) : new Real3(X13, X23, X33) : throw new ArgumentException();

        public Real3 GetRow(ulong index) =>
            index <= 2 ? index == 0 ? new Real3(X11, X12, X13) : index == 1 ? new Real3(X21, X22, X23) : new Real3(X31, X32, X33) : throw new ArgumentException();

        #endregion

        #region Public Methods

        /// <summary>
        /// Row-major, matching the array constructor, so new Real3x3(m.ToArray()) rebuilds m.
        /// </summary>
        public double[] ToArray() =>
            new[] { 
                X11, X12, X13, 
                X21, X22, X23, 
                X31, X32, X33, };

        #endregion

        #region IEquatable<Real3x3> Methods

        public bool Equals(Real3x3 other) =>
            Function.IsEqual(this, other);

        public override bool Equals(object other) =>
            other is Real3x3 value && Equals(value);

        #endregion

        #region IComparable<Real3x3> Methods

        /// <summary>
        /// Returns -1 or +1 only when all nine entries are strictly smaller or strictly larger. Any
        /// mix gives 0, so the relational operators form a partial order and 0 does not mean equal.
        /// </summary>
        public int CompareTo(Real3x3 other) =>
            X11.CompareTo(other.X11) == -1 && X12.CompareTo(other.X12) == -1 && X13.CompareTo(other.X13) == -1 && X21.CompareTo(other.X21) == -1 && X22.CompareTo(other.X22) == -1 && X23.CompareTo(other.X23) == -1 && X31.CompareTo(other.X31) == -1 && X32.CompareTo(other.X32) == -1 && X33.CompareTo(other.X33) == -1 ? -1 :
            X11.CompareTo(other.X11) == +1 && X12.CompareTo(other.X12) == +1 && X13.CompareTo(other.X13) == +1 && X21.CompareTo(other.X21) == +1 && X22.CompareTo(other.X22) == +1 && X23.CompareTo(other.X23) == +1 && X31.CompareTo(other.X31) == +1 && X32.CompareTo(other.X32) == +1 && X33.CompareTo(other.X33) == +1 ? +1 : 0;

        public int CompareTo(object other) =>
            other is Real3x3 value ? CompareTo(value) : throw new ArgumentException();

        #endregion

        #region Object Overrides

        /// <summary>
        /// The same multiply-by-397-then-XOR fold as the vector types, applied to the nine entries
        /// in row-major order.
        /// </summary>
        public override int GetHashCode() =>
            unchecked(((((((((
                1 * 397) ^ X11.GetHashCode()) * 397 ^ X12.GetHashCode()) * 397 ^ X13.GetHashCode()) * 397 ^ X21.GetHashCode()) * 397 ^ X22.GetHashCode()) * 397 ^ X23.GetHashCode()) * 397 ^ X31.GetHashCode()) * 397 ^ X32.GetHashCode()) * 397 ^ X33.GetHashCode();

        public override string ToString() {
            // The shared cell width is the longer of the minimum and maximum entries formatted to
            // two decimals. For example, a minimum of -12.5 gives "-12.50" (6 characters) and a
            // maximum of 3 gives "3.00" (4), so every cell becomes 6 wide.
            int aLength = string.Format("{0:0.00}", ComponentMin).Length;
            int bLength = string.Format("{0:0.00}", ComponentMax).Length;
            int cLength = bLength > aLength ? bLength : aLength;

            string horizontal = new string('─', cLength);

            // Builds a format-item suffix such as ",6:0.00". This right-aligns every entry to the
            // shared width with exactly two decimals.
            string format = "," + cLength + ":0.00";

            // Each border line is three runs of the width joined by the same fixed characters as
            // the value lines ("│ ", two single spaces, " │"). Both come to 3·width+6 characters,
            // so the frame lines up with the cells.
            return string.Format(
                "┌─" + horizontal + "─" + horizontal + "─" + horizontal + "─┐\n" +
                "│ {0" + format + "} {1" + format + "} {2" + format + "} │\n" +
                "│ {3" + format + "} {4" + format + "} {5" + format + "} │\n" +
                "│ {6" + format + "} {7" + format + "} {8" + format + "} │\n" + 
                "└─" + horizontal + "─" + horizontal + "─" + horizontal + "─┘", 
                    X11, X12, X13, 
                    X21, X22, X23, 
                    X31, X32, X33);
        }

        #endregion

        #region Basis Matrices

        /// <summary>
        /// Each argument becomes a column; for example, c1 fills X11, X21 and X31.
        /// </summary>
        public static Real3x3 FromColumns(Real3 c1, Real3 c2, Real3 c3) =>
            new Real3x3(
                    c1.X1, c2.X1, c3.X1, 
                    c1.X2, c2.X2, c3.X2,
                    c1.X3, c2.X3, c3.X3);

        /// <summary>
        /// Each argument becomes a row, in the order given.
        /// </summary>
        public static Real3x3 FromRows(Real3 r1, Real3 r2, Real3 r3) =>
            new Real3x3(
                    r1.X1, r1.X2, r1.X3, 
                    r2.X1, r2.X2, r2.X3, 
                    r3.X1, r3.X2, r3.X3);

        /// <summary>
        /// Puts d on the main diagonal and zeros everywhere else.
        /// </summary>
        public static Real3x3 FromDiagonal(Real3 d) =>
            new Real3x3(
                    d.X1,    0,    0, 
                       0, d.X2,    0, 
                       0,    0, d.X3);

        /// <summary>
        /// Subtracts twice the dyadic product of v with itself from Identity, which is the
        /// Householder form I − 2·v·vᵀ. The result is a reflection only for unit-length v, and v is
        /// used exactly as passed.
        /// </summary>
        public static Real3x3 HouseholderReflection(Real3 v) =>
            Identity - Function.ProductDyadic(v, v) * 2;

        /// <summary>
        /// Column i is v crossed with the i-th unit axis, so as a matrix-vector product this matrix
        /// turns w into v × w. For example, v = (0,0,1) gives the columns (0,1,0), (-1,0,0) and
        /// (0,0,0).
        /// </summary>
        public static Real3x3 CrossProductMatrix(Real3 v) =>
            FromColumns(Function.ProductCross(v, Real3.PositiveX1), Function.ProductCross(v, Real3.PositiveX2), Function.ProductCross(v, Real3.PositiveX3));

        /// <summary>
        /// Axis-angle rotation by Rodrigues' formula: cos·I + sin·[axis]× + (1 − cos)·axis·axisᵀ.
        /// The * operators here are all scalar products. The angle is in radians, as System.Math
        /// expects, and the axis is not normalized here. An angle of 0 gives cos 1 and sin 0, and
        /// so exactly Identity.
        /// </summary>
        public static Real3x3 RotationMatrix(Real3 axis, double angle) {
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);
            return Identity * cos + CrossProductMatrix(axis) * sin + Function.ProductDyadic(axis, axis) * (1 - cos);
        }

        /// <summary>
        /// Copies the upper-left 3×3 block of the transform. Any scale or shear in that block
        /// carries over, so the result is a pure rotation only when the transform has none.
        /// </summary>
        public static Real3x3 RotationMatrix(Real4x4 transform) =>
            new Real3x3(
                    transform.X11, transform.X12, transform.X13,
                    transform.X21, transform.X22, transform.X23,
                    transform.X31, transform.X32, transform.X33);
         
        #endregion

        #region Operators

        public static Real3x3 operator + (Real3x3 m) =>
            m;

        public static Real3x3 operator + (Real3x3 m1, Real3x3 m2) =>
            Function.SumStandard(m1, m2);

        public static Real3x3 operator + (Real3x3 m, double x) =>
            Function.SumScalar(m, x);

        public static Real3x3 operator + (double x, Real3x3 m) =>
            Function.SumScalar(x, m);

        public static Real3x3 operator - (Real3x3 m) =>
            Function.Negation(m);

        public static Real3x3 operator - (Real3x3 m1, Real3x3 m2) =>
            Function.DifferenceStandard(m1, m2);

        public static Real3x3 operator - (Real3x3 m, double x) =>
            Function.DifferenceScalar(m, x);

        public static Real3x3 operator - (double x, Real3x3 m) =>
            Function.DifferenceScalar(x, m);

        /// <summary>
        /// Matrix-by-matrix * and / forward to the Hadamard routines.
        /// </summary>
        public static Real3x3 operator * (Real3x3 m1, Real3x3 m2) =>
            Function.ProductHadamard(m1, m2);

        public static Real3x3 operator * (Real3x3 m, double x) =>
            Function.ProductScalar(m, x);

        public static Real3x3 operator * (double x, Real3x3 m) =>
            Function.ProductScalar(x, m);

        public static Real3x3 operator / (Real3x3 m1, Real3x3 m2) =>
            Function.QuotientHadamard(m1, m2);

        public static Real3x3 operator / (Real3x3 m, double x) =>
            Function.QuotientScalar(m, x);

        public static Real3x3 operator / (double x, Real3x3 m) =>
            Function.QuotientScalar(x, m);

        /// <summary>
        /// Every relation here inherits CompareTo's all-nine-entries rule.
        /// </summary>
        public static bool operator < (Real3x3 m1, Real3x3 m2) =>
            m1.CompareTo(m2) < 0;
        
        public static bool operator > (Real3x3 m1, Real3x3 m2) =>
            m1.CompareTo(m2) > 0;
        
        public static bool operator <= (Real3x3 m1, Real3x3 m2) =>
            m1.CompareTo(m2) <= 0;
        
        public static bool operator >= (Real3x3 m1, Real3x3 m2) =>
            m1.CompareTo(m2) >= 0;

        /// <summary>
        /// Equality goes through Function.IsEqual and is independent of CompareTo.
        /// </summary>
        public static bool operator == (Real3x3 m1, Real3x3 m2) =>
            m1.Equals(m2);
        
        public static bool operator != (Real3x3 m1, Real3x3 m2) =>
            !m1.Equals(m2);
        
        #endregion

        #region Serialization

        /// <summary>
        /// Writes the nine entries in row-major order. BinaryWriter stores each double in 8 bytes,
        /// so one matrix takes 72 bytes.
        /// </summary>
        public static void Serialize(Real3x3 instance, BinaryWriter writer) {
            writer.Write(instance.X11);
            writer.Write(instance.X12);
            writer.Write(instance.X13);
            writer.Write(instance.X21);
            writer.Write(instance.X22);
            writer.Write(instance.X23);
            writer.Write(instance.X31);
            writer.Write(instance.X32);
            writer.Write(instance.X33);
        }

        /// <summary>
        /// Reads in exactly the order Serialize writes, so changing either order breaks data
        /// already stored. A stream that ends early makes ReadDouble throw EndOfStreamException.
        /// </summary>
        public static Real3x3 Deserialize(BinaryReader reader) {
            double x11 = reader.ReadDouble(); 
            double x12 = reader.ReadDouble();
            double x13 = reader.ReadDouble();
            double x21 = reader.ReadDouble();
			double x22 = reader.ReadDouble(); 
            double x23 = reader.ReadDouble();
            double x31 = reader.ReadDouble();
            double x32 = reader.ReadDouble();
            double x33 = reader.ReadDouble();

            return new Real3x3(x11, x12, x13, x21, x22, x23, x31, x32, x33);
        }

        #endregion

        #region Constructors

        public Real3x3(double x11, double x12, double x13, double x21, double x22, double x23, double x31, double x32, double x33) {
            _x11 = x11;
            _x12 = x12;
            _x13 = x13;
            _x21 = x21;
            _x22 = x22;
            _x23 = x23;
            _x31 = x31;
            _x32 = x32;
            _x33 = x33;
        }

        /// <summary>
        /// Expects exactly nine values in row-major order; any other length throws
        /// ArgumentException before any field is set.
        /// </summary>
        public Real3x3(double[] array) {
            if (array.Length != 9)
                throw new ArgumentException();

            _x11 = array[0];
            _x12 = array[1];
            _x13 = array[2];
            _x21 = array[3];
            _x22 = array[4];
            _x23 = array[5];
            _x31 = array[6];
            _x32 = array[7];
            _x33 = array[8];
        }

        #endregion
    }
}
