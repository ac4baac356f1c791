/*
 * Exercises PasswordGenerator in DEBUG-only unit tests: counted generation, uniqueness across ten
 * calls, allowed specials both valid and invalid, and generation from a PasswordStrength. Two
 * private helpers compare a password with the requested counts using string extension methods.
 * Each test writes its verdict into the UnitTestEvaluation it receives, plus a descriptive comment
 * on most failures.
 */
using System.Diagnostics;
using Ixbera.Base.Text;
using Ixbera.Base.Quality;

namespace Ixbera.Base.Text
{
    internal static class TestPasswordGeneration
    {
        /// <summary>
        /// All four count checks must hold, and &amp;&amp; stops at the first one that fails.
        /// </summary>
        private static bool PasswordMeetsCharRequirements(string pwd, int uppers, int lowers, int digits, int specials)
        {
            var charCounts = pwd.HasUpperCount(uppers) && pwd.HasLowerCount(lowers) &&
                             pwd.HasDigitCount(digits) && pwd.HasNonAlphanumericCount(specials);
            return charCounts;
        }

        private static bool PasswordMeetsCharRequirements(string pwd, int uppers, int lowers, 
                                                           int digits, int specials, 
                                                           char[] allowed)
        {
            // The extra condition checks the allowed array against
            // ASCIICharacters.SpecialsExceptSpace, not the password, so its outcome depends only
            // on the array passed in.
            return PasswordMeetsCharRequirements(pwd, uppers, lowers, digits, specials) &&
                   allowed.IncludesOnlyElementsOf(ASCIICharacters.SpecialsExceptSpace);
        }

        #region Password Generation
        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGeneratedPassword(UnitTestEvaluation evaluation)
        {
            int upperCount = 4;
            int lowerCount = 10;
            int digitCount = 3;
            int nonAlphanumericCount = 2;

            // Asks for 4 uppers, 10 lowers, 3 digits and 2 specials, 19 characters in all.
            var generatedPassword = PasswordGenerator.Generate(upperCount, lowerCount,
                                                                digitCount, nonAlphanumericCount);
            if (PasswordMeetsCharRequirements(generatedPassword, upperCount, lowerCount,
                                               digitCount, nonAlphanumericCount))
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
                // The failure comment carries the password and the requested counts so that a
                // mismatch can be checked by hand.
                evaluation.Comment = string.Format("Password: {0} (u:{1},l:{2},d:{3},s:{4})",
                                                    generatedPassword, upperCount, lowerCount,
                                                    digitCount, nonAlphanumericCount);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void Test10GeneratedPasswordsAndCompareThemForEquality(UnitTestEvaluation evaluation)
        {
            int upperCount = 4;
            int lowerCount = 10;
            int digitCount = 3;
            int nonAlphanumericCount = 2;

            var passwords = new string[]
            {
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount),
                PasswordGenerator.Generate(upperCount,lowerCount,digitCount,nonAlphanumericCount)
            };

            // Compares every pair once, with j always after i: ten passwords give 45 comparisons,
            // and the first equal pair ends the test as failed, reporting the repeated value.
            for (int i=0; i<passwords.Length; i++)
            {
                var p1 = passwords[i];

                if (i < passwords.Length-1) 
                {
                    for (int j=i+1; j<passwords.Length; j++)
                    {
                        var p2 = passwords[j];
                        if (p1 == p2)
                        {
                            evaluation.Result = UnitTestResult.Failed;
                            evaluation.Comment = "Found same passwords with value of " + p2;
                            return;
                        }
                    }
                }
            }

            evaluation.Result = UnitTestResult.Passed;
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGeneratePasswordWithAllowedSpecialCharsValidCase(UnitTestEvaluation evaluation)
        {
            int upperCount = 4;
            int lowerCount = 10;
            int digitCount = 3;
            int nonAlphanumericCount = 2;
            // Eight specials that the test expects to pass the validity check, so the two specials
            // should be drawn from them.
            var allowed = new char[] { '!', '@', '#', '$', '%', '^', '&', '*' };

            var generatedPassword = PasswordGenerator.Generate(
                upperCount, lowerCount, digitCount, nonAlphanumericCount,
                allowed
            );
            if (PasswordMeetsCharRequirements(generatedPassword, upperCount, lowerCount,
                                               digitCount, nonAlphanumericCount, allowed))
            {
                evaluation.Result = UnitTestResult.Passed;
            }
            else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = string.Format("Password: {0} (u:{1},l:{2},d:{3},s:{4})",
                                                    generatedPassword, upperCount, lowerCount,
                                                    digitCount, nonAlphanumericCount);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGeneratePasswordWithAllowedSpecialCharsInvalidCase(UnitTestEvaluation evaluation)
        {
            int upperCount = 4;
            int lowerCount = 2;
            int digitCount = 1;
            int nonAlphanumericCount = 3;
            // The space in this set is expected to fail the SpecialsExceptSpace check.
            var invalidAllowed = new char[] { '!', '@', '#', ' ', '%', '^', '&', '*' };

            var generatedPassword = PasswordGenerator.Generate(
                upperCount, lowerCount, digitCount, nonAlphanumericCount,
                invalidAllowed
            );

            // The test expects the whole password to be empty, not just its specials, even though
            // uppers, lowers and a digit were requested.
            if (generatedPassword == string.Empty)
            {
                evaluation.Result = UnitTestResult.Passed;
            }
            else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = string.Format("Password: {0} (u:{1},l:{2},d:{3},s:{4})",
                                                    generatedPassword, upperCount, lowerCount,
                                                    digitCount, nonAlphanumericCount);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGeneratePasswordFromStrengthValidCases(UnitTestEvaluation evaluation)
        {
            var VeryWeakPassword = PasswordGenerator.Generate(PasswordStrength.VeryWeak);
            var WeakPassword = PasswordGenerator.Generate(PasswordStrength.Weak);
            var NormalPassword = PasswordGenerator.Generate(PasswordStrength.Normal);
            var StrongPassword = PasswordGenerator.Generate(PasswordStrength.Strong);
            var VeryStrongPassword = PasswordGenerator.Generate(PasswordStrength.VeryStrong);

            // Each expected length and set matches one band bound in PasswordStrengthAnalyzer: 8
            // characters from 26 give about 37.60 bits, the VeryWeak upper bound, and likewise 9
            // from 36, 10 from 52, 11 from 62 and 12 from 94 for the higher levels.
            var veryWeakCase            = VeryWeakPassword.IsCaseInsensitive()             && VeryWeakPassword.Length == 8;
            var weakCase                = WeakPassword.IsCaseInsensitiveAlphanumeric()     && WeakPassword.Length == 9;
            var normalCase              = NormalPassword.IsCaseSensitive()                 && NormalPassword.Length == 10;
            var strongCase              = StrongPassword.IsCaseSensitiveAlphanumeric()     && StrongPassword.Length == 11;
            var veryStrongCase          = VeryStrongPassword.IsASCIIPrintablesExceptSpace() && VeryStrongPassword.Length == 12;

            if (veryWeakCase && weakCase && normalCase && strongCase && veryStrongCase)
            {
                evaluation.Result = UnitTestResult.Passed; 
            }
            else
            {
                // No comment is written here, so the evaluation does not say which level failed.
                evaluation.Result = UnitTestResult.Failed;
            }
        }
        #endregion
    }
}
