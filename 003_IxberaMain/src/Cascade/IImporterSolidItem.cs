namespace Ixbera.Main.Cascade
{
    /// <summary>
    /// An imported item holding a solid.
    /// </summary>
    public interface IImporterSolidItem : IImporterItem
    {
    }
}
