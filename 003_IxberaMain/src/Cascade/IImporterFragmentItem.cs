namespace Ixbera.Main.Cascade
{
    /// <summary>
    /// An imported item holding a fragment of a shape that is not a closed solid.
    /// </summary>
    public interface IImporterFragmentItem : IImporterItem
    {
    }
}
