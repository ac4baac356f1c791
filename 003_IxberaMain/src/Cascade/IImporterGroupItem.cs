/*
 * Importer item that holds child items, forming the import tree.
 */
using System.Collections.Generic;

namespace Ixbera.Main.Cascade
{
    public interface IImporterGroupItem : IImporterItem
    {
        IEnumerable<IImporterItem> Children { get; }
    }
}
