using System;
using Ixbera.Base.Input;

namespace Ixbera.Main.Input
{
    /// <summary>
    /// Provides keyboard event data.
    /// </summary>
    public sealed class KeyboardEventArgs : EventArgs
    {
        /// <summary>
        /// Retrieves the view over which the keyboard event has occurred.
        /// </summary>
        public WorkspaceView View { get; }

        /// <summary>
        /// Retrieves the new state of the key that has caused the keyboard event.
        /// </summary>
        public KeyState State { get; }

        /// <summary>
        /// Retrieves the key code identifying the key that has caused the keyboard event.
        /// </summary>
        public KeyCode Code { get; }

        /// <summary>
        /// Initializes a new instance of the keyboard event arguments with the specified state and key code.
        /// </summary>
        /// <param name="view">The view over which the keyboard event has occurred.</param>
        /// <param name="state">The new state of the key that has caused the keyboard event.</param>
        /// <param name="code">The key code identifying the key that has caused the keyboard event.</param>
        public KeyboardEventArgs(WorkspaceView view, KeyState state, KeyCode code)
        {
            // The view, key state and key code are fixed at construction, so these arguments
            // cannot change while handlers pass them along.
            View = view;
            State = state;
            Code = code;
        }
    }
}
