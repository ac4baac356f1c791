namespace Ixbera.Base.Text
{
    /// <summary>
    /// The printable ASCII characters by class; the specials are the 32 printables that are
    /// neither letters, digits nor the space.
    /// </summary>
    public static class ASCIICharacters
    {
        public static char[] Uppers { get; } = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();

        public static char[] Lowers { get; } = "abcdefghijklmnopqrstuvwxyz".ToCharArray();

        public static char[] Digits { get; } = "0123456789".ToCharArray();

        public static char[] SpecialsExceptSpace { get; } = "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~".ToCharArray();
    }
}
