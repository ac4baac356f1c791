/*
 * Rendering viewport that satisfies IRenderingViewport while doing nothing. Every method returns
 * at once, the surface handle is IntPtr.Zero and fragment reads give a default FragmentData. Code
 * holding it can run the full viewport call sequence with no side effects.
 */
namespace Ixbera.Interop.Engine
{
    using System;

    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Main;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;

    public sealed class NullView : IRenderingViewport
    {
        #region Properties

        /// <summary>
        /// A zero handle, so code checking for a real surface finds none.
        /// </summary>
        public IntPtr SurfaceHandle => IntPtr.Zero;

        #endregion

        public void Initialize()
        {
        }

        public void Destroy()
        {
        }

        public void SetBackgroundTexture(ITexture2d texture)
        {
        }

        public void SetBackgroundTextureResolution(
            Real2 offset,
            Natural2 resolution)
        {
        }

        public void SetCameraConfig(
            double fov,
            double orthoSize,
            double nearPlane,
            double farPlane,
            Real2 scale,
            CameraProjectionMode projectionMode)
        {
        }

        public void SetCameraMatrices(Real4x4 matrixView, Real4x4 matrixProjection)
        {
        }

        public void SetPlaneProjection(
            Logical enabled,
            Real3 normal,
            Real3 position,
            Color tint,
            double width)
        {
        }

        public void CaptureDebugFrames(ulong n)
        {
        }

        public void SetResolution(ulong width, ulong height)
        {
        }

        /// <summary>
        /// None of the RenderFrame overloads draws anything, and no texture passed to them is
        /// written.
        /// </summary>
        public void RenderFrame()
        {
        }

        public void RenderFrame(Real2 dataPixelPos)
        {
        }

        public void RenderFrame(Real2 dataRectMin, Real2 dataRectMax)
        {
        }

        public void RenderFrame(ITexture2d texture)
        {
        }

        /// <summary>
        /// Returns default(FragmentData) for every screen position.
        /// </summary>
        public FragmentData ReadOutputFragment(Real2 screenPosition) =>
            default;

        /// <summary>
        /// Internal, so only this assembly can create instances.
        /// </summary>
        internal NullView()
        {
        }
    }
}
