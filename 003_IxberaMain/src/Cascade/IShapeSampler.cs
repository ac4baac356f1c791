/*
 * Shared sampler whose only member, Start, returns an ITask.
 */
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Cascade
{
    public interface IShapeSampler : ISharedObject
    {
        ITask Start();
    }
}
