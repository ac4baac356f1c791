/*
 * Implements one 3D viewport over a project workspace. Its settings and statistics are exposed as
 * observable property features, and it converts points between screen, clip, view and world space.
 * It also renders frames under a frame-rate cap, routes keyboard and mouse input to the
 * workspace's entity tree and to view shortcuts, and saves screenshots. Assigning Workspace
 * selects a camera, and a change of ScreenResolution rebuilds the projection and camera matrices.
 * RenderFrame pushes those matrices to the viewport, raises FrameArrange, renders, then raises
 * FrameRender, both to local subscribers and to Workspace.Root. Input handlers are attached in
 * OnInitialize and detached in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Quality;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Graphics;
using Ixbera.Main.Input;
using Algorithm = Ixbera.Base.Physics.Algorithm;

namespace Ixbera.Main
{

    /// <summary>
    /// Owns one rendering viewport and its observer, both obtained from the application's graphics
    /// engine. The coordinate-conversion methods read Workspace and Camera directly, so they need
    /// both assigned. RenderFrame checks for them and returns when either is missing.
    /// </summary>
    public sealed class WorkspaceView : PresentableEntity
    {

        #region Events

        /// <summary>
        /// Backing delegates for the three public events. RenderFrame and the screenshot paths
        /// invoke them with null-conditional calls, so an event that has no subscribers is simply
        /// skipped.
        /// </summary>
        private FrameArrangeEventHandler _FrameArrange;
        private FrameRenderEventHandler _FrameRender;
        private ScreenshotEventHandler _Screenshot;

        public event FrameArrangeEventHandler FrameArrange
        {
            add { _FrameArrange += value; }
            remove { _FrameArrange -= value; }
        }

        public event FrameRenderEventHandler FrameRender
        {
            add { _FrameRender += value; }
            remove { _FrameRender -= value; }
        }

        /// <summary>
        /// Subscribers are expected to render the view and place the result in
        /// ScreenshotEventArgs.Texture. Every screenshot path reads that property right after
        /// invoking, and a Texture left null is treated as a failed capture.
        /// </summary>
        public event ScreenshotEventHandler Screenshot
        {
            add { _Screenshot += value; }
            remove { _Screenshot -= value; }
        }

        #endregion

        #region Fields

        #region Components

        public CameraViewMenu CameraMenu { get; }

        #endregion

        #region Stuff

        public IKeyboardAdapter Keyboard { get; }
        public IMouseAdapter Mouse { get; }

        /// <summary>
        /// RenderTimeStopwatch times the current statistics window and, by subtracting readings,
        /// each render's duration. DeltaTimeStopwatch times the gap between consecutive rendered
        /// frames and is restarted after every render.
        /// </summary>
        private Stopwatch RenderTimeStopwatch { get; }
        private Stopwatch DeltaTimeStopwatch { get; }

        /// <summary>
        /// Counters for the current statistics window: render calls received (including those that
        /// returned early), frames actually rendered, and summed render time in milliseconds.
        /// RenderFrame zeroes all three when a window longer than one second closes.
        /// </summary>
        private double IntervalRenderCalls { get; set; }
        private double IntervalFrameCount { get; set; }
        private double IntervalRenderTime { get; set; }

        /// <summary>
        /// Created by the graphics engine at the end of the constructor. The observer is bound to
        /// this viewport, initialized with this view in OnInitialize, and destroyed in OnDestroy.
        /// </summary>
        private IRenderingViewport RenderingViewport { get; }
        private IViewportObserver WorkspaceViewObserver { get; }

        #endregion

        #region Properties

        #region Observable and Mutable

        /// <summary>
        /// Setting a value raises ValueChanged, and HandleWorkspaceChanged responds by choosing a
        /// camera from the new workspace.
        /// </summary>
        public PropertyEntity WorkspaceProperty { get; }

        public PropertyEntity CameraProperty { get; }

        /// <summary>
        /// Holds the ViewMode as a ulong; the Mode wrapper casts in both directions. Every change
        /// reruns UpdateShading.
        /// </summary>
        public PropertyEnumeration ModeProperty { get; }

        public PropertyEntity BackgroundProperty { get; }

        public PropertyEntity ClippingProperty { get; }

        public PropertyEntity GraticuleProperty { get; }

        public PropertyEntity PointerProperty { get; }

        public PropertyEntity MappingProperty { get; }

        public PropertyEntity ShadingProperty { get; }

        public PropertyEntity PlaneProjectionProperty { get; }

        public PropertyEntity PostProcessingProperty { get; }

        /// <summary>
        /// Acts as the upper bound that RenderFrame uses to skip frames; its coercion keeps it
        /// between 1 and 240 fps.
        /// </summary>
        public PropertyReal TargetFrameRateProperty { get; }

        /// <summary>
        /// Written only by the statistics block in RenderFrame, once per window of just over a
        /// second; marked not editable.
        /// </summary>
        public PropertyReal ActualFrameRateProperty { get; }

        public PropertyReal FrameRenderTimeProperty { get; }

        public PropertyReal DroppedFramesProperty { get; }

        public PropertyReal2 ScreenResolutionProperty { get; }

        public PropertyAlignedBox BoundsProperty { get; }

        /// <summary>
        /// Written only by UpdateMatrices and the unit test through private setters, and hidden
        /// from display.
        /// </summary>
        public PropertyReal4x4 ProjectionMatrixProperty { get; }

        public PropertyReal4x4 CameraViewMatrixProperty { get; }

        /// <summary>
        /// Serves as the store behind InverseCameraViewMatrix; its caption is set to that name in
        /// the constructor.
        /// </summary>
        public PropertyReal4x4 CameraTransformMatrixProperty { get; }

        public Command TakeScreenshotCommand { get; }

        #endregion

        #region Wrapper

        /// <summary>
        /// Returns null both when no workspace is set and when the stored entity isn't a
        /// ProjectWorkspace, because of the as cast.
        /// </summary>
        public ProjectWorkspace Workspace
        {
            get
            {
                return WorkspaceProperty.Value as ProjectWorkspace;
            }
            set
            {
                WorkspaceProperty.Value = value;
            }
        }

        public CameraEntity Camera
        {
            get
            {
                return CameraProperty.Value as CameraEntity;
            }
            set
            {
                CameraProperty.Value = value;
            }
        }

        /// <summary>
        /// The enumeration property stores a ulong, so both accessors cast between ulong and
        /// ViewMode.
        /// </summary>
        public ViewMode Mode
        {
            get
            {
                return (ViewMode)ModeProperty.Value;
            }
            set
            {
                ModeProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// The config wrappers have getters only and return the objects created in the constructor.
        /// Callers change the members of these objects rather than replacing them.
        /// </summary>
        public BackgroundConfig Background
        {
            get
            {
                return BackgroundProperty.Value as BackgroundConfig;
            }
        }

        public ClippingConfig Clipping
        {
            get
            {
                return ClippingProperty.Value as ClippingConfig;
            }
        }

        public GraticuleConfig Graticule
        {
            get
            {
                return GraticuleProperty.Value as GraticuleConfig;
            }
        }

        public PlaneProjectionConfig PlaneProjection
        {
            get
            {
                return PlaneProjectionProperty.Value as PlaneProjectionConfig;
            }
        }

        public PointerConfig Pointer
        {
            get
            {
                return PointerProperty.Value as PointerConfig;
            }
        }

        public MappingConfig Mapping
        {
            get
            {
                return MappingProperty.Value as MappingConfig;
            }
        }

        public ShadingConfig Shading
        {
            get
            {
                return ShadingProperty.Value as ShadingConfig;
            }
        }

        public PostProcessingConfig PostProcessing
        {
            get
            {
                return PostProcessingProperty.Value as PostProcessingConfig;
            }
        }

        public double TargetFrameRate
        {
            get
            {
                return TargetFrameRateProperty.Value;
            }
            set
            {
                TargetFrameRateProperty.Value = value;
            }
        }

        /// <summary>
        /// The private setters mean only RenderFrame's statistics block publishes these values.
        /// </summary>
        public double ActualFrameRate
        {
            get
            {
                return ActualFrameRateProperty.Value;
            }
            private set
            {
                ActualFrameRateProperty.Value = value;
            }
        }

        public double FrameRenderTime
        {
            get
            {
                return FrameRenderTimeProperty.Value;
            }
            private set
            {
                FrameRenderTimeProperty.Value = value;
            }
        }

        public double DroppedFrames
        {
            get
            {
                return DroppedFramesProperty.Value;
            }
            private set
            {
                DroppedFramesProperty.Value = value;
            }
        }

        public Real2 ScreenResolution
        {
            get
            {
                return ScreenResolutionProperty.Value;
            }
            set
            {
                ScreenResolutionProperty.Value = value;
            }
        }

        public AlignedBox Bounds
        {
            get
            {
                return BoundsProperty.Value;
            }
            set
            {
                BoundsProperty.Value = value;
            }
        }

        public Real4x4 ProjectionMatrix
        {
            get
            {
                return ProjectionMatrixProperty.Value;
            }
            private set
            {
                ProjectionMatrixProperty.Value = value;
            }
        }

        public Real4x4 CameraViewMatrix
        {
            get
            {
                return CameraViewMatrixProperty.Value;
            }
            private set
            {
                CameraViewMatrixProperty.Value = value;
            }
        }

        /// <summary>
        /// Maps view space back to world space. UpdateMatrices recomputes it as the inverse of
        /// CameraViewMatrix every time it sets CameraViewMatrix.
        /// </summary>
        public Real4x4 InverseCameraViewMatrix
        {
            get
            {
                return CameraTransformMatrixProperty.Value;
            }
            private set
            {
                CameraTransformMatrixProperty.Value = value;
            }
        }

        #endregion

        #endregion

        #endregion

        #region Methods

        #region Public

        #region Constructors

        /// <summary>
        /// Each component, property and command is registered with AddFeature, and the rendering
        /// viewport and observer are requested from the graphics engine last. Subscriptions to
        /// input and property events wait until OnInitialize.
        /// </summary>
        public WorkspaceView(IKeyboardAdapter keyboard, IMouseAdapter mouse) : base(UniqueId.CreateFromPRNG())
        {
            #region Features

            AddFeature(CameraMenu = new CameraViewMenu(this));

            #endregion

            Keyboard = keyboard;
            Mouse = mouse;

            RenderTimeStopwatch = new Stopwatch();
            DeltaTimeStopwatch = new Stopwatch();

            #region Observable and Mutable

            AddFeature(WorkspaceProperty = new PropertyEntity
            {
                Caption = "Workspace",
                Value = null
            });

            AddFeature(CameraProperty = new PropertyEntity
            {
                Caption = "Camera",
                Value = null
            });

            // Starts in Model mode. UpdateShading runs only from the mode-change handler, so the
            // shading presets take effect after the first change of Mode.
            AddFeature(ModeProperty = new PropertyEnumeration
            {
                Caption = "Mode",
                Type = typeof(ViewMode),
                Value = (ulong)ViewMode.Model
            });

            // Each config property holds a single object for the life of the view and is marked
            // Mutable = false. UpdateShading, for example, edits the members of the existing
            // Shading object.
            AddFeature(BackgroundProperty = new PropertyEntity
            {
                Caption = "Background",
                Value = new BackgroundConfig(),
                Mutable = false
            });

            AddFeature(ClippingProperty = new PropertyEntity
            {
                Caption = "Clipping",
                Value = new ClippingConfig(),
                Mutable = false
            });

            AddFeature(GraticuleProperty = new PropertyEntity
            {
                Caption = "Graticule",
                Value = new GraticuleConfig(),
                Mutable = false
            });

            AddFeature(PlaneProjectionProperty = new PropertyEntity
            {
                Caption = "PlaneProjection",
                Value = new PlaneProjectionConfig(),
                Mutable = false
            });

            AddFeature(PointerProperty = new PropertyEntity
            {
                Caption = "Pointer",
                Value = new PointerConfig(),
                Mutable = false
            });

            AddFeature(MappingProperty = new PropertyEntity
            {
                Caption = "Mapping",
                Value = new MappingConfig(),
                Mutable = false
            });

            AddFeature(ShadingProperty = new PropertyEntity
            {
                Caption = "Shading",
                Value = new ShadingConfig(),
                Mutable = false
            });

            AddFeature(PostProcessingProperty = new PropertyEntity
            {
                Caption = "PostProcessing",
                Value = new PostProcessingConfig(),
                Mutable = false
            });

            // Starts at zero, so an aspect ratio computed before the first resolution change is 0
            // / 0, which is NaN. GetCameraRangeHorizontal replaces that NaN with 1.
            AddFeature(ScreenResolutionProperty = new PropertyReal2
            {
                Caption = "ScreenResolution",
                Value = Real2.Zero,
                Editable = false,
                Precision = 0
            });

            // Coercion clamps values into 1–240, so a request of 300 becomes 240 and 0.5 becomes
            // 1. Increment and Decrement step by one frame per second.
            AddFeature(TargetFrameRateProperty = new PropertyReal
            {
                Caption = "TargetFrameRate",
                Value = 60.0,
                Unit = "fps",
                Precision = 1,
                Coercion = x => Function.Clamp(x, 1.0, 240.0),
                Increment = x => x + 1.0,
                Decrement = x => x - 1.0,
            });

            AddFeature(ActualFrameRateProperty = new PropertyReal
            {
                Caption = "ActualFrameRate",
                Value = 0.0,
                Editable = false,
                Unit = "fps",
                Precision = 1
            });

            AddFeature(FrameRenderTimeProperty = new PropertyReal
            {
                Caption = "FrameRenderTime",
                Value = 0.0,
                Editable = false,
                Unit = "ms",
            });

            AddFeature(DroppedFramesProperty = new PropertyReal
            {
                Caption = "DroppedFrames",
                Value = 0.0,
                Editable = false,
                Precision = 0,
                Unit = "%"
            });

            // The three matrices stay zero until UpdateMatrices first runs with both Workspace and
            // Camera set.
            AddFeature(ProjectionMatrixProperty = new PropertyReal4x4
            {
                Caption = "ProjectionMatrix",
                Value = Real4x4.Zero,
                Visible = false
            });

            AddFeature(CameraViewMatrixProperty = new PropertyReal4x4
            {
                Caption = "CameraViewMatrix",
                Value = Real4x4.Zero,
                Visible = false
            });

            AddFeature(CameraTransformMatrixProperty = new PropertyReal4x4
            {
                Caption = "InverseCameraViewMatrix",
                Value = Real4x4.Zero,
                Visible = false
            });

            AddFeature(BoundsProperty = new PropertyAlignedBox
            {
                Caption = "Bounds",
                Value = AlignedBox.UnitCube,
                Visible = true,
                Mutable = true
            });

            #endregion

            #region Commands

            // The command takes an interactive screenshot with no title, which means a save dialog
            // and an auto-numbered default file name.
            AddFeature(TakeScreenshotCommand = new Command
            {
                Caption = Format.Caption(nameof(TakeScreenshot)),
                Glyph = GlyphType.ViewScreenshot,
                Action = () => TakeScreenshot()
            });

            #endregion

            RenderingViewport = Application.Instance.GraphicsEngine.CreateRenderingViewport();
            WorkspaceViewObserver = Application.Instance.GraphicsEngine.CreateViewObserver(RenderingViewport);
        }

        /// <summary>
        /// Only logs the view's name when the garbage collector finalizes the instance.
        /// </summary>
        ~WorkspaceView()
        {
            Log.Report("Workspace View [" + Name + "] finalized.");
        }
        #endregion

        public IntPtr GetSurfaceHandle()
        {
            return RenderingViewport.SurfaceHandle;
        }

        public void CaptureDebugFrames(ulong frameCount)
        {
            RenderingViewport.CaptureDebugFrames(frameCount);
        }

        public FragmentData ReadOutputFragment(Real2 displayPosition)
        {
            return RenderingViewport.ReadOutputFragment(displayPosition);
        }

        /// <summary>
        /// Projects a screen position onto a 3D line by finding the closest pair of points between
        /// that line and the screen ray. For a line through the origin along X, a ray passing
        /// straight above (3, 0, 0) yields (3, 0, 0). The bool comes straight from the algorithm
        /// call.
        /// </summary>
        public bool FindLineProjection(Real3 linePosition, Real3 lineDirection, Real2 screenPosition, out Real3 projectedPoint)
        {
            WorldRay screenRay = ScreenToWorldRay(screenPosition);
            Real3 pointRay, pointLine;
            // Both the line and the ray are passed as two points each. Only the point on the given
            // line is kept; the closest point on the ray is discarded.
            bool result = Algorithm.FindShortestLineSegment(
                linePosition, linePosition + lineDirection, screenRay.Origin, screenRay.Origin + screenRay.Direction,
                out pointLine, out pointRay
            );
            projectedPoint = pointLine;
            return result;
        }

        /// <summary>
        /// Returns where the ray under the screen position meets the plane. Both the result flag
        /// and the point come directly from FindLinePlaneIntersection.
        /// </summary>
        public bool FindPlaneProjection(Real3 planePosition, Real3 planeNormal, Real2 screenPosition, out Real3 projectedPoint)
        {
            WorldRay screenRay = ScreenToWorldRay(screenPosition);
            return Algorithm.FindLinePlaneIntersection(planePosition, planeNormal, screenRay.Origin, screenRay.Direction, out projectedPoint);
        }

        /// <summary>
        /// The composed matrix acts on column vectors, so the camera's inverse transform applies
        /// first and the row matrix second. The rows are the workspace basis axes. With an
        /// orthonormal basis, a point lying along Basis.Forward from the camera gets negative view
        /// Z, and one along Upward gets positive view Y.
        /// </summary>
        public Real3 WorldToView(Real3 worldPosition)
        {
            // Uses the same composition that UpdateMatrices stores as CameraViewMatrix, but
            // rebuilds it here from the current camera instead of reading the stored property.
            Real4x4 worldToView = Function.ProductMatrix(
                Real4x4.FromRows
                (
                    new Real4(Workspace.Basis.Rightward, 0.0),
                    new Real4(Workspace.Basis.Upward, 0.0),
                    new Real4(-Workspace.Basis.Forward, 0.0),
                    new Real4(0.0, 0.0, 0.0, 1.0)
                ),
                Camera.Transform.InverseMatrix
            );
            return Function.TransformPosition(worldToView, worldPosition);
        }

        /// <summary>
        /// Rebuilds the world-to-view matrix and inverts it on every call, so the result stays
        /// consistent with WorldToView even when UpdateMatrices hasn't run since the camera moved.
        /// </summary>
        public Real3 ViewToWorld(Real3 viewPosition)
        {
            Real4x4 worldToView = Function.ProductMatrix(
                Real4x4.FromRows
                (
                    new Real4(Workspace.Basis.Rightward, 0.0),
                    new Real4(Workspace.Basis.Upward, 0.0),
                    new Real4(-Workspace.Basis.Forward, 0.0),
                    new Real4(0.0, 0.0, 0.0, 1.0)
                ),
                Camera.Transform.InverseMatrix
            );
            Real4x4 viewToWorld = worldToView.Inverted;
            return Function.TransformPosition(viewToWorld, viewPosition);
        }

        /// <summary>
        /// The projection uses the current ScreenResolution aspect and is followed by the
        /// perspective divide. For example, a homogeneous result of (2, 1, 0.5, 2) becomes (1, 0.5,
        /// 0.25).
        /// </summary>
        public Real3 ViewToClip(Real3 viewPosition)
        {
            Real4x4 P = Camera.FindProjectionMatrix(ScreenResolution.X / ScreenResolution.Y);
            Real4 clip = Function.ProductMatrix(P, new Real4(viewPosition, 1.0));
            // Divides the whole vector by its fourth component (X4, i.e. w), which leaves w at 1
            // before the XYZ part is returned.
            clip /= clip.X4;
            return clip.XYZ;
        }

        /// <summary>
        /// Reverses ViewToClip by applying the inverted projection matrix and then dividing by the
        /// resulting w, which recovers the view-space point for the given clip x, y and depth.
        /// </summary>
        public Real3 ClipToView(Real3 clipPosition)
        {
            Real4x4 P = Camera.FindProjectionMatrix(ScreenResolution.X / ScreenResolution.Y).Inverted;
            Real4 view = Function.ProductMatrix(P, new Real4(clipPosition, 1.0));
            view /= view.X4;
            return view.XYZ;
        }

        /// <summary>
        /// Maps clip x and y from [-1, 1] to [0, 1] and flips y so that screen y grows downward.
        /// For example, (-1, 1) becomes (0, 0), (1, -1) becomes (1, 1), and (0, 0) becomes (0.5,
        /// 0.5). Clip depth is dropped.
        /// </summary>
        public Real2 ClipToScreen(Real3 clipPosition)
        {
            return new Real2(0.5 * (clipPosition.X + 1.0), 0.5 * (1.0 - clipPosition.Y));
        }

        /// <summary>
        /// Exact inverse of ClipToScreen for x and y; depth passes through unchanged. For example,
        /// screen (0.5, 0.5) becomes clip (0, 0, depth).
        /// </summary>
        public Real3 ScreenToClip(Real2 screenPosition, double depth)
        {
            return new Real3(2.0 * screenPosition.X - 1.0, 1.0 - screenPosition.Y * 2.0, depth);
        }

        /// <summary>
        /// Builds the world-space ray under a normalized screen position. Two points at the same
        /// screen position but different clip depths are unprojected, and the ray is taken through
        /// both.
        /// </summary>
        public WorldRay ScreenToWorldRay(Real2 screenPos)
        {
            Real3 near, far;

            near = ScreenToClip(screenPos, 0.0);
            near = ClipToView(near);
            near = ViewToWorld(near);

            // The second depth only needs to differ from the first, because both points unproject
            // onto the same line through the screen position.
            far = ScreenToClip(screenPos, 0.1);
            far = ClipToView(far);
            far = ViewToWorld(far);

            Real3 origin = near;
            // The origin is the depth-0 point, and the direction is normalized so that callers
            // measure distances along the ray in world units.
            Real3 direction = (far - near).Normalized;

            return new WorldRay(origin, direction);
        }

        /// <summary>
        /// Gets the range of the camera on the horizontal axis.
        /// </summary>
        public Range<double> GetCameraRangeHorizontal()
        {
            // A zero ScreenResolution gives 0 / 0, which is NaN, and that case falls back to a
            // square aspect.
            double aspect = ScreenResolution.X / ScreenResolution.Y;
            if (double.IsNaN(aspect))
            {
                aspect = 1.0;
            }
            // Visible width is the orthographic size times the aspect, divided by the camera's X
            // scale. For example, size 10, aspect 2, scale 1 and position x 5 give a width of 20
            // and the range [-5, 15].
            double wU = Camera.OrthographicSize * aspect / Camera.Scale.X;
            double xL = Camera.Position.X - wU * 0.5;
            double xU = Camera.Position.X + wU * 0.5;
            return new Range<double>(xL, xU);
        }

        /// <summary>
        /// Gets the range of the camera on the vertical axis.
        /// </summary>
        public Range<double> GetCameraRangeVertical()
        {
            // Height uses no aspect factor. For example, size 10, Y scale 2 and position y 0 give
            // a height of 5 and the range [-2.5, 2.5].
            double hU = Camera.OrthographicSize / Camera.Scale.Y;
            double yL = Camera.Position.Y - hU * 0.5;
            double yU = Camera.Position.Y + hU * 0.5;
            return new Range<double>(yL, yU);
        }

        /// <summary>
        /// Sets the range of the camera on the horizontal axis.
        /// </summary>
        public void SetCameraRangeHorizontal(Range<double> range)
        {
            // Inverse of GetCameraRangeHorizontal: centers the camera on the range and picks the X
            // scale that makes the visible width match it. For example, [-5, 15] with size 10 and
            // aspect 2 gives position x 5 and scale 1.
            double aspect = ScreenResolution.X / ScreenResolution.Y;
            double wR = range.Max - range.Min;
            double x_ = (range.Max + range.Min) * 0.5;
            double xS = Camera.OrthographicSize * aspect / wR;
            // A zero-width range makes the division yield infinity or NaN. Whenever the computed
            // scale fails Function.IsValid, the current scale is kept, and an invalid centre
            // becomes 0.
            if (!Function.IsValid(xS))
            {
                xS = Camera.Scale.X;
            }
            if (!Function.IsValid(x_))
            {
                x_ = 0.0;
            }
            Camera.Position = new Real3(x_, Camera.Position.Y, Camera.Position.Z);
            Camera.Scale = new Real2(xS, Camera.Scale.Y);
        }

        /// <summary>
        /// Sets the range of the camera on the vertical axis.
        /// </summary>
        public void SetCameraRangeVertical(Range<double> range)
        {
            // Vertical counterpart with no aspect factor. For example, [-2.5, 2.5] with size 10
            // gives position y 0 and scale 2.
            double hR = range.Max - range.Min;
            double y_ = (range.Max + range.Min) * 0.5;
            double yS = Camera.OrthographicSize / hR;
            if (!Function.IsValid(yS))
            {
                yS = Camera.Scale.Y;
            }
            if (!Function.IsValid(y_))
            {
                y_ = 0.0;
            }
            Camera.Position = new Real3(Camera.Position.X, y_, Camera.Position.Z);
            Camera.Scale = new Real2(Camera.Scale.X, yS);
        }

        public void SetBackgroundTexture(ITexture2d texture)
        {
            RenderingViewport.SetBackgroundTexture(texture);
        }

        public void SetBackgroundTextureResolution(Real2 offset, Natural2 resolution)
        {
            RenderingViewport.SetBackgroundTextureResolution(offset, resolution);
        }

        /// <summary>
        /// Renders one frame into the on-screen viewport and keeps per-second statistics. Calls
        /// arriving faster than TargetFrameRate, or before a workspace and camera exist, return
        /// without drawing but still count as render calls.
        /// </summary>
        public void RenderFrame()
        {
            // Counting before the early returns is what lets DroppedFrames reflect both throttled
            // calls and calls made before the view is ready.
            IntervalRenderCalls += 1.0;

            if (RenderingViewport == null || Workspace == null || Camera == null)
            {
                return;
            }

            if (!RenderTimeStopwatch.IsRunning)
            {
                // First run-time. Catch up
                RenderTimeStopwatch.Start();
            }

            // Average rate for the window so far, including the frame about to be drawn only after
            // it renders. For example, 31 frames in 500 ms is 62 fps, above a 60 fps target, so
            // this call is skipped. On the very first call 0 / 0 gives NaN, and the comparison is
            // false, so it renders.
            double ms = RenderTimeStopwatch.Elapsed.TotalMilliseconds;
            double rate = IntervalFrameCount * 1000.0 / ms;
            if (rate > TargetFrameRate)
            {
                return;
            }

            // Matrices are refreshed and pushed to the viewport before the arrange event, so
            // FrameArrange handlers and the render both see the current camera.
            UpdateMatrices();
            RenderingViewport.SetCameraMatrices(CameraViewMatrix, ProjectionMatrix);
            RenderingViewport.SetCameraConfig
            (
                Camera.FieldOfView,
                Camera.OrthographicSize,
                Camera.NearPlane,
                Camera.FarPlane,
                Camera.Scale,
                Camera.ProjectionMode
            );

            // One argument object is shared between the view's own FrameArrange subscribers, which
            // run first, and the workspace entity tree.
            FrameArrangeEventArgs arrangeEventArgs = new FrameArrangeEventArgs(this);

            _FrameArrange?.Invoke(this, arrangeEventArgs);
            Workspace.Root.ForwardFrameArrangeEvent(arrangeEventArgs);

            RenderingViewport.RenderFrame(Mouse.DisplayPosition);

            // Because ms was read before UpdateMatrices, renderTime covers matrix updates, arrange
            // handlers and the viewport render together.
            double curentTime = RenderTimeStopwatch.Elapsed.TotalMilliseconds;
            double renderTime = curentTime - ms;

            IntervalRenderTime += renderTime;
            IntervalFrameCount += 1.0;

            // Elapsed is zero before the stopwatch is first started, so the first rendered frame
            // reports a deltaTime of 0. Restart then begins timing the next gap.
            double deltaTime = DeltaTimeStopwatch.Elapsed.TotalMilliseconds;
            DeltaTimeStopwatch.Restart();

            FrameRenderEventArgs renderEventArgs = new FrameRenderEventArgs(this, deltaTime, renderTime);

            _FrameRender?.Invoke(this, renderEventArgs);
            Workspace.Root.ForwardFrameRenderEvent(renderEventArgs);

            // Closes the statistics window. For example, 120 calls and 60 rendered frames over
            // 1005 ms give ActualFrameRate ≈ 59.7, DroppedFrames = (1 − 60/120) × 100 = 50, and
            // FrameRenderTime equal to the mean render time.
            if (curentTime > 1000.0) // 1000ms = 1s
            {
                ActualFrameRate = IntervalFrameCount * 1000.0 / curentTime;
                FrameRenderTime = IntervalRenderTime / IntervalFrameCount;
                DroppedFrames = (1.0 - IntervalFrameCount / IntervalRenderCalls) * 100.0;

                // Restarting the window stopwatch also resets the throttle's rate computation,
                // because both use the same elapsed time and frame count.
                RenderTimeStopwatch.Restart();
                IntervalRenderTime = 0.0;
                IntervalRenderCalls = 0.0;
                IntervalFrameCount = 0.0;
            }
        }

        /// <summary>
        /// Renders the current camera into the given texture. This path doesn't update the stored
        /// matrices, the statistics or the frame events, and does nothing unless viewport,
        /// workspace and camera are all present.
        /// </summary>
        public void RenderFrame(ITexture2d texture)
        {
            if (RenderingViewport != null && Workspace != null && Camera != null)
            {
                Real4x4 cameraWorldToView = Function.ProductMatrix(
                    Real4x4.FromRows
                    (
                        new Real4(Workspace.Basis.Rightward, 0.0),
                        new Real4(Workspace.Basis.Upward, 0.0),
                        new Real4(-Workspace.Basis.Forward, 0.0),
                        new Real4(0.0, 0.0, 0.0, 1.0)
                    ),
                    Camera.Transform.InverseMatrix
                );

                // The aspect comes from the texture rather than the screen, cast to double before
                // dividing, so the image isn't stretched when the two sizes differ.
                double aspect = (double)texture.Resolution.X / (double)texture.Resolution.Y;
                Real4x4 projectionMatrix = Camera.FindProjectionMatrix(aspect);

                RenderingViewport.SetCameraMatrices(cameraWorldToView, projectionMatrix);
                RenderingViewport.SetCameraConfig
                (
                    Camera.FieldOfView,
                    Camera.OrthographicSize,
                    Camera.NearPlane,
                    Camera.FarPlane,
                    Camera.Scale,
                    Camera.ProjectionMode
                );
                RenderingViewport.RenderFrame(texture);
            }
        }

        /// <summary>
        /// Both variants run as coroutines, so capture, dialogs and saving happen over later steps
        /// rather than inside this call.
        /// </summary>
        public void TakeScreenshot(string title = null, bool quiet = false)
        {
            if (quiet)
            {
                Coroutine.Run(ex => QuietScreenshotRoutine(ex, title), nameof(QuietScreenshotRoutine));
            }
            else
            {
                Coroutine.Run(ex => ScreenshotRoutine(ex, title), nameof(ScreenshotRoutine));
            }
        }

        /// <summary>
        /// Synchronous capture: it returns whatever texture the Screenshot subscribers placed in
        /// the arguments, or null if none did.
        /// </summary>
        public ITexture2d RenderScreenshot()
        {
            ScreenshotEventArgs e = new ScreenshotEventArgs(this);
            _Screenshot?.Invoke(this, e);
            return e.Texture;
        }

        #endregion

        /// <summary>
        /// Attaches the input, workspace, resolution and mode handlers. It then initializes the
        /// Background config with an empty dependency list and binds the observer to this view.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            Keyboard.KeyPressed += HandleKeyPressed;
            Keyboard.KeyHeld += HandleKeyHeld;
            Keyboard.KeyReleased += HandleKeyReleased;

            Mouse.ButtonPressed += HandleMouseButtonPressed;
            Mouse.ButtonHeld += HandleMouseButtonHeld;
            Mouse.ButtonReleased += HandleMouseButtonReleased;
            Mouse.CursorMoved += HandleMouseCursorMoved;
            Mouse.WheelMoved += HandleMouseWheelMoved;

            WorkspaceProperty.ValueChanged += HandleWorkspaceChanged;
            ScreenResolutionProperty.ValueChanged += HandleScreenResolutionChanged;

            ModeProperty.ValueChanged += HandleViewModeChanged;

            Background.Initialize(new EntityList());

            WorkspaceViewObserver.Initialize(this);
        }

        /// <summary>
        /// Detaches the handlers attached in OnInitialize, destroys Background and the observer,
        /// and calls the base class last.
        /// </summary>
        protected override void OnDestroy()
        {
            Keyboard.KeyPressed -= HandleKeyPressed;
            Keyboard.KeyHeld -= HandleKeyHeld;
            Keyboard.KeyReleased -= HandleKeyReleased;

            Mouse.ButtonPressed -= HandleMouseButtonPressed;
            Mouse.ButtonHeld -= HandleMouseButtonHeld;
            Mouse.ButtonReleased -= HandleMouseButtonReleased;
            Mouse.CursorMoved -= HandleMouseCursorMoved;
            Mouse.WheelMoved -= HandleMouseWheelMoved;

            WorkspaceProperty.ValueChanged -= HandleWorkspaceChanged;
            ScreenResolutionProperty.ValueChanged -= HandleScreenResolutionChanged;

            Background.Destroy();

            WorkspaceViewObserver.Destroy();

            base.OnDestroy();
        }

        #region Aux

        /// <summary>
        /// Recomputes the projection matrix from the current aspect, then the world-to-view matrix
        /// and its inverse. Nothing changes while Workspace or Camera is null.
        /// </summary>
        private void UpdateMatrices()
        {
            if (Workspace != null && Camera != null)
            {
                double aspect = ScreenResolution.X / ScreenResolution.Y;
                ProjectionMatrix = Camera.FindProjectionMatrix(aspect);

                Real4x4 hToV = Real4x4.FromRows
                (
                    new Real4(Workspace.Basis.Rightward, 0.0),
                    new Real4(Workspace.Basis.Upward, 0.0),
                    new Real4(-Workspace.Basis.Forward, 0.0),
                    new Real4(0.0, 0.0, 0.0, 1.0)
                );
                CameraViewMatrix = Function.ProductMatrix(hToV, Camera.Transform.InverseMatrix);

                // Keeping the inverse in step here gives readers of InverseCameraViewMatrix a
                // value that matches CameraViewMatrix.
                InverseCameraViewMatrix = CameraViewMatrix.Inverted;
            }
        }

        /// <summary>
        /// Interactive capture. It asks for a save path first and stops if the user cancels. It
        /// then captures, offers optional editing, and saves.
        /// </summary>
        public IEnumerator ScreenshotRoutine(ICoroutineExecution execution, string title)
        {
            IUserInterface ui = Application.Instance.UserInterface;

            string filepath = CreateScreenshotFilePath(title);
            filepath = ui.ShowSaveFileDialog("Save Screenshot", "PNG Images|*.png", filepath);

            if (string.IsNullOrEmpty(filepath))
            {
                yield break;
            }

            ScreenshotEventArgs e = new ScreenshotEventArgs(this);
            _Screenshot?.Invoke(this, e);

            // Resumes on a later coroutine step before reading e.Texture.
            yield return null;

            if (e.Texture == null)
            {
                DialogFailure failure = new DialogFailure("Failed to take a screenshot of the given view.");
                yield return failure.Begin(null);
                yield break;
            }

            DialogQuestion question = new DialogQuestion("Do you want to edit the image before saving?", QuestionPhrasingType.YesNo);
            yield return question.Begin(null);

            // Only an explicit yes opens the editor. The edited image replaces the capture unless
            // the editor dialog is cancelled, in which case nothing is saved.
            if (question.Choice == true)
            {
                ImageEditor editor = new ImageEditor(e.Texture);
                DialogImageImportEditor dialog = new DialogImageImportEditor(editor);
                yield return dialog.Begin(null);

                if (dialog.Cancelled)
                {
                    yield break;
                }

                e.Texture = editor.TargetImage;
            }

            ui.SaveTexture(e.Texture, filepath);
        }

        /// <summary>
        /// Non-interactive capture to the generated path. Failures are logged instead of shown, and
        /// exceptions from saving are caught, so the coroutine ends normally.
        /// </summary>
        public IEnumerator QuietScreenshotRoutine(ICoroutineExecution execution, string title)
        {
            IUserInterface ui = Application.Instance.UserInterface;

            string filepath = CreateScreenshotFilePath(title);

            ScreenshotEventArgs e = new ScreenshotEventArgs(this);
            _Screenshot?.Invoke(this, e);

            yield return null;

            if (e.Texture == null)
            {
                Log.Failure("Failed to render a screenshot of the given view.");
                yield break;
            }

            try
            {
                Log.Report("Saving screenshot to " + filepath + ".");
                ui.SaveTexture(e.Texture, filepath);
            }
            catch
            {
                Log.Failure("Unable to save screenshot.");
            }
        }

        /// <summary>
        /// Ensures the capture folder exists under the user's Personal folder and returns a PNG
        /// path inside it. A title is used as the file name; without one, the next free numbered
        /// name is chosen.
        /// </summary>
        private string CreateScreenshotFilePath(string title = null)
        {
            string docs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Ixbera");
            if (!Directory.Exists(docs))
            {
                Directory.CreateDirectory(docs);
            }
            string captureFolder = Path.Combine(docs, "Capture");
            if (!Directory.Exists(captureFolder))
            {
                Directory.CreateDirectory(captureFolder);
            }

            if (string.IsNullOrEmpty(title))
            {
                IEnumerable<string> filepaths = Directory.EnumerateFiles(captureFolder, "Screenshot_*.png", SearchOption.TopDirectoryOnly);

                ulong lastIndex = 0UL;
                foreach (string filepath in filepaths)
                {
                    string file = new FileInfo(filepath).Name;
                    // "Screenshot_" is 11 characters, so this takes the four digits after it. For
                    // example, Screenshot_0042.png yields 42. Names whose four characters don't
                    // parse as a number are skipped.
                    string indexText = file.Substring(11, 4);
                    if (ulong.TryParse(indexText, out var index))
                    {
                        lastIndex = Function.Max(lastIndex, index);
                    }
                }
                // One above the highest index found. For example, files 0003 and 0010 lead to
                // Screenshot_0011.png; an empty folder leads to Screenshot_0001.png.
                lastIndex++; // Next index
                string filename = string.Format("Screenshot_{0:0000}.png", lastIndex);
                return Path.Combine(captureFolder, filename);
            }
            else
            {
                // The title is used verbatim as the file name, with .png appended.
                return Path.Combine(captureFolder, title + ".png");
            }
        }

        /// <summary>
        /// Applies one of two fixed lighting presets to the existing Shading object: one for
        /// Sculpting mode and one for every other mode.
        /// </summary>
        private void UpdateShading()
        {
            if (Mode == ViewMode.Sculpting)
            {
                Shading.LightingDirection = new Real3(0.25, 0.5, 1.0);
                Shading.AmbientColor = Color.White;
                Shading.AmbientIntensity = 0.4;
                Shading.DiffuseColor = Color.White;
                Shading.DiffuseIntensity = 0.5;
                Shading.SpecularIntensity = 0.1;
                Shading.SpecularHardness = 100.0;
            }
            else
            {
                Shading.LightingDirection = new Real3(0.0, 1.0, 1.0);
                Shading.AmbientColor = Color.White;
                Shading.AmbientIntensity = 0.4;
                Shading.DiffuseColor = Color.White;
                Shading.DiffuseIntensity = 0.6;
                Shading.SpecularIntensity = 0.8;
                Shading.SpecularHardness = 0.5;
            }
        }

        #region Event Handling

        /// <summary>
        /// Ignores events for other views. It forwards the key to the workspace tree first and then
        /// checks the view shortcuts, so the tree sees every key even when a shortcut also fires.
        /// </summary>
        private void HandleKeyPressed(object sender, KeyboardEventArgs e)
        {
            if (e.View != this)
            {
                return; // Event meant for somebody else.
            }

            Workspace?.Root?.ForwardKeyPressedEvent(e);

            // Only Orthographic and Perspective are toggled; any other projection mode is left as
            // it is.
            if (e.Code == KeyCode.Numpad5)
            {
                // Numpad5 switches Orthographic to Perspective, and Perspective to Orthographic.
                if (Camera.ProjectionMode == CameraProjectionMode.Orthographic)
                {
                    Camera.ProjectionMode = CameraProjectionMode.Perspective;
                }
                else if (Camera.ProjectionMode == CameraProjectionMode.Perspective)
                {
                    Camera.ProjectionMode = CameraProjectionMode.Orthographic;
                }
            }
            else if
            (
				e.Code == KeyCode.Numpad1 &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Up
			)
            {
                // Holding Control selects the opposite view for Numpad1 (front/back), Numpad3
                // (right/left) and Numpad7 (top/bottom). Because the branches run in order, the
                // first matching condition wins.
                CameraMenu.ViewFront();
            }
            else if
            (
				e.Code == KeyCode.Numpad1 &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed
			)
            {
                CameraMenu.ViewBack();
            }
            else if
            (
				e.Code == KeyCode.Numpad3 &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Up
			)
            {
                CameraMenu.ViewRight();
            }
            else if
            (
				e.Code == KeyCode.Numpad3 &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed
			)
            {
                CameraMenu.ViewLeft();
            }
            else if
            (
				e.Code == KeyCode.Numpad7 &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Up
			)
            {
                CameraMenu.ViewTop();
            }
            else if
            (
				e.Code == KeyCode.Numpad7 &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed
			)
            {
                CameraMenu.ViewBottom();
            }
            else if (e.Code == KeyCode.Numpad0)
            {
                CameraMenu.ViewOblique();
            }
            else if // Measuring Tool
            (
				e.Code == KeyCode.M &&
				Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed
			)
            {
                // Control+M opens the measuring tool's context panel and enables the tool.
                Workspace.MeasuringTool.ShowContextPanel();
				Workspace.MeasuringTool.Enable = true;
            }

			else if
            (
				e.View == this &&
				e.Code == KeyCode.Space
			)
            {
                // Space opens the camera menu, F8 the project's view menu, F2 the console, and F3
                // the project's plugins.
                Application.Instance.UserInterface.ShowQuickMenu(CameraMenu);
            }
            else if (e.Code == KeyCode.F8)
            {
                Application.Instance.UserInterface.ShowQuickMenu(Application.Instance.ProjectManager.CurrentData.ViewMenu);
            }
            else if (e.Code == KeyCode.F2)
            {
                Application.Instance.UserInterface.ShowMenuDialog(Application.Instance.ConsoleManager);
            }
            else if (e.Code == KeyCode.F3)
            {
                Application.Instance.UserInterface.ShowMenuDialog(Application.Instance.ProjectManager.CurrentData.Plugins);
            }
            else if
            (
				e.Code == KeyCode.A &&
				Keyboard.GetState(KeyModifier.Shift) == KeyState.Pressed
			)
            {
                // Shift+A records the camera's current angle in the project's angles menu when the
                // camera has one.
                MenuView menu = Application.Instance.ProjectManager.CurrentData.ViewDialog;
                CameraAngle camAngle = Camera?.Angle;
                if (camAngle != null)
                {
                    menu.AnglesMenu.Create(camAngle);
                }
            }
            else if
            (
				e.Code == KeyCode.A &&
				Keyboard.GetState(KeyModifier.Shift) == KeyState.Up
			)
            {
                // Plain A starts adjusting the camera toward the first stored camera angle;
                // nothing happens when the list is empty or its first item isn't a CameraAngle.
                if (Application.Instance.ProjectManager.CurrentData.Data.CameraAngles.Count > 0)
                {
                    if (Application.Instance.ProjectManager.CurrentData.Data.CameraAngles.First() is CameraAngle camAngle)
                    {
                        Camera.BeginAdjust(camAngle);
                    }
                }
            }
        }

        /// <summary>
        /// Held and released keys are forwarded without the view check that HandleKeyPressed
        /// applies.
        /// </summary>
        private void HandleKeyHeld(object sender, KeyboardEventArgs e)
        {
            Workspace?.Root.ForwardKeyHeldEvent(e);
        }

        private void HandleKeyReleased(object sender, KeyboardEventArgs e)
        {
            Workspace?.Root.ForwardKeyReleasedEvent(e);
        }

        /// <summary>
        /// Mouse handlers forward only events whose hovered view is this one.
        /// </summary>
        private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
            if (e.HoveredView != this)
            {
                return; // Event meant for somebody else.
            }
            // Control with the middle button opens this view's entity dialog; the press is still
            // forwarded to the workspace tree afterwards.
            if (e.HoveredView == this && e.Button == MouseButton.Middle && Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed)
            {
                Application.Instance.UserInterface.ShowEntityDialog(this);
            }
            Workspace?.Root.ForwardMouseButtonPressedEvent(e);
        }

        private void HandleMouseButtonHeld(object sender, MouseButtonEventArgs e)
        {
            if (e.HoveredView != this)
            {
                return; // Event meant for somebody else or probably for the Canvas.
            }
            Workspace?.Root.ForwardMouseButtonHeldEvent(e);
        }

        private void HandleMouseButtonReleased(object sender, MouseButtonEventArgs e)
        {
            if (e.HoveredView != this)
            {
                return; // Event meant for somebody else.
            }
            Workspace?.Root.ForwardMouseButtonReleasedEvent(e);
        }

        private void HandleMouseCursorMoved(object sender, MouseCursorEventArgs e)
        {
            if (e.HoveredView != this)
            {
                return; // Event meant for somebody else or probably for the Canvas.
            }
            Workspace?.Root.ForwardMouseCursorMovedEvent(e);
        }

        private void HandleMouseWheelMoved(object sender, MouseWheelEventArgs e)
        {
            if (e.HoveredView != this)
            {
                return; // Event meant for somebody else.
            }
            Workspace?.Root.ForwardMouseWheelMovedEvent(e);
        }

        /// <summary>
        /// Clears the camera and then picks the first CameraEntity in the new workspace's Cameras.
        /// With no such camera, Camera stays null and RenderFrame returns early.
        /// </summary>
        private void HandleWorkspaceChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            Camera = null;

            if (Workspace != null)
            {
                foreach (WorkspaceEntity ent in Workspace.Cameras)
                {
                    if (ent is CameraEntity cam)
                    {
                        Camera = cam;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matrices are rebuilt for the new aspect before the viewport is resized. The ulong casts
        /// truncate fractions, so 1280.7 becomes 1280.
        /// </summary>
        private void HandleScreenResolutionChanged(object sender, ValueChangedArgs<Real2> e)
        {
            UpdateMatrices();

            RenderingViewport.SetResolution((ulong)ScreenResolution.X, (ulong)ScreenResolution.Y);
        }

        /// <summary>
        /// The handler ignores the old and new values in its arguments and rereads Mode through
        /// UpdateShading.
        /// </summary>
        private void HandleViewModeChanged(object sender, ValueChangedArgs<ulong> mode)
        {
            UpdateShading();
        }

        #endregion

        #endregion

        #region Private

        /// <summary>
        /// Debug-only unit test of the screen/clip conversions, run once with the camera in
        /// perspective mode and once in orthographic mode.
        /// </summary>
        [UnitTest, Conditional("DEBUG")]
        private static void TestScreenToClipTransformations(UnitTestEvaluation evaluation)
        {
            WorkspaceView viewport = new WorkspaceView(Application.Instance.UserInterface.Keyboard, Application.Instance.UserInterface.Mouse);
            viewport.Camera = new CameraExperimental();
            Random rnd = new Random();
            // Picks a random aspect ratio from two random integers. The private setters let the
            // test install the projection and view matrices directly.
            double aspect = (rnd.Next(1337) + 1) / (double)rnd.Next(1337);
            viewport.ProjectionMatrix = viewport.Camera.FindProjectionMatrix(aspect);
            Real4x4 hToV = Real4x4.FromRows
            (
                new Real4(Real3.PositiveX1, 0.0),
                new Real4(Real3.PositiveX3, 0.0),
                new Real4(-Real3.PositiveX2, 0.0),
                new Real4(0.0, 0.0, 0.0, 1.0)
            );
            viewport.CameraViewMatrix = Function.ProductMatrix(hToV, viewport.Camera.Transform.InverseMatrix);
            viewport.InverseCameraViewMatrix = viewport.CameraViewMatrix.Inverted;
            viewport.Camera.Position = new Real3(rnd.NextDouble(), rnd.NextDouble(), rnd.NextDouble()) * 100.0;
            viewport.Camera.Rotation = Quaternion.FromEulerAngles(new Real3(rnd.NextDouble(), rnd.NextDouble(), rnd.NextDouble()) * 360.0);

            List<KeyValuePair<Real3, Real3>> testcases = new List<KeyValuePair<Real3, Real3>>();
            // Each pair maps a screen point (x, y, depth) to its expected clip point. For example,
            // screen (0, 1) becomes clip (2·0 − 1, 1 − 2·1, 0) = (-1, -1, 0).
            testcases.Add(new KeyValuePair<Real3, Real3>(new Real3(0.0, 0.0, 0.0), new Real3(-1.0, 1.0, 0.0)));
            testcases.Add(new KeyValuePair<Real3, Real3>(new Real3(0.0, 1.0, 0.0), new Real3(-1.0, -1.0, 0.0)));
            testcases.Add(new KeyValuePair<Real3, Real3>(new Real3(1.0, 0.0, 0.0), new Real3(1.0, 1.0, 0.0)));
            testcases.Add(new KeyValuePair<Real3, Real3>(new Real3(1.0, 1.0, 0.0), new Real3(1.0, -1.0, 0.0)));
            testcases.Add(new KeyValuePair<Real3, Real3>(new Real3(0.5, 0.5, 0.0), new Real3(0.0, 0.0, 0.0)));

            viewport.Camera.ProjectionMode = CameraProjectionMode.Perspective;
            foreach (var testcase in testcases)
            {
                Real2 screenPosition = testcase.Key.XY;
                Real3 clipPosition = viewport.ScreenToClip(screenPosition.XY, testcase.Key.Z);
                Real3 givenClipPosition = testcase.Value;
                Real2 givenScreenPosition = viewport.ClipToScreen(givenClipPosition);
                // A case fails when either direction of the conversion differs from the expected
                // value by more than 1e-6; the test stops at the first failure.
                if
                (
                    !Function.IsApproxEqual(screenPosition, givenScreenPosition, 0.000001) ||
                    !Function.IsApproxEqual(clipPosition, givenClipPosition, 0.000001)
                )
                {
                    evaluation.Result = UnitTestResult.Failed;
                    evaluation.Comment = "One or more incorrect conversions.";
                    return;
                }
            }

            // Repeats the same cases in orthographic mode.
            viewport.Camera.ProjectionMode = CameraProjectionMode.Orthographic;
            foreach (var testcase in testcases)
            {
                Real2 screenPosition = testcase.Key.XY;
                Real3 clipPosition = viewport.ScreenToClip(screenPosition.XY, testcase.Key.Z);
                Real3 givenClipPosition = testcase.Value;
                Real2 givenScreenPosition = viewport.ClipToScreen(givenClipPosition);
                if
                (
                    !Function.IsApproxEqual(screenPosition, givenScreenPosition, 0.000001) ||
                    !Function.IsApproxEqual(clipPosition, givenClipPosition, 0.000001)
                )
                {
                    evaluation.Result = UnitTestResult.Failed;
                    evaluation.Comment = "One or more incorrect conversions.";
                    return;
                }
            }

            // Reached only when every case in both passes matched.
            evaluation.Result = UnitTestResult.Passed;
            evaluation.Comment = "All conversions ok.";
        }

        #endregion

        #endregion
    }
}
