/*
 * Base class for editors that turns keyboard and mouse adapter events into protected virtual
 * hooks. The constructor stores the two adapters and rejects null. OnInitialize subscribes all
 * eight handlers after base initialization, and OnDestroy removes them before base teardown, so
 * the hooks fire only between those two calls. Each private handler drops the sender and forwards
 * the event args to the matching On method. Those methods do nothing by default, so a subclass
 * overrides only the events it needs.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public abstract class Editor : Entity
    {
        #region Non-Public Properties

        private IKeyboardAdapter Keyboard { get; }

        private IMouseAdapter Mouse { get; }

        #endregion

        #region Non-Public Methods

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            UnsubscribeEvents();

            base.OnDestroy();
        }

        private void SubscribeEvents()
        {
            Keyboard.KeyPressed += HandleKeyPressed;
            Keyboard.KeyHeld += HandleKeyHeld;
            Keyboard.KeyReleased += HandleKeyReleased;
            Mouse.ButtonPressed += HandleMouseButtonPressed;
            Mouse.ButtonHeld += HandleMouseButtonHeld;
            Mouse.ButtonReleased += HandleMouseButtonReleased;
            Mouse.CursorMoved += HandleMouseCursorMoved;
            Mouse.WheelMoved += HandleMouseWheelMoved;
        }

        /// <summary>
        /// Must remove exactly the handlers SubscribeEvents added; any one left attached keeps the
        /// adapter holding a reference to this editor after it is destroyed.
        /// </summary>
        private void UnsubscribeEvents()
        {
            Keyboard.KeyPressed -= HandleKeyPressed;
            Keyboard.KeyHeld -= HandleKeyHeld;
            Keyboard.KeyReleased -= HandleKeyReleased;
            Mouse.ButtonPressed -= HandleMouseButtonPressed;
            Mouse.ButtonHeld -= HandleMouseButtonHeld;
            Mouse.ButtonReleased -= HandleMouseButtonReleased;
            Mouse.CursorMoved -= HandleMouseCursorMoved;
            Mouse.WheelMoved -= HandleMouseWheelMoved;
        }

        /// <summary>
        /// Empty defaults; overrides need not call base.
        /// </summary>
        protected virtual void OnKeyPressed(KeyboardEventArgs e)
        {
        }

        protected virtual void OnKeyHeld(KeyboardEventArgs e)
        {
        }

        protected virtual void OnKeyReleased(KeyboardEventArgs e)
        {
        }

        protected virtual void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
        }

        protected virtual void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
        }

        private void HandleKeyPressed(object sender, KeyboardEventArgs e)
        {
            OnKeyPressed(e);
        }

        private void HandleKeyHeld(object sender, KeyboardEventArgs e)
        {
            OnKeyHeld(e);
        }

        private void HandleKeyReleased(object sender, KeyboardEventArgs e)
        {
            OnKeyReleased(e);
        }

        private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
            OnMouseButtonPressed(e);
        }

        private void HandleMouseButtonHeld(object sender, MouseButtonEventArgs e)
        {
            OnMouseButtonHeld(e);
        }

        private void HandleMouseButtonReleased(object sender, MouseButtonEventArgs e)
        {
            OnMouseButtonReleased(e);
        }

        private void HandleMouseCursorMoved(object sender, MouseCursorEventArgs e)
        {
            OnMouseCursorMoved(e);
        }

        private void HandleMouseWheelMoved(object sender, MouseWheelEventArgs e)
        {
            OnMouseWheelMoved(e);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Each editor gets an id from the PRNG, and the adapters are fixed for its lifetime
        /// because their properties are get-only.
        /// </summary>
        public Editor(IKeyboardAdapter keyboard, IMouseAdapter mouse) : base(UniqueId.CreateFromPRNG())
        {
            Keyboard = keyboard ?? throw new ArgumentNullException(nameof(keyboard));
            Mouse = mouse ?? throw new ArgumentNullException(nameof(mouse));
        }

        #endregion
    }
}
