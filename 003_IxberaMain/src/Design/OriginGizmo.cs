/*
 * Draws an origin as a small billboard diamond, lets a ray pick it through a sphere sized to a
 * fixed on-screen footprint, and keeps its transform projected onto the combined constraints of
 * the origin. The constructor wires the events. A change to the origin's constraint list, or to
 * any constraint's parameters, runs UpdateConstraint. That method rebuilds the combined
 * constraint, passes it to the shadow copy and reprojects the current position. Visual state
 * changes restyle the surface and wireframe and show or hide the origin's label. In the
 * constructor, Shadow must be created before UpdateConstraint runs, because that method writes
 * Shadow.Constraint.
 */
namespace Ixbera.Main.Design
{
    using System;
    using System.Collections.Generic;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Base.Physics;
    using Ixbera.Base.Text;
    using Ixbera.Main.Cascade;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;

    public sealed class OriginGizmo : BasicGizmo, ITransformable
    {

        public Origin Origin
        {
            // Set once in the constructor, whose coercion throws on a null origin, so the cast
            // yields the origin passed in there.
            get => OriginProperty.Value as Origin;
        }

        public Constraint Constraint
        {
            // Starts null and is filled by UpdateConstraint; while it is null, ApplyConstraint
            // places the transform at the given position without projecting it.
            get => ConstraintProperty.Value as Constraint;
            private set => ConstraintProperty.Value = value;
        }

        public LayoutElement Element
        {
            get => Origin;
        }

        public GizmoShadowCopy Shadow { get; set; }

        /// <summary>
        /// One sphere reused for every hit test; its radius and center are rewritten on each call.
        /// </summary>
        private ColliderSphere Collider { get; }

        public IPropertyEntity OriginProperty { get; }

        public IPropertyEntity ConstraintProperty { get; }

        public bool TryFindHit(WorkspaceView view, WorldRay ray, out double distance)
        {
            // The radius is recomputed on every test from the current view. The sphere therefore
            // always spans a 12-by-12 pixel screen offset at the origin's depth, so the pick zone
            // keeps its screen size at any zoom.
            this.Collider.Radius = this.FindColliderRadius(view, this.Origin.Position, Real2.One * 12);
            this.Collider.Center = this.Origin.Position;

            return this.Collider.TryDetectCollision(ray, out distance);
        }

        protected override void OnInteract()
        {
            base.OnInteract();

            // Base interaction handling runs first, then the origin's entity dialog opens.
            Application.Instance.UserInterface.ShowEntityDialog(this.Origin);
        }

        private void ApplyConstraint(Real3 position)
        {
            // TryFindProjection overwrites the local position through its out parameter, so the
            // projected point is what gets assigned below.
            this.Constraint?.TryFindProjection(position, out position);
            this.Transform.GlobalPosition = position;
        }

        private void UpdateMesh()
        {
            // With no mesh there is nothing to build into.
            if (this.Mesh == null)
            {
                return;
            }

            // The diamond is built at the local origin, so only the transform positions it.
            MeshBuilder.CreateDiamond(this.Mesh, Real3.Zero, 0.14);
        }

        private void UpdateConstraint()
        {
            // All of the origin's constraints are merged into one, and the shadow copy receives
            // the same object so both follow the same limits.
            this.Constraint = Design.Constraint.Intersection(this.Origin.Constraints);
            this.Shadow.Constraint = this.Constraint;

            // The current position is reprojected so that a new or changed constraint moves the
            // gizmo at once, not only on its next move.
            this.ApplyConstraint(this.Transform.GlobalPosition);
        }

        private void UpdateRenderConfig()
        {
            SurfaceConfig surfaceConfig = this.GetSurfaceConfig(ViewMode.Design);
            this.UpdateSurfaceConfig(surfaceConfig, this.VisualState);

            WireframeConfig wireframeConfig = this.GetWireframeConfig(ViewMode.Design);
            this.UpdateWireframeConfig(wireframeConfig, this.VisualState);
        }

        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            // The hue encodes the state group: 0 for idle, 0.14 for selected, 0.07 for active.
            // Lightness encodes the sub-state: 0.8 when hovered, 0.2 when pushed, and 0.6 (idle)
            // or 0.5 (selected, active) at base. Faint and shadow states use zero saturation with
            // a fourth argument of 0.2 and 0.5. An unlisted state throws.
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    config.Tint = Color.FromHSL(0, 0.5, 0.6);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.IdleHovered:
                    config.Tint = Color.FromHSL(0, 0.5, 0.8);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.IdlePushed:
                    config.Tint = Color.FromHSL(0, 0.5, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 1, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 1, 0.8);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 1, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.07, 1, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.07, 1, 0.8);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.07, 1, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.GeneralFaint:
                    config.Tint = Color.FromHSL(0.75, 0, 0.7, 0.2);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.GeneralHidden:
                    config.Tint = Color.Clear;
                    config.Visible = Logical.False;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ShadowCopy:
                    config.Tint = Color.FromHSL(0, 0, 0.6, 0.5);
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Translucent;
                    config.RenderLayer = 102;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // These settings are the same for every state and are applied after the switch: an
            // unlit, uncull'd, rescaled billboard with no bounding or mapping.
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
            // Scales the lightness argument in most states and the fourth argument in the faint
            // and shadow states. For example, IdleBase gives 0.6 * 0.95 = 0.57, slightly darker
            // than the surface's 0.6, and GeneralFaint gives 0.2 * 0.95 = 0.19.
            double alpha = 0.95;

            switch (state)
            {
                case BasicVisualState.IdleBase:
                    config.Tint = Color.FromHSL(0, 0.5, 0.6 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.IdleHovered:
                    config.Tint = Color.FromHSL(0, 0.5, 0.8 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.IdlePushed:
                    config.Tint = Color.FromHSL(0, 0.5, 0.2 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 1, 0.5 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 1, 0.8 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 1, 0.2 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.07, 1, 0.5 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.07, 1, 0.8 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.07, 1, 0.2 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.GeneralFaint:
                    config.Tint = Color.FromHSL(0.75, 0, 0.7, 0.2 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.GeneralHidden:
                    config.Tint = Color.Clear;
                    config.Visible = Logical.False;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ShadowCopy:
                    config.Tint = Color.FromHSL(0, 0, 0.6, 0.5 * alpha);
                    config.Visible = Logical.True;
                    config.RenderLayer = 102;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // Shared by all states: thickness 1 and translucent blending, even for states whose
            // surface is opaque.
            config.Clipped = Logical.False;
            config.Thickness = 1;
            config.Blending = BlendingMode.Translucent;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.True;
        }

        /// <summary>
        /// Measures how long a fixed pixel offset is in world units at a given point. The point is
        /// mapped from world to view to clip to screen space, shifted by screenSize divided by the
        /// resolution, and mapped back along the same chain. For example, at 1200x600 a 12-by-12
        /// pixel offset is (0.01, 0.02) in screen units.
        /// </summary>
        private double FindColliderRadius(WorkspaceView view, Real3 worldPosition, Real2 screenSize)
        {
            Real3 worldPoint = worldPosition;
            Real3 viewPoint = view.WorldToView(worldPoint);
            Real3 clipPoint = view.ViewToClip(viewPoint);
            Real2 screenPoint = view.ClipToScreen(clipPoint) + screenSize / view.ScreenResolution;
            // Reusing the original clip depth keeps the offset point at the same depth, so the
            // returned distance is a sideways span only.
            Real3 offsetClipPoint = view.ScreenToClip(screenPoint, clipPoint.Z);
            Real3 offsetViewPoint = view.ClipToView(offsetClipPoint);
            Real3 offsetWorldPoint = view.ViewToWorld(offsetViewPoint);
            return Function.Distance(worldPoint, offsetWorldPoint);
        }

        private void HandlePositionChanged(object sender, EventArgs e)
        {
            // Keeps the collider center in step with the origin; TryFindHit also sets it before
            // each test.
            this.Collider.Center = this.Origin.Position;
        }

        private void HandleVisualStateChanged(object sender, EventArgs e)
        {
            this.UpdateRenderConfig();

            // The label is hidden only in the faint and hidden states and shown in every other
            // state.
            if (this.VisualState == BasicVisualState.GeneralHidden ||
                this.VisualState == BasicVisualState.GeneralFaint)
            {
                this.Origin.Label.Visible = false;
            }
            else
            {
                this.Origin.Label.Visible = true;
            }
        }

        private void HandleConstraintParameterChanged(object sender, EventArgs e)
        {
            this.UpdateConstraint();
        }

        private void HandleVertexConstraintsChanged(object sender, ListItemsChangedArgs e)
        {
            // Inserted constraints gain a parameter handler and removed ones lose it, matching the
            // subscriptions the constructor makes for the constraints present at start.
            if (e.Action == ListItemsChangedAction.Insert)
            {
                if (e.Item as Constraint is Constraint insertedConstraint)
                {
                    insertedConstraint.ParameterChanged += this.HandleConstraintParameterChanged;
                }
            }
            else if (e.Action == ListItemsChangedAction.Remove)
            {
                if (e.Item as Constraint is Constraint removedConstraint)
                {
                    removedConstraint.ParameterChanged -= this.HandleConstraintParameterChanged;
                }
            }

            // Runs for every list action, including actions other than insert and remove.
            this.UpdateConstraint();
        }

        public OriginGizmo(Origin origin) : base()
        {
            // The coercion throws on null, which is what guarantees that Origin is non-null
            // elsewhere.
            IPropertyEntity originProperty = OriginProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Origin"),
                Coercion = e => e ?? throw new ArgumentNullException(),
                Value = origin,
                Editable = false,
                Mutable = false
            };
            this.AddFeature(originProperty);

            // No coercion here, so null is allowed and means unconstrained.
            IPropertyEntity constraintProperty = ConstraintProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Constraint"),
                Value = null,
                Editable = false
            };
            this.AddFeature(constraintProperty);

            this.Collider = new ColliderSphere();

            ((IProperty<ulong>)this.VisualStateProperty).ValueChanged += this.HandleVisualStateChanged;

            // Subscribed before the first UpdateConstraint so later list changes are not missed.
            this.Origin.ConstraintList.ItemsChanged += this.HandleVertexConstraintsChanged;

            // ItemsChanged reports only later changes, so constraints already present are hooked
            // up here.
            foreach (Constraint constraint in Origin.Constraints)
            {
                constraint.ParameterChanged += this.HandleConstraintParameterChanged;
            }

            this.UpdateMesh();
            // Must precede UpdateConstraint, which writes to Shadow.Constraint.
            this.Shadow = new GizmoShadowCopy(this);
            this.UpdateConstraint();
            this.UpdateVisualState();
            // Called directly so the Design configs match the current state from the moment of
            // construction.
            this.UpdateRenderConfig();
            // The shadow copy is styled once with the ShadowCopy state; this gizmo's later state
            // changes restyle only its own configs.
            this.UpdateSurfaceConfig(this.Shadow.GetSurfaceConfig(ViewMode.Design), BasicVisualState.ShadowCopy);
            this.UpdateWireframeConfig(this.Shadow.GetWireframeConfig(ViewMode.Design), BasicVisualState.ShadowCopy);
        }
    }
}
