using System;

using Ixbera.Base.Binding;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents an abstract 3D entity whose appearance changes in response to a handful of mouse events related to the cursor, which include Enter, Exit, Push, Release, and Interact.
    /// </summary>
    public abstract class InteractableEntity : RenderableEntity
    {
        #region Event

        private GizmoInteractedEventHandler _Interacted;

        /// <summary>
        /// Occurs when the gizmo is interacted.
        /// </summary>
        public event GizmoInteractedEventHandler Interacted
        {
            add
            {
                _Interacted += value;
            }
            remove
            {
                _Interacted -= value;
            }
        }

        #endregion
        #region State

        /// <summary>
        /// Gets a value that indicates whether the mouse cursor is inside the region of the gizmo.
        /// </summary>
        public bool Hovered { get => HoveredProperty.Boolean; private set => HoveredProperty.Boolean = value; }

        /// <summary>
        /// Gets a value that indicates whether a primary button of the mouse device is pressed or not.
        /// </summary>
        public bool Pushed { get => PushedProperty.Boolean; private set => PushedProperty.Boolean = value; }

        #endregion
        #region Feature

        /// <summary>
        /// Gets a property that represents the hovered state.
        /// </summary>
        public IPropertyLogical HoveredProperty { get; }

        /// <summary>
        /// Gets a property that represents the pushed state.
        /// </summary>
        public IPropertyLogical PushedProperty { get; }

        #endregion

        #region Action

        /// <summary>
        /// Enters this object.
        /// </summary>
        public void Enter()
        {
            // Enter is idempotent, so a repeated enter while already hovered never raises OnEnter
            // a second time.
            if (Hovered)
                return;

            Hovered = true;

            OnEnter();
        }

        /// <summary>
        /// Exits this object.
        /// </summary>
        public void Exit()
        {
            // Exit is ignored unless the entity is hovered, so a stray exit never clears Pushed or
            // raises OnExit.
            if (!Hovered)
                return;

            Hovered = false;

            // Leaving the entity also drops the pushed state, so a later Release finds Pushed
            // false and returns without raising OnInteract or OnRelease.
            Pushed = false;

            OnExit();
        }

        /// <summary>
        /// Pushes this object.
        /// </summary>
        public void Push()
        {
            // Push does not check Hovered; it only guards against raising OnPush twice for one
            // press.
            if (Pushed)
                return;

            Pushed = true;

            OnPush();
        }

        /// <summary>
        /// Releases this object.
        /// </summary>
        public void Release(bool interact)
        {
            // A release without a matching push is ignored, so OnInteract and OnRelease only
            // follow an accepted Push.
            if (!Pushed)
                return;

            // Interact fires only when the caller asks for it and the cursor is still over the
            // entity; both flags are plain booleans, so the non-short-circuit & gives the same
            // result as &&.
            if (Hovered & interact)
                OnInteract();

            // Pushed is cleared after OnInteract, so handlers of Interacted still see Pushed as
            // true.
            Pushed = false;

            OnRelease();
        }

        /// <summary>
        /// Lets this object to handle the Enter event.
        /// </summary>
        protected virtual void OnEnter()
        {
        }

        /// <summary>
        /// Lets this object to handle the Exit event.
        /// </summary>
        protected virtual void OnExit()
        {
        }

        /// <summary>
        /// Lets this object to handle the Push event.
        /// </summary>
        protected virtual void OnPush()
        {
        }

        /// <summary>
        /// Lets this object to handle the Release event.
        /// </summary>
        protected virtual void OnRelease()
        {
        }

        /// <summary>
        /// Lets this object to handle the Interact event.
        /// </summary>
        protected virtual void OnInteract()
        {
            // Raised with this entity as both sender and payload; nothing happens when no handler
            // is subscribed.
            _Interacted?.Invoke(this, new GizmoInteractedEventArgs(this));
        }

        #endregion

        public InteractableEntity()
        {
            // Both states are read-only to the user; they change only through Enter, Exit, Push
            // and Release.
            HoveredProperty = AddFeature<PropertyLogical>(0, x =>
            {
                x.Caption = "Hovered";
                x.Value = Base.Logical.False;
                x.Editable = false;
            });

            PushedProperty = AddFeature<PropertyLogical>(0, x =>
            {
                x.Caption = "Pushed";
                x.Value = Base.Logical.False;
                x.Editable = false;
            });
        }
    }
}
