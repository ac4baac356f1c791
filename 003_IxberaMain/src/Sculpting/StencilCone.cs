/*
 * Builds and keeps rebuilding a cone-frustum stencil mesh from six editable properties. The
 * constructor creates each property with its default and coercion, registers it as a feature, sets
 * the icon and builds the mesh once. Only then does it subscribe HandleParameterChanged to every
 * property, so the values assigned during construction do not trigger rebuilds. After that, any
 * change to any property regenerates the whole mesh through UpdateMesh, which chooses a full
 * frustum or an angular sector by Closed.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Sculpting
{
	public sealed class StencilCone : StencilEntity
	{
		public double RadiusBase
		{
			get { return RadiusBaseProperty.Value; }
			set { RadiusBaseProperty.Value = value; }
		}

		public double RadiusTop
		{
			get { return RadiusTopProperty.Value; }
			set { RadiusTopProperty.Value = value; }
		}

		public double Height
		{
			get { return HeightProperty.Value; }
			set { HeightProperty.Value = value; }
		}

		public double AngleStart
		{
			get { return AngleStartProperty.Value; }
			set { AngleStartProperty.Value = value; }
		}

		public double AngleEnd
		{
			get { return AngleEndProperty.Value; }
			set { AngleEndProperty.Value = value; }
		}

		public bool Closed
		{
			get { return ClosedProperty.Boolean; }
			set { ClosedProperty.Boolean = value; }
		}

		public IPropertyReal RadiusBaseProperty { get; }

		public IPropertyReal RadiusTopProperty { get; }

		public IPropertyReal HeightProperty { get; }

		public IPropertyReal AngleStartProperty { get; }

		public IPropertyReal AngleEndProperty { get; }

		public IPropertyLogical ClosedProperty { get; }

		/// <summary>
		/// Rebuilds Mesh in place from the current property values and does nothing while no Mesh
		/// exists. When Closed is true both angles are ignored. With the defaults (Closed false,
		/// angles 0 to 180) it builds a sector spanning 0 to 180.
		/// </summary>
		private void UpdateMesh()
		{
			if (Mesh == null)
				return;

			try
			{
				if (Closed)
					MeshBuilder.CreateConeFrustum(Mesh, RadiusBase, RadiusTop, Height, 64);
				else
					MeshBuilder.CreateConeFrustumSector(Mesh, RadiusBase, RadiusTop, Height, AngleStart, AngleEnd, 64);
			}
			catch (Exception exception)
			{
				DialogFailure dialog = new DialogFailure(exception.Message);
				dialog.Open();
			}
		}

		private void HandleParameterChanged(object sender, EventArgs e)
		{
			UpdateMesh();
		}

		public StencilCone(MenuSculpting sculpting) : base(sculpting)
		{
			// Lengths are clamped to zero or more, so setting -3 stores 0.
			var radiusBaseProperty = new PropertyReal
			{
				Caption = Format.Caption("RadiusBase"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 10
			};
			RadiusBaseProperty = radiusBaseProperty;
			AddFeature(radiusBaseProperty, -1);

			var radiusTopProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("RadiusTop"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 5
			};
			RadiusTopProperty = radiusTopProperty;
			AddFeature(radiusTopProperty, -1);

			var heightProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("Height"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 10
			};
			HeightProperty = heightProperty;
			AddFeature(heightProperty, -1);

			// Angles step by 1 and are coerced with Function.Repeat over 0 to 360, rather than
			// clamped like the lengths.
			var angleStartProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("AngleStart"),
				Increment = x => x + 1,
				Decrement = x => x - 1,
				Coercion = x => Function.Repeat(x, 0, 360),
				Value = 0
			};
			AngleStartProperty = angleStartProperty;
			AddFeature(angleStartProperty, -1);

			var angleEndProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("AngleEnd"),
				Increment = x => x + 1,
				Decrement = x => x - 1,
				Coercion = x => Function.Repeat(x, 0, 360),
				Value = 180
			};
			AngleEndProperty = angleEndProperty;
			AddFeature(angleEndProperty, -1);

			var closedProperty = new PropertyLogical
			{
				Caption = Base.Text.Format.Caption("Closed"),
				Boolean = default
			};
			ClosedProperty = closedProperty;
			AddFeature(closedProperty, -1);

			Icon = new RenderIcon("SculptingStencilCone");

			UpdateMesh();

			// Every property shares one handler, so a single change rebuilds the entire mesh, not
			// just the affected part.
			RadiusBaseProperty.ValueChanged += HandleParameterChanged;
			RadiusTopProperty.ValueChanged += HandleParameterChanged;
			HeightProperty.ValueChanged += HandleParameterChanged;
			AngleStartProperty.ValueChanged += HandleParameterChanged;
			AngleEndProperty.ValueChanged += HandleParameterChanged;
			ClosedProperty.ValueChanged += HandleParameterChanged;
		}
	}
}
