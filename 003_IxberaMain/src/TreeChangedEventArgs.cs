using System;

namespace Ixbera.Main
{
    /// <summary>
    /// Event data for a change in the workspace entity tree, carrying the action, the entity
    /// concerned and its workspace.
    /// </summary>
    public sealed class TreeChangedEventArgs : EventArgs
    {
        /// <summary>Gets the action that has changed.</summary>
        public TreeChangedAction Action
        {
            get;
        }

        /// <summary>Gets the changed entity.</summary>
        public WorkspaceEntity Entity
        {
            get;
        }

        /// <summary>Gets the entity's associated workspace.</summary>
        public ProjectWorkspace Workspace
        {
            get;
        }

        /// <summary>Creates an instance of <see cref="TreeChangedEventArgs"/> with initialized parameters.</summary>
        /// <param name="action">The action that changed the tree.</param>
        /// <param name="entity">The changed entity.</param>
        /// <param name="workspace">The entity's associated workspace.</param>
        public TreeChangedEventArgs(TreeChangedAction action, WorkspaceEntity entity, ProjectWorkspace workspace)
        {
            // Values are stored as passed; none is checked for null.
            this.Action = action;
            this.Entity = entity;
            this.Workspace = workspace;
        }
    }
}
