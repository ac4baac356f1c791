/*
 * Provides a translucent, hatched surface gizmo whose colour comes from a Tint property. The
 * constructor creates and registers Tint and attaches its change event to
 * HandleVisualParametersChanged. That handler rebuilds the surface and wireframe configs for every
 * ViewMode. The surface config takes red, green and blue from Tint with a fixed alpha of 32, and
 * the wireframe stays hidden.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Text = Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
	public sealed class MeasuringSurface : GizmoEntity
	{
		public Color Tint
		{
			get => TintProperty.Value;
			set => TintProperty.Value = value;
		}

		/// <summary>
		/// Exposed through the IPropertyColor interface, although the constructor backs it with a
		/// PropertyColor.
		/// </summary>
		public IPropertyColor TintProperty { get; }

		public void Update()
		{
			UpdateMesh();
		}

		/// <summary>
		/// Re-reads Tint each time it runs, so a new colour takes effect only through this rebuild.
		/// </summary>
		private void CreateSurfaceConfig()
		{
			foreach (var key in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
			{
				var config = GetSurfaceConfig(key);
				config.Tint = new Color(Tint.R, Tint.G, Tint.B, 32);
				config.Graticule = Logical.True;
				config.Pointer = Logical.False;
				config.Clipped = Logical.False;
				config.PlaneProjection = Logical.True;
				config.Bounding = BoundingMode.Global;
				config.Visible = Logical.True;
				config.Mapping = MappingMode.None;
				config.Rescaling = Logical.False;
				config.Filling = FillingMode.Faces;
				config.Culling = CullingMode.None;
				config.Blending = BlendingMode.Translucent;
				config.Lighting = LightingMode.BlinnPhong;
				config.Hatched = Logical.True;
				config.RenderLayer = 0;
			}
		}

		/// <summary>
		/// The wireframe is hidden and clear-tinted for every ViewMode, so only the hatched faces
		/// show.
		/// </summary>
		private void CreateWireframeConfig()
		{
			foreach (var key in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
			{
				var config = GetWireframeConfig(key);
				config.Tint = Color.Clear;
				config.Thickness = 1;
				config.Clipped = Logical.False;
				config.Bounding = BoundingMode.Global;
				config.Visible = Logical.False;
				config.Blending = BlendingMode.Translucent;
				config.RenderLayer = 0;
			}
		}

		private void UpdateMesh()
		{
		}

		private void UpdateRenderConfig()
		{
			CreateSurfaceConfig();
			CreateWireframeConfig();
		}

		/////////////////////// //EVENT HANDLER ///////////////////////
		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
		}

		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
		}

		protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
		}

		/////////////////////// PARAMETER HANDLER ///////////////////////
		private void HandlePlaneParameterChanged(object sender, ValueChangedArgs<Real3> e)
		{
			UpdateMesh();
		}

		/// <summary>
		/// Rebuilds both configs from scratch whenever a visual parameter changes, here the Tint.
		/// </summary>
		private void HandleVisualParametersChanged(object sender, EventArgs e)
		{
			UpdateRenderConfig();
		}

		/////////////////////// CONSTRUCTORS ///////////////////////

		public MeasuringSurface()
		{
			var tintProperty = new PropertyColor
			{
				Value = Ixbera.Base.Color.White,
				Caption = Text.Format.Caption("Tint")
			};
			TintProperty = tintProperty;
			AddFeature(tintProperty);

			// With this hook, setting Tint re-runs both config builders, so the surface's red,
			// green and blue follow the new colour.
			TintProperty.ValueChanged += HandleVisualParametersChanged;

			// The first build runs with the white default tint set above.
			CreateSurfaceConfig();
			CreateWireframeConfig();

			UpdateMesh();
		}
	}
}
