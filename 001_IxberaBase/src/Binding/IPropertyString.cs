namespace Ixbera.Base.Binding
{
    /// <summary>
    /// String property with a settable pattern, plus read-only Match and Multiline flags.
    /// </summary>
    public interface IPropertyString : IProperty<string>
    {

        string Pattern { get; set; }

        bool Match { get; }

        bool Multiline { get; }

    }
}
