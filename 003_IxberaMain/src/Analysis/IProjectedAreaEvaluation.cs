using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Set Texture and PixelSize before Execute; ProjectedArea is read once the task finishes.
    /// </summary>
    public interface IProjectedAreaEvaluation : IEntity
    {
        ITexture2d Texture
        {
            get; set;
        }

        /// <summary>
        /// Length of a pixel's side (spacing).
        /// </summary>
        double PixelSize
        {
            get; set;
        }

        /// <summary>
        /// Total area of silhouette.
        /// </summary>
        double ProjectedArea
        {
            get;
        }

        ITask Execute();
    }
}
