/*
 * Immutable version descriptor holding three numeric parts plus edition, stage and platform, with
 * equality, ordering, text forms and a fixed binary encoding. Equality and hashing use all six
 * fields, while ordering uses only Major, Minor and Build. Two versions that differ only in Stage
 * therefore compare as 0 yet are not equal. The operators call CompareTo and Equals on the left
 * operand, so that operand must not be null.
 */
using System;
using System.IO;

namespace Ixbera.Base
{
    public sealed class ProductVersion : IComparable<ProductVersion>, IEquatable<ProductVersion>
    {
        public ulong Major { get; }

        public ulong Minor { get; }

        public ulong Build { get; }

        public ProductEdition Edition { get; }

        public ProductStage Stage { get; }

        public ProductPlatform Platform { get; }

        /// <summary>
        /// Checks the fields in order and stops at the first one that differs. A null argument is
        /// unequal.
        /// </summary>
        public bool Equals(ProductVersion other)
        {
            if (ReferenceEquals(other, null)) return false;

            if (Major.Equals(other.Major))
            {
                if (Minor.Equals(other.Minor))
                {
                    if (Build.Equals(other.Build))
                    {
                        if (Edition.Equals(other.Edition))
                        {
                            if (Stage.Equals(other.Stage))
                            {
                                return Platform.Equals(other.Platform);
                            }
                        }
                    }
                }
            }

            return false;
        }

        public override bool Equals(Object other)
        {
            return other is ProductVersion && Equals((ProductVersion)other);
        }

        /// <summary>
        /// Major decides first, then Minor, then Build. For example, 2.0.5 against 1.9.900 returns
        /// 1 from Major alone. other must not be null.
        /// </summary>
        public int CompareTo(ProductVersion other)
        {
            int majorComparison = Major.CompareTo(other.Major);
            int minorComparison = Minor.CompareTo(other.Minor);
            int buildComparison = Build.CompareTo(other.Build);

            if (majorComparison != 0) return majorComparison;
            if (minorComparison != 0) return minorComparison;

            return buildComparison;
        }

        /// <summary>
        /// Any object that is not a ProductVersion, including null, raises ArgumentException.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other is ProductVersion)
            {
                return CompareTo((ProductVersion)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Folds each field's hash into a running value with multiply-by-397 and XOR, so every
        /// field that Equals compares also affects the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (((((1 * 397 ^ Major.GetHashCode()) * 397 ^ Minor.GetHashCode()) * 397 ^ Build.GetHashCode()) * 397 ^ Edition.GetHashCode()) * 397 ^ Stage.GetHashCode()) * 397 ^ Platform.GetHashCode();
        }

        /// <summary>
        /// ToString shows Major.Minor, Stage, Build and Platform. ToShortString drops Build and
        /// Platform, and ToNumericString drops Stage and Platform. Edition appears in none of the
        /// three.
        /// </summary>
        public override string ToString()
        {
            return $"Ixbera {Major}.{Minor} {Stage} ({Build}) for {Platform}";
        }

        public string ToShortString()
        {
            return $"Ixbera {Major}.{Minor} {Stage}";
        }

        public string ToNumericString()
        {
            return $"Ixbera {Major}.{Minor}.{Build}";
        }

        public static bool operator <(ProductVersion v1, ProductVersion v2) { return v1.CompareTo(v2) < 0; }
        public static bool operator >(ProductVersion v1, ProductVersion v2) { return v1.CompareTo(v2) > 0; }
        public static bool operator <=(ProductVersion v1, ProductVersion v2) { return v1.CompareTo(v2) <= 0; }
        public static bool operator >=(ProductVersion v1, ProductVersion v2) { return v1.CompareTo(v2) >= 0; }
        public static bool operator ==(ProductVersion v1, ProductVersion v2) { return v1.Equals(v2); }
        public static bool operator !=(ProductVersion v1, ProductVersion v2) { return v1.Equals(v2) == false; }

        #region Serialisation
        /// <summary>
        /// Writes six 8-byte values in the order Major, Minor, Build, Edition, Stage, Platform, 48
        /// bytes in all. Deserialize must read them back in the same order. The enums travel as
        /// their numeric values.
        /// </summary>
        public static void Serialize(BinaryWriter writer, ProductVersion instance)
        {
            writer.Write(instance.Major);
            writer.Write(instance.Minor);
            writer.Write(instance.Build);
            writer.Write((ulong)instance.Edition);
            writer.Write((ulong)instance.Stage);
            writer.Write((ulong)instance.Platform);
        }

        public static void Deserialize(BinaryReader reader, out ProductVersion instance)
        {
            ulong major = reader.ReadUInt64();
            ulong minor = reader.ReadUInt64();
            ulong build = reader.ReadUInt64();
            ProductEdition edition = (ProductEdition)reader.ReadUInt64();
            ProductStage stage = (ProductStage)reader.ReadUInt64();
            ProductPlatform platform = (ProductPlatform)reader.ReadUInt64();

            instance = new ProductVersion(major, minor, build, edition, stage, platform);
        }
        #endregion

        public ProductVersion(ulong major, ulong minor, ulong build, ProductEdition edition, ProductStage stage, ProductPlatform platform)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Edition = edition;
            Stage = stage;
            Platform = platform;
        }
    }
}
