/*
 * Shows a white crosshair locator that follows the cursor while the middle mouse button is held
 * with no Shift, Control or Alt, and a text label that is shown on that press and hidden on any
 * release. On each held event the locator moves onto the surface fragment under the cursor. When
 * nothing is hit, it moves onto a camera-facing plane through the origin instead. Either way it
 * snaps to the workspace graticule when one exists. The label then shows a draft angle against the
 * parting plane, a sampled scalar-field value or the position, depending on the hovered view's
 * mode. Position and Normal read and write two properties that the constructor registers as
 * features.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Graphics;
using Ixbera.Main.Input;
using Wf = Ixbera.Main.Engine.WireframeConfig;
using Sf = Ixbera.Main.Engine.SurfaceConfig;
namespace Ixbera.Main
{
	public sealed class GizmoLocator : GizmoEntity
	{
		/// <summary>
		/// Fixed white tint copied into every surface and wireframe config this class sets up.
		/// </summary>
		public Color Tint
		{
			get
			{
				return Color.White;
			}
		}
		public Real3 Position
		{
			get
			{
				return PositionProperty.@Value;
			}
			set
			{
				PositionProperty.@Value = value;
			}
		}
		public Real3 Normal
		{
			get
			{
				return NormalProperty.@Value;
			}
			set
			{
				NormalProperty.@Value = value;
			}
		}
		private OverlayText Label
		{
			get;
		}
		public IPropertyReal3 PositionProperty
		{
			get;
		}
		/// <summary>
		/// Holds the hit surface normal, or Real3.Zero when the cursor is over no fragment; the
		/// constructor makes it non-editable.
		/// </summary>
		public IPropertyReal3 NormalProperty
		{
			get;
		}
		/// <summary>
		/// Applies the locator defaults to ten view modes; modes not listed, such as Discretization
		/// or the composite modes that the orientation axis configures, are left untouched here.
		/// </summary>
		private void CreateSurfaceConfig1()
		{
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Sample));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Model));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Design));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Sculpting));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Projection));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Isosurface));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.Custom));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingDirectionAngle));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingPlaneAngle));
			CreateDefaultSurfaceConfig(GetSurfaceConfig(ViewMode.DemoldingPlaneOverview));
		}
		private void CreateWireframeConfig1()
		{
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Sample));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Model));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Design));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Sculpting));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Projection));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Isosurface));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.Custom));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.DemoldingDirectionAngle));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.DemoldingPlaneAngle));
			CreateDefaultWireframeConfig(GetWireframeConfig(ViewMode.DemoldingPlaneOverview));
		}
		/// <summary>
		/// Surfaces stay hidden in every listed mode, so only the wireframe crosshair is drawn; it
		/// shares the tint, billboard flag and render layer 103 with these settings.
		/// </summary>
		private void CreateDefaultSurfaceConfig(Sf config)
		{
			config.Tint = Tint;
			config.Graticule = Logical.False;
			config.Pointer = Logical.False;
			config.Clipped = Logical.False;
			config.Bounding = BoundingMode.None;
			config.Visible = Logical.False;
			config.Mapping = MappingMode.None;
			config.Rescaling = Logical.True;
			config.Billboard = Logical.True;
			config.Filling = FillingMode.Faces;
			config.Culling = CullingMode.None;
			config.Blending = BlendingMode.Opaque;
			config.Lighting = LightingMode.Unlit;
			config.RenderLayer = 103ul;
			config.PlaneProjection = Logical.False;
		}
		/// <summary>
		/// The visible part of the locator: a unit-thickness wireframe with the same tint,
		/// billboard setting and layer as the surface config.
		/// </summary>
		private void CreateDefaultWireframeConfig(Wf config)
		{
			config.Tint = Tint;
			config.Thickness = 1.0;
			config.Clipped = Logical.False;
			config.Bounding = BoundingMode.None;
			config.Visible = Logical.True;
			config.Billboard = Logical.True;
			config.Blending = BlendingMode.Opaque;
			config.RenderLayer = 103ul;
		}
		/// <summary>
		/// Returns a signed angle in degrees between the parting-plane normal, oriented toward the
		/// point's side, and the surface's tangent direction. Returns 0 when there is no parting
		/// plane or the locator's Normal is zero.
		/// </summary>
		private double FindPlaneAngle(Real3 position, Real3 normal, Real3 cameraPosition)
		{
			var partingPlane = Application.Instance.ProjectManager.CurrentData.Data.Demolding.ProjectedPartingPlane;
			double epsilon = 1e-06;
			if (partingPlane != null && this.Normal != Real3.Zero)
			{
				// Shifts the plane support a tiny step away from the camera, so a point lying
				// exactly on the plane gets a nonzero side sign equal to the camera's side.
				Real3 cameraReferenceSupport = partingPlane.Support - Function.Sign(Function.ProductDot(cameraPosition - partingPlane.Support, partingPlane.Normal)) * epsilon * partingPlane.Normal;
				// Plane normal flipped so it points toward the side of the plane the point lies
				// on.
				Real3 pointReferenceNormal = Function.Sign(Function.ProductDot(position - cameraReferenceSupport, partingPlane.Normal)) * partingPlane.Normal;
				// A normal equal or opposite to the reference returns ±90 at once; in both cases
				// the cross product below would be zero-length.
				if (Function.IsApproxEqual(pointReferenceNormal, normal, epsilon))
				{
					return 90;
				}
				if (Function.IsApproxEqual((-pointReferenceNormal), normal, epsilon))
				{
					return -90;
				}
				// The double cross product removes the normal component of the reference, leaving
				// the tangent direction that lies in the plane spanned by normal and reference.
				Real3 planeProjection = Function.Normalization(Function.ProductCross(Function.Normalization(Function.ProductCross(normal, pointReferenceNormal)), normal));
				// Example for unit vectors: a normal tilted 30° from the reference has dot 0.866
				// and a tangent 60° from it, giving +60. A normal at 90° gives a tangent equal to
				// the reference, giving 0.
				return Function.Sign(Function.ProductDot(pointReferenceNormal, normal)) * Function.Arccos(Function.ProductDot(pointReferenceNormal, planeProjection)) * (180 / Math.PI);
			}
			return 0;
		}
		private double FindDirectionAngle(Real3 position, Real3 normal, UniqueId entityId)
		{
			return 0;
		}
		/// <summary>
		/// Samples the primary view's mapped field at the point with two decimals and the current
		/// solution's unit, e.g. 3.14159 with unit mm gives "3.14 mm". Without a current solution
		/// the unit part is empty. Returns an empty string when the source is not a dense double
		/// field or the point lies outside its grid.
		/// </summary>
		private string FindVolumeMappingValue(Real3 position)
		{
			var application = Application.Instance;
			if (application.UserInterface.PrimaryView.Mapping.DataSource is IDenseScalarField<double> source)
			{
				if (source.GridRange.Contains(source.WorldToGrid(position)))
				{
					var unit = application.ProjectManager.CurrentData.Solution.CurrentSolution?.Unit ?? string.Empty;
					return $"{source[position]:0.00} {unit}";
				}
			}
			return string.Empty;
		}
		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
			// Only a plain middle press shows the label; the held handler applies the same
			// modifier test.
			if (e.Button == MouseButton.Middle && e.HoveredView.Keyboard.GetState(KeyModifier.Shift) == KeyState.Released && e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Released && e.HoveredView.Keyboard.GetState(KeyModifier.Alt) == KeyState.Released)
			{
				Label.Visible = true;
			}
		}
		protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
		{
			if (e.Button == MouseButton.Middle && e.HoveredView.Keyboard.GetState(KeyModifier.Shift) == KeyState.Released && e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Released && e.HoveredView.Keyboard.GetState(KeyModifier.Alt) == KeyState.Released)
			{
				// A non-nil fragment id means the cursor is over rendered geometry, whose hit
				// position and normal are used.
				if (e.ScreenFragment.Id != UniqueId.Nil)
				{
					Real3 position = e.ScreenFragment.Position;
					if (Workspace.Graticule != null)
					{
						position = Workspace.Graticule.Snap(position);
					}
					this.Position = position;
					this.Normal = e.ScreenFragment.Normal;
				}
								else
				{
					// Over empty space, the screen position is projected onto the plane through
					// the origin whose normal is the camera's forward direction. Normal becomes
					// Real3.Zero, which FindPlaneAngle treats as no surface.
					e.HoveredView.FindPlaneProjection(Real3.Zero, e.HoveredView.Camera.Transform.Forward, e.ScreenPosition, out Real3 position);
					Real3 position2 = position;
					if (Workspace.Graticule != null)
					{
						position2 = Workspace.Graticule.Snap(position2);
					}
					this.Position = position2;
					this.Normal = Real3.Zero;
				}
								// Label text is computed only over geometry; over empty space the
								// text is cleared while the locator still moves.
								if (e.ScreenFragment.Id != UniqueId.Nil)
				{
					if (e.HoveredView.Mode == ViewMode.DemoldingPlaneAngle)
					{
						var angle = FindPlaneAngle(this.Position, this.Normal, e.HoveredView.Camera.Position);
						Label.Text = $"Draft Angle: {angle:F1}°";
					}
															else if (e.HoveredView.Mode == ViewMode.DemoldingDirectionAngle)
					{
						double angle = FindDirectionAngle(this.Position, this.Normal, e.ScreenFragment.Id);
						Label.Text = $"Draft Angle: {angle:F1}°";
					}
					else if (e.HoveredView.Mode == ViewMode.Projection)
					{
						// Projection and Isosurface modes sample at the unsnapped hit position,
						// not the possibly snapped Position.
						Label.Text = FindVolumeMappingValue(e.ScreenFragment.Position);
					}
					else if (e.HoveredView.Mode == ViewMode.Isosurface)
					{
						Label.Text = FindVolumeMappingValue(e.ScreenFragment.Position);
					}
											else
					{
						// Other modes show the locator's global position, which the position
						// property is bound to in the constructor.
						Label.Text = Transform.GlobalPosition.ToString();
					}
				}
								else
				{
					Label.Text = string.Empty;
				}
			}
		}
		/// <summary>
		/// Hides the label on any button release, without the button and modifier checks used on
		/// press.
		/// </summary>
		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
			Label.Visible = false;
		}
		public GizmoLocator()
		{
			var positionProperty = new PropertyReal3
			{
				Caption = Format.Caption("Position")
			};
			// Binds the position property to the transform's global position, the value the
			// default label prints.
			positionProperty.Source = Transform.GlobalPositionProperty;
			this.PositionProperty = positionProperty;
			base.AddFeature(PositionProperty);
			var normalProperty = new PropertyReal3
			{
				Caption = Format.Caption("Normal")
			};
			normalProperty.Editable = false;
			this.NormalProperty = normalProperty;
			base.AddFeature(NormalProperty);
			// Child overlay, hidden until a plain middle press, with a margin of 8 in all four
			// components.
			this.Label = new OverlayText
			{
				Parent = this,
				Visible = false,
				Foreground = Color.White,
				Margin = Real4.One * 8
			};
			MeshBuilder.CreateCrosshair(Mesh, 0.1, 0.3, false);
			CreateSurfaceConfig1();
			CreateWireframeConfig1();
		}
	}
}
