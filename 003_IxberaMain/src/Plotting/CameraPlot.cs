using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Input;


namespace Ixbera.Main.Plotting
{

// Definition.

public class CameraPlot : CameraEntity
{

    // Events.

    public event Action CameraUpdated;   // only invoked after view has been updated


    // Configuration properties.

    public double PanningSpeed
    {
        get { return PanningSpeedProperty.Value; }
        set { PanningSpeedProperty.Value = value; }
    }

    public double ZoomingSpeed
    {
        get { return ZoomingSpeedProperty.Value; }
        set { ZoomingSpeedProperty.Value = value; }
    }

    public Real2 RangeHorizontal
    {
        get { return RangeHorizontalProperty.Value; }
        set { RangeHorizontalProperty.Value = value; }
    }

    public Real2 RangeVertical
    {
        get { return RangeVerticalProperty.Value; }
        set { RangeVerticalProperty.Value = value; }
    }


    // Accessors.

    public override CameraAngle Angle
    {
        get { return new CameraAngle { Target = Target, Upward = Transform.Upward, Position = Position }; }
    }

    protected bool Panning
    {
        get;
        set;
    }


    // Properties.

    public IPropertyReal PanningSpeedProperty { get; }
    public IPropertyReal ZoomingSpeedProperty { get; }
    public IPropertyReal2 RangeHorizontalProperty { get; }
    public IPropertyReal2 RangeVerticalProperty { get; }


    // General methods.

    public virtual void Pan(Real2 delta)
    {
        // invoked by view controller or properties for panning the camera

        if (UpdateGuard.TryEnter())
        {
            // Dividing by Scale makes the pan distance shrink as the view is zoomed in, so
            // dragging covers the same screen distance at any zoom. Subtracting moves the camera
            // against the drag, so the content follows the cursor. Vertical delta is negated
            // because screen Y runs opposite to world up.
            Position -= (Transform.Rightward * delta.X / Scale.X - Transform.Upward * delta.Y / Scale.Y) * PanningSpeed;

            // The guard is released before Update so that Update can enter it again and raise
            // CameraUpdated; calling Update while still inside would skip the notification.
            UpdateGuard.Exit();
            Update();
        }
    }

    public virtual void Zoom(WorkspaceView view, Real2 screenPosFocus, Real2 delta)
    {
        // invoked by view controller or properties for zooming the camera

        if (UpdateGuard.TryEnter())
        {
            // determine position of focus in world coordinates

            Real3 posFocusClip = view.ScreenToClip(screenPosFocus, 0.5);
            // The focus is kept in clip space at a fixed depth of 0.5 so that, after rescaling,
            // the same clip point can be projected again and compared.
            Real3 posFocusView = view.ClipToView(posFocusClip);
            Real3 posFocusWorld = view.ViewToWorld(posFocusView);

            // zoom camera

            Real2 scaleNew = new Real2(Scale.X, Scale.Y) / (Real2.One - delta * ZoomingSpeed);

            // With ZoomingSpeed 0.001 and a wheel delta of 120, the scale becomes Scale / (1 -
            // 0.12), about 1.136 times larger. A delta of 1 / ZoomingSpeed would divide by zero,
            // and larger deltas flip the sign of the scale.
            Scale = new Real2(scaleNew.X1, scaleNew.X2);

            // keep focus at same screen position

            Real3 posFocusViewAfter = view.ClipToView(posFocusClip);
            // This re-projects the unchanged clip point through the new scale. Shifting the camera
            // by the world offset makes the point under the cursor stay where it was on screen.
            Real3 posFocusWorldAfter = view.ViewToWorld(posFocusViewAfter);
            Real3 shift = posFocusWorldAfter - posFocusWorld;

            Position -= Transform.Rightward * shift.X1 + Transform.Upward * shift.X2;

            // The guard is released before Update so the camera change is reported through
            // CameraUpdated.
            UpdateGuard.Exit();
            Update();
        }
    }

    protected override void Update()
    {
        // Update only runs once the camera belongs to a workspace, so CameraUpdated never fires
        // while the camera is unattached.
        if (Workspace != null)  // otherwise properties would have been set by decoder
        {
            if (UpdateGuard.TryEnter())
            {
                // This is the height of the view at unit distance for the vertical field of view.
                // For example, 90 degrees gives 2 * tan(45°) = 2.
                OrthographicSize = 2 * Function.Tan(FieldOfView * 0.5 * (System.Math.PI / 180));

                UpdateGuard.Exit();
                // CameraUpdated is raised only when the guard was free, so a nested Update made
                // from inside a guarded block raises no event.
                CameraUpdated?.Invoke();
            }
        }
    }

    protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
    {
        // invoked when associated view notifies this controller

        if (e.HoveredView.Camera == this && e.Button == MouseButton.Middle && e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Down)
            Panning = true;
    }

    /// <summary>
    /// Release ends panning even without Control or a hovered view, so panning cannot get stuck on
    /// after the modifier is let go.
    /// </summary>
    protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
    {
        // invoked when associated view notifies this controller

        if (e.Button == MouseButton.Middle)
            Panning = false;
    }

    protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
    {
        // invoked when associated view notifies this controller

        if (e.HoveredView.Camera == this && Panning)
        {
            // The view height at unit distance, as in Update, is widened by the aspect ratio. A
            // screen delta given as a fraction of the view then becomes a world-sized delta.
            double y = 2 * Function.Tan(FieldOfView * 0.5 * (System.Math.PI / 180));
            Real2 size = new Real2(y * (e.HoveredView.ScreenResolution.X / e.HoveredView.ScreenResolution.Y), y);

            Pan(e.ScreenDelta * size);
        }
    }

    protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
    {
        // invoked when associated view notifies this controller
    }

    protected override void HandleOrthographicSizeChanged(object sender, ValueChangedArgs<double> e)
    {
        // invoked when user interface modifies property
    }

    private void HandleRangeHorizontalChanged(object sender, ValueChangedArgs<Real2> e)
    {
        // invoked when user interface modifies property
    }

    private void HandleRangeVerticalChanged(object sender, ValueChangedArgs<Real2> e)
    {
        // invoked when user interface modifies property
    }

    protected override void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e)
    {
        // invoked when user interface modifies property

        if (Workspace != null)  // otherwise properties would have been set by decoder
        {
            if (UpdateGuard.TryEnter())
            {

                UpdateGuard.Exit();
                Update();
            }
        }
    }

    protected override void HandleRotationChanged(object sender, ValueChangedArgs<Quaternion> e)
    {
        // invoked when user interface modifies property

        if (UpdateGuard.TryEnter())
        {

            UpdateGuard.Exit();
            Update();
        }
    }

    protected override void HandleScaleChanged(object sender, ValueChangedArgs<Real2> e)
    {
        // invoked when user interface modifies property

        Update();
    }

    protected override void HandleTargetChanged(object sender, ValueChangedArgs<Real3> e)
    {
        // invoked when user interface modifies property

        if (Workspace != null)  // otherwise properties would have been set by decoder
        {
            if (UpdateGuard.TryEnter())
            {

                UpdateGuard.Exit();
                Update();
            }
        }
    }


    // Constructors and destructors.

    public CameraPlot()
    {
        // Coercion keeps PanningSpeed at 0 or above; a value of 0 turns panning off.
        AddFeature(PanningSpeedProperty = new PropertyReal { Caption = "PanningSpeed", Value = 1, Coercion = x => x > 0 ? x : 0 });
        // The lower bound of 1e-6 keeps ZoomingSpeed above zero, so zooming never stops responding
        // completely.
        AddFeature(ZoomingSpeedProperty = new PropertyReal { Caption = "ZoomingSpeed", Precision = 3, Value = 0.001, Coercion = x => Function.Clamp(x, 1e-6, double.MaxValue) });
        AddFeature(RangeHorizontalProperty = new PropertyReal2 { Caption = "RangeHorizontal", Value = new Real2(-0.5, +0.5) });
        AddFeature(RangeVerticalProperty = new PropertyReal2 { Caption = "RangeVertical", Value = new Real2(-0.5, +0.5) });

        RangeHorizontalProperty.ValueChanged += HandleRangeHorizontalChanged;
        RangeVerticalProperty.ValueChanged += HandleRangeVerticalChanged;

        // The guard must exist before Update runs below, and before any handler can fire.
        UpdateGuard = new FeedbackGuard();

        Update();
    }
}

}
