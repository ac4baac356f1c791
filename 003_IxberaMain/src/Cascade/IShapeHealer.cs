/*
 * Shared healer for a design shape, with an Automatic flag and an async Start task.
 */
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Cascade
{
    public interface IShapeHealer : IEntity, ISharedObject
    {
        bool Automatic
        {
            get; set;
        }

        IDesignShape Shape
        {
            get; set;
        }

        ITask Start();
    }
}
