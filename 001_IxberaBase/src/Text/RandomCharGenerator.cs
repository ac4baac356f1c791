/*
 * Produces random characters in four groups (uppercase, lowercase, digits, and specials other than
 * space), each drawn from a cryptographic generator, and joins them in that fixed order without
 * shuffling. The two Generate overloads differ only in where the specials come from. A count of
 * zero or less yields an empty group. An allowed-specials array holding any character outside
 * ASCIICharacters.SpecialsExceptSpace empties the specials group, while the other groups are still
 * produced.
 */
using System;
using System.Security.Cryptography;

namespace Ixbera.Base.Text
{
    public static class RandomCharGenerator
    {
        public static char[] Generate(int upperCount, int lowerCount,
                                       int digitCount, int specialCount)
        {
            var uppers      = GenerateUppers(upperCount);
            var lowers      = GenerateLowers(lowerCount);
            var digits      = GenerateDigits(digitCount);
            var specials    = GenerateSpecialsExceptSpace(specialCount);

            // The result stays grouped: counts 2,1,1,1 give two uppers, then a lower, a digit and
            // a special, in that order.
            return GetMergedArrayOf(uppers, lowers, digits, specials);
        }

        public static char[] Generate(int upperCount, int lowerCount, 
                                       int digitCount, int specialCount, 
                                       char[] allowedSpecials)
        {
            var uppers      = GenerateUppers(upperCount);
            var lowers      = GenerateLowers(lowerCount);
            var digits      = GenerateDigits(digitCount);
            var specials    = GenerateSpecialsExceptSpace(specialCount, allowedSpecials);

            return GetMergedArrayOf(uppers, lowers, digits, specials);
        }
        private static char[] GenerateUppers(int count)
        {
            if (count <= 0) { return new char[0]; }

            return GenerateRandomChars(count, ASCIICharacters.Uppers);
        }

        private static char[] GenerateLowers(int count)
        {
            if (count <= 0) { return new char[0]; }

            return GenerateRandomChars(count, ASCIICharacters.Lowers);
        }

        private static char[] GenerateDigits(int count)
        {
            if (count <= 0) { return new char[0]; }

            return GenerateRandomChars(count, ASCIICharacters.Digits);
        }

        private static char[] GenerateSpecialsExceptSpace(int count)
        {
            if (count <= 0) { return new char[0]; }

            return GenerateRandomChars(count, ASCIICharacters.SpecialsExceptSpace);
        }

        private static char[] GenerateSpecialsExceptSpace(int count,
                                                           char[] specials)
        {
            // An invalid set is not filtered; the whole specials group comes back empty, even for
            // a positive count.
            var validInputs = specials.IncludesOnlyElementsOf(ASCIICharacters.SpecialsExceptSpace);

            if (count > 0 & validInputs)
            {
                return GenerateRandomChars(count, specials);
            }

            return new char[0];
        }

        /// <summary>
        /// Draws cryptographic random bytes per character, discarding bytes at or above the largest
        /// multiple of the set size, and maps the kept byte into charSet with a modulo. charSet
        /// must be non-empty, or the modulo divides by zero.
        /// </summary>
        private static char[] GenerateRandomChars(int count, char[] charSet)
        {
            var chars = new char[count];

            using (var provider = new RNGCryptoServiceProvider())
            {
                var randByteArray = new Byte[1];
                // Keeps only bytes below the largest multiple of the set size that fits in 256, so
                // each character maps from the same number of byte values. For 26 symbols, 256 %
                // 26 is 22, the limit is 234 and each letter owns 9 values; for 94, the limit is
                // 188, two values each.
                var rejectionLimit = charSet.Length > 256 ? 256 : 256 - (256 % charSet.Length);

                for (int i = 0; i < chars.Length; i++)
                {
                    int randNonNegative;
                    do
                    {
                        provider.GetBytes(randByteArray, 0, randByteArray.Length);
                        // due to the rand byte count of 1, the following cast is value preserving:
                        randNonNegative = (int)randByteArray[0];
                    } while (randNonNegative >= rejectionLimit);
                    // The loop above leaves randNonNegative below rejectionLimit, a multiple of
                    // charSet.Length, so this modulo spreads evenly over charSet.
                    var randIndexInBounds = randNonNegative % charSet.Length;

                    chars[i] = charSet[randIndexInBounds];
                }
            }
            return chars;
        }

        private static T[] GetMergedArrayOf<T>(params T[][] arrays)
        {
            // Arrays are copied in argument order into one buffer sized by the sum of their
            // lengths; a null inner array would throw at arr.Length.
            if (arrays == null || arrays.Length == 0) { return new T[0]; }

            var totalLength = 0;
            foreach (var arr in arrays) totalLength += arr.Length;

            var merged = new T[totalLength];
            var currentIndex = 0;
            foreach (var arr in arrays)
            {
                Array.Copy(arr, 0, merged, currentIndex, arr.Length);
                currentIndex += arr.Length;
            }

            return merged;
        }
    }
}
