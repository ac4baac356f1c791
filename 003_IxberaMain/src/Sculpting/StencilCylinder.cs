/*
 * Provides a cylinder stencil, built either whole or as an angular sector. The constructor creates
 * five properties with defaults and coercions, registers them as features, builds the mesh once
 * and then attaches one shared handler to all of them. Every later edit then regenerates the mesh
 * through UpdateMesh.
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
	public sealed class StencilCylinder : StencilEntity
	{
		public double Radius
		{
			get { return RadiusProperty.Value; }
			set { RadiusProperty.Value = value; }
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

		public IPropertyReal RadiusProperty { get; }

		public IPropertyReal HeightProperty { get; }

		public IPropertyReal AngleStartProperty { get; }

		public IPropertyReal AngleEndProperty { get; }

		public IPropertyLogical ClosedProperty { get; }

		/// <summary>
		/// Skips all work while no Mesh exists. Closed selects a full cylinder and ignores both
		/// angles. Otherwise a cone-frustum sector is built with Radius passed as both radii, so
		/// the defaults (Radius 1, Height 2, angles 0 to 180) give a constant-radius sector
		/// spanning 0 to 180.
		/// </summary>
		private void UpdateMesh()
		{
			if (Mesh == null)
				return;

			try
			{
				if (Closed)
					MeshBuilder.CreateCylinder(Mesh, Radius, Height, 64);
				else
					MeshBuilder.CreateConeFrustumSector(Mesh, Radius, Radius, Height, AngleStart, AngleEnd, 64);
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

		public StencilCylinder(MenuSculpting sculpting) : base(sculpting)
		{
			var radiusProperty = new PropertyReal
			{
				Caption = Format.Caption("Radius"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 1
			};
			RadiusProperty = radiusProperty;
			AddFeature(radiusProperty, -1);

			var heightProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("Height"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 2
			};
			HeightProperty = heightProperty;
			AddFeature(heightProperty, -1);

			// Unlike the clamped lengths, angles step by 1 and are coerced with Function.Repeat
			// over 0 to 360.
			var angleStartProperty = new PropertyReal
			{
				Caption = Format.Caption("AngleStart"),
				Increment = x => x + 1,
				Decrement = x => x - 1,
				Coercion = x => Function.Repeat(x, 0, 360),
				Value = 0
			};
			AngleStartProperty = angleStartProperty;
			AddFeature(angleStartProperty, -1);

			var angleEndProperty = new PropertyReal
			{
				Caption = Format.Caption("AngleEnd"),
				Increment = x => x + 1,
				Decrement = x => x - 1,
				Coercion = x => Function.Repeat(x, 0, 360),
				Value = 180
			};
			AngleEndProperty = angleEndProperty;
			AddFeature(angleEndProperty, -1);

			var closedProperty = new PropertyLogical
			{
				Caption = Format.Caption("Closed"),
				Boolean = default
			};
			ClosedProperty = closedProperty;
			AddFeature(closedProperty, -1);

			Icon = new RenderIcon("SculptingStencilCylinder");

			UpdateMesh();

			RadiusProperty.ValueChanged += HandleParameterChanged;
			HeightProperty.ValueChanged += HandleParameterChanged;
			AngleStartProperty.ValueChanged += HandleParameterChanged;
			AngleEndProperty.ValueChanged += HandleParameterChanged;
			ClosedProperty.ValueChanged += HandleParameterChanged;
		}
	}
}
