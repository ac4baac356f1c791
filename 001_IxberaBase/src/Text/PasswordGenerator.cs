using System.Security.Cryptography;

namespace Ixbera.Base.Text
{
    /// <summary>
    /// Builds passwords from the counts of each character class, in random order.
    /// </summary>
    public static class PasswordGenerator
    {
        public static string Generate(int upperCount, int lowerCount, int digitCount, int specialCount)
        {
            return Shuffle(RandomCharGenerator.Generate(upperCount, lowerCount, digitCount, specialCount));
        }

        /// <summary>
        /// A set of allowed specials with anything outside ASCIICharacters.SpecialsExceptSpace
        /// gives an empty password.
        /// </summary>
        public static string Generate(int upperCount, int lowerCount, int digitCount, int specialCount, char[] allowedSpecials)
        {
            if (!allowedSpecials.IncludesOnlyElementsOf(ASCIICharacters.SpecialsExceptSpace))
            {
                return string.Empty;
            }
            return Shuffle(RandomCharGenerator.Generate(upperCount, lowerCount, digitCount, specialCount, allowedSpecials));
        }

        /// <summary>
        /// Length and symbol set per level are those at the upper entropy bound of that level in
        /// PasswordStrengthAnalyzer: 8 of 26, 9 of 36, 10 of 52, 11 of 62 and 12 of 94 symbols.
        /// </summary>
        public static string Generate(PasswordStrength strength)
        {
            switch (strength)
            {
                case PasswordStrength.VeryWeak: return Generate(0, 8, 0, 0);
                case PasswordStrength.Weak:     return Generate(0, 6, 3, 0);
                case PasswordStrength.Normal:   return Generate(5, 5, 0, 0);
                case PasswordStrength.Strong:   return Generate(4, 4, 3, 0);
                default:                        return Generate(3, 4, 3, 2);
            }
        }

        /// <summary>
        /// Fisher-Yates shuffle driven by cryptographic random numbers.
        /// </summary>
        private static string Shuffle(char[] chars)
        {
            using (var provider = new RNGCryptoServiceProvider())
            {
                var bytes = new byte[4];
                for (int i = chars.Length - 1; i > 0; i--)
                {
                    provider.GetBytes(bytes);
                    int j = (int)(System.BitConverter.ToUInt32(bytes, 0) % (uint)(i + 1));
                    var swap = chars[i];
                    chars[i] = chars[j];
                    chars[j] = swap;
                }
            }
            return new string(chars);
        }
    }
}
