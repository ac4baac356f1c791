/*
 * Provides extension checks that count or constrain character classes in strings and char arrays,
 * plus a few formatting helpers. The string checks use ASCII-range regular expressions. The
 * char-array checks share IsNullOrEmpty as a guard and return false for null or empty input.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ixbera.Base.Text
{
	public static partial class Extensions
	{
		#region Additional
		/// <summary>
		/// The display caption of a name, see Format.Caption.
		/// </summary>
		public static string Caption (this string s)
		{
			return Format.Caption (s);
		}

		public static string ToTitleCase (this string s)
		{
			// A fixed culture with user overrides disabled keeps the result independent of machine
			// settings. TextInfo.ToTitleCase leaves words that are entirely uppercase unchanged.
			var ci = new System.Globalization.CultureInfo ("en-US", false);
			var ti = ci.TextInfo;
			var titleCase = ti.ToTitleCase (s);
			return titleCase;
		}

		public static string RemoveLastChar (this string s)
		{
			// An empty string is returned as is instead of failing in Substring.
			if (s.Length > 0)
			{
				return s.Substring (0, s.Length - 1);
			}
			return s;
		}
		#endregion

		#region For Strings
		public static bool HasNonAlphanumericCount (this string s, int count)
		{
			// Spaces are excluded, and letters outside A-Z such as 'é' count as non-alphanumeric.
			// For example, "a b!" gives 1.
			var matches = Regex.Matches (s, "[^A-Za-z0-9 ]");
			return count == matches.Count;
		}
		public static bool HasDigitCount (this string s, int count)
		{
			var matches = Regex.Matches (s, "[0-9]");
			return count == matches.Count;
		}
		public static bool HasLowerCount (this string s, int count)
		{
			var matches = Regex.Matches (s, "[a-z]");
			return count == matches.Count;
		}
		public static bool HasUpperCount (this string s, int count)
		{
			var matches = Regex.Matches (s, "[A-Z]");
			return count == matches.Count;
		}
		#endregion

		#region For chars
		public static bool IncludesOnlyUppers (this char[] chars)
		{
			if (chars.IsNullOrEmpty ())
			{
				return false;
			}
			foreach (char ch in chars)
			{
				// char.IsUpper goes by Unicode categories, so non-Latin capitals pass here even
				// though the string checks accept only A-Z.
				if (!char.IsUpper (ch))
				{
					return false;
				}
			}
			return true;
		}
		public static bool IncludesOnlyLowers (this char[] chars)
		{
			if (chars.IsNullOrEmpty ())
			{
				return false;
			}
			foreach (char ch in chars)
			{
				if (!char.IsLower (ch))
				{
					return false;
				}
			}
			return true;
		}
		public static bool IncludesOnlyDigits (this char[] chars)
		{
			if (chars.IsNullOrEmpty ())
			{
				return false;
			}
			foreach (char ch in chars)
			{
				if (!char.IsDigit (ch))
				{
					return false;
				}
			}
			return true;
		}
		public static bool IncludesOnlyNonAlphanumeric (this char[] chars)
		{
			if (chars.IsNullOrEmpty ())
			{
				return false;
			}
			// A '\0' element fails the array before the regex runs. Unlike
			// HasNonAlphanumericCount, a space counts as non-alphanumeric here.
			if (chars.IncludesEmpty ())
			{
				return false;
			}
			string str = new string (chars);
			if (Regex.IsMatch (str, "^[^A-Za-z0-9]+$"))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Checks if every char of an array of chars is also
		///  found in another array of chars.
		/// </summary>
		public static bool IncludesOnlyElementsOf (this char[] chars, char[] otherChars)
		{
			if (chars.IsNullOrEmpty () || otherChars.IsNullOrEmpty ())
			{
				return false;
			}
			foreach (char ch in chars)
			{
				// Each char is a linear search of otherChars, so the cost grows with the product
				// of both lengths.
				if (!otherChars.Contains<char> (ch))
				{
					return false;
				}
			}
			return true;
		}
		public static bool IncludesEmpty (this char[] chars)
		{
			foreach (char ch in chars)
			{
				if (ch == '\0')
					return true;
			}
			return false;
		}
		public static bool IsNullOrEmpty (this char[] chars)
		{
			return chars == null || chars.Length == 0;
		}
		#endregion

		#region For Strings or Chars
		public static bool IsCaseInsensitive (this string password)
		{
			// Returns true only for a non-empty, single-case string: "abc" and "ABC" match, while
			// "aBc" and "" do not.
			return Regex.IsMatch (password, @"^([a-z]+)$|^([A-Z]+)$");
		}

		public static bool IsCaseInsensitiveAlphanumeric (this string password)
		{
			return Regex.IsMatch (password, @"^([a-z0-9]+)$|^([A-Z0-9]+)$");
		}

		public static bool IsCaseSensitive (this string password)
		{
			// Any mix of cases is accepted, including single-case strings.
			return Regex.IsMatch (password, @"^[a-zA-Z]+$");
		}

		public static bool IsCaseSensitiveAlphanumeric (this string password)
		{
			return Regex.IsMatch (password, @"^[a-zA-Z0-9]+$");
		}

		public static bool IsASCIIPrintablesExceptSpace (this string password)
		{
			return Regex.IsMatch (password, GetASCIIRegex ());
		}

		static string GetASCIIRegex ()
		{
			// Colon, backslash and ']' are escaped for the character class. Braces come in through
			// variables so the interpolated string needs no doubled braces. Inside the class,
			// "+-." forms the range '+' to '.', which also admits ','.
			string doubleQuotes = "\"";
			string colon = "\\:";
			string forwardSlash = "\\\\";
			string closedSquareBracket = "\\]";
			string openCurlyBracket = "{";
			string closedCurlyBracket = "}";

			return $"^[a-zA-Z0-9!{doubleQuotes}#$%&()*+-./{colon};<=>?@[{closedSquareBracket}^_`{openCurlyBracket}|{closedCurlyBracket}~,{forwardSlash}']+$";
		}
		#endregion
	}
}
