/*
 * Export model entry pairing a design shape with a 4x4 transform matrix.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Cascade
{
    public interface IExporterModelItem : IEntity
    {
        IDesignShape Shape
        {
            get; set;
        }

        Real4x4 Transform
        {
            get; set;
        }
    }
}
