using System;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Immutable four-component vector of ulong.
    /// </summary>
    public struct Natural4 : IEquatable<Natural4>
    {
        private readonly ulong _n1, _n2, _n3, _n4;

        public ulong N1 { get { return _n1; } }
        public ulong N2 { get { return _n2; } }
        public ulong N3 { get { return _n3; } }
        public ulong N4 { get { return _n4; } }

        public ulong X { get { return _n1; } }
        public ulong Y { get { return _n2; } }
        public ulong Z { get { return _n3; } }
        public ulong W { get { return _n4; } }

        /// <summary>
        /// Valid indices are 0 to 3; anything larger throws ArgumentException.
        /// </summary>
        public ulong this[ulong index]
        {
            get
            {
                switch (index)
                {
                    case 0: return N1;
                    case 1: return N2;
                    case 2: return N3;
                    case 3: return N4;
                    default: throw new ArgumentException();
                }
            }
        }

        public bool Equals(Natural4 other) { return Function.IsEqual(this, other); }
        public override bool Equals(object other) { return (other is Natural4) && Equals((Natural4)other); }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((((1 * 397) ^ N1.GetHashCode()) * 397 ^ N2.GetHashCode()) * 397 ^ N3.GetHashCode()) * 397 ^ N4.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format("( {0} | {1} | {2} | {3} )", N1, N2, N3, N4);
        }

        public static bool operator ==(Natural4 v1, Natural4 v2) { return v1.Equals(v2); }
        public static bool operator !=(Natural4 v1, Natural4 v2) { return !v1.Equals(v2); }

        public Natural4(ulong n1, ulong n2, ulong n3, ulong n4)
        {
            _n1 = n1; _n2 = n2; _n3 = n3; _n4 = n4;
        }
    }
}
