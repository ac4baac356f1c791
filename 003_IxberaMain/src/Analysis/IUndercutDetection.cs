using System;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Execute returns a task; the undercut field updates once it completes.
    /// </summary>
    public interface IUndercutDetection : ISharedObject, IDisposable
    {               
        /// <summary>
        /// Identifies cells that are situated in a feature too small to be extracted by current demolding directions.
        /// </summary>
        /// <remarks>
        /// The result is stored in the undercut scalar field.
        /// </remarks>
        ITask Execute();
    }
}
