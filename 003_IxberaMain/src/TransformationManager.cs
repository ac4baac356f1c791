using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    /// <summary>
    /// Manages position translation for entities in the workspace.
    /// </summary>
    public sealed class TransformationManager : PresentableEntity
    {
        #region Properties

        /// <summary>
        /// Gets the workspace associated with the transformation manager.
        /// </summary>
        public ProjectWorkspace Workspace => WorkspaceProperty?.Value as ProjectWorkspace;

        /// <summary>
        /// Gets or sets whether the managed entities are being dragged or not.
        /// </summary>
        public bool Dragging
        {
            get => DraggingProperty.Boolean;
            set => DraggingProperty.Boolean = value;
        }

        /// <summary>
        /// The entity group containing static copies of selected entities.
        /// </summary>
        private EntityGroup Shadows { get; }

        /// <summary>
        /// The 3D starting position for shifting.
        /// </summary>
        private Real3 Start { get; set; }

        /// <summary>
        /// The optional constraint for translation.
        /// </summary>
        private Constraint Constraint { get; set; }

        #endregion

        #region Attributes

        /// <summary>
        /// Gets the property for the workspace.
        /// </summary>
        public PropertyEntity WorkspaceProperty { get; }

        /// <summary>
        /// Gets the property representing the dragging state.
        /// </summary>
        public PropertyLogical DraggingProperty { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Begins the transformation process with an optional constraint and initial position.
        /// </summary>
        /// <param name="constraint">The optional constraint.</param>
        /// <param name="position">The initial position.</param>
        public void Begin(Constraint constraint, Real3 position)
        {
            // Start and Constraint must be set before Dragging, because turning Dragging on runs
            // HandleDraggingChanged, which reads Start.
            Start = position; // Store the initial position
            Constraint = constraint; // Store the constraint
            Dragging = true; // Start dragging

            // Make the gizmos visible
            foreach (var shadow in Shadows)
            {
                if (shadow is GizmoShadowCopy gizmoShadow)
                {
                    gizmoShadow.Visible = true; // Make the gizmo visible
                }
            }
        }

        /// <summary>
        /// Begins the transformation process without a constraint and with an initial position.
        /// </summary>
        /// <param name="position">The initial position.</param>
        public void Begin(Real3 position)
        {
            Begin(null, position);
        }

        /// <summary>
        /// Ends the transformation process.
        /// </summary>
        public void End()
        {
            // Turning Dragging off commits the shadow transforms to the originals. That branch
            // does not read Start or Constraint, so clearing them first is harmless.
            Constraint = null; // Clear the constraint
            Start = Real3.Zero; // Reset the starting position
            Dragging = false; // Stop dragging

            // Make the gizmos invisible
            foreach (var shadow in Shadows)
            {
                if (shadow is GizmoShadowCopy gizmoShadow)
                {
                    gizmoShadow.Visible = false; // Make the gizmo invisible
                }
            }
        }

        #region Event Handling

        private void HandleTreeChanged(object sender, TreeChangedEventArgs e)
        {
            // Check if an entity is being detached
            if (e.Action == TreeChangedAction.Detach)
            {
                var entity = e.Entity as ITransformable; // Check if the detached entity is transformable

                // Detach the shadow of the entity
                if (entity?.Shadow != null)
                {
                    // The shadow of a detached entity leaves the Shadows group so that it is not
                    // committed on the next drag end.
                    entity.Shadow.Parent = null; // Detach the shadow entity
                }
            }
        }

        private void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Action == SelectionChangedAction.Select)
            {
                if (e.Entity is ITransformable transformable)
                {
                    // Selected entities join the group hidden. Begin shows them only for the
                    // duration of a drag.
                    transformable.Shadow.Parent = Shadows; // Set the shadow entity of the transformable
                    transformable.Shadow.Visible = false;  // Make the shadow entity invisible
                }
            }
            else if (e.Action == SelectionChangedAction.Deselect)
            {
                if (e.Entity is ITransformable transformable)
                {
                    transformable.Shadow.Parent = null; // Remove the shadow entity of the transformable
                    transformable.Shadow.Visible = false;  // Make the shadow entity invisible
                }
            }
        }

        private void HandleActiveChanged(object sender, ValueChangedArgs<Logical> e)
        {
        }

        private void HandleDraggingChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // The group is placed at Start first, then each shadow copies its original's global
            // transform. This leaves each shadow offset from the group by its distance to Start,
            // so moving the group shifts every shadow by the same amount. For example, with Start
            // at (1,0,0) and an original at (3,0,0), moving the group to (5,0,0) puts the shadow
            // at (7,0,0).
            if (Dragging)
            {
                // Save the position when starting to drag
                Shadows.Transform.GlobalPosition = Start;
                foreach (var entity in Shadows)
                {
                    if (entity is GizmoShadowCopy shadow)
                    {
                        shadow.Transform.GlobalPosition = shadow.Original.Transform.GlobalPosition; // Set the shadow's position to the original's position
                        shadow.Transform.GlobalRotation = shadow.Original.Transform.GlobalRotation; // Set the shadow's rotation to the original's rotation
                        shadow.Transform.GlobalScale = shadow.Original.Transform.GlobalScale; // Set the shadow's scale to the original's scale
                    }
                }
            }
            else
            {
                // Shift the entity
                foreach (var entity in Shadows)
                {
                    // Only update the entities whose parent gizmo is not selected
                    if (entity is GizmoShadowCopy shadow)
                    {
                        // Entities whose parent's gizmo is selected keep their own transform here.
                        // Only the others receive the shadow's values.
                        if (shadow.Original.Element.Parent.Gizmo.Selected == false)
                        {
                            // Position, rotation and scale are all copied, so any change made to a
                            // shadow during the drag is applied.
                            shadow.Original.Transform.GlobalPosition = shadow.Transform.GlobalPosition; // Set the entity's position to the gizmo's current position 
                            shadow.Original.Transform.GlobalRotation = shadow.Transform.GlobalRotation; // Set the entity's rotation to the gizmo's current rotation 
                            shadow.Original.Transform.GlobalScale = shadow.Transform.GlobalScale; // Set the entity's scale to the gizmo's current scale 
                        }
                    }
                }

                // Reset gizmo's position
                Shadows.Transform.GlobalPosition = Real3.Zero;
            }
        }

        private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
        }

        private void HandleMouseButtonReleased(object sender, MouseButtonEventArgs e)
        {
        }

        private void HandleMouseCursorMoved(object sender, MouseCursorEventArgs e)
        {
            // Moves are ignored unless a drag is active and the cursor is over a view.
            if (Dragging && e.HoveredView != null)
            {
                // Check if there's a constraint for translation
                if (Constraint != null)
                {
                    // Find the intersection of the constraint with the cursor ray
                    if (Constraint.TryFindProjection(
                        e.HoveredView.ScreenToWorldRay(e.ScreenPosition ),
                        out Real3 intersection))
                    {
                        // A successful constraint projection takes precedence. If it fails, the
                        // code falls back to the plane below.
                        ApplyPosition(intersection);
                        return;
                    }
                }

                // Find the intersection of the screen point with a perpendicular plane
                if (e.HoveredView.FindPlaneProjection(
                    Start,
                    e.HoveredView.Camera.Transform.Forward,
                    e.ScreenPosition,
                    out Real3 position))
                {
                    // The fallback plane passes through Start and faces the camera's forward
                    // direction, so the drag stays at the depth where it began.
                    ApplyPosition(position);
                }
            }
        }

        private void ApplyPosition(Real3 position)
        {
            // Apply positions snapping if possible
            if (Workspace.Graticule != null)
            {
                // Snapping applies to the group position, that is the point under the cursor. Each
                // shadow keeps its offset from that point, so the shadows themselves may end up
                // off the grid.
                position = Workspace.Graticule.Snap(position);
            }

            // Move the entities to the given position
            Shadows.Transform.GlobalPosition = position;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the TransformationManager class.
        /// </summary>
        /// <param name="workspace">The workspace to manage.</param>
        public TransformationManager(ProjectWorkspace workspace) : base(UniqueId.CreateFromPRNG())
        {
            if (workspace == null)
            {
                throw new System.ArgumentNullException(nameof(workspace));
            }

            // Initialize the workspace property
            WorkspaceProperty = new PropertyEntity
            {
                Caption = Format.Caption("Workspace"),
                Value = workspace,
                Mutable = false
            };
            AddFeature(WorkspaceProperty);

            // Initialize the dragging property
            DraggingProperty = new PropertyLogical
            {
                Caption = Format.Caption("Dragging"),
                Value = Logical.False
            };
            AddFeature(DraggingProperty);

            // Initialize the entity gizmos
            Shadows = new EntityGroup { Name = "Shadows" };
            // Shadows live under the workspace gizmos rather than in the scene tree of the
            // originals.
            Shadows.Parent = Workspace.Gizmos;

            // Hook up event handlers
            DraggingProperty.ValueChanged += HandleDraggingChanged;
            Workspace.Root.SelectionChanged += HandleSelectionChanged;
            Workspace.Root.MouseButtonPressed += HandleMouseButtonPressed;
            Workspace.Root.MouseButtonReleased += HandleMouseButtonReleased;
            Workspace.Root.MouseCursorMoved += HandleMouseCursorMoved;
            Workspace.Root.TreeChanged += HandleTreeChanged;
        }

        #endregion

        #endregion
    }
}
