using System;
using Ixbera.Base.Binding;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    /// <summary>Encapsulates an action of the workspace, which can be activated and deactivated
    /// in which case it will process its input events.</summary>
    public abstract class WorkspaceAction : Entity
    {
        #region --- Properties ---

        /// <summary>Gets a flag determining whether this action is being processed.</summary>
        public Boolean Active
        {
            // Only one action can be current per workspace, so at most one action of a workspace
            // reacts to input at a time.
            get { return this.Workspace.CurrentAction == this; }
        }

        /// <summary>Gets the workspace associated with this action.</summary>
        protected ProjectWorkspace Workspace
        {
            get;
        }

        /// <summary>Gets the keyboard adapter linked to this workspace action.</summary>
        protected IKeyboardAdapter Keyboard
        {
            get;
        }

        /// <summary>Gets the mouse adapter linked to this workspace action.</summary>
        protected IMouseAdapter Mouse
        {
            get;
        }

        #endregion

        #region --- Methods ---

        /// <summary>Subscribes the new, linked inputs.</summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            // Input is subscribed only after base initialisation; until then no handler runs.
            base.OnInitialize(dependencies);

            this.SubscribeEvents();
        }

        /// <summary>Unsubscribes the remaining linked inputs.</summary>
        protected override void OnDestroy()
        {
            // Unsubscribed before base teardown so that no input event reaches a partly destroyed
            // action.
            this.UnsubscribeEvents();

            base.OnDestroy();
        }

        /// <summary>Subscribes the inputs required for this action.</summary>
        private void SubscribeEvents()
        {
            // Every action stays subscribed for its whole lifetime; each handler checks Active, so
            // inactive actions receive events but ignore them.
            this.Keyboard.KeyPressed += HandleKeyPressed;
            this.Keyboard.KeyHeld += HandleKeyHeld;
            this.Keyboard.KeyReleased += HandleKeyReleased;
            this.Mouse.ButtonPressed += HandleMouseButtonPressed;
            this.Mouse.ButtonHeld += HandleMouseButtonHeld;
            this.Mouse.ButtonReleased += HandleMouseButtonReleased;
            this.Mouse.CursorMoved += HandleMouseCursorMoved;
            this.Mouse.WheelMoved += HandleMouseWheelMoved;
        }

        /// <summary>Unsubscribes the inputs required for this action.</summary>
        private void UnsubscribeEvents()
        {
            this.Keyboard.KeyPressed -= HandleKeyPressed;
            this.Keyboard.KeyHeld -= HandleKeyHeld;
            this.Keyboard.KeyReleased -= HandleKeyReleased;
            this.Mouse.ButtonPressed -= HandleMouseButtonPressed;
            this.Mouse.ButtonHeld -= HandleMouseButtonHeld;
            this.Mouse.ButtonReleased -= HandleMouseButtonReleased;
            this.Mouse.CursorMoved -= HandleMouseCursorMoved;
            this.Mouse.WheelMoved -= HandleMouseWheelMoved;
        }

        /// <summary>Invoked when a key has been pressed.</summary>
        protected virtual void OnKeyPressed(KeyboardEventArgs e)
        {
        }

        /// <summary>Invoked periodically when a key is held down.</summary>
        protected virtual void OnKeyHeld(KeyboardEventArgs e)
        {
        }

        /// <summary>Invoked when a key has been released.</summary>
        protected virtual void OnKeyReleased(KeyboardEventArgs e)
        {
        }

        /// <summary>Invoked when a mouse button has been pressed.</summary>
        protected virtual void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
        }

        /// <summary>Invoked periodically when a mouse button is held down.</summary>
        protected virtual void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
        }

        /// <summary>Invoked when a mouse button has been released.</summary>
        protected virtual void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
        }

        /// <summary>Invoked periodically as the mouse is moved across the screen.</summary>
        protected virtual void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
        }

        /// <summary>Invoked periodically as the mouse wheel is moved.</summary>
        protected virtual void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'key pressed' event.</summary>
        private void HandleKeyPressed(Object sender, KeyboardEventArgs e)
        {
            // Active is checked on every event, so switching the workspace's current action takes
            // effect from the next event without resubscribing.
            if (this.Active)
            {
                this.OnKeyPressed(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'key held' event.</summary>
        private void HandleKeyHeld(Object sender, KeyboardEventArgs e)
        {
            if (this.Active)
            {
                this.OnKeyHeld(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'key released' event.</summary>
        private void HandleKeyReleased(Object sender, KeyboardEventArgs e)
        {
            if (this.Active)
            {
                this.OnKeyReleased(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'mouse button pressed' event.</summary>
        private void HandleMouseButtonPressed(Object sender, MouseButtonEventArgs e)
        {
            if (this.Active)
            {
                this.OnMouseButtonPressed(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'mouse button held' event.</summary>
        private void HandleMouseButtonHeld(Object sender, MouseButtonEventArgs e)
        {
            if (this.Active)
            {
                this.OnMouseButtonHeld(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'mouse button released' event.</summary>
        private void HandleMouseButtonReleased(Object sender, MouseButtonEventArgs e)
        {
            if (this.Active)
            {
                this.OnMouseButtonReleased(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'mouse cursor moved' event.</summary>
        private void HandleMouseCursorMoved(Object sender, MouseCursorEventArgs e)
        {
            if (this.Active)
            {
                this.OnMouseCursorMoved(e);
            }
        }

        /// <summary>Defines how the workspace action reacts upon being notified of the 'mouse wheel moved' event.</summary>
        private void HandleMouseWheelMoved(Object sender, MouseWheelEventArgs e)
        {
            if (this.Active)
            {
                this.OnMouseWheelMoved(e);
            }
        }

        #endregion

        #region --- Public Constructors ---

        /// <summary>Constructs a workspace action for a workspace with specific inputs.</summary>
        public WorkspaceAction(ProjectWorkspace workspace, IKeyboardAdapter keyboard, IMouseAdapter mouse)
            : base(Base.UniqueId.CreateFromPRNG())
        {
            // All three dependencies are required; the input handlers and Active use them without
            // null checks.
            this.Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
            this.Keyboard = keyboard ?? throw new ArgumentNullException(nameof(keyboard));
            this.Mouse = mouse ?? throw new ArgumentNullException(nameof(mouse));
        }

        #endregion
    }
}
