using System;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Execute returns a task; read the workspace shape only after that task has finished.
    /// </summary>
    public interface IDualMarchingCubes : ISharedObject, IDisposable
    {      
        /// <summary>
        /// Extracts an approximation of the isosurface situated between two volumetric domains.
        /// </summary>
        /// <remarks>
        /// The result is stored in the workspace shape.
        /// </remarks>
        ITask Execute();
    }
}
