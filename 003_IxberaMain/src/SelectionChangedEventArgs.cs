using System;

namespace Ixbera.Main
{
    /// <summary>
    /// Provides data for the SelectionChanged event.
    /// </summary>
    public sealed class SelectionChangedEventArgs : EventArgs
    {
        // Attributes

        private readonly SelectionChangedAction _action;
        /// <summary>
        /// Both fields are set only in the constructor, so the arguments cannot change while
        /// handlers run.
        /// </summary>
        private readonly WorkspaceEntity _entity;

        // Properties

        /// <summary>
        /// Gets the action associated with the selection change.
        /// </summary>
        /// <value>The action of the selection change.</value>
        public SelectionChangedAction Action
        {
            get { return _action; }
        }

        /// <summary>
        /// Gets the entity affected by the selection change.
        /// </summary>
        /// <value>The entity affected by the selection change.</value>
        public WorkspaceEntity Entity
        {
            get { return _entity; }
        }

        // Constructors

        /// <summary>
        /// Initializes a new instance of the SelectionChangedEventArgs class.
        /// </summary>
        /// <param name="action">The action of the selection change.</param>
        /// <param name="entity">The entity affected by the selection change.</param>
        public SelectionChangedEventArgs(SelectionChangedAction action, WorkspaceEntity entity)
        {
            _action = action;
            _entity = entity;
        }
    }
}
