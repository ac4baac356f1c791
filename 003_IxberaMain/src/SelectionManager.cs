using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    /// <summary>
    /// Manages the selection and active entities within the workspace.
    /// </summary>
    public sealed class SelectionManager : PresentableEntity
    {
        // Properties

        /// <summary>
        /// Gets the workspace associated with the selection manager.
        /// </summary>
        public ProjectWorkspace Workspace
        {
            // Never null after construction, because the constructor rejects a null workspace and
            // the property is not mutable.
            get { return WorkspaceProperty.Value as ProjectWorkspace; }
        }

        /// <summary>
        /// Gets or internally sets the active entity in the selection.
        /// </summary>
        public WorkspaceEntity ActiveEntity
        {
            get { return ActiveEntityProperty.Value as WorkspaceEntity; }
            // Only the selection handler changes the active entity, so it always reflects the last
            // Activate event.
            private set { ActiveEntityProperty.Value = value; }
        }

        /// <summary>
        /// Gets a collection of entities currently selected.
        /// </summary>
        public ObservableCollection<WorkspaceEntity> SelectedEntities { get; }

        /// <summary>
        /// Gets the bounding box of the selected entities.
        /// </summary>
        public AlignedBox Bounds
        {
            get 
            {
                var box = AlignedBox.Empty;
                foreach (var selectedEntity in SelectedEntities)
                {
                    if (selectedEntity is RenderableEntity renderEntity)
                    {
                        // Renderable entities without a mesh add an empty box. Non-renderable
                        // selections are ignored. Each mesh box is moved into world space with the
                        // entity's transform before being merged.
                        box |= AlignedBox.Transformation(renderEntity.Mesh?.Bounds ?? AlignedBox.Empty, renderEntity.Transform.Matrix);
                    }
                }
                return box;
            }
        }

        // Attributes

        /// <summary>
        /// Gets the property for the workspace.
        /// </summary>
        public PropertyEntity WorkspaceProperty { get; }

        /// <summary>
        /// Gets the property for the active entity.
        /// </summary>
        public PropertyEntity ActiveEntityProperty { get; }

        // Methods

        /// <summary>
        /// Selects all entities in the workspace.
        /// </summary>
        public void SelectAll()
        {
            // Iterate over all entities in the workspace
            foreach (var entity in new List<WorkspaceEntity>(Workspace.Tree))
            {
                // The tree is copied first because setting Selected raises events whose handlers
                // may change the tree during enumeration.
                entity.Selected = true; // Select each entity
            }
        }

        /// <summary>
        /// Deselects all entities in the workspace.
        /// </summary>
        public void DeselectAll()
        {
            // Iterate over all entities in the workspace
            foreach (var entity in new List<WorkspaceEntity>(Workspace.Tree))
            {
                // The snapshot protects enumeration as in SelectAll. Each deselection also removes
                // the entity from SelectedEntities through the handler.
                entity.Selected = false; // Deselect each entity
            }
        }

        #region Event Handling

        private void HandleTreeChanged(object sender, TreeChangedEventArgs e)
        {
            // Check if an entity is being detached
            if (e.Action == TreeChangedAction.Detach)
            {
                // Detached entities leave the selection. Removing an entity that is not selected
                // does nothing.
                SelectedEntities.Remove(e.Entity);
            }
        }

        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Activation is exclusive: every other entity is deactivated before this one becomes
            // active.
            if (e.Action == SelectionChangedAction.Activate)
            {
                // Deactivate other entities
                foreach (var entity in new List<WorkspaceEntity>(Workspace.Tree))
                {
                    if (entity != e.Entity)
                    {
                        entity.Active = false; // Deactivate other entities
                    }
                }
            }

            // Select or deactivate the entity based on the action
            if (e.Action == SelectionChangedAction.Activate)
            {
                // Activating implies selecting. This raises a Select event, which adds the entity
                // to SelectedEntities.
                e.Entity.Selected = true; // Select the entity
            }
            if (e.Action == SelectionChangedAction.Deselect)
            {
                // Deselecting implies deactivating, so an unselected entity is never left active.
                e.Entity.Active = false; // Deactivate the entity
            }

            // Update the active entity, if needed
            if (e.Action == SelectionChangedAction.Activate)
            {
                ActiveEntity = e.Entity; // Set the entity as active
            }
            else if (e.Action == SelectionChangedAction.Deactivate)
            {
                // The active entity is cleared only when it is the one being deactivated.
                // Deactivating any other entity leaves it unchanged.
                if (ActiveEntity == e.Entity) ActiveEntity = null; // Clear the active entity
            }

            // Update the list of selected entities
            if (e.Action == SelectionChangedAction.Select)
            {
                // Guards against duplicates when Select is raised again for an already selected
                // entity.
                if (!SelectedEntities.Contains(e.Entity))
                {
                    SelectedEntities.Add(e.Entity); // Add the entity to the selection
                }
            }
            else if (e.Action == SelectionChangedAction.Deselect)
            {
                if (SelectedEntities.Contains(e.Entity))
                {
                    SelectedEntities.Remove(e.Entity); // Remove the entity from the selection
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SelectionManager class.
        /// </summary>
        /// <param name="workspace">The workspace to manage.</param>
        public SelectionManager(ProjectWorkspace workspace) : base(UniqueId.CreateFromPRNG())
        {
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            // Initialize the workspace property
            WorkspaceProperty = new PropertyEntity
            {
                Caption = Format.Caption("Workspace"),
                Value = workspace,
                Mutable = false
            };
            AddFeature(WorkspaceProperty);

            // Initialize the active entity property
            ActiveEntityProperty = new PropertyEntity
            {
                Caption = Format.Caption("ActiveEntity"),
                Value = null
            };
            AddFeature(ActiveEntityProperty);

            // Initialize the selected entities list
            SelectedEntities = new ObservableCollection<WorkspaceEntity>();

            // Hook up event handlers
            Workspace.Root.TreeChanged += HandleTreeChanged;
            // Both handlers are attached to the root, so events from the whole tree reach this
            // manager.
            Workspace.Root.SelectionChanged += HandleSelectionChanged;
        }

        #endregion
    }
}
