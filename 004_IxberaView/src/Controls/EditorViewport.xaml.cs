using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixbera.View.Controls
{

using System;
using System.Threading;
using System.Collections.Generic;

using System.Windows.Media;
using System.Windows.Interop;

using Main;

using Main.Graphics;

using System.Windows.Media.Imaging;

using Base;
using Base.Binding;

using Base.Math;

using Application = Ixbera.Main.Application;

/// <summary>
/// Defines an editor viewport.
/// </summary>
/// <remarks>
///     <para>
///     If this image easily do not becomes indefinitely broken (with no apparent cause) it worth using D3DImage control to render the
///     scene (instead of visual brush with image imports by using D3DImage source at render), even with lower resoluion
///     scene, it is way cheaper to render to D3DImage by using shared render target allocated with Direct3D CreateTexture()
///     then draw it at 3d with depth perspective.
///     it also solves low quality issue by default for some mysterious reason.
///     </para>
///     <para>
///     This viewport does not handle the resolution of the model, which is mainly made for simple render passes, the
///     scope should be changed to show simulations or complex geometry.
///     </para>
/// </remarks>
public partial class EditorViewport
:
UserControl
{
    /// <summary>
    /// Workspace view model.
    /// </summary>
    public WorkspaceView? Model
    {
        get {return(DataContext as WorkspaceView);}
    }

    /// <summary>
    /// Initializes this viewport.
    /// </summary>

    public void Initialize(WorkspaceView view)
    {
        // Set workspace view model into this control DataContext
        DataContext = view;

        // Allow keyboard event retrieval
        Focusable = true;

        // Get the window handle of the control
    #pragma warning disable CA1416
        WindowInteropHelper wih = new WindowInteropHelper(Window.GetWindow(this));
    #pragma warning restore CA1416

        // Request rendering for every composition frame
        CompositionTarget.Rendering += HandleCompositionTargetRender;

        // Project workspace mutation event
        view.WorkspaceProperty!.ValueChanged += HandleWorkspaceChanged;

        // Update render targets whenever the a new frame is ready to be drawn
        Model!.FrameRender += HandleModelFrameRender;

        Model.Screenshot += HandleScreenshotRequest;

        // Recreate overlay image controls
        if(view.Workspace is not(null)) {
            RecreateOverlayControls(view.Workspace);

            // Subscribe overlay events
            view.Workspace.Root.TreeChanged += HandleTreeChanged;
        }

        // Subscribe control level events
        MouseDown += HandleMouseDown;
        SizeChanged += HandleSizeChanged;

        // Update size beforehand
        UpdateSize();
    }

    /// <summary>
    /// Destroys this viewport.
    /// </summary>

    public void Destroy()
    {
        // Stop handling composition events
        CompositionTarget.Rendering -= HandleCompositionTargetRender;

        // Model is read from DataContext, so Destroy must run before the DataContext is changed,
        // or these handlers stay attached to the old view.
        Model!.WorkspaceProperty!.ValueChanged -= HandleWorkspaceChanged;

        Model.FrameRender -= HandleModelFrameRender;

        Model.Screenshot -= HandleScreenshotRequest;

        // Unsubscribe overlay events if any
        if(Model.Workspace is not(null)) {
            Model.Workspace.Root.TreeChanged -= HandleTreeChanged;
        }

        // Unsubscribe control level events
        MouseDown -= HandleMouseDown;
        SizeChanged -= HandleSizeChanged;
    }

    /// <summary>
    /// Update size.
    /// </summary>

    private void UpdateSize()
    {
        // Fixed at 1.0, so the render resolution equals the size in device-independent units and
        // is not scaled to the display DPI.
        double scale = 1.0;
        HwndTarget? hwndTarget =
        (
            PresentationSource.FromVisual(this)?.CompositionTarget as HwndTarget
        );

        // Update scaled size
        double width = Function.Max(0,Function.Floor(ActualWidth * scale));
        // Example: 640.7 x 0 gives a resolution of 640 x 0, so HasPositiveSize becomes false and
        // frames are skipped.
        double height = Function.Max(0,Function.Floor(ActualHeight * scale));

        Model!.ScreenResolution = new Real2(width,height);

        // Update value if and only if they are positive in size so we cache some valid surface
        HasPositiveSize = !((width == 0 || height == 0));
    }

    /// <summary>
    /// Create overlay image control.
    /// </summary>

    private void CreateOverlayImageControl(OverlayImage entity)
    {
        OverlayImageControl control = new OverlayImageControl();
        control.DataContext = entity;

        OverlayCanvas.Children.Add(control);
    }

    /// <summary>
    /// Create overlay text control.
    /// </summary>

    private void CreateOverlayTextControl(OverlayText entity)
    {
        OverlayTextControl control = new OverlayTextControl();
        control.DataContext = entity;

        OverlayCanvas.Children.Add(control);
    }

    /// <summary>
    /// Remove overlay control.
    /// </summary>

    private void RemoveOverlayControl(WorkspaceEntity entity)
    {
        UserControl? foundControl = null;

        // If several controls share the same entity, the last one in the list is removed.
        foreach(object childElement in OverlayCanvas.Children) {
            if((childElement is UserControl userControl) && (userControl.DataContext == entity)) {
                foundControl = userControl;
            }
        }

        if(foundControl is not(null)) {
            // The DataContext is cleared first so the control's bindings let go of the entity.
            foundControl.DataContext = null;

            OverlayCanvas.Children.Remove(foundControl);
        }
    }

    /// <summary>
    /// Destroy all users control and recreate them from workspace.
    /// </summary>

    private void RecreateOverlayControls(ProjectWorkspace workspace)
    {
        foreach(WorkspaceEntity entity in workspace.Tree) {
            if(entity is OverlayImage overlayImage) {
                CreateOverlayImageControl(overlayImage);
            }
            else if(entity is OverlayText overlayText) {
                CreateOverlayTextControl(overlayText);
            }
        }
    }

    /// <summary>
    /// Destroys all overlay controls.
    /// </summary>

    private void ClearOverlayControls()
    {
        foreach(object childElement in OverlayCanvas.Children) {
            if(childElement is UserControl control) {
                control.DataContext = null;
            }
        }

        OverlayCanvas.Children.Clear();
    }

    /// <summary>
    /// Update positions of overlay user controls.
    /// </summary>

    private void UpdateOverlay()
    {
        foreach(object childElement in OverlayCanvas.Children) {
            if(childElement is UserControl control) {
                // Positions are computed only while a camera exists; without one, overlays keep
                // their last place.
                if((control.DataContext is OverlayEntity overlayEntity) && (Model!.Camera is not(null))) {
                    // Obtain continuous spatial coordinates in world space
                    Real3 position = Model.WorldToView(overlayEntity.Transform.GlobalPosition);

                    // Obtain clip coordinates
                    Real3 position2 = Model.ViewToClip(position);

                    // Obtain viewport coordinates
                    Real2 position3 = Model.ClipToScreen(position2) * Model.ScreenResolution;

                    // Update visibility parameter
                    if(overlayEntity is OverlayImage overlayImage) {
                        control.Visibility = overlayImage.Visible ? Visibility.Visible : Visibility.Hidden;
                    }
                    else if(overlayEntity is OverlayText overlayText) {
                        control.Visibility = overlayText.Visible ? Visibility.Visible : Visibility.Hidden;
                    }

                    // Define initial step by taking alignment into account
                    double positionX = ApplyHorizontalAlignment(control,overlayEntity,position3.X);
                    double positionY = ApplyVerticalAlignment(control,overlayEntity,position3.Y);

                    // Prevent infinite/undefined coordinates
                    if(Function.IsValid(positionX) && Function.IsValid(positionY)) {
                        // Update screen/viewport coordinates
                        Canvas.SetLeft(control,positionX + overlayEntity.Offset.X);
                        Canvas.SetTop(control,positionY + overlayEntity.Offset.Y);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Apply horizontal alignment.
    /// </summary>

    private double ApplyHorizontalAlignment(UserControl control,OverlayEntity entity,double position)
    {
        // Apply horizontal alignment step
        switch(entity.HorizontalAlignment) {
            case OverlayEntity.HorizontalAlignmentValue.Left: return(position);
            case OverlayEntity.HorizontalAlignmentValue.Center: return(position - control.ActualWidth / 2);
            case OverlayEntity.HorizontalAlignmentValue.Right: return(position - control.ActualWidth);
        }

        // An alignment value not listed above pins the overlay to 0.
        return(0);
    }

    /// <summary>
    /// Apply vertical alignment.
    /// </summary>

    private double ApplyVerticalAlignment(UserControl control,OverlayEntity entity,double position)
    {
        // Apply vertical alignment step
        switch(entity.VerticalAlignment) {
            case OverlayEntity.VerticalAlignmentValue.Top: return(position);
            case OverlayEntity.VerticalAlignmentValue.Center: return(position - control.ActualHeight / 2);
            case OverlayEntity.VerticalAlignmentValue.Bottom: return(position - control.ActualHeight);
        }

        return(0);
    }

    bool HasPositiveSize
    {
        get;set;
    }

    private void HandleSizeChanged(object sender,SizeChangedEventArgs e)
    {
        UpdateSize();
    }

    /// <summary>
    /// Frame render event handler.
    /// </summary>

    private void HandleCompositionTargetRender(object? sender,EventArgs e)
    {
        if(Application.Instance.ProjectManager.CurrentData is Project project) {
            // Try to retain geometry rebuilding data
            if(Monitor.TryEnter(project.Sculpting.SyncSurface)) {
                Application.Instance.DataEvents.OwningThread = Thread.CurrentThread;
                Application.Instance.DataEvents.InvokeExperimental(true);
                Monitor.Exit(project.Sculpting.SyncSurface);
            }
        }
        else {
            Application.Instance.DataEvents.OwningThread = Thread.CurrentThread;
            Application.Instance.DataEvents.InvokeExperimental(true);
        }

        // Request model to draw itself
        if(HasPositiveSize) {
            Model!.RenderFrame();
        }
    }

    /// <summary>
    /// Frame render event handler.
    /// </summary>

    private void HandleModelFrameRender(object? sender,FrameRenderEventArgs e)
    {
        // Update overlay controls too
        UpdateOverlay();

        // Request image source update
        if(Model!.GetSurfaceHandle() != IntPtr.Zero) {
            Duration duration = new Duration(TimeSpan.FromMilliseconds(1000));

            // The wait for the lock is capped at one second.
            if(ImageInterop.TryLock(duration)) {
                // SetBackBuffer is given true for its software-fallback argument only when the
                // front buffer is not available.
                ImageInterop.SetBackBuffer(D3DResourceType.IDirect3DSurface9,Model.GetSurfaceHandle(),!(ImageInterop.IsFrontBufferAvailable));
                ImageInterop.AddDirtyRect(new Int32Rect(0,0,ImageInterop.PixelWidth,ImageInterop.PixelHeight));
            }

            // Unlock is called even when TryLock failed.
            ImageInterop.Unlock();
        }
    }

    /// <summary>
    /// Mouse is down event handler.
    /// </summary>

    private void HandleMouseDown(object sender,MouseButtonEventArgs e)
    {
        Focus();
    }

    /// <summary>
    /// Project workspace mutation event handler.
    /// </summary>

    private void HandleWorkspaceChanged(object sender,ValueChangedArgs<IEntity> e)
    {
        if(e.PreviousValue is ProjectWorkspace previousWorkspace) {
            previousWorkspace.Root.TreeChanged -= HandleTreeChanged;

            ClearOverlayControls();
        }

        if(e.CurrentValue is ProjectWorkspace currentWorkspace) {
            RecreateOverlayControls(currentWorkspace);

            currentWorkspace.Root.TreeChanged += HandleTreeChanged;
        }
    }

    /// <summary>
    /// Workspace mutation event handler.
    /// </summary>

    private void HandleTreeChanged(object? sender,TreeChangedEventArgs e)
    {
        if(e.Action == TreeChangedAction.Attach) {
            if(e.Entity is OverlayImage overlayImage) {
                CreateOverlayImageControl(overlayImage);
            }

            if(e.Entity is OverlayText overlayText) {
                CreateOverlayTextControl(overlayText);
            }
            return;
        }

        if(e.Action == TreeChangedAction.Detach) {
            if(e.Entity is OverlayImage overlayImage) {
                RemoveOverlayControl(overlayImage);
            }

            else if(e.Entity is OverlayText overlayText) {
                RemoveOverlayControl(overlayText);
            }
        }
    }

    /// <summary>
    /// Screenshot request event handler.
    /// </summary>
    private void HandleScreenshotRequest(object? sender,ScreenshotEventArgs e)
    {
        // Renders the whole grid, overlays included, at the current resolution and 96 DPI; a zero
        // size would make RenderTargetBitmap throw.
        RenderTargetBitmap target = new RenderTargetBitmap((int)(Model!.ScreenResolution.X),(int)(Model.ScreenResolution.Y),96,96,PixelFormats.Pbgra32);
        target.Render(ControlGrid);

        e.Texture = ImageHelper.ToTexture(target);
    }

    ///<summary>
    /// Creates an instance of <see cref="EditorViewport"/>.
    ///</summary>
    public EditorViewport()
    {
        InitializeComponent();
        HasPositiveSize = false;
    }

    ///<summary>
    /// Destruction.
    ///</summary>
    ~EditorViewport()
    {
        Log.Report(string.Format("{0} finalized.",typeof(EditorViewport)));
    }
}
}
