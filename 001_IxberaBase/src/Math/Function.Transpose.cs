/*
 * Returns the transpose of a square matrix for each of four matrix types; every overload builds a
 * new matrix from the input's components, listed column by column.
 */
using System;

namespace Ixbera.Base.Math
{
    public static partial class Function
    {
        public static Natural4x4 Transpose(Natural4x4 m)
        {
            // The argument order reads the input down its columns, so entry N12 of the result is
            // m.N21, while N11, N22, N33 and N44 keep their place.
            return new Natural4x4(m.N11, m.N21, m.N31, m.N41,
                                 m.N12, m.N22, m.N32, m.N42,
                                 m.N13, m.N23, m.N33, m.N43,
                                 m.N14, m.N24, m.N34, m.N44);
        }
        
        public static Real2x2 Transpose(Real2x2 m)
        {
            return new Real2x2(m.X11, m.X21,
                               m.X12, m.X22);
        }

        public static Real3x3 Transpose(Real3x3 m)
        {
            return new Real3x3(m.X11, m.X21, m.X31,
                               m.X12, m.X22, m.X32,
                               m.X13, m.X23, m.X33);
        }

        public static Real4x4 Transpose(Real4x4 m)
        {
            return new Real4x4(m.X11, m.X21, m.X31, m.X41,
                               m.X12, m.X22, m.X32, m.X42,
                               m.X13, m.X23, m.X33, m.X43,
                               m.X14, m.X24, m.X34, m.X44);
        }
    }
}
