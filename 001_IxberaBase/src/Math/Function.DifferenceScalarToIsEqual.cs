using System;

using Trig = System.Math;

namespace Ixbera.Base.Math {
    /// <summary> Function class for Vector, Matrix, and Quaternion types. </summary>
    public static partial class Function {

        // : Real3x3, double:

        /// <summary>Difference of 3x3 matrix and scalar of double.</summary>  
        public static Real3x3 DifferenceScalar(Real3x3 m, double x) {
            // The scalar is subtracted from every element, not just the diagonal, so this is not m
            // minus x times the identity.
            return new Real3x3(m.X11 - x, m.X12 - x, m.X13 - x,
                               m.X21 - x, m.X22 - x, m.X23 - x,
                               m.X31 - x, m.X32 - x, m.X33 - x);
        }

        /// <summary>Difference of scalar of double and 3x3 matrix.</summary>
        public static Real3x3 DifferenceScalar(double x, Real3x3 m) {
            // Operand order matters: this gives x - m, the element-wise negation of the other
            // overload.
            return new Real3x3(x - m.X11, x - m.X12, x - m.X13,
                               x - m.X21, x - m.X22, x - m.X23,
                               x - m.X31, x - m.X32, x - m.X33);
        }

        // : Real4x4, double:

        /// <summary>Difference of 4x4 matrix and scalar of double.</summary>  
        public static Real4x4 DifferenceScalar(Real4x4 m, double x) {
            return new Real4x4(m.X11 - x, m.X12 - x, m.X13 - x, m.X14 - x,
                               m.X21 - x, m.X22 - x, m.X23 - x, m.X24 - x,
                               m.X31 - x, m.X32 - x, m.X33 - x, m.X34 - x,
                               m.X41 - x, m.X42 - x, m.X43 - x, m.X44 - x);
        }

        /// <summary>Difference of scalar of double and 4x4 matrix.</summary>
        public static Real4x4 DifferenceScalar(double x, Real4x4 m) {
            return new Real4x4(x - m.X11, x - m.X12, x - m.X13, x - m.X14,
                               x - m.X21, x - m.X22, x - m.X23, x - m.X24,
                               x - m.X31, x - m.X32, x - m.X33, x - m.X34,
                               x - m.X41, x - m.X42, x - m.X43, x - m.X44);
        }

        // : long:

        /// <summary>Standard difference of two long integers.</summary>
        public static long DifferenceStandard(long n1, long n2) {
            // In an unchecked context an overflowing result wraps around instead of throwing.
            return n1 - n2;
        }

        // : Integer2:

        /// <summary>Standard difference of two 2-dimensional vectors of long integers.</summary>
        public static Integer2 DifferenceStandard(Integer2 v1, Integer2 v2) {
            return new Integer2(v1.N1 - v2.N1, v1.N2 - v2.N2);
        }

        // : Integer3:

        /// <summary>Standard difference of two 3-dimensional vectors of long integers.</summary>
        public static Integer3 DifferenceStandard(Integer3 v1, Integer3 v2) {
            return new Integer3(v1.N1 - v2.N1, v1.N2 - v2.N2, v1.N3 - v2.N3);
        }

        // : Integer4:

        /// <summary>Standard difference of two 4-dimensional vectors of long integers.</summary>
        public static Integer4 DifferenceStandard(Integer4 v1, Integer4 v2) {
            return new Integer4(v1.N1 - v2.N1, v1.N2 - v2.N2, v1.N3 - v2.N3, v1.N4 - v2.N4);
        }

        // : Integer2x2:

        /// <summary>Standard difference of two 2x2 matrices of long integers.</summary>
        public static Integer2x2 DifferenceStandard(Integer2x2 m1, Integer2x2 m2) {
            return new Integer2x2(m1.N11 - m2.N11, m1.N12 - m2.N12,
                                  m1.N21 - m2.N21, m1.N22 - m2.N22);
        }

        // : Integer3x3:

        /// <summary>Standard difference of two 3x3 matrices of long integers.</summary>
        public static Integer3x3 DifferenceStandard(Integer3x3 m1, Integer3x3 m2) {
            return new Integer3x3(m1.N11 - m2.N11, m1.N12 - m2.N12, m1.N13 - m2.N13,
                                  m1.N21 - m2.N21, m1.N22 - m2.N22, m1.N23 - m2.N23,
                                  m1.N31 - m2.N31, m1.N32 - m2.N32, m1.N33 - m2.N33);
        }

        // : Integer4x4:

        /// <summary>Standard difference of two 4x4 matrices of long integers.</summary>
        public static Integer4x4 DifferenceStandard(Integer4x4 m1, Integer4x4 m2) {
            return new Integer4x4(m1.N11 - m2.N11, m1.N12 - m2.N12, m1.N13 - m2.N13, m1.N14 - m2.N14,
                                  m1.N21 - m2.N21, m1.N22 - m2.N22, m1.N23 - m2.N23, m1.N24 - m2.N24,
                                  m1.N31 - m2.N31, m1.N32 - m2.N32, m1.N33 - m2.N33, m1.N34 - m2.N34,
                                  m1.N41 - m2.N41, m1.N42 - m2.N42, m1.N43 - m2.N43, m1.N44 - m2.N44);
        }

        // : ulong:

        /// <summary>Standard difference of two unsigned long integers.</summary>
        public static ulong DifferenceStandard(ulong n1, ulong n2) {
            // Unsigned subtraction wraps when n2 exceeds n1 in the default unchecked context, so 3
            // - 5 yields 2^64 - 2 rather than a negative value.
            return n1 - n2;
        }

        // : Natural2:

        /// <summary>Standard difference of two 2-dimensional vectors of unsigned long integers.</summary>
        public static Natural2 DifferenceStandard(Natural2 v1, Natural2 v2) {
            // Each component wraps independently when the right-hand value is larger, as with the
            // scalar ulong overload.
            return new Natural2(v1.N1 - v2.N1, v1.N2 - v2.N2);
        }

        // : Natural3:

        /// <summary>Standard difference of two 3-dimensional vectors of unsigned long integers.</summary>
        public static Natural3 DifferenceStandard(Natural3 v1, Natural3 v2) {
            return new Natural3(v1.N1 - v2.N1, v1.N2 - v2.N2, v1.N3 - v2.N3);
        }

        // : Natural4:

        /// <summary>Standard difference of two 4-dimensional vectors of unsigned long integers.</summary>
        public static Natural4 DifferenceStandard(Natural4 v1, Natural4 v2) {
            return new Natural4(v1.N1 - v2.N1, v1.N2 - v2.N2, v1.N3 - v2.N3, v1.N4 - v2.N4);
        }

        // : Natural2x2:

        /// <summary>Standard difference of two 2x2 matrices of unsigned long integers.</summary>
        public static Natural2x2 DifferenceStandard(Natural2x2 m1, Natural2x2 m2) {
            return new Natural2x2(m1.N11 - m2.N11, m1.N12 - m2.N12,
                                  m1.N21 - m2.N21, m1.N22 - m2.N22);
        }

        // : Natural3x3:

        /// <summary>Standard difference of two 3x3 matrices of unsigned long integers.</summary>
        public static Natural3x3 DifferenceStandard(Natural3x3 m1, Natural3x3 m2) {
            return new Natural3x3(m1.N11 - m2.N11, m1.N12 - m2.N12, m1.N13 - m2.N13,
                                  m1.N21 - m2.N21, m1.N22 - m2.N22, m1.N23 - m2.N23,
                                  m1.N31 - m2.N31, m1.N32 - m2.N32, m1.N33 - m2.N33);
        }

        // : Natural4x4:

        /// <summary>Standard difference of two 4x4 matrices of unsigned long integers.</summary>
        public static Natural4x4 DifferenceStandard(Natural4x4 m1, Natural4x4 m2) {
            return new Natural4x4(m1.N11 - m2.N11, m1.N12 - m2.N12, m1.N13 - m2.N13, m1.N14 - m2.N14,
                                  m1.N21 - m2.N21, m1.N22 - m2.N22, m1.N23 - m2.N23, m1.N24 - m2.N24,
                                  m1.N31 - m2.N31, m1.N32 - m2.N32, m1.N33 - m2.N33, m1.N34 - m2.N34,
                                  m1.N41 - m2.N41, m1.N42 - m2.N42, m1.N43 - m2.N43, m1.N44 - m2.N44);
        }

        // : double:

        /// <summary>Standard difference of two doubles.</summary>
        public static double DifferenceStandard(double x1, double x2) {
            return x1 - x2;
        }

        // : Real2:

        /// <summary>Standard difference of two 2-dimensional vectors of doubles.</summary>
        public static Real2 DifferenceStandard(Real2 v1, Real2 v2) {
            return new Real2(v1.X1 - v2.X1, v1.X2 - v2.X2);
        }

        // : Real3:

        /// <summary>Standard difference of two 3-dimensional vectors of doubles.</summary>
        public static Real3 DifferenceStandard(Real3 v1, Real3 v2) {
            return new Real3(v1.X1 - v2.X1, v1.X2 - v2.X2, v1.X3 - v2.X3);
        }

        // : Real4:

        /// <summary>Standard difference of two 4-dimensional vectors of doubles.</summary>
        public static Real4 DifferenceStandard(Real4 v1, Real4 v2) {
            return new Real4(v1.X1 - v2.X1, v1.X2 - v2.X2, v1.X3 - v2.X3, v1.X4 - v2.X4);
        }

        // : Real2x2:

        /// <summary>Standard difference of two 2x2 matrices of doubles.</summary>
        public static Real2x2 DifferenceStandard(Real2x2 m1, Real2x2 m2) {
            return new Real2x2(m1.X11 - m2.X11, m1.X12 - m2.X12,
                               m1.X21 - m2.X21, m1.X22 - m2.X22);
        }

        // : Real3x3:

        /// <summary>Standard difference of two 3x3 matrices of doubles.</summary>
        public static Real3x3 DifferenceStandard(Real3x3 m1, Real3x3 m2) {
            return new Real3x3(m1.X11 - m2.X11, m1.X12 - m2.X12, m1.X13 - m2.X13,
                               m1.X21 - m2.X21, m1.X22 - m2.X22, m1.X23 - m2.X23,
                               m1.X31 - m2.X31, m1.X32 - m2.X32, m1.X33 - m2.X33);
        }

        // : Real4x4:

        /// <summary>Standard difference of two 4x4 matrices of doubles.</summary>
        public static Real4x4 DifferenceStandard(Real4x4 m1, Real4x4 m2) {
            return new Real4x4(m1.X11 - m2.X11, m1.X12 - m2.X12, m1.X13 - m2.X13, m1.X14 - m2.X14,
                               m1.X21 - m2.X21, m1.X22 - m2.X22, m1.X23 - m2.X23, m1.X24 - m2.X24,
                               m1.X31 - m2.X31, m1.X32 - m2.X32, m1.X33 - m2.X33, m1.X34 - m2.X34,
                               m1.X41 - m2.X41, m1.X42 - m2.X42, m1.X43 - m2.X43, m1.X44 - m2.X44);
        }

        // : Quaternion:
        
        /// <summary>Standard difference of two quaternions.</summary>
        public static Quaternion DifferenceStandard(Quaternion q1, Quaternion q2) {
            return new Quaternion(q1.X - q2.X, q1.Y - q2.Y, q1.Z - q2.Z, q1.W - q2.W);
        }

        // : double:

        /// <summary>Distance between two points on a line.</summary>  
        public static double Distance(double x1, double x2) {
            // For infinities of the same sign the difference is NaN, so the distance is NaN rather
            // than zero.
            return Abs(x1 - x2);
        }

        // : Real2:

        /// <summary>Distance between two points in a plane.</summary>  
        public static double Distance(Real2 v1, Real2 v2) {
            Real2 u = DifferenceStandard(v1, v2);
            // The square root of the dot product of the difference with itself is the Euclidean
            // length; for (0, 0) and (3, 4) it is sqrt(25) = 5. Very large coordinates can
            // overflow the squared terms to infinity even when the true distance fits in a double.
            return Sqrt(ProductDot(u, u));
        }

        // : Real3:

        /// <summary>Distance between two points in space.</summary>  
        public static double Distance(Real3 v1, Real3 v2) {
            Real3 u = DifferenceStandard(v1, v2);
            return Sqrt(ProductDot(u, u));
        }

        // : Real4:

        /// <summary>Distance between two points in 4-dimensional space.</summary>  
        public static double Distance(Real4 v1, Real4 v2) {
            Real4 u = DifferenceStandard(v1, v2);
            return Sqrt(ProductDot(u, u));
        }

        /// <summary>Squared distance between two points in a plane.</summary>
        public static double DistanceSquared(Real2 v1, Real2 v2) {
            Real2 d = DifferenceStandard(v1, v2);
            // Omits the square root, so it is cheaper and keeps ordering for comparisons; for (0,
            // 0) and (3, 4) it returns 25.
            return ProductDot(d, d);
        }

        /// <summary>Squared distance between two points in space.</summary>
        public static double DistanceSquared(Real3 v1, Real3 v2) {
            Real3 d = DifferenceStandard(v1, v2);
            return ProductDot(d, d);
        }

        /// <summary>Squared distance between two points in 4-dimensional space.</summary>
        public static double DistanceSquared(Real4 v1, Real4 v2) {
            Real4 d = DifferenceStandard(v1, v2);
            return ProductDot(d, d);
        }

        // : double:

        /// <summary>Natural exponentiation function.</summary>
        public static double Exp(double x) {
            // Results above about 709.78 overflow to positive infinity, and large negative inputs
            // underflow to 0.
            return Trig.Exp(x);
        }

        // : Real2:

        /// <summary>Natural exponentiation of each coordinate of a 2-dimensional vector.</summary>  
        public static Real2 Exp(Real2 v) {
            return new Real2(Trig.Exp(v.X1), Trig.Exp(v.X2));
        }

        // : Real3:

        /// <summary>Natural exponentiation of each coordinate of a 3-dimensional vector.</summary>  
        public static Real3 Exp(Real3 v) {
            return new Real3(Trig.Exp(v.X1), Trig.Exp(v.X2), Trig.Exp(v.X3));
        }

        // : Real4:

        /// <summary>Natural exponentiation of each coordinate of a 4-dimensional vector.</summary>  
        public static Real4 Exp(Real4 v) {
            return new Real4(Trig.Exp(v.X1), Trig.Exp(v.X2), Trig.Exp(v.X3), Trig.Exp(v.X4));
        }

        // : Real2x2:

        /// <summary>Natural exponentiation of each element of a 2x2 matrix of doubles.</summary>  
        public static Real2x2 Exp(Real2x2 m) {
            return new Real2x2(Trig.Exp(m.X11), Trig.Exp(m.X12),
                               Trig.Exp(m.X21), Trig.Exp(m.X22));
        }

        // : Real3x3:

        /// <summary>Natural exponentiation of each element of a 3x3 matrix of doubles.</summary>  
        public static Real3x3 Exp(Real3x3 m) {
            return new Real3x3(Trig.Exp(m.X11), Trig.Exp(m.X12), Trig.Exp(m.X13),
                               Trig.Exp(m.X21), Trig.Exp(m.X22), Trig.Exp(m.X23),
                               Trig.Exp(m.X31), Trig.Exp(m.X32), Trig.Exp(m.X33));
        }

        // : Real4x4:

        /// <summary>Natural exponentiation of each element of a 4x4 matrix of doubles.</summary>  
        public static Real4x4 Exp(Real4x4 m) {
            return new Real4x4(Trig.Exp(m.X11), Trig.Exp(m.X12), Trig.Exp(m.X13), Trig.Exp(m.X14),
                               Trig.Exp(m.X21), Trig.Exp(m.X22), Trig.Exp(m.X23), Trig.Exp(m.X24),
                               Trig.Exp(m.X31), Trig.Exp(m.X32), Trig.Exp(m.X33), Trig.Exp(m.X34),
                               Trig.Exp(m.X41), Trig.Exp(m.X42), Trig.Exp(m.X43), Trig.Exp(m.X44));
        }

        // : double:

        /// <summary>Floor of a double.</summary>
        public static double Floor(double x) {
            // Rounds toward negative infinity, so -1.5 becomes -2, not -1.
            return Trig.Floor(x);
        }

        // : Real2:

        /// <summary>Floor of each coordinate of a 2-dimensional vector.</summary>  
        public static Real2 Floor(Real2 v) {
            return new Real2(Trig.Floor(v.X1), Trig.Floor(v.X2));
        }

        // : Real3:

        /// <summary>Floor of each coordinate of a 3-dimensional vector.</summary>  
        public static Real3 Floor(Real3 v) {
            return new Real3(Trig.Floor(v.X1), Trig.Floor(v.X2), Trig.Floor(v.X3));
        }

        // : Real4:

        /// <summary>Floor of each coordinate of a 4-dimensional vector.</summary>  
        public static Real4 Floor(Real4 v) {
            return new Real4(Trig.Floor(v.X1), Trig.Floor(v.X2), Trig.Floor(v.X3), Trig.Floor(v.X4));
        }

        // : Real2x2:

        /// <summary>Floor of each element of a 2x2 matrix of doubles.</summary>  
        public static Real2x2 Floor(Real2x2 m) {
            return new Real2x2(Trig.Floor(m.X11), Trig.Floor(m.X12),
                               Trig.Floor(m.X21), Trig.Floor(m.X22));
        }

        // : Real3x3:

        /// <summary>Floor of each element of a 3x3 matrix of doubles.</summary>  
        public static Real3x3 Floor(Real3x3 m) {
            return new Real3x3(Trig.Floor(m.X11), Trig.Floor(m.X12), Trig.Floor(m.X13),
                               Trig.Floor(m.X21), Trig.Floor(m.X22), Trig.Floor(m.X23),
                               Trig.Floor(m.X31), Trig.Floor(m.X32), Trig.Floor(m.X33));
        }

        // : Real4x4:

        /// <summary>Floor of each element of a 4x4 matrix of doubles.</summary>  
        public static Real4x4 Floor(Real4x4 m) {
            return new Real4x4(Trig.Floor(m.X11), Trig.Floor(m.X12), Trig.Floor(m.X13), Trig.Floor(m.X14),
                               Trig.Floor(m.X21), Trig.Floor(m.X22), Trig.Floor(m.X23), Trig.Floor(m.X24),
                               Trig.Floor(m.X31), Trig.Floor(m.X32), Trig.Floor(m.X33), Trig.Floor(m.X34),
                               Trig.Floor(m.X41), Trig.Floor(m.X42), Trig.Floor(m.X43), Trig.Floor(m.X44));
        }

        // : double:

        /// <summary>Returns the inverse of an element, i.e. 1 / x, with value of x != 0.</summary>
        public static double Inverse(double x) {
            // Zero is not rejected: 1.0 / 0 yields positive or negative infinity depending on the
            // sign of the zero.
            return (1.0 / x);
        }

        // : Real2:
        
        /// <summary>Inverse of a 2-dimensional vector.</summary>  
        public static Real2 Inverse(Real2 v) {
            // This is the component-wise reciprocal, not a matrix or geometric inverse; a zero
            // component becomes infinity.
            return new Real2(1 / v.X1, 1 / v.X2);
        }

        // : Real3:

        /// <summary>Inverse of a 3-dimensional vector.</summary>  
        public static Real3 Inverse(Real3 v) {
            return new Real3(1 / v.X1, 1 / v.X2, 1 / v.X3);
        }

        // : Real4:
        
        /// <summary>Inverse of a 4-dimensional vector.</summary>  
        public static Real4 Inverse(Real4 v) {
            return new Real4(1 / v.X1, 1 / v.X2, 1 / v.X3, 1 / v.X4);
        }

        // : Real2x2:

        /// <summary>Inverse of a 2x2 Real-number matrix.</summary>
        public static Real2x2 Inverse(Real2x2 m) {
            // No check for a zero determinant: a singular matrix gives an infinite or NaN factor,
            // and every element of the result becomes infinite or NaN rather than an exception
            // being thrown. The result is the adjugate scaled by 1/det, so for [[a, b], [c, d]] it
            // is [[d, -b], [-c, a]] / (ad - bc); for [[4, 7], [2, 6]] the determinant is 10 and
            // the inverse is [[0.6, -0.7], [-0.2, 0.4]].
            double det_inverse = 1 / m.Determinant;
            return new Real2x2(m.X22 * det_inverse, m.X12 * det_inverse * (-1),
                               m.X21 * det_inverse * (-1), m.X11 * det_inverse);
        }

        // : Real3x3:

        /// <summary>Inverse of a 3x3 matrix</summary>  
        public static Real3x3 Inverse(Real3x3 m) {
            // inverse of determinant of 3x3 matrix
            double det_inverse = 1 / m.Determinant;
            // minors by index of 3x3 matrix
            double p1 = (m.X22 * m.X33 - m.X32 * m.X23) * det_inverse;
            // Each p is a cofactor already transposed into its adjugate position and scaled by
            // 1/det, so p1..p9 fill the result row by row; p2, for example, is the cofactor of
            // element (2,1) placed at (1,2), which is why its products mix rows one and three.
            double p2 = (m.X13 * m.X32 - m.X12 * m.X33) * det_inverse;
            double p3 = (m.X12 * m.X23 - m.X13 * m.X22) * det_inverse;
            double p4 = (m.X23 * m.X31 - m.X21 * m.X33) * det_inverse;
            double p5 = (m.X11 * m.X33 - m.X13 * m.X31) * det_inverse;
            double p6 = (m.X21 * m.X13 - m.X11 * m.X23) * det_inverse;
            double p7 = (m.X21 * m.X32 - m.X31 * m.X22) * det_inverse;
            double p8 = (m.X31 * m.X12 - m.X11 * m.X32) * det_inverse;
            double p9 = (m.X11 * m.X22 - m.X21 * m.X12) * det_inverse;
            // inverse of 3x3 matrix
            return new Real3x3(p1, p2, p3, p4, p5, p6, p7, p8, p9);
        }

        // : Real4x4:

        /// <summary>Inverse of a 4x4 matrix.</summary>  
        public static Real4x4 Inverse(Real4x4 m) {
            // Terms calculated
            double p1 = m.X22 * m.X33 * m.X44 - 
                        m.X22 * m.X34 * m.X43 + 
                        m.X32 * m.X24 * m.X43 - 
                        m.X32 * m.X23 * m.X44 + 
                        m.X42 * m.X23 * m.X34 - 
                        m.X42 * m.X24 * m.X33;

            // Like p1, the remaining p values are the cofactors of the transposed positions (the
            // adjugate entries in row-major order); the column-one entries p1, p5, p9 and p13 are
            // also reused below to expand the determinant along the first row.
            double p2 = m.X12 * m.X34 * m.X43 - 
                        m.X12 * m.X33 * m.X44 + 
                        m.X32 * m.X13 * m.X44 - 
                        m.X32 * m.X14 * m.X43 + 
                        m.X42 * m.X14 * m.X33 - 
                        m.X42 * m.X13 * m.X34;

            double p3 = m.X12 * m.X23 * m.X44 - 
                        m.X12 * m.X24 * m.X43 + 
                        m.X22 * m.X14 * m.X43 - 
                        m.X22 * m.X13 * m.X44 + 
                        m.X42 * m.X13 * m.X24 - 
                        m.X42 * m.X14 * m.X23;

            double p4 = m.X12 * m.X24 * m.X33 - 
                        m.X12 * m.X23 * m.X34 + 
                        m.X22 * m.X13 * m.X34 - 
                        m.X22 * m.X14 * m.X33 + 
                        m.X32 * m.X14 * m.X23 - 
                        m.X32 * m.X13 * m.X24;

            double p5 = m.X21 * m.X34 * m.X43 - 
                        m.X21 * m.X33 * m.X44 + 
                        m.X31 * m.X23 * m.X44 - 
                        m.X31 * m.X24 * m.X43 + 
                        m.X41 * m.X24 * m.X33 - 
                        m.X41 * m.X23 * m.X34;

            double p6 = m.X11 * m.X33 * m.X44 - 
                        m.X11 * m.X34 * m.X43 + 
                        m.X31 * m.X14 * m.X43 - 
                        m.X31 * m.X13 * m.X44 + 
                        m.X41 * m.X13 * m.X34 - 
                        m.X41 * m.X14 * m.X33;

            double p7 = m.X11 * m.X24 * m.X43 - 
                        m.X11 * m.X23 * m.X44 + 
                        m.X21 * m.X13 * m.X44 - 
                        m.X21 * m.X14 * m.X43 + 
                        m.X41 * m.X14 * m.X23 - 
                        m.X41 * m.X13 * m.X24;

            double p8 = m.X11 * m.X23 * m.X34 - 
                        m.X11 * m.X24 * m.X33 + 
                        m.X21 * m.X14 * m.X33 - 
                        m.X21 * m.X13 * m.X34 + 
                        m.X31 * m.X13 * m.X24 - 
                        m.X31 * m.X14 * m.X23;

            double p9 = m.X21 * m.X32 * m.X44 - 
                        m.X21 * m.X34 * m.X42 + 
                        m.X31 * m.X24 * m.X42 - 
                        m.X31 * m.X22 * m.X44 + 
                        m.X41 * m.X22 * m.X34 - 
                        m.X41 * m.X24 * m.X32;

            double p10 = m.X11 * m.X34 * m.X42 - 
                         m.X11 * m.X32 * m.X44 + 
                         m.X31 * m.X12 * m.X44 - 
                         m.X31 * m.X14 * m.X42 + 
                         m.X41 * m.X14 * m.X32 - 
                         m.X41 * m.X12 * m.X34;

            double p11 = m.X11 * m.X22 * m.X44 - 
                         m.X11 * m.X24 * m.X42 + 
                         m.X21 * m.X14 * m.X42 - 
                         m.X21 * m.X12 * m.X44 + 
                         m.X41 * m.X12 * m.X24 - 
                         m.X41 * m.X14 * m.X22;

            double p12 = m.X11 * m.X24 * m.X32 - 
                         m.X11 * m.X22 * m.X34 + 
                         m.X21 * m.X12 * m.X34 - 
                         m.X21 * m.X14 * m.X32 + 
                         m.X31 * m.X14 * m.X22 - 
                         m.X31 * m.X12 * m.X24;

            double p13 = m.X21 * m.X33 * m.X42 -
                         m.X21 * m.X32 * m.X43 + 
                         m.X31 * m.X22 * m.X43 - 
                         m.X31 * m.X23 * m.X42 + 
                         m.X41 * m.X23 * m.X32 - 
                         m.X41 * m.X22 * m.X33;

            double p14 = m.X11 * m.X32 * m.X43 - 
                         m.X11 * m.X33 * m.X42 + 
                         m.X31 * m.X13 * m.X42 - 
                         m.X31 * m.X12 * m.X43 + 
                         m.X41 * m.X12 * m.X33 - 
                         m.X41 * m.X13 * m.X32;

            double p15 = m.X11 * m.X23 * m.X42 - 
                         m.X11 * m.X22 * m.X43 + 
                         m.X21 * m.X12 * m.X43 - 
                         m.X21 * m.X13 * m.X42 + 
                         m.X41 * m.X13 * m.X22 - 
                         m.X41 * m.X12 * m.X23;

            // The determinant is formed only after all sixteen adjugate terms, from the first row
            // of m and the first column of the adjugate (p1, p5, p9, p13), so its value agrees
            // with the same cofactors used in the result.
            double p16 = m.X11 * m.X22 * m.X33 - 
                         m.X11 * m.X23 * m.X32 + 
                         m.X21 * m.X13 * m.X32 - 
                         m.X21 * m.X12 * m.X33 + 
                         m.X31 * m.X12 * m.X23 - 
                         m.X31 * m.X13 * m.X22;

            // Inverse of the determinant of the matrix
            double d = 1 / (m.X11 * p1 + 
                            m.X12 * p5 + 
                            m.X13 * p9 + 
                            m.X14 * p13);

            // Returned matrix
            return new Real4x4(p1 * d, p2 * d, p3 * d,  p4 * d,
                               p5 * d, p6 * d, p7 * d,  p8 * d,
                               p9 * d, p10 * d, p11 * d, p12 * d,
                               p13 * d, p14 * d, p15 * d, p16 * d);
        }

        // : Quaternion:

        /// <summary>Inverse of a quaternion.</summary>  
        public static Quaternion Inverse(Quaternion q) {
            // The conjugate divided by the squared magnitude is the inverse; for a unit quaternion
            // this is just the conjugate. For q = (0, 0, 0, 2) the squared magnitude is 4 and the
            // inverse is (0, 0, 0, 0.5). A zero quaternion divides by zero and yields non-finite
            // components.
            return q.Conjugated / q.MagnitudeSquared;
        }

        // : double:

        /// <summary>Relative difference of a double's value divided by a relative distance between minimum and maximum values, so that
        /// when equal to 0 then that double corresponds to the minimum value, when equal to 1 it corresponds to the maximum value,
        /// and when between 0 and 1 it corresponds to a relative distance on a line segment between minimum and maximum values.</summary>  
        public static double InverseLerp(double x, double min, double max, bool clamp = false) {
            // When max equals min the divisor is zero and q becomes infinite or NaN; clamping
            // cannot repair a NaN. Example: x = 15, min = 10, max = 20 gives 0.5; x = 25 gives 1.5
            // unless clamp is true, when it becomes 1.
            double q = (x - min) / (max - min);
            return clamp ? Clamp(q, 0, 1) : q;
        }
        
        // : Real2:

        /// <summary>Relative difference of a vector's value divided by a relative distance between minimum and maximum values,
        /// so that when equal to 0 then that vector corresponds to the minimum value, when equal to 1 it corresponds to the maximum value,
        /// and when between 0 and 1 it corresponds to a relative distance on a line segment between minimum and maximum values.</summary>  
        public static Real2 InverseLerp(Real2 v, Real2 min, Real2 max, bool clamp = false) {
            // The subtraction and division are per component, so each coordinate is normalised
            // against its own range and any component with max equal to min produces an infinite
            // or NaN coordinate independently of the others.
            Real2 q = (v - min) / (max - min);
            return clamp ? Clamp(q, 0, 1) : q;
        }

        // : Real3:

        /// <summary>Relative difference of a vector's value divided by a relative distance between minimum and maximum values,
        /// so that when equal to 0 then that vector corresponds to the minimum value, when equal to 1 it corresponds to the maximum value,
        /// and when between 0 and 1 it corresponds to a relative distance on a line segment between minimum and maximum values.</summary>  
        public static Real3 InverseLerp(Real3 v, Real3 min, Real3 max, bool clamp = false) {
            // Per-component division, as in the 2-dimensional overload: a zero range in any
            // coordinate affects only that coordinate.
            Real3 q = (v - min) / (max - min);
            return clamp ? Clamp(q, 0, 1) : q;
        }

        // : Real4:

        /// <summary>Relative difference of a vector's value divided by a relative distance between minimum and maximum values,
        /// so that when equal to 0 then that vector corresponds to the minimum value, when equal to 1 it corresponds to the maximum value,
        /// and when between 0 and 1 it corresponds to a relative distance on a line segment between minimum and maximum values.</summary>  
        public static Real4 InverseLerp(Real4 v, Real4 min, Real4 max, bool clamp = false) {
            // Per-component division, as in the 2-dimensional overload: a zero range in any
            // coordinate affects only that coordinate.
            Real4 q = (v - min) / (max - min);
            return clamp ? Clamp(q, 0, 1) : q;
        }

        // : Integer2x2:

        /// <summary>True if the elements of an Integer-number 2x2 matrix mirrored across the diagonal
        /// going from top-left to bottom-right are negatives of each other (i.e. elements N12 = -N21).</summary>
        public static bool IsAntiSymmetric(Integer2x2 m) {
            // Diagonal elements are not checked, so a matrix with a non-zero diagonal can still
            // return true. Negating the minimum long value overflows back to itself in unchecked
            // arithmetic.
            return m.N12.Equals(-m.N21);
        }

        // : Integer3x3:

        /// <summary>True if the elements of an Integer-number 3x3 matrix mirrored across the diagonal
        /// going from top-left to bottom-right are negatives of each other (i.e. elements N12 = -N21, etc).</summary>
        public static bool IsAntiSymmetric(Integer3x3 m) {
            return m.N12.Equals(-m.N21) && m.N13.Equals(-m.N31) && m.N23.Equals(-m.N32);
        }

        // : Integer4x4:

        /// <summary>True if the elements of an Integer-number 4x4 matrix mirrored across the diagonal
        /// going from top-left to bottom-right are negatives of each other (i.e. elements N12 = -N21, etc).</summary>
        public static bool IsAntiSymmetric(Integer4x4 m) {
            return m.N12.Equals(-m.N21) &&
                   m.N13.Equals(-m.N31) &&
                   m.N14.Equals(-m.N41) &&
                   m.N23.Equals(-m.N32) &&
                   m.N24.Equals(-m.N42) &&
                   m.N34.Equals(-m.N43);
        }

        // : Real2x2:

        /// <summary>True if the elements of a Real-number 2x2 matrix mirrored across the diagonal
        /// going from top-left to bottom-right are negatives of each other (i.e. elements X12 = -X21).</summary>
        public static bool IsAntiSymmetric(Real2x2 m) {
            // This is an exact comparison with double.Equals, with no tolerance, so values that
            // differ only by rounding are not treated as anti-symmetric; double.Equals does treat
            // NaN as equal to NaN. Diagonal elements are not checked.
            return m.X12.Equals(-m.X21);
        }

        // : Real3x3:

        /// <summary>True if the elements of a Real-number 3x3 matrix mirrored across the diagonal
        /// going from top-left to bottom-right are negatives of each other (i.e. elements X12 = -X21, etc).</summary>
        public static bool IsAntiSymmetric(Real3x3 m) {
            // Exact comparison without tolerance; only the three pairs above the diagonal are
            // tested against their mirrors below it.
            return m.X12.Equals(-m.X21) && m.X13.Equals(-m.X31) && m.X23.Equals(-m.X32);
        }

        // : Real4x4:

        /// <summary>True if the elements of a Real-number 4x4 matrix mirrored across the diagonal
        /// going from top-left to bottom-right are negatives of each other (i.e. elements X12 = -X21, etc).</summary>
        public static bool IsAntiSymmetric(Real4x4 m) {
            // Exact comparison without tolerance; the six off-diagonal pairs are each tested once,
            // and the diagonal is ignored.
            return m.X12.Equals(-m.X21) &&
                   m.X13.Equals(-m.X31) &&
                   m.X14.Equals(-m.X41) &&
                   m.X23.Equals(-m.X32) &&
                   m.X24.Equals(-m.X42) &&
                   m.X34.Equals(-m.X43);
        }

        // : double:

        /// <summary>True if a difference of two points on a line is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of two points on a line is less than or equal to an accepted tolerance,
        /// namely x1, x2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(double x1, double x2, double epsilon = 1e-06) {
            // The comparison is absolute, not relative, so for large magnitudes the default 1e-06
            // is tighter than the rounding step of a double, and for tiny magnitudes it accepts
            // values that differ by many orders. Any NaN operand makes this false.
            return Trig.Abs(x1 - x2) <= epsilon;
        }

        // : Real2:

        /// <summary>True if a difference of two 2-dimensional vectors is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all of the corresponding components x, y of two 2-dimensional vectors
        /// is less than or equal to an accepted tolerance, namely v1, v2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Real2 v1, Real2 v2, double epsilon = 1e-06) {
            // Each component is tested on its own against epsilon (a box test, not a Euclidean
            // distance), so the vectors may differ by up to epsilon times the square root of the
            // dimension overall.
            return Trig.Abs(v1.X1 - v2.X1) <= epsilon &&
                   Trig.Abs(v1.X2 - v2.X2) <= epsilon;
        }

        // : Real3:

        /// <summary>True if a difference of two 3-dimensional vectors is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all of the corresponding components x, y, z of two 3-dimensional vectors
        /// is less than or equal to an accepted tolerance, namely v1, v2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Real3 v1, Real3 v2, double epsilon = 1e-06) {
            return Trig.Abs(v1.X1 - v2.X1) <= epsilon &&
                   Trig.Abs(v1.X2 - v2.X2) <= epsilon && 
                   Trig.Abs(v1.X3 - v2.X3) <= epsilon;
        }

        // : Real4:

        /// <summary>True if a difference of two 4-dimensional vectors is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all of the corresponding components x, y, z, w of two 4-dimensional vectors
        /// is less than or equal to an accepted tolerance, namely v1, v2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Real4 v1, Real4 v2, double epsilon = 1e-06) {
            return Trig.Abs(v1.X1 - v2.X1) <= epsilon &&
                   Trig.Abs(v1.X2 - v2.X2) <= epsilon && 
                   Trig.Abs(v1.X3 - v2.X3) <= epsilon && 
                   Trig.Abs(v1.X4 - v2.X4) <= epsilon;
        }

        // : Real2x2:

        /// <summary>True if a difference of two 2x2 matrices is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all corresponding elements of two 2x2 matrices is less than or equal to
        /// an accepted tolerance, namely m1, m2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Real2x2 m1, Real2x2 m2, double epsilon = 1e-06) {
            return Trig.Abs(m1.X11 - m2.X11) <= epsilon &&
                   Trig.Abs(m1.X12 - m2.X12) <= epsilon &&
                   Trig.Abs(m1.X21 - m2.X21) <= epsilon &&
                   Trig.Abs(m1.X22 - m2.X22) <= epsilon;
        }

        // : Real3x3:

        /// <summary>True if a difference of two 3x3 matrices is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all corresponding elements of two 3x3 matrices is less than or equal to
        /// an accepted tolerance, namely m1, m2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Real3x3 m1, Real3x3 m2, double epsilon = 1e-06) {
            return Trig.Abs(m1.X11 - m2.X11) <= epsilon &&
                   Trig.Abs(m1.X12 - m2.X12) <= epsilon && 
                   Trig.Abs(m1.X13 - m2.X13) <= epsilon && 
                   Trig.Abs(m1.X21 - m2.X21) <= epsilon && 
                   Trig.Abs(m1.X22 - m2.X22) <= epsilon && 
                   Trig.Abs(m1.X23 - m2.X23) <= epsilon && 
                   Trig.Abs(m1.X31 - m2.X31) <= epsilon && 
                   Trig.Abs(m1.X32 - m2.X32) <= epsilon && 
                   Trig.Abs(m1.X33 - m2.X33) <= epsilon;
        }

        // : Real4x4:

        /// <summary>True if a difference of two 4x4 matrices is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all corresponding elements of two 4x4 matrices is less than or equal to
        /// an accepted tolerance, namely m1, m2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Real4x4 m1, Real4x4 m2, double epsilon = 1e-06) {
            return Trig.Abs(m1.X11 - m2.X11) <= epsilon && 
                   Trig.Abs(m1.X12 - m2.X12) <= epsilon && 
                   Trig.Abs(m1.X13 - m2.X13) <= epsilon && 
                   Trig.Abs(m1.X14 - m2.X14) <= epsilon && 
                   Trig.Abs(m1.X21 - m2.X21) <= epsilon && 
                   Trig.Abs(m1.X22 - m2.X22) <= epsilon && 
                   Trig.Abs(m1.X23 - m2.X23) <= epsilon && 
                   Trig.Abs(m1.X24 - m2.X24) <= epsilon && 
                   Trig.Abs(m1.X31 - m2.X31) <= epsilon && 
                   Trig.Abs(m1.X32 - m2.X32) <= epsilon && 
                   Trig.Abs(m1.X33 - m2.X33) <= epsilon && 
                   Trig.Abs(m1.X34 - m2.X34) <= epsilon && 
                   Trig.Abs(m1.X41 - m2.X41) <= epsilon && 
                   Trig.Abs(m1.X42 - m2.X42) <= epsilon && 
                   Trig.Abs(m1.X43 - m2.X43) <= epsilon && 
                   Trig.Abs(m1.X44 - m2.X44) <= epsilon;
        }

        // : Quaternion:

        /// <summary>True if a difference of two quaternions is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of comparison probability.</summary>
        /// <returns>True if the absolute difference of all of the corresponding components x, y, z, w of two quaternions
        /// is less than or equal to an accepted tolerance, namely q1, q2 are approximately equal to each other.</returns>  
        public static bool IsApproxEqual(Quaternion q1, Quaternion q2, double epsilon = 1e-06) {
            // Components are compared directly, so q and -q, which represent the same rotation,
            // are not reported as equal.
            return Trig.Abs(q1.X - q2.X) <= epsilon &&
                   Trig.Abs(q1.Y - q2.Y) <= epsilon &&
                   Trig.Abs(q1.Z - q2.Z) <= epsilon &&
                   Trig.Abs(q1.W - q2.W) <= epsilon;
        }

        // : double:

        /// <summary>True if a double value is approximately equal to unity one, within a tolerance of 1e-06.</summary>  
        public static bool IsApproxUnit(double x) {
            // Delegates to the double overload with the tolerance fixed at 1e-06; callers cannot
            // widen it.
            return IsApproxEqual(x, 1, 1e-06);
        }

        // : Real2:

        /// <summary>True if a 2-dimensional vector's inner product with it self is approximately equal to unity one,
        /// within a tolerance of 1e-06.</summary>  
        public static bool IsApproxUnit(Real2 v) {
            // The test uses the squared length, so the accepted band on the length itself is
            // roughly half as wide: a squared length of 1 ± 1e-06 corresponds to a length of about
            // 1 ± 5e-07.
            return IsApproxEqual(Function.ProductDot(v, v), 1, 1e-06);
        }

        // : Real3:

        /// <summary>True if a 3-dimensional vector's inner product with it self is approximately equal to unity one,
        /// within a tolerance of 1e-06.</summary>  
        public static bool IsApproxUnit(Real3 v) {
            return IsApproxEqual(Function.ProductDot(v, v), 1, 1e-06);
        }

        // : Real4:

        /// <summary>True if a 4-dimensional vector's inner product with it self is approximately equal to unity one,
        /// within a tolerance of 1e-06.</summary>  
        public static bool IsApproxUnit(Real4 v) {
            return IsApproxEqual(Function.ProductDot(v, v), 1, 1e-06);
        }

        // : double:

        /// <summary>True if a double value is approximately equal to zero, where epsilon is a tolerance that default value is
        /// equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(double x1, double epsilon = 1e-06) {
            // Uses <=, so a value exactly equal to epsilon counts as zero; with epsilon of 0 only
            // exact zeros pass, and NaN never does.
            return Trig.Abs(x1) <= epsilon;
        }

        // : Real2:

        /// <summary>True if each corresponding coordinate of a 2-dimensional vector is approximately equal to zero, where epsilon is a
        /// tolerance that default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(Real2 v1, double epsilon = 1e-06) {
            // Every coordinate must be within epsilon on its own; a single coordinate outside the
            // tolerance makes the whole vector non-zero.
            return Trig.Abs(v1.X1) <= epsilon &&
                   Trig.Abs(v1.X2) <= epsilon;
        }

        // : Real3:

        /// <summary>True if each corresponding coordinate of a 3-dimensional vector is approximately equal to zero, where epsilon is a
        /// tolerance that default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(Real3 v1, double epsilon = 1e-06) {
            return Trig.Abs(v1.X1) <= epsilon &&
                   Trig.Abs(v1.X2) <= epsilon &&
                   Trig.Abs(v1.X3) <= epsilon;
        }

        // : Real4:

        /// <summary>True if each corresponding coordinate of a 4-dimensional vector is approximately equal to zero, where epsilon is a
        /// tolerance that default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(Real4 v1, double epsilon = 1e-06) {
            return Trig.Abs(v1.X1) <= epsilon &&
                   Trig.Abs(v1.X2) <= epsilon &&
                   Trig.Abs(v1.X3) <= epsilon &&
                   Trig.Abs(v1.X4) <= epsilon;
        }

        // : Real2x2:

        /// <summary>True if each element of a 2x2 matrix is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(Real2x2 m1, double epsilon = 1e-06) {
            return Trig.Abs(m1.X11) <= epsilon &&
                   Trig.Abs(m1.X12) <= epsilon &&
                   Trig.Abs(m1.X21) <= epsilon &&
                   Trig.Abs(m1.X22) <= epsilon;
        }

        // : Real3x3:

        /// <summary>True if each element of a 3x3 matrix is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(Real3x3 m1, double epsilon = 1e-06) {
            return Trig.Abs(m1.X11) <= epsilon &&
                   Trig.Abs(m1.X12) <= epsilon &&
                   Trig.Abs(m1.X13) <= epsilon &&
                   Trig.Abs(m1.X21) <= epsilon &&
                   Trig.Abs(m1.X22) <= epsilon &&
                   Trig.Abs(m1.X23) <= epsilon &&
                   Trig.Abs(m1.X31) <= epsilon &&
                   Trig.Abs(m1.X32) <= epsilon &&
                   Trig.Abs(m1.X33) <= epsilon;
        }

        // : Real4x4:

        /// <summary>True if each element of a 4x4 matrix is approximately equal to zero, where epsilon is a tolerance that
        /// default value is equal to 1e-06 but can be set to any value, i.e. used to control that the error of probability is not exceeded.</summary>  
        public static bool IsApproxZero(Real4x4 m1, double epsilon = 1e-06) {
            return Trig.Abs(m1.X11) <= epsilon &&
                   Trig.Abs(m1.X12) <= epsilon &&
                   Trig.Abs(m1.X13) <= epsilon &&
                   Trig.Abs(m1.X14) <= epsilon &&
                   Trig.Abs(m1.X21) <= epsilon &&
                   Trig.Abs(m1.X22) <= epsilon &&
                   Trig.Abs(m1.X23) <= epsilon &&
                   Trig.Abs(m1.X24) <= epsilon &&
                   Trig.Abs(m1.X31) <= epsilon &&
                   Trig.Abs(m1.X32) <= epsilon &&
                   Trig.Abs(m1.X33) <= epsilon &&
                   Trig.Abs(m1.X34) <= epsilon &&
                   Trig.Abs(m1.X41) <= epsilon &&
                   Trig.Abs(m1.X42) <= epsilon &&
                   Trig.Abs(m1.X43) <= epsilon &&
                   Trig.Abs(m1.X44) <= epsilon;
        }

        // : Quaternion:

        /// <summary>True if each corresponding coordinate of a quaternion is approximately equal to zero, where epsilon is a
        /// tolerance that default value is equal to 1e-06 but can be set to any value, i.e. used to control probability.</summary>  
        public static bool IsApproxZero(Quaternion q1, double epsilon = 1e-06) {
            return Trig.Abs(q1.X) <= epsilon &&
                   Trig.Abs(q1.Y) <= epsilon &&
                   Trig.Abs(q1.Z) <= epsilon &&
                   Trig.Abs(q1.W) <= epsilon;
        }

        // : long:

        /// <summary>True if two long integers are equal.</summary>
        public static bool IsEqual(long n1, long n2) {
            // For integer types Equals is the same as ==; these overloads compare exactly and have
            // no tolerance.
            return n1.Equals(n2);
        }

        // : Integer2:

        /// <summary>True if corresponding Integer components x, y of two Integer-number 2-Vectors are equal.</summary>
        public static bool IsEqual(Integer2 v1, Integer2 v2) {
            // Components are compared with short-circuit evaluation, so the first mismatch ends
            // the check.
            return v1.N1.Equals(v2.N1) && v1.N2.Equals(v2.N2);
        }

        // : Integer3:

        /// <summary>True if corresponding Integer components x, y, z of two Integer-number 3-Vectors are equal.</summary>
        public static bool IsEqual(Integer3 v1, Integer3 v2) {
            return v1.N1.Equals(v2.N1) && v1.N2.Equals(v2.N2) && v1.N3.Equals(v2.N3);
        }

        // : Integer4:

        /// <summary>True if corresponding Integer components x, y, z, w of two Integer-number 4-Vectors are equal.</summary>
        public static bool IsEqual(Integer4 v1, Integer4 v2) {
            return v1.N1.Equals(v2.N1) && v1.N2.Equals(v2.N2) && v1.N3.Equals(v2.N3) && v1.N4.Equals(v2.N4);
        }

        // : Integer2x2:

        /// <summary>True if all corresponding Integer elements of two 2x2 matrices are equal.</summary>
        public static bool IsEqual(Integer2x2 m1,  Integer2x2 m2) {
            return m1.N11.Equals(m2.N11) && m1.N12.Equals(m2.N12) &&
                m1.N21.Equals(m2.N21) && m1.N22.Equals(m2.N22);
        }

        // : Integer3x3:

        /// <summary>True if all corresponding Integer elements of two 3x3 matrices are equal.</summary>
        public static bool IsEqual(Integer3x3 m1, Integer3x3 m2) {
            return m1.N11.Equals(m2.N11) && m1.N12.Equals(m2.N12) && m1.N13.Equals(m2.N13) &&
                   m1.N21.Equals(m2.N21) && m1.N22.Equals(m2.N22) && m1.N23.Equals(m2.N23) &&
                   m1.N31.Equals(m2.N31) && m1.N32.Equals(m2.N32) && m1.N33.Equals(m2.N33);
        }

        // : Integer4x4:

        /// <summary>True if all corresponding Integer elements of two 4x4 matrices are equal.</summary>
        public static bool IsEqual(Integer4x4 m1, Integer4x4 m2) {
            return m1.N11.Equals(m2.N11) && m1.N12.Equals(m2.N12) && m1.N13.Equals(m2.N13) && m1.N14.Equals(m2.N14) &&
                   m1.N21.Equals(m2.N21) && m1.N22.Equals(m2.N22) && m1.N23.Equals(m2.N23) && m1.N24.Equals(m2.N24) &&
                   m1.N31.Equals(m2.N31) && m1.N32.Equals(m2.N32) && m1.N33.Equals(m2.N33) && m1.N34.Equals(m2.N34) &&
                   m1.N41.Equals(m2.N41) && m1.N42.Equals(m2.N42) && m1.N43.Equals(m2.N43) && m1.N44.Equals(m2.N44);
        }

        // : ulong:

        /// <summary>True if two long unsigned integers are equal.</summary>
        public static bool IsEqual(ulong n1, ulong n2) {
            return n1.Equals(n2);
        }

    }
}
