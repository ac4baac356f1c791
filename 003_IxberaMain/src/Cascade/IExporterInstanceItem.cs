using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main.Cascade
{
    /// <summary>
    /// Transform maps model space to world space; the model carries its own transform, applied
    /// separately.
    /// </summary>
    public interface IExporterInstanceItem : IEntity
    {
        IExporterModelItem Model
        {
            get; set;
        }

        /// <summary>
        /// Transformation matrix from model space to world space.
        /// </summary>
        Real4x4 Transform
        {
            get; set;
        }

        Color Tint
        {
            get; set;
        }
    }
}
