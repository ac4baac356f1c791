/*
 * Node of the import tree: a design shape with position, rotation, scale and tint, plus a get-only
 * Parent link.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Cascade
{
    public interface IImporterItem : IEntity
    {
        IDesignShape Shape
        {
            get; set;
        }

        Real3 Position
        {
            get; set;
        }

        Quaternion Rotation
        {
            get; set;
        }

        Real3 Scale
        {
            get; set;
        }

        Color Tint
        {
            get; set;
        }

        /// <summary>
        /// Parent has no setter, so tree placement can't be changed through this interface.
        /// </summary>
        IImporterItem Parent
        {
            get;
        }
    }
}
