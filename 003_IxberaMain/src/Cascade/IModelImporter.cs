/*
 * Imports IGES or STEP files from Filepath through async tasks and exposes the loaded entries as
 * IModelData models.
 */
using System.Collections.Generic;
using Ixbera.Base.Async;

namespace Ixbera.Main.Cascade
{
    public interface IModelImporter
    {
        string Filepath
        {
            get; set;
        }

        IEnumerable<IModelData> Models
        {
            get;
        }

        ITask ImportFromIGES();

        ITask ImportFromSTEP();
    }
}
