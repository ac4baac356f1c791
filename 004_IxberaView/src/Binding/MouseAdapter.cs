using System.Collections.Generic;

using Ixbera.Base.Binding;
using Ixbera.Base.Async;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;

using Ixbera.Main;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

using Ixbera.View.Controls;

using WpfMouse = System.Windows.Input.Mouse;
using WpfMouseButton = System.Windows.Input.MouseButton;

namespace Ixbera.View.Binding
{

    /// <summary>
    /// Represents a mouse input for the view
    /// </summary>
    public sealed class MouseAdapter : InputAdapter, IMouseAdapter
    {
        #region Private : Fields

        private MouseButtonEventHandler _ButtonPressed;
        private MouseButtonEventHandler _ButtonHeld;
        private MouseButtonEventHandler _ButtonReleased;
        private MouseCursorEventHandler _CursorMove;
        private MouseWheelEventHandler _WheelMove;

        #endregion

        #region Public : Events

        /// <summary>
        /// Defines an event which is raised when a mouse button has been pressed
        /// </summary>
        public event MouseButtonEventHandler ButtonPressed
        {
            add { _ButtonPressed += value; }
            remove { _ButtonPressed -= value; }
        }

        /// <summary>
        /// Defines an event which is raised when a mouse button has been held
        /// </summary>
        public event MouseButtonEventHandler ButtonHeld
        {
            add { _ButtonHeld += value; }
            remove { _ButtonHeld -= value; }
        }

        /// <summary>
        /// Defines an event which is raised when a mouse button has been released
        /// </summary>
        public event MouseButtonEventHandler ButtonReleased
        {
            add { _ButtonReleased += value; }
            remove { _ButtonReleased -= value; }
        }

        /// <summary>
        /// Defines an event which is raised when the mouse cursor moves
        /// </summary>
        public event MouseCursorEventHandler CursorMoved
        {
            add { _CursorMove += value; }
            remove { _CursorMove -= value; }
        }

        /// <summary>
        /// Defines an event which is raised when the mouse wheell moves
        /// </summary>
        public event MouseWheelEventHandler WheelMoved
        {
            add { _WheelMove += value; }
            remove { _WheelMove -= value; }
        }

        #endregion

        #region Public : Properties

        /// <summary>
        /// Gets the workspace view which is currently hovered by the mouse or null if no view is currently hovered
        /// </summary>
        public WorkspaceView HoveredView 
        { 
            get;
            private set;
        }

        /// <summary>
        /// Gets the display position delta of the mouse cursor relative to the previous frame
        /// </summary>
        public Real2 DisplayDelta 
        { 
            get;
            private set;
        }

        /// <summary>
        /// Gets the position of the mouse cursor relative to the hovered view's display 
        /// </summary>
        public Real2 DisplayPosition
        { 
            get; 
            private set;
        }

        /// <summary>
        /// Gets the screen position delta of the mouse cursor relative to the previous frame
        /// </summary>
        public Real2 ScreenDelta
        { 
            get; 
            private set;
        }

        /// <summary>
        /// Gets the screen position of the mouse cursor relative to the hovered view's screen
        /// </summary>
        public Real2 ScreenPosition 
        { 
            get; 
            private set;
        }

        /// <summary>
        /// Gets the fragment above the mouse cursor in the hovered view, or a default fragment if no view is hovered
        /// </summary>
        public FragmentData ScreenFragment 
        { 
            get; 
            private set; 
        }

        /// <summary>
        /// Gets the world ray of the mouse cursor relative 
        /// </summary>
        public WorldRay WorldRay 
        { 
            get; 
            private set; 
        }

        public double ScrollDelta
        {
            get;
            private set;
        }

        private HashSet<MouseButton> PressedButtons
        {
            get;
        }

        private HashSet<MouseButton> HeldButtons
        {
            get;
        }

        private HashSet<MouseButton> ReleasedButtons
        {
            get;
        }

        private Real2 PreviousDisplayPosition
        {
            get;
            set;
        }

        private Real2 PreviousScreenPosition
        {
            get;
            set;
        }

        private bool HasMovedCursor
        {
            get;
            set;
        }

        private bool HasMovedWheel
        {
            get;
            set;
        }

        #endregion

        #region Public : Functions

        public MouseButtonState GetState(MouseButton button)
        {
            if (button == MouseButton.Left)
            {
                if (WpfMouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    return MouseButtonState.Down;
                }
                else
                {
                    return MouseButtonState.Up;
                }
            }
            else if (button == MouseButton.Middle)
            {
                if (WpfMouse.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    return MouseButtonState.Down;
                }
                else
                {
                    return MouseButtonState.Up;
                }
            }
            else if (button == MouseButton.Right)
            {
                if (WpfMouse.RightButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    return MouseButtonState.Down;
                }
                else
                {
                    return MouseButtonState.Up;
                }
            }
            else
            {
                return MouseButtonState.Up;
            }
        }
        #endregion

        #region Protected : Functions

        /// <summary>
        /// Runs once per frame. Per-frame values are reset first so that, when no viewport is
        /// hovered, events still fire with a null view, zero positions and default fragment and
        /// ray.
        /// </summary>
        protected override void Update()
        {
            HoveredView = null;
            DisplayDelta = Real2.Zero;
            DisplayPosition = Real2.Zero;
            ScreenDelta = Real2.Zero;
            ScreenPosition = Real2.Zero;
            ScreenFragment = default;
            WorldRay = default;

            //When an editor viewport is hovered, assign all relevant values

            var control = WpfMouse.DirectlyOver as System.Windows.DependencyObject;
            // Only a WorkspaceView hosted in an editor viewport yields positions; anything else
            // under the cursor leaves the reset values in place.
            var viewport = FindParentViewport(control);
            if (viewport != null)
            {
                HoveredView = viewport.Model;
                
                var location = WpfMouse.GetPosition(viewport);

                DisplayPosition = new Real2(location.X, location.Y);
                // Delta against the last frame's position. After a frame with no hovered view the
                // previous position is zero, so the first delta on entering a viewport equals the
                // full position.
                DisplayDelta = DisplayPosition - PreviousDisplayPosition;

                var size = new Real2(viewport.ActualWidth, viewport.ActualHeight);

                // Normalized to the viewport size, e.g. (200, 150) over an 800 x 600 viewport
                // gives (0.25, 0.25). A viewport of zero width or height divides by zero.
                ScreenPosition = DisplayPosition / size;
                ScreenDelta = ScreenPosition - PreviousScreenPosition;
                
                // Fragment lookup takes display pixels while the world ray takes the normalized
                // screen position.
                ScreenFragment = HoveredView.ReadOutputFragment(DisplayPosition);
                WorldRay = HoveredView.ScreenToWorldRay(ScreenPosition);
            }

            //Treat held buttons that are no longer down as released

            foreach (var button in HeldButtons)
            {
                if (button != MouseButton.None && PressedButtons.Contains(button) == false && GetState(button) == MouseButtonState.Up)
                {
                    ReleasedButtons.Add(button);
                }
            }

            //Raise pressed button events based only on the pressed buttons

            foreach (var button in PressedButtons)
            {
                // The state is read from the live WPF mouse at update time, not from the queued
                // event, so it may differ from what put the button in this set.
                var e = new MouseButtonEventArgs(HoveredView, GetState(button), button, ScreenPosition, ScreenFragment, WorldRay);

                RaiseButtonPressedEvent(e);
            }

            //Raise held button events based on the held buttons

            foreach (var button in HeldButtons)
            {
                var e = new MouseButtonEventArgs(HoveredView, GetState(button), button, ScreenPosition, ScreenFragment, WorldRay);

                RaiseButtonHeldEvent(e);
            }

            //Raise released button events based on the released buttons

            foreach (var button in ReleasedButtons)
            {
                var e = new MouseButtonEventArgs(HoveredView, GetState(button), button, ScreenPosition, ScreenFragment, WorldRay);

                RaiseButtonReleasedEvent(e);
            }

            //Raise cursor moved event based on whether the cursor has moved

            if (HasMovedCursor == true)
            {
                var e = new MouseCursorEventArgs(HoveredView, ScreenPosition, ScreenDelta, ScreenFragment, WorldRay);

                RaiseCursorMovedEvent(e);
            }

            //Raise wheel moved event based on whether the wheel has moved

            if (HasMovedWheel == true)
            {
                var e = new MouseWheelEventArgs(HoveredView, ScrollDelta, ScreenPosition, ScreenFragment, WorldRay);

                RaiseWheelMovedEvent(e);
            }

            //Remove all the buttons that have been released from the held buttons

            HeldButtons.ExceptWith(ReleasedButtons);
            PressedButtons.Clear();
            ReleasedButtons.Clear();
            HasMovedCursor = false;
            HasMovedWheel = false;
            // Previous positions take this frame's values, including zeros when nothing was
            // hovered.
            PreviousDisplayPosition = DisplayPosition;
            PreviousScreenPosition = ScreenPosition;
            // The wheel total is accumulated between frames by the handler and consumed here.
            ScrollDelta = 0.0;
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            // Preview (tunnelling) events are used, so input is seen at the window before child
            // controls can mark it handled.
            Window.PreviewMouseDown += HandleMouseButtonEvent;
            Window.PreviewMouseUp += HandleMouseButtonEvent;
            Window.PreviewMouseMove += HandleMouseMoveEvent;
            Window.PreviewMouseWheel += HandleMouseWheelEvent;
        }

        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();

            Window.PreviewMouseDown -= HandleMouseButtonEvent;
            Window.PreviewMouseUp -= HandleMouseButtonEvent;
            Window.PreviewMouseMove -= HandleMouseMoveEvent;
            Window.PreviewMouseWheel -= HandleMouseWheelEvent;
        }
        #endregion

        #region Private : Functions

        private void RaiseButtonPressedEvent(MouseButtonEventArgs e)
        {
            _ButtonPressed?.Invoke(this, e);
        }

        private void RaiseButtonHeldEvent(MouseButtonEventArgs e)
        {
            _ButtonHeld?.Invoke(this, e);
        }

        private void RaiseButtonReleasedEvent(MouseButtonEventArgs e)
        {
            _ButtonReleased?.Invoke(this, e);
        }

        private void RaiseCursorMovedEvent(MouseCursorEventArgs e)
        {
            _CursorMove?.Invoke(this, e);
        }

        private void RaiseWheelMovedEvent(MouseWheelEventArgs e)
        {
            _WheelMove?.Invoke(this, e);
        }

        private MouseButton ConvertWindowsToIxbera(WpfMouseButton button)
        {
            switch (button)
            {
                case WpfMouseButton.Left: return MouseButton.Left;
                case WpfMouseButton.Middle: return MouseButton.Middle;
                case WpfMouseButton.Right: return MouseButton.Right;
                // X1, X2 and any other WPF button map to None, which then passes through the
                // button sets like any other value.
                default: return MouseButton.None;
            }
        }

        private WpfMouseButton ConvertIxberaToWindows(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return WpfMouseButton.Left;
                case MouseButton.Middle: return WpfMouseButton.Middle;
                case MouseButton.Right: return WpfMouseButton.Right;
                // Every button without its own WPF counterpart, including None, maps to Left.
                default: return WpfMouseButton.Left;
            }
        }

        private void HandleMouseButtonEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var button = ConvertWindowsToIxbera(e.ChangedButton);

            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Auto-repeat or duplicate down events for a button already held are ignored, so a
                // press is reported once until it is released.
                if (HeldButtons.Contains(button) == false)
                {
					PressedButtons.Add(button);
					HeldButtons.Add(button);
                }
            }

			else
			{
				// Released is recorded without checking Held, so a release with no matching press
				// still raises a released event.
				ReleasedButtons.Add(button);
			}
		}

        private void HandleMouseMoveEvent(object sender, System.Windows.Input.MouseEventArgs e)
        {
            HasMovedCursor = true;
        }

        private void HandleMouseWheelEvent(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            HasMovedWheel = true;
            // Sums raw WPF wheel deltas, so two notches of 120 in one frame give 240.
            ScrollDelta += e.Delta;
        }

        #endregion

        #region Constructors

        public MouseAdapter(System.Windows.Window window, ICoroutineClock clock) : base(window, clock)
        {
            PressedButtons = new HashSet<MouseButton>();
            HeldButtons = new HashSet<MouseButton>();
            ReleasedButtons = new HashSet<MouseButton>();

            _ButtonPressed = null;
            _ButtonHeld = null;
            _ButtonReleased = null;
            _CursorMove = null;
            _WheelMove = null;
            
            // Subscribes to the window straight away, so the adapter starts collecting input as
            // soon as it is constructed.
            SubscribeEvents();
        }

		#endregion
	}

}
