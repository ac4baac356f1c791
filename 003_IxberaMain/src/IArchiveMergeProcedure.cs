/*
 * A single contract that starts merging imported project data into the current data from an
 * archive reader, returning a coroutine task and optionally running quietly.
 */
using System.Net.Configuration;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public interface IArchiveMergeProcedure
    {
        CoroutineTask BeginMerge(IArchiveReader archiveReader, ProjectWorkspace projectWorkspace, ProjectData currentData, ProjectData importedData, bool quietOperation);
    }
}
