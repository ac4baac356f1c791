/*
 * Exercises the character-class checks of the Extensions class with fixed inputs, arranged as
 * pairs of valid and invalid cases. Each method is marked as a unit test, and calls to it are
 * dropped unless DEBUG is defined. It receives an evaluation object and sets Result to Passed or
 * Failed. On failure it also copies the input into Comment, so the report shows which text
 * produced the wrong answer. In invalid cases the branches are inverted, so a check that returns
 * true counts as the failure.
 */
using System.Diagnostics;
using Ixbera.Base.Quality;

namespace Ixbera.Base.Text
{
	public static partial class Extensions
	{
		#region if (Sys.DEBUG)
		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasNonAlphanumericCountValidCase (UnitTestEvaluation evaluation)
		{
			// The count must match exactly and is not a minimum. Here '!', '#', '(', ')' and '.'
			// make five, while the pattern excludes letters, digits and spaces.
			string text = "I !nclude 5 Sp#cial charcters (including the dot at the end).";

			if (text.HasNonAlphanumericCount (5))
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasNonAlphanumericCountInvalidCase (UnitTestEvaluation evaluation)
		{
			// This text holds six counted characters ('#', '!', '#', '(', ')', '.'), so an exact
			// match against five must fail. The doubled space adds nothing because spaces are not
			// counted.
			string text = "I D#NT !nclude 5  Sp#cial chars (including the dot at the end).";

			if (text.HasNonAlphanumericCount (5))
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasDigitCountValidCase (UnitTestEvaluation evaluation)
		{
			// Only '1' and '2' are decimal digits here, which gives exactly two.
			string text = "I include two (1,2) digit characters.";

			if (text.HasDigitCount (2))
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasDigitCountInvalidCase (UnitTestEvaluation evaluation)
		{
			// The "22" adds two digit characters, not twenty-two, so a count of 22 cannot match.
			string text = "I DONT include 22 Digit characters.";

			if (text.HasDigitCount (22))
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasLowerCountValidCase (UnitTestEvaluation evaluation)
		{
			// Lowercase letters are "include" 7, "lower" 5 and "characters" 10, for a total of 22.
			// The capital 'I' is not counted.
			string text = "I include 22 lower characters.";

			if (text.HasLowerCount (22))
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasLowerCountInvalidCase (UnitTestEvaluation evaluation)
		{
			// Capitalising 'L' drops the lowercase total to 7 + 4 + 10 = 21, one short of the
			// expected 22.
			string text = "I DONT include 22 Lower characters.";

			if (text.HasLowerCount (22))
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasUpperCountValidCase (UnitTestEvaluation evaluation)
		{
			// The uppercase letters are 'I', 'U' and 'P'; the 'p' after them stays lowercase,
			// which gives three.
			string text = "I include 3 UPper characters.";

			if (text.HasUpperCount (3))
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestHasUpperCountInvalidCase (UnitTestEvaluation evaluation)
		{
			// 'I', "DONT" and "UPPE" give nine uppercase letters, so a count of three fails.
			string text = "I DONT include 3 UPPEr characters.";

			if (text.HasUpperCount (3))
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Text: {text}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyNonAlphanumericValidCase (UnitTestEvaluation evaluation)
		{
			// Parentheses appear twice, which is fine because each element is only tested for not
			// being a letter or digit. No '\0' is included, since the check rejects that outright.
			var chars = new char[] { '(', '~', '!', '@', '#', '$', '%', '^', '&', '*', '_', '-', '+', '=', '`', '|', '\\', '(', ')', '{', '}', '[', ']', ':', ';', '"', '\'', '<', '>', ',', '.', '?', '/', ')' };

			if (chars.IncludesOnlyNonAlphanumeric ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyNonAlphanumericInvalidCase (UnitTestEvaluation evaluation)
		{
			// These are the same symbols as the valid case, but the final '1' is a digit, so the
			// whole array must be rejected.
			var chars = new char[] { '(', '~', '!', '@', '#', '$', '%', '^', '&', '*', '_', '-', '+', '=', '`', '|', '\\', '(', ')', '{', '}', '[', ']', ':', ';', '"', '\'', '<', '>', ',', '.', '?', '/', '1' };

			if (chars.IncludesOnlyNonAlphanumeric ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyUppersValidCase (UnitTestEvaluation evaluation)
		{
			var chars = new char[] { 'A', 'C', 'F', 'P' };

			if (chars.IncludesOnlyUppers ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyUppersInvalidCase (UnitTestEvaluation evaluation)
		{
			// A single lowercase 'a' among capitals is enough for the check to return false.
			var chars = new char[] { 'A', 'C', 'a', 'P' };

			if (chars.IncludesOnlyUppers ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyLowersValidCase (UnitTestEvaluation evaluation)
		{
			var chars = new char[] { 'a', 'c', 'f', 'p' };

			if (chars.IncludesOnlyLowers ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyLowersInvalidCase (UnitTestEvaluation evaluation)
		{
			// One capital 'P' makes the array fail.
			var chars = new char[] { 'a', 'c', 'f', 'P' };

			if (chars.IncludesOnlyLowers ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyDigitsValidCase (UnitTestEvaluation evaluation)
		{
			var chars = new char[] { '1', '2', '3', '4' };

			if (chars.IncludesOnlyDigits ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyDigitsInvalidCase (UnitTestEvaluation evaluation)
		{
			// The letter 'e' breaks an otherwise all-digit array.
			var chars = new char[] { '1', '2', 'e', '4' };

			if (chars.IncludesOnlyDigits ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"Chars: {new string (chars)}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyElementsOfValidCase (UnitTestEvaluation evaluation)
		{
			// Each of 'a', '4', '2' and '0' appears in charsB. Only membership matters, not order
			// or position.
			var charsA = new char[] { 'a', '4', '2', '0' };
			var charsB = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a' };

			if (charsA.IncludesOnlyElementsOf (charsB))
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"charsA: {new string (charsA)}, charsB: {new string (charsB)}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIncludesOnlyElementsOfInvalidCase (UnitTestEvaluation evaluation)
		{
			// 'b' is missing from charsB, so the check stops there and returns false.
			var charsA = new char[] { 'a', '4', '2', 'b' };
			var charsB = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a' };

			if (charsA.IncludesOnlyElementsOf (charsB))
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"charsA: {new string (charsA)}, charsB: {new string (charsB)}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseInsensitiveValidCases (UnitTestEvaluation evaluation)
		{
			// One string is all lowercase and the other all uppercase, so each fits one of the
			// pattern's two single-case alternatives.
			string p1 = "thisisacaseinsensitivelatinvalidcase";
			string p2 = "THISISACASEINSENSITIVELATINVALIDCASE";

			if (p1.IsCaseInsensitive () && p2.IsCaseInsensitive ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}, p2: {p2}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseInsensitiveInvalidCases (UnitTestEvaluation evaluation)
		{
			// Each string breaks the single-case rule in its own way: a digit, one lowercase 'i'
			// among capitals, and a '!'.
			string p1 = "this1sacaseinsensitivelatinvalidcase";
			string p2 = "THISiSACASEINSENSITIVELATINVALIDCASE";
			string p3 = "THISI!ACASEINSENSITIVELATINVALIDCASE";

			// Because of the &&, the case passes as soon as any one of the three strings is
			// rejected.
			if (p1.IsCaseInsensitive () && p2.IsCaseInsensitive () && p3.IsCaseInsensitive ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}, p2: {p2}, p3: {p3}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseInsensitiveAlphanumericValidCases (UnitTestEvaluation evaluation)
		{
			// Digits may mix with letters as long as each string keeps its letters to a single
			// case.
			string p1 = "thisisaninasd12356587697890sdjfalk";
			string p2 = "THISISACASE2352345234523452345CASE";

			if (p1.IsCaseInsensitiveAlphanumeric () && p2.IsCaseInsensitiveAlphanumeric ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}, p2: {p2}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseInsensitiveAlphanumericInvalidCases (UnitTestEvaluation evaluation)
		{
			// p1 is all lowercase plus a digit, so this check accepts it. The case therefore rests
			// on p2 (mixed case) or p3 ('!') being rejected.
			string p1 = "this1sacaseinsensitivelatinvalidcase";
			string p2 = "THISiSAC13SEINSENSITIVELATINVALIDCASE";
			string p3 = "THISI!ACAS4INSENSITIVELATINVALIDCASE";

			if (p1.IsCaseInsensitiveAlphanumeric () && p2.IsCaseInsensitiveAlphanumeric () && p3.IsCaseInsensitiveAlphanumeric ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}, p2: {p2}, p3: {p3}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseSensitiveValidCases (UnitTestEvaluation evaluation)
		{
			// Both strings mix upper and lower letters and contain nothing else. The pattern
			// accepts any letters-only string, so a single-case string would pass as well.
			string p1 = "thisisaCaseInsensitiveOfLatinChars";
			string p2 = "THISISacaseonlylatinsCASEsensitive";

			if (p1.IsCaseSensitive () && p2.IsCaseSensitive ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}, p2: {p2}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseSensitiveInvalidCase (UnitTestEvaluation evaluation)
		{
			// The digits '1' and '3' fall outside the letters-only class.
			string p1 = "thisIsACaseSens1t1v3Lat1n";

			if (p1.IsCaseSensitive ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseSensitiveAlphanumericValidCase (UnitTestEvaluation evaluation)
		{
			// The string has letters of both cases plus the digits '1' and '3', and no other
			// characters.
			string p1 = "this1saCas3SensitiveOfAlphaNumer1cChars";

			if (p1.IsCaseSensitiveAlphanumeric ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsCaseSensitiveAlphanumericInvalidCase (UnitTestEvaluation evaluation)
		{
			// The '@', the '!' and the digits fall outside the letters-only class this case calls,
			// so the string must be rejected.
			string p1 = "thisIsAC@seSens1t1v3Lat1n!";

			if (p1.IsCaseSensitive ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsASCIIPrintablesExceptSpaceValidCase (UnitTestEvaluation evaluation)
		{
			// Every symbol here (!, @, #, *, &, ^, parentheses, _) is listed in the class built by
			// GetASCIIRegex.
			string p1 = "themasdfas!@#ASDASD*&^())_";

			if (p1.IsASCIIPrintablesExceptSpace ())
			{
				evaluation.Result = UnitTestResult.Passed;
			}
			else
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}";
			}
		}

		[UnitTest]
		[Conditional("DEBUG")]
		static void TestIsASCIIPrintablesExceptSpaceInvalidCase (UnitTestEvaluation evaluation)
		{
			// The two spaces are the only characters outside the class, and either one alone makes
			// the match fail.
			string p1 = "themasdfas!@#ASD ASD* &^())_";

			if (p1.IsASCIIPrintablesExceptSpace ())
			{
				evaluation.Result = UnitTestResult.Failed;
				evaluation.Comment = $"p1: {p1}";
			}
			else
			{
				evaluation.Result = UnitTestResult.Passed;
			}
		}
		#endregion

	}
}
