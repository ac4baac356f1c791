/*
 * A free-flying camera steered by input. Held W/A/S/D/Q/Y keys move it along its own axes, a
 * middle-button drag turns it (yaw and pitch) or, with Control, rolls it, and the plain mouse
 * wheel scales its orthographic size. Yaw, pitch and roll are kept in degrees in bound properties,
 * and Update rebuilds Rotation from them and puts Target one unit ahead of Position. The position,
 * rotation and target handlers convert outside changes back into these angles. Each of them writes
 * related properties only inside UpdateGuard.TryEnter/Exit, so those writes do not rerun the
 * guarded blocks.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public class CameraFloating : CameraEntity
    {
        public double RotatingSpeed
        {
            get => RotatingSpeedProperty.Value;
            set => RotatingSpeedProperty.Value = value;
        }
        public double MovementSpeed
        {
            get => MovementSpeedProperty.Value;
            set => MovementSpeedProperty.Value = value;
        }
        public double ZoomingSpeed
        {
            get => ZoomingSpeedProperty.Value;
            set => ZoomingSpeedProperty.Value = value;
        }
        public Logical InvertedMouse
        {
            get => InvertedMouseProperty.Value;
            set => InvertedMouseProperty.Value = value;
        }

        /// <summary>
        /// Built the same way Update sets Target: one unit along the current forward axis from
        /// Position.
        /// </summary>
        public override CameraAngle Angle => new CameraAngle
        {
            Target = Position + Transform.Forward,
            Upward = Transform.Upward,
            Position = Position
        };
        private double Pitch
        {
            get => PitchProperty.Value;
            set => PitchProperty.Value = value;
        }
        private double Roll
        {
            get => RollProperty.Value;
            set => RollProperty.Value = value;
        }
        private double Yaw
        {
            get => YawProperty.Value;
            set => YawProperty.Value = value;
        }
        private bool Tilting { get; set; }
        private bool Rotating { get; set; }

        public PropertyReal YawProperty { get; }
        public PropertyReal PitchProperty { get; }
        public PropertyReal RollProperty { get; }
        public IPropertyReal MovementSpeedProperty { get; }
        public IPropertyReal RotatingSpeedProperty { get; }
        public IPropertyReal ZoomingSpeedProperty { get; }
        public IPropertyLogical InvertedMouseProperty { get; }

        public void Rotate(Real2 delta)
        {
            // Negating the whole delta in a left-handed basis makes the same drag turn the same
            // way on screen as in a right-handed one.
            if (Workspace.Basis.Handedness == Orientation.LeftHanded)
                delta = -delta;

            // (2π)·(180/π) is 360, so a drag across the whole screen is one turn times
            // RotatingSpeed. For example, delta.X 0.1 at speed 0.5 gives 0.1·360·0.5 = 18 degrees.
            Yaw -= delta.X * (2 * Math.PI) * (180 / Math.PI) * RotatingSpeed;
            // InvertedMouse flips only the vertical component, so only pitch reverses.
            Pitch -= (InvertedMouse == Logical.True ? -delta.Y : delta.Y) * (2 * Math.PI) * (180 / Math.PI) * RotatingSpeed;
            Update();
        }
        public void Tilt(double deltaAngle)
        {
            // Roll is in degrees, and its coercion wraps the sum back into 0–360.
            Roll += Workspace.Basis.Handedness == Orientation.LeftHanded
                ? -deltaAngle
                : deltaAngle;
            Update();
        }

        protected override void OnKeyHeld(KeyboardEventArgs e)
        {
            // One key per event is handled. W assigns and the others add to zero, with the same
            // effect. Each key-held event moves by one axis vector times MovementSpeed.
            Real3 movement = Real3.Zero;
            if (e.Code == KeyCode.W)
                movement = Transform.Forward;
            else if (e.Code == KeyCode.A)
                movement += Transform.Leftward;
            else if (e.Code == KeyCode.S)
                movement += Transform.Backward;
            else if (e.Code == KeyCode.D)
                movement += Transform.Rightward;
            else if (e.Code == KeyCode.Q)
                movement += Transform.Upward;
            else if (e.Code == KeyCode.Y)
                movement += Transform.Downward;

            // Writing Position while the guard is held skips the guarded block of
            // HandlePositionChanged. The Update that follows, run after Exit, then rebuilds the
            // orientation from the unchanged angles.
            if (UpdateGuard.TryEnter())
            {
                Position += movement * MovementSpeed;
                UpdateGuard.Exit();
            }
            Update();
        }
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            // Only the camera under the cursor reacts. Control with the middle button tilts, and
            // the middle button without Shift rotates. With Shift and no Control, neither flag is
            // set.
            if (e.HoveredView.Camera == this &&
                e.Button == MouseButton.Middle)
            {
                if (e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Down)
                    Tilting = true;
                else if (e.HoveredView.Keyboard.GetState(KeyModifier.Shift) != KeyState.Down)
                    Rotating = true;
            }
        }
        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            // Both flags are cleared whatever view the cursor is over, so a drag that ends over
            // another view still stops.
            if (e.Button == MouseButton.Middle)
            {
                Tilting = false;
                Rotating = false;
            }
        }
        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            if (e.HoveredView.Camera == this)
            {
                if (Tilting)
                {
                    // The cursor is taken relative to the screen centre (0.5, 0.5), with Y turned
                    // to point up.
                    Real2 origin = new Real2(e.ScreenPosition.X - 0.5, 0.5 - e.ScreenPosition.Y);
                    // Removing this move's delta, with its Y flipped the same way, gives the
                    // previous cursor position relative to the centre.
                    Real2 delta = origin - new Real2(e.ScreenDelta.X, -e.ScreenDelta.Y);
                    double deltaAngle1 = Math.Atan2(delta.Y, delta.X);
                    // The angle swept around the centre from the previous cursor position to the
                    // current one, in radians.
                    double deltaAngle2 = Math.Atan2(origin.Y, origin.X) - deltaAngle1;
                    // This corrects the jump where atan2 wraps at the negative X axis. For
                    // example, a previous angle of -179° and a current one of 179° give a raw
                    // 358°, and subtracting 360° leaves -2°.
                    if (origin.X < 0 && Math.Sign(delta.Y) != Math.Sign(origin.Y))
                        deltaAngle2 -= Math.PI * 2;

                    // Tilt expects degrees.
                    Tilt(deltaAngle2 * (180 / Math.PI));
                }
                else if (Rotating)
                {
                    Rotate(e.ScreenDelta);
                }
            }
        }
        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            if (e.HoveredView.Camera == this &&
                e.HoveredView.Keyboard.GetState(KeyModifier.Shift) == KeyState.Up &&
                e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Up &&
                e.HoveredView.Keyboard.GetState(KeyModifier.Alt) == KeyState.Up)
            {
                // The change is proportional to the current size. For example, size 10,
                // ScrollDelta 100 and ZoomingSpeed 1e-3 give 10 − 100·10·0.001 = 9.
                OrthographicSize -= e.ScrollDelta * OrthographicSize * ZoomingSpeed;
            }
        }

        protected override void Update()
        {
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                // The Euler components are in the order (pitch, roll, yaw), converted to radians.
                // Without a Workspace nothing is rebuilt.
                Rotation = Quaternion.FromEulerAngles(new Real3(Pitch * (Math.PI / 180), Roll * (Math.PI / 180), Yaw * (Math.PI / 180)));
                Target = Position + Transform.Forward;
                UpdateGuard.Exit();
            }
        }
        /// <summary>
        /// Stores the current rotation's Euler angles in degrees, so that Update rebuilds the same
        /// rotation.
        /// </summary>
        private void TakeAnglesFromRotation()
        {
            // X1, X2 and X3 come back in the order Update passes them in (pitch, roll, yaw). The
            // property coercions then wrap each value into 0–360.
            Real3 angles = Quaternion.ToEulerAngles(Rotation);
            Pitch = angles.X1 * (180 / Math.PI);
            Roll = angles.X2 * (180 / Math.PI);
            Yaw = angles.X3 * (180 / Math.PI);
        }
        protected override void HandleOrthographicSizeChanged(object sender, ValueChangedArgs<double> e) { }
        protected override void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                Real3 forward = Transform.Forward;
                // When the view is within 1e-6 of the basis up direction, basis forward is used as
                // the up hint instead, because up cannot serve as a hint parallel to the view.
                Real3 upward = Function.IsApproxEqual(Function.ProductDot(forward, Workspace.Basis.Upward), 1, 1e-6)
                    ? Workspace.Basis.Forward
                    : Workspace.Basis.Upward;
                Rotation = FromLookRotation(forward, upward, Workspace.Basis);
                Target = Position + Transform.Forward;
                UpdateGuard.Exit();
            }
            Update();
        }
        protected override void HandleRotationChanged(object sender, ValueChangedArgs<Quaternion> e)
        {
            // A rotation set from outside is turned back into stored angles, so the Update that
            // follows reproduces it rather than overwriting it.
            if (UpdateGuard.TryEnter())
            {
                TakeAnglesFromRotation();
                Target = Position + Transform.Forward;
                UpdateGuard.Exit();
            }
            Update();
        }
        /// <summary>
        /// A scale change only reapplies the orientation from the stored angles.
        /// </summary>
        protected override void HandleScaleChanged(object sender, ValueChangedArgs<Real2> e) => Update();
        protected override void HandleTargetChanged(object sender, ValueChangedArgs<Real3> e)
        {
            if (Workspace != null && UpdateGuard.TryEnter())
            {
                Real3 forward = (Target - Position).Normalized;
                // Taking the absolute dot product catches a view pointing straight up and one
                // pointing straight down.
                Real3 upward = Function.IsApproxEqual(Function.Abs(Function.ProductDot(forward, Workspace.Basis.Upward)), 1, 1e-6)
                    ? Workspace.Basis.Forward
                    : Workspace.Basis.Upward;
                Rotation = FromLookRotation(forward, upward, Workspace.Basis);
                // The angles are stored so that the trailing Update keeps facing the target.
                TakeAnglesFromRotation();
                double distance = (Target - Position).Magnitude;
                // This matches the orthographic size to the perspective view's height at the
                // target's distance: 2·tan(FOV/2)·d. For example, a FOV of 90° at distance 5 gives
                // 2·1·5 = 10.
                OrthographicSize = 2 * Function.Tan(0.5 * FieldOfView * (Math.PI / 180)) * distance;
                UpdateGuard.Exit();
            }
            Update();
        }

        public CameraFloating()
        {
            // All three angles wrap into 0–360 through Repeat. RotatingSpeed is kept at zero or
            // above, and MovementSpeed and ZoomingSpeed at 1e-6 or above.
            YawProperty = new PropertyReal
            {
                Caption = "Yaw",
                Value = 0,
                Coercion = x => Function.Repeat(x, 0, 360)
            };
            AddFeature(YawProperty);
            PitchProperty = new PropertyReal
            {
                Caption = "Pitch",
                Value = 0,
                Coercion = x => Function.Repeat(x, 0, 360)
            };
            AddFeature(PitchProperty);
            RollProperty = new PropertyReal
            {
                Caption = "Roll",
                Value = 0,
                Coercion = x => Function.Repeat(x, 0, 360)
            };
            AddFeature(RollProperty);
            RotatingSpeedProperty = new PropertyReal
            {
                Caption = "RotatingSpeed",
                Value = 0.5,
                Coercion = x => x > 0 ? x : 0
            };
            AddFeature(RotatingSpeedProperty);
            MovementSpeedProperty = new PropertyReal
            {
                Caption = "MovementSpeed",
                Value = 0.5,
                Coercion = x => Function.Clamp(x, 1e-6, double.MaxValue)
            };
            AddFeature(MovementSpeedProperty);
            ZoomingSpeedProperty = new PropertyReal
            {
                Caption = "ZoomingSpeed",
                Value = 1e-3,
                Coercion = x => Function.Clamp(x, 1e-6, double.MaxValue)
            };
            AddFeature(ZoomingSpeedProperty);
            InvertedMouseProperty = new PropertyLogical
            {
                Caption = "InvertedMouse",
                Value = Logical.False
            };
            AddFeature(InvertedMouseProperty);

            // The angles start at zero. Update builds the rotation from them, but only if a
            // Workspace is already set.
            Pitch = 0;
            Yaw = 0;
            Roll = 0;
            Update();
        }
    }
}
