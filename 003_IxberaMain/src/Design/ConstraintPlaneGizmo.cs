/*
 * Draws a constraint plane as a translucent, unlit, double-sided surface with a graticule and no
 * wireframe, and keeps a bounded plane collider next to it. The constructor subscribes to the
 * plane's support and normal change events, seeds the collider from the current values and builds
 * the mesh. Each change handler copies the new value into the collider and then rebuilds the mesh.
 * This keeps collider and mesh on the same support and normal. The surface config override sets
 * tint and visibility per BasicVisualState, then applies shared settings for all states.
 */
namespace Ixbera.Main.Design
{
	using Ixbera.Base;
	using Ixbera.Base.Binding;
	using Ixbera.Base.Math;
	using Ixbera.Base.Physics;
	using Ixbera.Main.Data;
	using Ixbera.Main.Engine;

	#region Class

	public sealed class ConstraintPlaneGizmo : ConstraintGizmo
	{
	#region Property

	/// <summary>
	/// Created in the constructor and kept in step by the change handlers. It holds the plane's
	/// position and normal and is bounded by the central unit cube.
	/// </summary>
	private ColliderPlaneBounded Collider
	{
		get;
	}

	#endregion

	#region Operations (other)

	protected override void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
	{
            // Each case sets the same four fields and differs only in tint. In the Idle, Selected
            // and Active states the fourth Color.FromHSL argument is 0.3 and the first is 0.0,
            // 0.14 or 0.07. The third argument is 0.5 or 0.6 for base, 0.8 for hovered and 0.2 for
            // pushed.
            switch (state)
            {
                // A state without a case throws NotImplementedException.
                default:
                    {
                        throw new System.NotImplementedException();
                    }
                case BasicVisualState.IdleBase:
                    {
                        config.Tint = Color.FromHSL(0.0, 0.5, 0.6, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdleHovered:
                    {
                        config.Tint = Color.FromHSL(0.0, 0.5, 0.8, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.IdlePushed:
                    {
                        config.Tint = Color.FromHSL(0.0, 0.5, 0.2, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.SelectedBase:
                    {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.5, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.SelectedHovered:
                    {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.8, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.SelectedPushed:
                    {
                        config.Tint = Color.FromHSL(0.14, 1.0, 0.2, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.ActiveBase:
                    {
                        config.Tint = Color.FromHSL(0.07, 1.0, 0.5, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.ActiveHovered:
                    {
                        config.Tint = Color.FromHSL(0.07, 1.0, 0.8, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.ActivePushed:
                    {
                        config.Tint = Color.FromHSL(0.07, 1.0, 0.2, 0.3);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                // Faint uses a zero second argument and lowers the fourth argument to 0.1.
                case BasicVisualState.GeneralFaint:
                    {
                        config.Tint = Color.FromHSL(0.5, 0.0, 0.3, 0.1);
                        config.Visible = Logical.True;
                        config.Blending = BlendingMode.Translucent;
                        config.RenderLayer = 0;
                        break;
                    }
                case BasicVisualState.GeneralHidden:
                    {
                        config.Tint = Color.Clear;
                        config.Visible = Logical.False;
                        config.Blending = BlendingMode.Opaque;
                        config.RenderLayer = 0;
                        break;
                    }
            }
            // Applied to every state that reaches this point. The graticule is drawn, culling is
            // off so both faces show, and lighting is unlit so the tint appears as set.
            config.Graticule = Logical.True;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.Global;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.False;
            config.Billboard = Logical.False;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.None;
            config.Lighting = LightingMode.Unlit;
	}

	/// <summary>
	/// The plane is shown only through its surface, so the wireframe stays hidden whatever the
	/// state.
	/// </summary>
	protected override void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
	{
            config.Visible = Logical.False;
	}

	/// <summary>
	/// Rebuilds the plane mesh from the constraint's current support and normal, and does nothing
	/// if the constraint is not a ConstraintPlane.
	/// </summary>
	private void UpdateMesh()
	{
		if (this.Constraint is ConstraintPlane constraint)
			MeshBuilder.CreatePlane(this.Mesh, constraint.Support, constraint.Normal);
	}

	/// <summary>
	/// Reads the new support from the sender as IPropertyReal3 and moves the collider to it before
	/// rebuilding the mesh.
	/// </summary>
	private void HandleSupportParameterChanged(object sender, System.EventArgs e)
	{
		this.Collider.Position = (sender as IPropertyReal3).Value;
		this.UpdateMesh();
	}

	/// <summary>
	/// Reads the new normal from the sender as IPropertyReal3 and turns the collider to it before
	/// rebuilding the mesh.
	/// </summary>
	private void HandleNormalParameterChanged(object sender, System.EventArgs e)
	{
		this.Collider.Normal = (sender as IPropertyReal3).Value;
		this.UpdateMesh();
	}
	#endregion

	#region Constructors

	/// <summary>
	/// Handlers are subscribed first. The collider is then created, seeded with the constraint's
	/// current support and normal, and bounded by AlignedBox.CentralUnitCube. Finally the mesh is
	/// built once, so collider and mesh match the constraint from the start.
	/// </summary>
	public ConstraintPlaneGizmo(ConstraintPlane constraint) : base(constraint)
	{
		constraint.SupportProperty.ValueChanged += HandleSupportParameterChanged;
		constraint.NormalProperty.ValueChanged += HandleNormalParameterChanged;
		this.Collider = new ColliderPlaneBounded();
		this.Collider.Position = constraint.Support;
		this.Collider.Normal = constraint.Normal;
		this.Collider.Bounds = AlignedBox.CentralUnitCube;
		this.UpdateMesh();
	}
	#endregion
	}

	#endregion
}
