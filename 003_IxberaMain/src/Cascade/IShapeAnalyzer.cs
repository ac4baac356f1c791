/*
 * Shared analyzer of a design shape, with an Automatic flag, options for topology-only checks,
 * parallel execution and exact distance calculation, a string Output and an async Start.
 */
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Cascade
{
    public interface IShapeAnalyzer : IEntity, ISharedObject
    {
        bool Automatic
        {
            get; set;
        }

        IDesignShape Shape
        {
            get; set;
        }

        bool CheckTopologyOnly
        {
            get; set;
        }

        bool AllowParallelExecution
        {
            get; set;
        }

        bool ExactDistanceCalculation
        {
            get; set;
        }

        string Output
        {
            get; set;
        }

        ITask Start();
    }
}
