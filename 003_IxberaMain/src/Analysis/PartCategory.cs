namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Categories for a subdomain to be declared.
    /// </summary>
    public enum PartCategory : ulong
    {
        Mold,
        Cast
    }
}
