using System;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Execute depends on current thickness and proximity fields, so run those computations first
    /// or the modulus reflects stale data.
    /// </summary>
    public interface IModulusComputation : ISharedObject, IDisposable
    {
        /// <summary>
        /// Calculates the modulus scalar field based on thickness and proximity values.
        /// </summary>
        /// <remarks>
        /// Update thickness and proximity scalar fields with <see cref="IThicknessComputation"/> and <see cref="IProximityComputation"/> respectively, before calling this method.
        /// </remarks>
        ITask Execute();
    }
}
