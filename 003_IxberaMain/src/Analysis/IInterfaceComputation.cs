using System;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Execute returns a task; the solution object holds the interfaces only once it completes.
    /// </summary>
    public interface IInterfaceComputation : ISharedObject, IDisposable
    {        
        /// <summary>
        /// Identifies and records all domain interfaces.
        /// </summary>
        /// <remarks>
        /// The result is stored in the solution object.
        /// </remarks>
        ITask Execute();
    }
}
