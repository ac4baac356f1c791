/*
 * Ulong-backed choices for browsing archives: which attribute to sort by, whether to sort
 * ascending or descending, and which kind of file to show.
 */
using System.Drawing.Design;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public enum ArchiveSortingCriterion : ulong {Filepath, Author, Title, Creation, Modification}
    public enum ArchiveSortingOrder : ulong { Ascending, Descending }
    public enum ArchiveFileFilter : ulong { Everything, Projects, Templates, Assets }

}
