/*
 * Draws an Edge in the design view as a line segment between its head and tail vertices and
 * handles picking and interaction for it. The constructor stores the edge, subscribes to
 * visual-state changes and to both vertex position events, then builds the mesh, visual state and
 * render configuration in that order. The visual state chooses the wireframe tint, thickness,
 * blending and visibility, and also shows or hides the edge's label. The capsule Collider is
 * shared state: UpdateMesh sets its ends with a fixed inset, while TryFindHit resets its radii and
 * ends from the current view before every hit test.
 */
namespace Ixbera.Main.Design {
    using System;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Base.Physics;
    using Ixbera.Base.Text;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;

    /// <summary>The <see cref="EdgeGizmo"/> class represents a gizmo for a <see cref="Design.Edge"/>.</summary>
    public sealed class EdgeGizmo:BasicGizmo {
        public Edge Edge => this.EdgeProperty.Value as Edge;
        public ColliderCapsule Collider { get; }
        /// <summary>Gets the <see cref="EdgeProperty"/> property.</summary>
        public IPropertyEntity EdgeProperty { get; }
        /// <summary>Determines whether the ray identified by <paramref name="ray"/> intersects with this gizmo and in the positive direction of the ray, and if so, outputs the distance from the origin of the ray to the intersection and returns true; otherwise returns false.</summary>
        public bool TryFindHit(WorkspaceView view, WorldRay ray, out double distance) {
            // Both radii are the world distance matching a fixed 12×12 screen offset at each
            // vertex's depth, so the pick tolerance grows with distance and stays roughly constant
            // on screen.
            this.Collider.HeadRadius = this.FindColliderRadius(view, this.Edge.Head.Position, Real2.One*12.0);
            this.Collider.TailRadius = this.FindColliderRadius(view, this.Edge.Tail.Position, Real2.One*12.0);
            var direction = this.Edge.Tail.Position-this.Edge.Head.Position;
            var d0 = Function.Normalization(direction);
            // Each end is pulled inward along the edge by its own radius, so the capsule's rounded
            // ends reach the vertices instead of extending past them.
            this.Collider.HeadPosition = this.Edge.Head.Position+d0*this.Collider.HeadRadius;
            this.Collider.TailPosition = this.Edge.Tail.Position-d0*this.Collider.TailRadius;
            return this.Collider.TryDetectCollision(ray, out distance);
        }

        private void UpdateRenderConfig( ) {
            var surfaceConfig = this.GetSurfaceConfig(ViewMode.Design);
            this.UpdateSurfaceConfig(surfaceConfig, this.VisualState);
            var wireframeConfig = this.GetWireframeConfig(ViewMode.Design);
            this.UpdateWireframeConfig(wireframeConfig, this.VisualState);
        }
        /// <summary>
        /// The surface is always hidden and state is ignored, so the edge is drawn only by its
        /// wireframe.
        /// </summary>
        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state) {
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            // General configuration.
            config.Visible = Logical.False;
        }
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state) {
            // Base states use thickness 1 and lightness 0.5 or 0.6; hovered states lighten to 0.8
            // and pushed states darken to 0.2, both at thickness 2; hue separates idle, selected
            // and active. Faint is translucent grey at alpha 0.2, Hidden turns the wireframe off,
            // and an unlisted state throws.
            switch (state) {
            case BasicVisualState.IdleBase:
                config.Tint = Color.FromHSL(0.55, 0.5, 0.6, 1.0);
                config.Thickness = 1.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.IdleHovered:
                config.Tint = Color.FromHSL(0.55, 0.5, 0.8, 1.0);
                config.Thickness = 2.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.IdlePushed:
                config.Tint = Color.FromHSL(0.55, 0.5, 0.2, 1.0);
                config.Thickness = 2.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.SelectedBase:
                config.Tint = Color.FromHSL(0.14, 1.0, 0.5, 1.0);
                config.Thickness = 1.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.SelectedHovered:
                config.Tint = Color.FromHSL(0.14, 1.0, 0.8, 1.0);
                config.Thickness = 2.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.SelectedPushed:
                config.Tint = Color.FromHSL(0.14, 1.0, 0.2, 1.0);
                config.Thickness = 2.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.ActiveBase:
                config.Tint = Color.FromHSL(0.07, 1.0, 0.5, 1.0);
                config.Thickness = 1.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.ActiveHovered:
                config.Tint = Color.FromHSL(0.07, 1.0, 0.8, 1.0);
                config.Thickness = 2.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.ActivePushed:
                config.Tint = Color.FromHSL(0.07, 1.0, 0.2, 1.0);
                config.Thickness = 2.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.GeneralFaint:
                config.Tint = Color.FromHSL(0.0, 0.0, 0.4, 0.2);
                config.Thickness = 1.0;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Translucent;
                config.RenderLayer = 101u;
                break;
            case BasicVisualState.GeneralHidden:
                config.Tint = Color.Clear;
                config.Thickness = 1.0;
                config.Visible = Logical.False;
                config.Blending = BlendingMode.Opaque;
                config.RenderLayer = 101u;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state));
            }
            // General configuration.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.False;
        }
        private void UpdateMesh( ) {
            // The line segment is rebuilt only when a mesh exists, but the collider ends are still
            // refreshed.
            if (this.Mesh!=null) {
                MeshBuilder.CreateLineSegment(this.Mesh, this.Edge.Head.Position, this.Edge.Tail.Position);
            }
            var direction = this.Edge.Tail.Position-this.Edge.Head.Position;
            var d0 = Function.Normalization(direction);
            // A fixed 1.5-unit inset is used here; the next TryFindHit replaces these ends with
            // radius-based, view-dependent ones.
            this.Collider.HeadPosition = this.Edge.Head.Position+d0*1.5;
            this.Collider.TailPosition = this.Edge.Tail.Position-d0*1.5;
        }

        /// <summary>
        /// Projects the world point to the screen, shifts it by screenSize divided by
        /// ScreenResolution, and projects it back at the original clip depth; the distance between
        /// the two world points is the radius.
        /// </summary>
        private double FindColliderRadius(WorkspaceView view, Real3 worldPosition, Real2 screenSize) {
            // Compute world-space radius.
            var position = worldPosition;
            var viewPosition = view.WorldToView(position);
            var clipPosition = view.ViewToClip(viewPosition);
            var screenPosition = view.ClipToScreen(clipPosition)+screenSize/view.ScreenResolution;
            // Reusing the original clip Z keeps the shifted point at the vertex's depth, so the
            // distance measures only the sideways screen offset.
            var clipPosition2 = view.ScreenToClip(screenPosition, clipPosition.Z);
            var viewPosition2 = view.ClipToView(clipPosition2);
            var position2 = view.ViewToWorld(viewPosition2);
            return Function.Distance(position, position2);
        }
        protected override void OnInteract( ) {
            base.OnInteract();
            Application.Instance.UserInterface.ShowEntityDialog(this.Edge);
        }

        /// <summary>
        /// The render configuration is rebuilt first, then the label is hidden for the faint and
        /// hidden states and shown for all others.
        /// </summary>
        private void HandleVisualStateChanged(object sender, EventArgs e) {
            this.UpdateRenderConfig();
            if (this.VisualState==BasicVisualState.GeneralHidden||this.VisualState==BasicVisualState.GeneralFaint) {
                this.Edge.Label.Visible = false;
            } else {
                this.Edge.Label.Visible = true;
            }
        }
        private void HandleVertexPositionChanged(object sender, EventArgs e) {
            this.UpdateMesh();
        }

        /// <summary>
        /// The edge must already have Head and Tail set, because the constructor subscribes to
        /// their position events and builds the mesh from their positions.
        /// </summary>
        public EdgeGizmo(Edge edge) {
            // The coercion throws on a null edge and Mutable is false, so Edge is set before any
            // handler below can run.
            this.EdgeProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.Edge)),
                Coercion = e => e??throw new ArgumentNullException(),
                Value = edge,
                Editable = false,
                Mutable = false
            });
            this.Collider = new ColliderCapsule();
            this.VisualStateProperty.ValueChanged += this.HandleVisualStateChanged;
            this.Edge.Head.PositionProperty.ValueChanged += this.HandleVertexPositionChanged;
            this.Edge.Tail.PositionProperty.ValueChanged += this.HandleVertexPositionChanged;
            this.UpdateMesh();
            this.UpdateVisualState();
            this.UpdateRenderConfig();
        }
    }
}
