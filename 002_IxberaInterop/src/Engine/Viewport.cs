/*
 * Controls a native rendering viewport in Ixbera.Engine.dll through P/Invoke. Every public member
 * passes the viewport's native handle, and for entities and textures their own native handles too,
 * to an entry point named by the NativeType prefix. Config objects are flattened into plain
 * arguments on the way: enums are cast to ulong, a bounds box is split into min and max, and
 * shading colors are pre-multiplied by their intensities. Scene content is keyed by UniqueId, so
 * entities, composite entities and clipping entities are added and removed by id, while planes are
 * only cleared and re-added as a whole.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Async;
using Ixbera.Main;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Interop.Engine
{
    /// <summary>
    /// Works purely by forwarding: the handle is the only managed state, so no setter keeps a
    /// managed copy of what it sends.
    /// </summary>
    public sealed class Viewport : Interop.Common.SharedObject, IRenderingViewport
    {
        #region Native Methods

        const string NativeLibrary = "Ixbera.Engine.dll";
        const string NativeType = "Ixbera_Engine_Viewport_";

        private static class Native
        {
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Clear")]
            public static extern void Clear(
                IntPtr instanceHandle
            );
            
            /// <summary>
            /// Flags cross as the Ixbera Logical type rather than bool, so their layout is that of
            /// Logical and not the default bool marshalling.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetRenderingEnabled")]
            public static extern void SetRenderingEnabled(
                IntPtr instanceHandle,
                Logical enabled
            );
            
            [DllImport(NativeLibrary, EntryPoint = NativeType + "GetSurfaceHandle")]
            public static extern IntPtr GetSurfaceHandle(
                IntPtr instanceHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetResolution")]
            public static extern void SetResolution(
                IntPtr instanceHandle,
                UInt64 width,
                UInt64 height
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetBounds")]
            public static extern void SetBounds(
                IntPtr instanceHandle,
                AlignedBox bounds
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetPlaneProjection")]
            public static extern void SetPlaneProjection(
                IntPtr instanceHandle,
                Logical enabled,
                Real3 normal,
                Real3 position,
                Color tint,
                double width
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetPointerConfig")]
            public static extern void SetPointerConfig(
                IntPtr instanceHandle,
                Logical enabled,
                Real3 position,
                double radius,
                Color tint
            );
        
            /// <summary>
            /// projectionMode arrives as UInt64 because SetCameraConfig casts CameraProjectionMode
            /// to ulong. The native side therefore sees the enum's numeric value, and renumbering
            /// the enum changes what it means there.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetCameraConfig")]
            public static extern void SetCameraConfig(
                IntPtr instanceHandle,
                double fov,
                double orthoSize,
                double nearPlane,
                double farPlane,
                Real2 scale,
                UInt64 projectionMode
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "AddCompositeEntity")]
            public static extern void AddCompositeEntity(
                IntPtr instanceHandle,
                UniqueId id,
                IntPtr entityHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "RemoveCompositeEntity")]
            public static extern void RemoveCompositeEntity(
                IntPtr instanceHandle,
                UniqueId id
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "AddPlane")]
            public static extern void AddPlane(
                IntPtr instanceHandle,
                Real3 normal,
                Real3 support,
                double thickness,
                Color tint
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "ClearPlanes")]
            public static extern void ClearPlanes(
                IntPtr instanceHandle
            );
        
            /// <summary>
            /// Returns FragmentData by value, so the managed struct layout must match what the
            /// native function returns.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "ReadOutputFragment")]
            public static extern FragmentData ReadOutputFragment(
                IntPtr instanceHandle,
                Real2 screenPosition
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetGraticuleConfig")]
            public static extern void SetGraticuleConfig(
                IntPtr instanceHandle,
                Logical enableProjection,
                Logical enableBackground,
                Logical enableAntiAliasing,
                Logical colorizePlanes,
                Logical fadeoutMargin,
                UInt64 subdivisions,
                Color tint,
                Real3 offset,
                Real3 baseSize,
                double lineWidth,
                Real3 boundsMin,
                Real3 boundsMax
            );
        
            /// <summary>
            /// This is the entry point behind SetMappingConfig: the managed side calls it mapping,
            /// the native side plotting.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetPlottingConfig")]
            public static extern void SetPlottingConfig(
                IntPtr instanceHandle,
                Logical enabled,
                Logical interpolateData,
                Logical interpolateColor,
                Logical logarithmicScale,
                double minValue,
                double maxValue
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetPostProcessingConfig")]
            public static extern void SetPostProcessingConfig(
                IntPtr instanceHandle,
                double gamma,
                double brightness,
                double contrast,
                AntiAliasingMode antiAliasing,
                ScreenSpaceNoise screenSpaceNoise,
                Color outlineTint,
                double outlineWidth,
                double outlineFadeoutMargin
            );
        
            /// <summary>
            /// May receive IntPtr.Zero, which SetPlottingValues passes when given a null texture.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetPlottingValues")]
            public static extern void SetPlottingValues(
                IntPtr instanceHandle,
                IntPtr texture3DHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetPlottingColors")]
            public static extern void SetPlottingColors(
                IntPtr instanceHandle,
                IntPtr texture2DHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetMatcapTexture")]
            public static extern void SetMatcapTexture(
                IntPtr instanceHandle,
                IntPtr texture2DHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetBackgroundTexture")]
            public static extern void SetBackgroundTexture(
                IntPtr instanceHandle,
                IntPtr textureHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetBackgroundTextureResolution")]
            public static extern void SetBackgroundTextureResolution(
                IntPtr instanceHandle,
                Real2 offset,
                Natural2 resolution
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "CaptureDebugFrames")]
            public static extern void CaptureDebugFrames(
                IntPtr instanceHandle,
                ulong n
            );
        
            /// <summary>
            /// Both modes arrive as enum values that SetClippingConfig casts to UInt64.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetClippingConfig")]
            public static extern void SetClippingConfig(
                IntPtr instanceHandle,
                UInt64 operationMode,
                UInt64 colorationMode,
                Logical showVolume,
                Logical preserveShell,
                Color sectionTint,
                double shellOpacity
            );
        
            /// <summary>
            /// Corner colors are ordered bottom-left, bottom-right, top-left, top-right, and
            /// SetBackgroundConfig fills them in that order.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetBackgroundConfig")]
            public static extern void SetBackgroundConfig(
                IntPtr instanceHandle,
                Logical enabled,
                Color bottomLeftColor,
                Color bottomRightColor,
                Color topLeftColor,
                Color topRightColor,
                UInt64 ditheringMode
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetShadingConfig")]
            public static extern void SetShadingConfig(
                IntPtr instanceHandle,
                Color ambientColor,
                Color diffuseColor,
                Color specularColor,
                double specularHardness,
                Real3 lightingDirection,
                double matcapBrightness
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "AddEntity")]
            public static extern void AddEntity(
                IntPtr instanceHandle,
                UniqueId id,
                IntPtr entityHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "RemoveEntity")]
            public static extern void RemoveEntity(
                IntPtr instanceHandle,
                UniqueId id
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "AddClippingEntity")]
            public static extern void AddClippingEntity(
                IntPtr instanceHandle,
                UniqueId id,
                IntPtr entityHandle
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "RemoveClippingEntity")]
            public static extern void RemoveClippingEntity(
                IntPtr instanceHandle,
                UniqueId id
            );
        
            /// <summary>
            /// A second way to describe the camera: full view and projection matrices instead of
            /// the field-of-view and plane values of SetCameraConfig.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetCameraMatrices")]
            public static extern void SetCameraMatrices(
                IntPtr instanceHandle,
                Real4x4 matrixView,
                Real4x4 matrixProjection
            );
        
            /// <summary>
            /// There are three render entry points. A takes one pixel position, B a rectangle given
            /// by two corners, and C a target texture handle; each RenderFrame overload uses
            /// exactly one of them.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "RenderFrame_A")]
            public static extern void RenderFrame_A(
                IntPtr instanceHandle,
                Real2 dataPixelPos
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "RenderFrame_B")]
            public static extern void RenderFrame_B(
                IntPtr instanceHandle,
                Real2 dataRectMin,
                Real2 dataRectMax
            );
        
            [DllImport(NativeLibrary, EntryPoint = NativeType + "RenderFrame_C")]
            public static extern void RenderFrame_C(
                IntPtr instanceHandle,
                IntPtr texture
            );
        
            /// <summary>
            /// Converts the viewport handle into the handle that the SharedObject base is built
            /// with. It runs before the constructor body stores the original handle.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(
                IntPtr instanceHandle
            );
        }

        #endregion Native Methods
        
        private readonly IntPtr _nativeHandle;
        public IntPtr NativeHandle => _nativeHandle;
        /// <summary>
        /// Not cached: each read makes a native call and returns whatever the native side reports
        /// at that moment.
        /// </summary>
        public IntPtr SurfaceHandle => Native.GetSurfaceHandle(NativeHandle);

        public void Clear()
        {
            Native.Clear(NativeHandle);
        }

        public void SetRenderingEnabled(Logical enabled)
        {
            Native.SetRenderingEnabled(NativeHandle, enabled);
        }

        public void SetResolution(
            ulong width,
            ulong height
            )
        {
            Native.SetResolution(NativeHandle, width, height);
        }

        public void SetBounds(
            AlignedBox bounds
            )
        {
            Native.SetBounds(NativeHandle, bounds);
        }


        /// <summary>
        /// Rebuilds the plane list from scratch. ClearPlanes runs first, so a disabled config
        /// leaves the viewport with no planes, and only planes with Visible set are re-added, in
        /// the order cfg.Planes yields them. For example, three planes with the second one hidden
        /// produce two AddPlane calls. Planes added earlier by direct AddPlane calls are removed as
        /// well.
        /// </summary>
        public void UpdatePlaneProjection(PlaneProjectionConfig cfg)
        {
            ClearPlanes();
            
            if (cfg.Enabled)
            {
                foreach (PlaneEntity plane in cfg.Planes)
                {
                    if (plane.Visible)
                    {
                        AddPlane(plane.Normal, plane.Support, plane.Thickness, plane.Tint);
                    }
                }
            }
        }

        public void SetCameraConfig(
            double fov,
            double orthoSize,
            double nearPlane,
            double farPlane,
            Real2 scale,
            CameraProjectionMode projectionMode
            )
        {
            Native.SetCameraConfig(NativeHandle, fov, orthoSize, nearPlane, farPlane, scale, (ulong)projectionMode);
        }

        public void SetCameraMatrices(
            Real4x4 matrixView,
            Real4x4 matrixProjection
            )
        {
            Native.SetCameraMatrices(NativeHandle, matrixView, matrixProjection);
        }
        
        public void SetPointerConfig(PointerConfig cfg)
        {
            Native.SetPointerConfig(
                NativeHandle, 
                cfg.Enabled, 
                cfg.Position, 
                cfg.Radius, 
                cfg.Tint);
        }

        /// <summary>
        /// Bounds is split into Min and Max because this native signature takes two Real3 values,
        /// whereas SetBounds passes a whole AlignedBox.
        /// </summary>
        public void SetGraticuleConfig(GraticuleConfig cfg)
        {
            Native.SetGraticuleConfig(
                NativeHandle,
                cfg.EnableProjection,
                cfg.EnableBackground,
                cfg.EnableAntiAliasing,
                cfg.ColorizePlanes,
                cfg.FadeoutMargin,
                cfg.Subdivisions,
                cfg.Tint,
                cfg.Offset,
                cfg.BaseSize,
                cfg.LineWidth,
                cfg.Bounds.Min,
                cfg.Bounds.Max);
        }

        /// <summary>
        /// Maps MappingConfig onto the native plotting config one field per argument, keeping the
        /// declared order.
        /// </summary>
        public void SetMappingConfig(MappingConfig cfg)
        {
            Native.SetPlottingConfig(
                NativeHandle,
                cfg.Enabled,
                cfg.InterpolateData,
                cfg.InterpolateColor,
                cfg.LogarithmicScale,
                cfg.MinValue,
                cfg.MaxValue);
        }

        public void SetPostProcessingConfig(PostProcessingConfig cfg)
        {
            Native.SetPostProcessingConfig(
                NativeHandle,
                cfg.Gamma,
                cfg.Brightness,
                cfg.Contrast,
                cfg.AntiAliasing,
                cfg.NoiseEffect,
                cfg.OutlineTint,
                cfg.OutlineWidth,
                cfg.OutlineFadeoutMargin);
        }

        /// <summary>
        /// A null texture is allowed here and crosses as IntPtr.Zero.
        /// </summary>
        public void SetPlottingValues(Texture3D texture)
        {
            Native.SetPlottingValues(NativeHandle, texture?.NativeHandle ?? IntPtr.Zero);
        }

        /// <summary>
        /// Unlike SetPlottingValues, a null texture throws NullReferenceException here when
        /// NativeHandle is read, before any native call is made.
        /// </summary>
        public void SetPlottingColors(Texture2D texture)
        {
            Native.SetPlottingColors(NativeHandle, texture.NativeHandle);
        }
        
        /// <summary>
        /// Same non-null requirement as SetPlottingColors.
        /// </summary>
        public void SetMatcapTexture(Texture2D texture)
        {
            Native.SetMatcapTexture(NativeHandle, texture.NativeHandle);
        }
        
        /// <summary>
        /// Takes the interface type, so the argument is cast to ISharedObject to reach its handle.
        /// An ITexture2d that does not implement ISharedObject throws InvalidCastException, and
        /// null throws NullReferenceException.
        /// </summary>
        public void SetBackgroundTexture(ITexture2d texture)
        {
            Native.SetBackgroundTexture(NativeHandle, ((ISharedObject)texture).NativeHandle);
        }
        
        public void SetBackgroundTextureResolution(
            Real2 offset,
            Natural2 resolution
            )
        {
            Native.SetBackgroundTextureResolution(NativeHandle, offset, resolution);
        }
        
        /// <summary>
        /// The composite renderer is registered under the caller's id, and RemoveCompositeEntity
        /// takes that same id, so the caller needs to keep the id to undo the add.
        /// </summary>
        public void AddCompositeRenderer(UniqueId id, CompositeEntityRenderer entity)
        {
            Native.AddCompositeEntity(NativeHandle, id, entity.NativeHandle);
        }
        
        public void RemoveCompositeEntity(UniqueId id)
        {
            Native.RemoveCompositeEntity(NativeHandle, id);
        }
        
        public void AddRenderer(UniqueId id, ModelEntityRenderer entity)
        {
            Native.AddEntity(NativeHandle, id, entity.NativeHandle);
        }
        
        /// <summary>
        /// Clipping entities have their own add and remove pair: undoing this call needs
        /// RemoveClippingEntity, not RemoveEntity, even when the same renderer was also added with
        /// AddRenderer.
        /// </summary>
        public void AddClippingEntity(UniqueId id, ModelEntityRenderer entity)
        {
            Native.AddClippingEntity(NativeHandle, id, entity.NativeHandle);
        }
        
        public void RemoveEntity(UniqueId id)
        {
            Native.RemoveEntity(NativeHandle, id);
        }

        public void RemoveClippingEntity(UniqueId id)
        {
            Native.RemoveClippingEntity(NativeHandle, id);
        }

        public void AddPlane(Real3 normal, Real3 support, double thickness, Color tint)
        {
            Native.AddPlane(NativeHandle, normal, support, thickness, tint);
        }

        public void ClearPlanes()
        {
            Native.ClearPlanes(NativeHandle);
        }

        /// <summary>
        /// OperationMode and ColorationMode are cast to ulong, so the native side depends on their
        /// numeric values.
        /// </summary>
        public void SetClippingConfig(ClippingConfig config)
        {
            Native.SetClippingConfig(
                NativeHandle,
                (ulong)config.OperationMode,
                (ulong)config.ColorationMode,
                config.ShowVolume,
                config.PreserveShell,
                config.SectionTint,
                config.ShellOpacity);
        }

        public void SetBackgroundConfig(BackgroundConfig background)
        {
            Native.SetBackgroundConfig(
                NativeHandle,
                background.Enabled, 
                background.BottomLeftColor, 
                background.BottomRightColor, 
                background.TopLeftColor, 
                background.TopRightColor, 
                (ulong)background.Dithering);
        }

        /// <summary>
        /// Each color is multiplied by its intensity before crossing, so the native call receives
        /// three pre-scaled colors and no separate intensity values. Hardness, direction and matcap
        /// brightness go through unchanged.
        /// </summary>
        public void SetShadingConfig(ShadingConfig shading)
        {
            Native.SetShadingConfig(
                NativeHandle, 
                shading.AmbientColor * shading.AmbientIntensity, 
                shading.DiffuseColor * shading.DiffuseIntensity, 
                shading.SpecularColor * shading.SpecularIntensity, 
                shading.SpecularHardness, 
                shading.LightingDirection, 
                shading.MatcapBrightness);
        }

        public void CaptureDebugFrames(ulong n)
        {
            Native.CaptureDebugFrames(NativeHandle, n);
        }

        /// <summary>
        /// Equivalent to RenderFrame(Real2.Zero): both use the single-position entry point, this
        /// one with the zero position.
        /// </summary>
        public void RenderFrame()
        {
            Native.RenderFrame_A(NativeHandle, Real2.Zero);
        }
        
        public void RenderFrame(Real2 dataPixelPos)
        {
            Native.RenderFrame_A(NativeHandle, dataPixelPos);
        }
        
        public void RenderFrame(Real2 dataRectMin, Real2 dataRectMax)
        {
            Native.RenderFrame_B(NativeHandle, dataRectMin, dataRectMax);
        }
        
        /// <summary>
        /// Same cast as SetBackgroundTexture: the texture must implement ISharedObject so its
        /// handle can be read.
        /// </summary>
        public void RenderFrame(ITexture2d texture)
        {
            Native.RenderFrame_C(NativeHandle, ((ISharedObject)texture).NativeHandle);
        }
        
        /// <summary>
        /// Returns the native struct directly, with no managed conversion between the call and the
        /// caller.
        /// </summary>
        public FragmentData ReadOutputFragment(Real2 screenPosition)
        {
            return Native.ReadOutputFragment(NativeHandle, screenPosition);
        }

        /// <summary>
        /// Internal, so only code in this assembly creates viewports, from a handle it already
        /// holds. The base receives the upcast handle, while _nativeHandle keeps the original that
        /// every Native call here is given.
        /// </summary>
        internal Viewport(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }
    }
}
