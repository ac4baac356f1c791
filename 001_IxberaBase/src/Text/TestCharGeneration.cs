/*
 * Holds DEBUG-only unit tests for RandomCharGenerator. Each test requests 30 characters of one
 * kind, with zero of the rest, then checks the length and the character class through extension
 * predicates. On failure, the generated characters go into the evaluation comment so that the
 * output can be inspected.
 */
using System.Diagnostics;
using Ixbera.Base.Quality;

namespace Ixbera.Base.Text
{
    public static class TestCharGeneration
    {
        #region Character Generation
        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGenerateUppers(UnitTestEvaluation evaluation)
        {
            var uppers = 30;
            // With every other count at zero, only the uppercase group contributes, so the whole
            // result must be 30 uppers.
            var generatedChars = RandomCharGenerator.Generate(uppers, 0, 0, 0);

            if (generatedChars.Length == uppers && generatedChars.IncludesOnlyUppers())
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = "Generated chars: " + new string(generatedChars);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGenerateLowers(UnitTestEvaluation evaluation)
        {
            var lowers = 30;
            var generatedChars = RandomCharGenerator.Generate(0, lowers, 0, 0);

            if (generatedChars.Length == lowers && generatedChars.IncludesOnlyLowers())
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = "Generated chars: " + new string(generatedChars);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGenerateDigits(UnitTestEvaluation evaluation)
        {
            var digits = 30;
            var generatedChars = RandomCharGenerator.Generate(0, 0, digits, 0);

            if (generatedChars.Length == digits && generatedChars.IncludesOnlyDigits())
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = "Generated chars: " + new string(generatedChars);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGenerateSpecialsExceptSpace(UnitTestEvaluation evaluation)
        {
            var specials = 30;
            // This check accepts any non-alphanumeric character, so it confirms the class but not
            // the exact SpecialsExceptSpace set.
            var generatedChars = RandomCharGenerator.Generate(0, 0, 0, specials);

            if (generatedChars.Length == specials && 
                generatedChars.IncludesOnlyNonAlphanumeric())
            {
                evaluation.Result = UnitTestResult.Passed;
            } else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = "Generated chars: " + new string(generatedChars);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGenerateSpecialsExceptSpaceWithCharacterSet(UnitTestEvaluation evaluation)
        {
            var specials = 30;
            // The test expects this set to pass the SpecialsExceptSpace check, so each of the 30
            // draws must come from it.
            var allowedSpecials = new char[] { '!', '@', '#', '$', '%' };
            var generatedChars = RandomCharGenerator.Generate(0, 0, 0, specials, allowedSpecials);

            if (generatedChars.Length == specials &&
                generatedChars.IncludesOnlyNonAlphanumeric() &&
                generatedChars.IncludesOnlyElementsOf(allowedSpecials))
            {
                evaluation.Result = UnitTestResult.Passed;
            }
            else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = "Generated chars: " + new string(generatedChars);
            }
        }

        [UnitTest]
        [Conditional("DEBUG")]
        private static void TestGenerateSpecialsExceptSpaceWithInvalidCharacterSet(UnitTestEvaluation evaluation)
        {
            var specials = 30;
            // The letter and the space are expected to fail the SpecialsExceptSpace check, which
            // empties the specials group; with every other count at zero, the expected result is
            // an empty array.
            var invalidAllowedSpecials = new char[] { '!', 'a', '#', ' ', '%' };
            var generatedChars = RandomCharGenerator.Generate(0, 0, 0, specials, invalidAllowedSpecials);

            if (generatedChars.Length == 0)
            {
                evaluation.Result = UnitTestResult.Passed;
            }
            else
            {
                evaluation.Result = UnitTestResult.Failed;
                evaluation.Comment = "Generated chars: " + new string(generatedChars);
            }
        }

        #endregion
    }
}
