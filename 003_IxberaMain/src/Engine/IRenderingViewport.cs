/*
 * Declares a viewport exposing its surface handle, camera, resolution and background setters,
 * debug frame capture, four RenderFrame overloads and fragment readback at a display position.
 */
using System;
using Ixbera.Base.Math;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Geometry;

namespace Ixbera.Main.Engine
{
	public interface IRenderingViewport
	{
		IntPtr SurfaceHandle { get; }
		/// <summary>
		/// One of two camera paths: this takes field of view, orthographic size, near and far
		/// planes, scale and projection mode, while SetCameraMatrices takes finished view and
		/// projection matrices.
		/// </summary>
		void SetCameraConfig(double fov, double orthoSize, double nearPlane, double farPlane, Real2 scale, CameraProjectionMode projectionMode);
		void SetCameraMatrices(Real4x4 matrixView, Real4x4 matrixProjection);
		void CaptureDebugFrames(UInt64 n);
		void SetResolution(UInt64 width, UInt64 height);
		void SetBackgroundTexture(ITexture2d texture);
		void SetBackgroundTextureResolution(Real2 offset, Natural2 resolution);
		void RenderFrame();
		void RenderFrame(Real2 displayPosition);
		void RenderFrame(Real2 displayRectMin, Real2 displayRectMax);
		void RenderFrame(ITexture2d texture);
		FragmentData ReadOutputFragment(Real2 displayPosition);
	}
}
