/*
 * Provides a pyramid-frustum stencil sized by base width, top width and height. The constructor
 * registers three properties clamped at zero with defaults 10, 5 and 10, builds the mesh once,
 * then attaches one shared handler so any later change regenerates the mesh.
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
	public sealed class StencilPyramid : StencilEntity
	{
		public double WidthBase
		{
			get { return WidthBaseProperty.Value; }
			set { WidthBaseProperty.Value = value; }
		}

		public double WidthTop
		{
			get { return WidthTopProperty.Value; }
			set { WidthTopProperty.Value = value; }
		}

		public double Height
		{
			get { return HeightProperty.Value; }
			set { HeightProperty.Value = value; }
		}

		public IPropertyReal WidthBaseProperty { get; }

		public IPropertyReal WidthTopProperty { get; }

		public IPropertyReal HeightProperty { get; }

		/// <summary>
		/// Rebuilds Mesh from the two widths and the height, and does nothing until a Mesh exists.
		/// A builder exception is shown in a failure dialog instead of reaching the property
		/// setter.
		/// </summary>
		private void UpdateMesh()
		{
			if (Mesh == null)
				return;

			try
			{
				MeshBuilder.CreatePyramidFrustum(Mesh, WidthBase, WidthTop, Height);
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

		public StencilPyramid(MenuSculpting sculpting) : base(sculpting)
		{
			var widthBaseProperty = new PropertyReal
			{
				Caption = Format.Caption("WidthBase"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 10
			};
			WidthBaseProperty = widthBaseProperty;
			AddFeature(widthBaseProperty, -1);

			// The clamp lets WidthTop reach 0, and nothing here keeps it below WidthBase, so any
			// non-negative pair is passed to the builder as is.
			var widthTopProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("WidthTop"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 5
			};
			WidthTopProperty = widthTopProperty;
			AddFeature(widthTopProperty, -1);

			var heightProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("Height"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 10
			};
			HeightProperty = heightProperty;
			AddFeature(heightProperty, -1);

			Icon = new RenderIcon("SculptingStencilPyramid");

			UpdateMesh();

			WidthBaseProperty.ValueChanged += HandleParameterChanged;
			WidthTopProperty.ValueChanged += HandleParameterChanged;
			HeightProperty.ValueChanged += HandleParameterChanged;
		}
	}
}
