using System;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Immutable 4×4 matrix of ulong, stored row-major.
    /// </summary>
    public struct Natural4x4 : IEquatable<Natural4x4>
    {
        private readonly ulong _n11, _n12, _n13, _n14, _n21, _n22, _n23, _n24, _n31, _n32, _n33, _n34, _n41, _n42, _n43, _n44;

        public ulong N11 { get { return _n11; } }
        public ulong N12 { get { return _n12; } }
        public ulong N13 { get { return _n13; } }
        public ulong N14 { get { return _n14; } }
        public ulong N21 { get { return _n21; } }
        public ulong N22 { get { return _n22; } }
        public ulong N23 { get { return _n23; } }
        public ulong N24 { get { return _n24; } }
        public ulong N31 { get { return _n31; } }
        public ulong N32 { get { return _n32; } }
        public ulong N33 { get { return _n33; } }
        public ulong N34 { get { return _n34; } }
        public ulong N41 { get { return _n41; } }
        public ulong N42 { get { return _n42; } }
        public ulong N43 { get { return _n43; } }
        public ulong N44 { get { return _n44; } }

        /// <summary>
        /// Row-major flattening: the index is row * 4 + column. Only the flattened index is range-checked.
        /// </summary>
        public ulong this[ulong row, ulong column] { get { return this[row * 4 + column]; } }

        public ulong this[ulong index]
        {
            get
            {
                switch (index)
                {
                    case 0: return N11;
                    case 1: return N12;
                    case 2: return N13;
                    case 3: return N14;
                    case 4: return N21;
                    case 5: return N22;
                    case 6: return N23;
                    case 7: return N24;
                    case 8: return N31;
                    case 9: return N32;
                    case 10: return N33;
                    case 11: return N34;
                    case 12: return N41;
                    case 13: return N42;
                    case 14: return N43;
                    case 15: return N44;
                    default: throw new ArgumentException();
                }
            }
        }

        public Natural4x4 Transposed { get { return Function.Transpose(this); } }
        public bool IsIdentity { get { return Function.IsIdentity(this); } }


        public bool Equals(Natural4x4 other) { return Function.IsEqual(this, other); }
        public override bool Equals(object other) { return (other is Natural4x4) && Equals((Natural4x4)other); }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((((((((((((((((1 * 397) ^ N11.GetHashCode()) * 397 ^ N12.GetHashCode()) * 397 ^ N13.GetHashCode()) * 397 ^ N14.GetHashCode()) * 397 ^ N21.GetHashCode()) * 397 ^ N22.GetHashCode()) * 397 ^ N23.GetHashCode()) * 397 ^ N24.GetHashCode()) * 397 ^ N31.GetHashCode()) * 397 ^ N32.GetHashCode()) * 397 ^ N33.GetHashCode()) * 397 ^ N34.GetHashCode()) * 397 ^ N41.GetHashCode()) * 397 ^ N42.GetHashCode()) * 397 ^ N43.GetHashCode()) * 397 ^ N44.GetHashCode();
            }
        }

        public static bool operator ==(Natural4x4 m1, Natural4x4 m2) { return m1.Equals(m2); }
        public static bool operator !=(Natural4x4 m1, Natural4x4 m2) { return !m1.Equals(m2); }

        public Natural4x4(ulong N11, ulong N12, ulong N13, ulong N14, ulong N21, ulong N22, ulong N23, ulong N24, ulong N31, ulong N32, ulong N33, ulong N34, ulong N41, ulong N42, ulong N43, ulong N44)
        {
            _n11 = N11; _n12 = N12; _n13 = N13; _n14 = N14;
            _n21 = N21; _n22 = N22; _n23 = N23; _n24 = N24;
            _n31 = N31; _n32 = N32; _n33 = N33; _n34 = N34;
            _n41 = N41; _n42 = N42; _n43 = N43; _n44 = N44;
        }
    }
}
