/*
 * Disposable shared computation whose Execute returns an ITask to track the work.
 */
using System;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public interface IVolumeComputation : ISharedObject, IDisposable
    {
        ITask Execute();
    }
}
