/*
 * Draws a constraint line in the editor as a gizmo that shows only a wireframe. The constructor
 * subscribes to the line's support and direction change events and builds the mesh once. Each
 * later change rebuilds the whole mesh through UpdateMesh from the current Support and Direction.
 * The two config overrides are given a BasicVisualState and fill the passed config in place. The
 * surface stays hidden whatever the state, while the wireframe's tint, thickness, visibility and
 * blending change with the state.
 */
namespace Ixbera.Main.Design
{
	using Ixbera.Base;
	using Ixbera.Base.Math;
	using Ixbera.Base.Physics;
	using Ixbera.Main.Data;
	using Ixbera.Main.Engine;

	#region Class

	public sealed class ConstraintLineGizmo : ConstraintGizmo
	{
            /// <summary>
            /// A line has no surface to show, so surface visibility, rescaling and billboarding are
            /// switched off and the state argument is not consulted.
            /// </summary>
            protected override void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
            {
                config.Rescaling = Logical.False;
                config.Billboard = Logical.False;
                config.Visible = Logical.False;
            }

            protected override void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
            {
                // Each case writes the same five fields, and only the tint and thickness differ.
                // Thickness is 1.0 for base states and 2.0 for hovered and pushed states. The
                // first Color.FromHSL argument is 0.0 for Idle, 0.14 for Selected and 0.07 for
                // Active, and hovered raises the third argument to 0.8.
                switch (state)
                {
                    // Any state without a case below throws NotImplementedException, so a state
                    // added to BasicVisualState needs a case here or configuring it fails.
                    default:
                        {
                            throw new System.NotImplementedException();
                        }
                    case BasicVisualState.IdleBase:
                        {
                            config.Tint = Color.FromHSL(0.0, 0.5, 0.6, 0.5);
                            config.Thickness = 1.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.IdleHovered:
                        {
                            config.Tint = Color.FromHSL(0.0, 0.5, 0.8, 0.5);
                            config.Thickness = 2.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.IdlePushed:
                        {
                            config.Tint = Color.FromHSL(0.0, 0.5, 0.2, 0.5);
                            config.Thickness = 2.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.SelectedBase:
                        {
                            config.Tint = Color.FromHSL(0.14, 0.8, 0.5, 0.5);
                            config.Thickness = 1.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.SelectedHovered:
                        {
                            config.Tint = Color.FromHSL(0.14, 0.8, 0.8, 0.5);
                            config.Thickness = 2.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.SelectedPushed:
                        {
                            config.Tint = Color.FromHSL(0.14, 0.8, 0.5, 0.5);
                            config.Thickness = 2.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.ActiveBase:
                        {
                            config.Tint = Color.FromHSL(0.07, 0.8, 0.5, 0.5);
                            config.Thickness = 1.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.ActiveHovered:
                        {
                            config.Tint = Color.FromHSL(0.07, 0.8, 0.8, 0.5);
                            config.Thickness = 2.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    case BasicVisualState.ActivePushed:
                        {
                            config.Tint = Color.FromHSL(0.07, 0.8, 0.2, 0.5);
                            config.Thickness = 2.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    // Faint keeps the idle colour arguments but lowers the fourth argument from
                    // 0.5 to 0.1.
                    case BasicVisualState.GeneralFaint:
                        {
                            config.Tint = Color.FromHSL(0.0, 0.5, 0.6, 0.1);
                            config.Thickness = 1.0;
                            config.Visible = Logical.True;
                            config.Blending = BlendingMode.Translucent;
                            config.RenderLayer = 0;
                            break;
                        }
                    // Hidden turns the wireframe off and pairs a clear tint with opaque blending.
                    case BasicVisualState.GeneralHidden:
                        {
                            config.Tint = Color.Clear;
                            config.Thickness = 1.0;
                            config.Visible = Logical.False;
                            config.Blending = BlendingMode.Opaque;
                            config.RenderLayer = 0;
                            break;
                        }
                }
                // These three settings are applied after the switch, for every state that did not
                // throw.
                config.Clipped = Logical.False;
                config.Bounding = BoundingMode.Global;
                config.Billboard = Logical.False;
            }

	/// <summary>
	/// Rebuilds the line mesh from the constraint's current support point and direction. It does
	/// nothing when no mesh exists yet or when the constraint is not a ConstraintLine, so it is
	/// harmless to call from both the constructor and the change events.
	/// </summary>
	private void UpdateMesh()
	{
            if (Mesh == null)
            {
                return;
            }
            if (Constraint is ConstraintLine constraint)
            {
                MeshBuilder.CreateLine(Mesh, constraint.Support, constraint.Direction);
            }
	}

	/// <summary>
	/// Both SupportProperty and DirectionProperty route here. The mesh is rebuilt from the
	/// constraint's current values rather than from the event arguments, so which property changed
	/// does not matter.
	/// </summary>
	private void HandleConstraintParameterChanged(object sender, System.EventArgs e)
	{
            UpdateMesh();
	}

	/// <summary>
	/// Subscribing before the first build lets any later change to support or direction reach the
	/// mesh. The initial UpdateMesh makes the mesh match the constraint straight away.
	/// </summary>
	public ConstraintLineGizmo(ConstraintLine constraint) : base(constraint)
	{
            constraint.SupportProperty.ValueChanged += HandleConstraintParameterChanged;
            constraint.DirectionProperty.ValueChanged += HandleConstraintParameterChanged;
            UpdateMesh();
	}
	}

	#endregion
}
