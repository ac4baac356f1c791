/*
 * Importer that reads the file at Filepath as IGES or STEP through an async task and lists the
 * resulting items.
 */
using System.Collections.Generic;
using Ixbera.Base.Async;

namespace Ixbera.Main.Cascade
{
    public interface IImporter
    {
        string Filepath
        {
            get; set;
        }
        IEnumerable<IImporterItem> Items
        {
            get;
        }

        ITask ImportFromIGES();
        ITask ImportFromSTEP();
    }
}
