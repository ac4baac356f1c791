/*
 * Importer item that refers to another item through a settable Target.
 */
namespace Ixbera.Main.Cascade
{
    public interface IImporterInstanceItem : IImporterItem
    {
        IImporterItem Target { get; set; }
    }
}
