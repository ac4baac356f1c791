/*
 * Drives an orbit camera that keeps a Target point at distance Elevation in front of its Position,
 * and lets the user pan, rotate, tilt and zoom with the middle mouse button and the wheel. The
 * mouse handlers set one mode flag on press, turn cursor deltas into calls to Pan, Tilt or Rotate,
 * and clear the flags on release. Those methods, and the handlers for Position, Rotation, Target,
 * angle, elevation and orthographic-size changes, recompose the other values between
 * UpdateGuard.TryEnter and Exit. Update then reads Rotation and the Target–Position distance back
 * into the Latitude, Inclination, Longitude, Elevation and OrthographicSize properties. Writes
 * made while the guard is held reach handlers whose TryEnter fails, so those handlers skip their
 * guarded block.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    /// <summary>
    /// Control camera as circling around a spherical globe.
    /// </summary>
    public class CameraOrbiting : CameraEntity
    {
        /// <summary>
        /// Gets or sets longitude angle in degrees.
        /// </summary>
        public Double Longitude
        {
            get => LongitudeProperty.Value;
            set => LongitudeProperty.Value = value;
        }
        
        /// <summary>
        /// Gets or sets latitude angle in degrees.
        /// </summary>
        public Double Latitude
        {
            get => LatitudeProperty.Value;
            set => LatitudeProperty.Value = value;
        }
        
        /// <summary>
        /// Gets or sets inclination angle in degrees.
        /// </summary>
        public Double Inclination
        {
            get => InclinationProperty.Value;
            set => InclinationProperty.Value = value;
        }
        
        /// <summary>
        /// Gets or sets elevation from target in a backward direction.
        /// </summary>
        public Double Elevation
        {
            get => ElevationProperty.Value;
            set => ElevationProperty.Value = value;
        }
        
        /// <summary>
        /// Gets or sets speed of panning.
        /// </summary>
        public Double PanningSpeed
        {
            get => PanningSpeedProperty.Value;
            set => PanningSpeedProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets speed of rotating.
        /// </summary>
        public Double RotatingSpeed
        {
            get => RotatingSpeedProperty.Value;
            set => RotatingSpeedProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets speed of zooming.
        /// </summary>
        public Double ZoomingSpeed
        {
            get => ZoomingSpeedProperty.Value;
            set => ZoomingSpeedProperty.Value = value;
        }

        /// <inheritdoc/>
        public override CameraAngle Angle => 
            new CameraAngle { 
                Target = Target, 
                Upward = Transform.Upward,
                Position = Position
            };

        /// <summary>
        /// Mode flags are set by OnMouseButtonPressed from the middle button and its modifiers,
        /// read by OnMouseCursorMoved, and all cleared together on middle-button release.
        /// </summary>
        protected bool Panning { get; set; }
        protected bool Tilting { get; set; }
        protected bool Rotating { get; set; }

        #region Features

        /// <summary>
        /// Backing properties registered as features in the constructor; the public angle and speed
        /// accessors above read and write their Value, so coercion and ValueChanged handlers apply
        /// to writes through those accessors too.
        /// </summary>
        public IPropertyReal LongitudeProperty { get; }
        public IPropertyReal LatitudeProperty { get; }
        public IPropertyReal InclinationProperty { get; }
        public IPropertyReal PanningSpeedProperty { get; }
        public IPropertyReal ElevationProperty { get; }
        public IPropertyReal RotatingSpeedProperty { get; }
        public IPropertyReal ZoomingSpeedProperty { get; }
        #endregion

        /// <summary>
        /// Pan globe along specified delta vector in X-Y-plane, surface of globe. 
        /// </summary>
        /// <param name="delta"></param>
        public virtual void Pan(Real2 delta)
        {
            // Shifts Target within the camera's right/up plane, then places Position behind it at
            // Elevation, so distance and orientation stay the same; with PanningSpeed 1 and delta
            // (0.1, 0.2), Target moves 0.1 against Rightward and 0.2 along Upward.
            if (UpdateGuard.TryEnter())
            {
                // Compose position
                Target -= (Transform.Rightward * delta.X - Transform.Upward * delta.Y)
                    * PanningSpeed;
                Position = Target + Transform.Backward * Elevation;

                UpdateGuard.Exit();
            }
        }

        /// <summary>
        /// Rotate camera around target based on delta angles in screen space.
        /// </summary>
        /// <param name="screenDelta">
        ///     Horizontal and vertical movement angle in screen space, at radian measure.
        /// </param>
        public virtual void Rotate(Real2 screenDelta)
        {
            // Camera could be possibly refreshed.
            if (Workspace != null && UpdateGuard.TryEnter())
            {                
                //Global fix angle
                if (Workspace.Basis.Handedness == Orientation.RightHanded) screenDelta = -screenDelta;

                // In left-handed, it rotates around up-axis vector
                // In right-handed, it rotates around down-axis vector
                // "screenDelta.X" is left-right rotation angle in screen space.
                // "screenDelta.Y" is top-bottom rotation angle in screen space.
                Rotation *=
                    Quaternion.FromAxisAngle(Workspace.Basis.Upward, -screenDelta.X * RotatingSpeed * (2.0 * Math.PI)) *
                    Quaternion.FromAxisAngle(Workspace.Basis.Rightward, -screenDelta.Y * RotatingSpeed * (2.0 * Math.PI));

                // Globe position depends on rotation
                Position =
                    Target +
                    Transform.Backward * Elevation;

                // At this point a screenDelta.X of 0.25 with RotatingSpeed 1 has turned the camera
                // a quarter turn, since the angle is -0.25 × 2π = -π/2 about the basis upward axis
                // (after the sign flip for right-handed bases), and Position has moved behind the
                // unchanged Target.
                UpdateGuard.Exit();
            }

            // Runs outside the guard, and also when Workspace is null or the guard was not
            // entered, so the angle and elevation properties are refreshed from the new Rotation
            // and Position.
            Update();
        }

        /// <summary>
        /// Tilt camera around forward axis vector based on delta angle in radians.
        /// </summary>
        public virtual void Tilt(Double deltaAngle)
        {
            // Rolls the camera about the basis forward axis by deltaAngle radians, keeping Target
            // fixed and placing Position behind it at Elevation.
            if (UpdateGuard.TryEnter())
            {
                // Global fix angle.
                if (Workspace.Basis.Handedness == Orientation.RightHanded) deltaAngle = -deltaAngle;

                // In left-handed, it rotates around forward axis vector.
                // In right-handed, it rotates around backward axis vector.
                Rotation *= Quaternion.FromAxisAngle(Workspace.Basis.Forward, deltaAngle);

                // Globe position depends on rotation
                Position =
                    Target +
                    Transform.Backward * Elevation;

                UpdateGuard.Exit();
            }

            Update();
        }

        /// <summary>
        /// Zoom camera based on delta interval,
        /// this relys on displaying sensitivity.
        /// </summary>
        /// <param name="delta"></param>
        public virtual void Zoom(Double delta)
        {
            // Scales the Target-to-Position distance by 1 - delta × ZoomingSpeed instead of
            // writing Elevation; with Elevation 10, a wheel delta of 120 and the default speed
            // 0.001, the factor is 0.88 and Position ends 8.8 units from Target.
            if (UpdateGuard.TryEnter())
            {
                // Globe position depends on zooming
                Position =
                    Target +
                    Transform.Backward *
                    Elevation *
                    (1.0 - delta * ZoomingSpeed);

                UpdateGuard.Exit();
            }

            // Update then measures that distance and stores 8.8 back into Elevation.
            Update();
        }

        #region Event handling

        /// <summary>
        /// Chooses the drag mode once per middle-button press over a view that uses this camera;
        /// Control is tested before Shift, so Control+Shift tilts, and with neither key held the
        /// drag rotates.
        /// </summary>
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            // Prerequisites
            if (e.HoveredView?.Camera == this &&
                e.Button == MouseButton.Middle)
            {
                if (e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed)
                {
                    // Properties
                    Tilting = true;
                }
                else if (e.HoveredView.Keyboard.GetState(KeyModifier.Shift) == KeyState.Pressed)
                {
                    // Properties
                    Panning = true;
                }
                else
                {
                    // Properties
                    Rotating = true;
                }
            }
        }

        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            // Release is not filtered by hovered view, so ending a middle drag outside the view
            // still clears every mode; left and right releases change nothing.
            switch (e.Button)
            {
                case MouseButton.Left:
                    break;
                case MouseButton.Right:
                    break;
                case MouseButton.Middle:
                    // Properties
                    Tilting = false;
                    Panning = false;
                    Rotating = false;
                    break;
            }
        }

        /// <summary>
        /// Modes are tested in the order pan, tilt, rotate, and nothing moves unless the hovered
        /// view's camera is this one.
        /// </summary>
        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            if (e.HoveredView?.Camera == this)
            {
                if (Panning)
                {
                    // Height of the visible region at the target distance, 2·tan(FOV/2)·Elevation;
                    // with a 60° field of view and Elevation 10 it is about 11.55 world units.
                    var worldPanningSpan = (2.0 * Function.Tan(FieldOfView * 0.5 * Constant.DegToRad)) * Elevation;
                    // Width follows from the screen aspect ratio, so a 1920×1080 view at that
                    // distance is about 20.5 units wide.
                    var worldPanningDim = new Real2(
                        worldPanningSpan * (e.HoveredView.ScreenResolution.X / e.HoveredView.ScreenResolution.Y),
                        worldPanningSpan);

                    // Screen coordinates here run from 0 to 1, as the centring at 0.5 below shows,
                    // so multiplying the delta by these dimensions turns a cursor move across the
                    // whole view into a pan of one view width or height.
                    Pan(e.ScreenDelta * worldPanningDim);
                }
                else if (Tilting)
                {
                    // Cursor offset from the view centre, with Y flipped so that up is positive.
                    var screenCenter = new Real2(e.ScreenPosition.X - 0.5, 0.5 - e.ScreenPosition.Y); // [-.5; +.5]
                    // Subtracting the delta, with its Y flipped as well, gives the cursor's
                    // previous offset from the same centre.
                    var prevToCenter = screenCenter - new Real2(e.ScreenDelta.X, -e.ScreenDelta.Y);

                    // The tilt is the change in the cursor's polar angle around the centre between
                    // the previous and current events.
                    var a1 = Math.Atan2(prevToCenter.Y, prevToCenter.X);
                    var a2 = Math.Atan2(screenCenter.Y, screenCenter.X);

                    var a = a2 - a1;
                    // Atan2 jumps between +π and -π where the cursor crosses the negative X axis;
                    // a move from -179° to +179° yields a 358° difference, which this reduces to
                    // -2°.
                    if (screenCenter.X < 0 &&                           // Left on center.
                        Math.Sign(prevToCenter.Y) != Math.Sign( screenCenter.Y)) // Sign is heterogeneous.
                    {
                        a -= 2.0 * Math.PI;
                    }

                    Tilt(a);
                }
                else if (Rotating)
                {
                    Rotate(e.ScreenDelta);
                }
            }
        }

        /// <summary>
        /// The wheel zooms only when Shift, Control and Alt are all released.
        /// </summary>
        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            if (e.HoveredView?.Camera == this &&
                e.HoveredView?.Keyboard.GetState(KeyModifier.Shift) == KeyState.Released &&
                e.HoveredView?.Keyboard.GetState(KeyModifier.Control) == KeyState.Released &&
                e.HoveredView?.Keyboard.GetState(KeyModifier.Alt) == KeyState.Released)
            {
                Zoom(e.ScrollDelta);
            }
        }

        #endregion

        /// <summary>
        /// Derives the public angle, elevation and orthographic-size properties from Rotation,
        /// Target and Position. Their writes raise ValueChanged handlers that find the guard held,
        /// so those handlers do not rebuild Rotation or Position from the values being written.
        /// </summary>
        protected override void Update()
        {
            // Camera could take time to synchronize between updates.
            // So check if it was removed from the workspace.
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                // Calculate angles
                var angles = Quaternion.ToEulerAngles(Rotation);

                // Get all angles. Recall value triggers angles recalculation.
                Latitude = angles.X1 * (180.0 / Math.PI);
                // Euler components map X1 to Latitude, X2 to Inclination and X3 to Longitude;
                // HandleAnglesChanged rebuilds the quaternion in that same order.
                Inclination = angles.X2 * (180.0 / Math.PI);
                Longitude = angles.X3 * (180.0 / Math.PI);
                Elevation = (Target - Position).Magnitude;
                // Orthographic height matching the perspective view height at the target; with FOV
                // 60° and Elevation 10 it is about 11.55, and HandleOrthographicSizeChanged
                // inverts this formula.
                OrthographicSize = 2.0 * Function.Tan(FieldOfView * 0.5 * Constant.DegToRad) * Elevation;
                
                UpdateGuard.Exit();
            }
        }

        /// <summary>
        /// Rebuilds Rotation from all three degree properties, then places Position behind Target
        /// at Elevation, so editing any one angle orbits the camera about a fixed Target.
        /// </summary>
        private void HandleAnglesChanged(object sender, ValueChangedArgs<Double> e)
        {
            // Feedback also updates rotation pos.
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                Rotation = Quaternion.FromEulerAngles(new Real3(
                    Latitude * Constant.DegToRad,
                    Inclination * Constant.DegToRad,
                    Longitude * Constant.DegToRad));

                // Compose position
                Position =
                    Target +
                    Transform.Backward * Elevation;

                UpdateGuard.Exit();                
            }

            Update();
        }

        /// <summary>
        /// Solves the Update formula for distance, so a size of 11.55 with a 60° field of view
        /// moves the camera about 10 units from Target; the Elevation property itself is refreshed
        /// only by the trailing Update.
        /// </summary>
        protected override void HandleOrthographicSizeChanged(object sender, ValueChangedArgs<Double> e)
        {
            // Feedback also updates position.
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                // Compute elevation
                var elevation = OrthographicSize / (2.0 * Function.Tan(FieldOfView * 0.5 * Constant.DegToRad));
                
                // Compose position
                Position =
                    Target +
                    Transform.Backward * elevation;          

                UpdateGuard.Exit();                
            }

            Update();
        }

        /// <summary>
        /// Uses e.CurrentValue, the newly written elevation, to move Position along the current
        /// backward axis while Target stays where it is.
        /// </summary>
        private void HandleElevationChanged(object sender, ValueChangedArgs<Double> e)
        {
            // Feedback also updates position.
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                // Compose position
                Position =
                    Target +
                    Transform.Backward * e.CurrentValue;

                UpdateGuard.Exit();
            }

            Update();
        }

        /// <summary>
        /// Keeps Target fixed and re-aims the camera from the new Position; when the look direction
        /// is almost parallel to the current up vector, that up gives no unique orientation, so
        /// Forward is passed as the up hint instead.
        /// </summary>
        protected override void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            // Feedback also updates direction
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                // => World space
                var lookDirection = (Target - e.CurrentValue).Normalized;

                var projectedUp =
                    Function.IsApproxEqual(Function.Abs(Function.ProductDot(lookDirection, Transform.Upward)), 1.0)
                        ? Transform.Forward
                        : Transform.Upward;

                Rotation = FromLookRotation(lookDirection, projectedUp, Workspace.Basis);

                UpdateGuard.Exit();
            }

            Update();
        }

        /// <summary>
        /// Unlike the orbit methods, this keeps Position and moves Target to Elevation units along
        /// the new forward direction, using the normalized rotation.
        /// </summary>
        protected override void HandleRotationChanged(object sender, ValueChangedArgs<Quaternion> e)
        {
            if (UpdateGuard.TryEnter())
            {
                // Feedback also updates target elevation
                Rotation = e.CurrentValue.Normalized;
                Target = Position + Transform.Forward * Elevation;

                UpdateGuard.Exit();
            }

            Update();
        }

        /// <summary>
        /// A scale change alters no orbit state; it only refreshes the derived properties.
        /// </summary>
        protected override void HandleScaleChanged(object sender, ValueChangedArgs<Real2> e)
        {
            Update();
        }

        /// <inheritdoc/>
        protected override void HandleTargetChanged(object sender, ValueChangedArgs<Real3> e)
        {
            // Mirrors HandlePositionChanged: Position stays and the camera turns to face the new
            // target, with the same fallback up hint for views straight along the up axis.
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                // In world space
                var lookDirection = (e.CurrentValue - Position).Normalized;

                var projectedUp =
                    Function.IsApproxEqual(Function.Abs(Function.ProductDot(lookDirection, Transform.Upward)), 1.0)
                        ? Transform.Forward
                        : Transform.Upward;

                Rotation = FromLookRotation(lookDirection, projectedUp, Workspace.Basis);

                UpdateGuard.Exit();
            }

            Update();
        }

        /// <summary>
        /// Each property gets its initial value before any ValueChanged subscription, so those
        /// defaults trigger no handler, and UpdateGuard is created before the handlers that use it
        /// are attached.
        /// </summary>
        public CameraOrbiting() : base()
        {
            //////////////////////////////////////////////////

            LongitudeProperty =
                new PropertyReal
                {
                    Caption = nameof(Longitude),
                    Value = 0.0,
                    Coercion = x => Function.Repeat(x, 0.0, 360.0)
                };

            // Longitude, Latitude and Inclination all pass every write through Function.Repeat
            // with bounds 0 and 360.
            AddFeature(LongitudeProperty);

            //////////////////////////////////////////////////

            LatitudeProperty =
                new PropertyReal
                {
                    Caption = nameof(Latitude),
                    Value = 0.0,
                    Coercion = x => Function.Repeat(x, 0.0, 360.0)
                };

            AddFeature(LatitudeProperty);

            //////////////////////////////////////////////////

            InclinationProperty =
                new PropertyReal
                {
                    Caption = nameof(Inclination),
                    Value = 0.0,
                    Coercion = x => Function.Repeat(x, 0.0, 360.0)
                };

            AddFeature(InclinationProperty);

            //////////////////////////////////////////////////

            ElevationProperty =
                new PropertyReal
                {
                    Caption = nameof(Elevation),
                    Value = 10.0,
                    Coercion = x => Function.Clamp(x, 1e-06, Double.MaxValue)
                };

            // Elevation starts at 10 and is clamped to at least 1e-06, so a zero or negative
            // distance is never stored.
            AddFeature(ElevationProperty);

            //////////////////////////////////////////////////

            PanningSpeedProperty =
                new PropertyReal
                {
                    Caption = nameof(PanningSpeed),
                    Value = 1.0,
                    Coercion = x => x > 0.0 ? x : 0.0
                };

            // This coercion maps zero, negative values and NaN to 0, because NaN > 0.0 is false.
            AddFeature(PanningSpeedProperty);

            //////////////////////////////////////////////////

            RotatingSpeedProperty =
                new PropertyReal
                {
                    Caption = nameof(RotatingSpeed),
                    Value = 1.0,
                    Coercion = x => x > 0.0 ? x : 0.0
                };

            AddFeature(RotatingSpeedProperty);

            //////////////////////////////////////////////////

            ZoomingSpeedProperty =
                new PropertyReal
                {
                    Caption = nameof(ZoomingSpeed),
                    Precision = 3,
                    Value = 0.001,
                    Coercion = x => Function.Clamp(x, 1e-06, Double.MaxValue)
                };

            // Zoom speed starts at 0.001 with Precision 3 and is clamped to at least 1e-06, so it
            // never reaches zero.
            AddFeature(ZoomingSpeedProperty);


            // Guard flag for managing properties updates feedback
            UpdateGuard = new FeedbackGuard();

            //////////////////////////////////////////////////
            // Properties

            LongitudeProperty.ValueChanged += HandleAnglesChanged;
            // All three angle properties share one handler, which rebuilds the rotation from all
            // three current values whichever one changed.
            LatitudeProperty.ValueChanged += HandleAnglesChanged;
            InclinationProperty.ValueChanged += HandleAnglesChanged;

            ElevationProperty.ValueChanged += HandleElevationChanged;

            //////////////////////////////////////////////////

            Update();
        }
    }
}
