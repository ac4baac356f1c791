/*
 * Drives a vertex handle in the design view: a billboarded circle whose hit test, styling and
 * position all follow the vertex it wraps. Hit testing resizes a reused sphere collider on every
 * query, so the clickable area stays a fixed number of pixels whatever the camera distance. The
 * gizmo's position is kept projected onto the intersection of the vertex's constraints, and that
 * intersection is shared with a shadow copy. The constructor wires events so that visual-state
 * changes restyle the surface and wireframe and show or hide the vertex label. Constraint inserts,
 * removals and parameter edits recompute the intersection.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    public sealed class VertexGizmo : BasicGizmo, ITransformable
    {
        /// <summary>
        /// Reads the entity held by VertexProperty, whose coercion throws on null, so the gizmo is
        /// always created with a vertex.
        /// </summary>
        public Vertex Vertex => VertexProperty.Value as Vertex;
        /// <summary>
        /// Backed by ConstraintProperty; only UpdateConstraint writes it, storing the intersection
        /// of the vertex's constraints.
        /// </summary>
        public Constraint Constraint
        {
            get => ConstraintProperty.Value as Constraint;
            private set => (ConstraintProperty as IProperty<IEntity>).Value = (IEntity)value;
        }
        public LayoutElement Element => Vertex;
        /// <summary>
        /// Created in the constructor before the first UpdateConstraint, which writes
        /// Shadow.Constraint.
        /// </summary>
        public GizmoShadowCopy Shadow { get; set; }

        /// <summary>
        /// One sphere is reused for all hit tests; TryFindHit overwrites its radius and center
        /// before each query.
        /// </summary>
        private ColliderSphere Collider { get; }

        public IPropertyEntity VertexProperty { get; }
        public IPropertyEntity ConstraintProperty { get; }

        //
        // Implementation
        //

        public bool TryFindHit(WorkspaceView view, WorldRay ray, out double distance)
        {
            // The radius is recomputed per call because the world-space size of 12 screen pixels
            // changes with zoom and camera distance; the center is moved so the sphere tracks the
            // vertex.
            Collider.Radius = FindColliderRadius(view, Vertex.Position, Real2.One * 12.0);
            Collider.Center = Vertex.Position;

            return Collider.TryDetectCollision(ray, out distance);
        }

        //
        // Internal
        //

        private void ApplyConstraint(Real3 position)
        {
            // With no constraint the requested position is used as given; otherwise it is
            // projected onto the constraint before becoming the global position.
            if (Constraint != null)
            {
                Constraint.TryFindProjection(position, out position);
            }

            Transform.GlobalPosition = position;
        }

        private void UpdateMesh()
        {
            // Without a mesh there is nothing to rebuild; otherwise a 16-segment circle of radius
            // 0.1 is built around the local origin.
            if (Mesh == null)
            {
                return;
            }

            MeshBuilder.CreateCircle(Mesh, Real3.Zero, 0.1, 16);
        }

        private void UpdateConstraint()
        {
            // Intersects the vertex's constraints into one, hands the same result to the shadow,
            // then reapplies the current position so the gizmo moves onto the new constraint at
            // once.
            Constraint = Constraint.Intersection(Vertex.Constraints);
            Shadow.Constraint = Constraint;

            ApplyConstraint(Transform.GlobalPosition);
        }

        private void UpdateRenderConfig()
        {
            // Both configs are taken for design mode and restyled from the gizmo's own current
            // visual state.
            SurfaceConfig surfaceConfig = GetSurfaceConfig(ViewMode.Design);
            UpdateSurfaceConfig(surfaceConfig, VisualState);

            WireframeConfig wireframeConfig = GetWireframeConfig(ViewMode.Design);
            UpdateWireframeConfig(wireframeConfig, VisualState);
        }

        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            // Hue encodes the state family (0.75 idle, 0.14 selected, 0.07 active) and lightness
            // the interaction (0.8 hovered, 0.2 pushed, base 0.6 for idle and 0.5 otherwise);
            // every case uses render layer 102.
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    config.Tint = Color.FromHSL(0.75, 0.5, 0.6);
                    config.Visible = Logical.True;
                    // Idle base, idle hovered, faint, hidden and shadow surfaces are translucent;
                    // every other state is opaque.
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.IdleHovered:
                    config.Tint = Color.FromHSL(0.75, 0.5, 0.8);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.IdlePushed:
                    config.Tint = Color.FromHSL(0.75, 0.5, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 1.0, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 1.0, 0.8);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 1.0, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.07, 1.0, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.07, 1.0, 0.8);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.07, 1.0, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.GeneralFaint:
                    // Faint and shadow use zero saturation, which makes them grey whatever the
                    // hue, and pass a fourth component.
                    config.Tint = Color.FromHSL(0.75, 0.0, 0.7, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.GeneralHidden:
                    // Hidden clears the tint and also sets Visible false.
                    config.Tint = Color.Clear;
                    config.Visible = Logical.False;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.ShadowCopy:
                    config.Tint = Color.FromHSL(0.75, 0.0, 0.6, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;

                default:
                    // Any state without a case here throws instead of leaving the config partly
                    // written.
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // These settings are written after the switch, so every state gets the same
            // billboarded, rescaled, unlit, unculled face fill.
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Billboard = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.None;
            config.Lighting = LightingMode.Unlit;
        }

        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            // Scales the surface values down for the outline, e.g. idle base lightness 0.6 becomes
            // 0.54 and hovered 0.8 becomes 0.72; in faint and shadow the factor falls on the
            // fourth component instead (0.2 to 0.18, 0.5 to 0.45).
            Double reduction = 0.9;
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    config.Tint = Color.FromHSL(0.75, 0.5, 0.6 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.IdleHovered:
                    config.Tint = Color.FromHSL(0.75, 0.5, 0.8 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.IdlePushed:
                    config.Tint = Color.FromHSL(0.75, 0.5, 0.2 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 1.0, 0.5 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 1.0, 0.8 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 1.0, 0.2 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.07, 1.0, 0.5 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;


                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.07, 1.0, 0.8 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.07, 1.0, 0.2 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                case BasicVisualState.GeneralFaint:
                    config.Tint = Color.FromHSL(0.75, 0.0, 0.7, 0.2 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;


                case BasicVisualState.GeneralHidden:
                    config.Tint = Color.Clear;
                    config.Visible = Logical.False;
                    config.RenderLayer = 102;
                    break;


                case BasicVisualState.ShadowCopy:
                    config.Tint = Color.FromHSL(0.75, 0.0, 0.6, 0.5 * reduction);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // Unlike the surface, the wireframe is translucent in every state.
            config.Blending = BlendingMode.Translucent;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.True;
        }

        private Double FindColliderRadius(WorkspaceView view, Real3 worldPosition, Real2 screenSize)
        {
            // Projects the vertex from world to screen, offsets it diagonally by screenSize
            // divided by the resolution (12 pixels on a 1200×800 screen is 0.01 by 0.015), then
            // unprojects at the same clip depth c.Z so the offset point lies at the vertex's
            // depth.
            Real3 a = worldPosition;
            Real3 b = view.WorldToView(a);
            Real3 c = view.ViewToClip(b);
            Real2 d = view.ClipToScreen(c) + screenSize / view.ScreenResolution;
            Real3 e = view.ScreenToClip(d, c.Z);
            Real3 f = view.ClipToView(e);
            Real3 i = view.ViewToWorld(f);

            // The world distance between the two points is the radius; with a diagonal offset it
            // spans about 17 pixels on screen.
            return Function.Distance(a, i);
        }

        protected override void OnInteract()
        {
            base.OnInteract();

            // After the base interaction, the vertex's entity dialog opens, not a dialog for the
            // gizmo.
            Application.Instance.UserInterface.ShowEntityDialog(Vertex);
        }

        private void HandleVisualStateChanged(Object sender, EventArgs e)
        {
            UpdateRenderConfig();

            // The vertex label follows the gizmo: it is hidden when the gizmo is hidden or faint
            // and shown in every other state.
            if (VisualState == BasicVisualState.GeneralHidden ||
                VisualState == BasicVisualState.GeneralFaint)
            {
                Vertex.Label.Visible = false;
            }
            else
            {
                Vertex.Label.Visible = true;
            }
        }

        private void HandleConstraintParameterChanged(Object sender, EventArgs e)
        {
            // Any parameter edit on a subscribed constraint recomputes the intersection and
            // re-projects the position.
            UpdateConstraint();
        }

        private void HandleVertexConstraintsChanged(Object sender, ListItemsChangedArgs e)
        {
            // Inserted constraints are subscribed and removed ones unsubscribed, which keeps
            // handlers matched to the list; every action, including others, ends in a recompute.
            if (e.Action == ListItemsChangedAction.Insert)
            {
                if (e.Item is Constraint constraint)
                {
                    constraint.ParameterChanged += HandleConstraintParameterChanged;
                }
            }
            else if (e.Action == ListItemsChangedAction.Remove)
            {
                if (e.Item is Constraint constraint)
                {
                    constraint.ParameterChanged -= HandleConstraintParameterChanged;
                }
            }

            UpdateConstraint();
        }

        /// <summary>
        /// Order matters here: VertexProperty must exist before Vertex is read, and Shadow must
        /// exist before UpdateConstraint writes to it.
        /// </summary>
        public VertexGizmo(Vertex vertex)
        {
            // Components

            VertexProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Vertex"),
                Coercion = new Func<IEntity, IEntity>(e => e ?? throw new ArgumentNullException()),
                Value = vertex,
                Editable = false,
                Mutable = false
            };

            // Registers the property as a feature of the gizmo.
            AddFeature(VertexProperty);

            ConstraintProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Constraint"),
                Value = null,
                Editable = false
            };

            AddFeature(ConstraintProperty);

            // Created without size or center; TryFindHit sets both on each call.
            Collider = new ColliderSphere();

            // Events

            VisualStateProperty.ValueChanged += HandleVisualStateChanged;
            // ItemsChanged reports only later changes, so constraints already on the vertex are
            // subscribed in the loop below.
            Vertex.ConstraintList.ItemsChanged += HandleVertexConstraintsChanged;

            foreach (Constraint constraint in Vertex.Constraints)
            {
                constraint.ParameterChanged += HandleConstraintParameterChanged;
            }

            // Initialization

            UpdateMesh();

            // The shadow is built after the mesh and before UpdateConstraint, which assigns its
            // constraint.
            Shadow = new GizmoShadowCopy(this);

            UpdateConstraint();
            UpdateVisualState();
            UpdateRenderConfig();

            // The shadow is styled once with the fixed ShadowCopy state; HandleVisualStateChanged
            // restyles only the gizmo's own configs.
            UpdateSurfaceConfig(Shadow.GetSurfaceConfig(ViewMode.Design), BasicVisualState.ShadowCopy);
            UpdateWireframeConfig(Shadow.GetWireframeConfig(ViewMode.Design), BasicVisualState.ShadowCopy);
        }
    }
}
