/*
 * Shared simplifier for a design shape, with an Automatic flag, an experimental-method switch,
 * options to unify edges and faces, concatenate splines and allow internal edges, and an async
 * Start.
 */
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Cascade
{
    public interface IShapeSimplifier : IEntity, ISharedObject
    {
        bool Automatic
        {
            get; set;
        }

        IDesignShape Shape
        {
            get; set;
        }

        bool ExperimentalMethod
        {
            get; set;
        }

        bool UnifyEdges
        {
            get; set;
        }

        bool UnifyFaces
        {
            get; set;
        }

        bool ConcatenateSplines
        {
            get; set;
        }

        bool AllowInternalEdges
        {
            get; set;
        }

        ITask Start();
    }
}
