using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents the graphics engine.
    /// </summary>
    public interface IGraphicsEngine
    {
        /// <summary>
        /// Initializes the graphics engine.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Shuts down the graphics engine.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Creates a rendering viewport.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IRenderingViewport CreateRenderingViewport();

        /// <summary>
        /// Creates a viewport observer instance for the given viewport.
        /// </summary>
        /// <param name="viewport">viewport</param>
        /// <returns>Returns a new object instance.</returns>
        IViewportObserver CreateViewObserver(IRenderingViewport viewport);

        /// <summary>
        /// Creates a video encoder instance.
        /// </summary>
        /// <returns>Returns a new object instance.</returns>
        IVideoEncoder CreateVideoEncoder();
    }
}
