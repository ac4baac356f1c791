using Ixbera.Base.Text;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class ConsoleTextTests
	{
		[Theory]
		[InlineData("LayoutRoot", "Layout Root")]
		[InlineData("XMLFile", "XML File")]
		[InlineData("Feeding Zones", "Feeding Zones")]
		[InlineData("Real3Axis", "Real3 Axis")]
		public void CaptionSplitsWords(string name, string caption)
		{
			Assert.Equal(caption, Format.Caption(name));
			Assert.Equal(caption, name.Caption());
		}

		[Fact]
		public void ColumnsWrapAndPad()
		{
			Assert.Equal("ab    012345678\ncd    9abc\n", Format.Columns(new[] { 6, 10 }, "ab\ncd", "0123456789abc"));
			Assert.Equal("\"x\"", Format.Quote("x", null));
		}

		[Theory]
		[InlineData(PasswordStrength.VeryWeak)]
		[InlineData(PasswordStrength.Weak)]
		[InlineData(PasswordStrength.Normal)]
		[InlineData(PasswordStrength.Strong)]
		[InlineData(PasswordStrength.VeryStrong)]
		public void GeneratedPasswordRatesAsRequested(PasswordStrength strength)
		{
			Assert.Equal(strength, PasswordStrengthAnalyzer.Analyze(PasswordGenerator.Generate(strength)));
		}

		[Fact]
		public void SpecialsOutsideTheSetGiveNoPassword()
		{
			Assert.Equal(string.Empty, PasswordGenerator.Generate(2, 2, 2, 2, new[] { '!', ' ' }));

			var password = PasswordGenerator.Generate(2, 3, 4, 5, new[] { '#' });
			Assert.True(password.HasUpperCount(2) && password.HasLowerCount(3) && password.HasDigitCount(4));
			Assert.Equal(5, password.Split('#').Length - 1);
		}
	}
}
