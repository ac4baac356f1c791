/*
 * Provides a box stencil whose mesh is rebuilt from width, depth and height. The constructor
 * registers three properties clamped at zero and defaulting to 1, builds the mesh once, then
 * subscribes a shared handler so any later change regenerates the box.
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
	public sealed class StencilCuboid : StencilEntity
	{
		public double Width
		{
			get { return WidthProperty.Value; }
			set { WidthProperty.Value = value; }
		}

		public double Depth
		{
			get { return DepthProperty.Value; }
			set { DepthProperty.Value = value; }
		}

		public double Height
		{
			get { return HeightProperty.Value; }
			set { HeightProperty.Value = value; }
		}

		public IPropertyReal WidthProperty { get; }

		public IPropertyReal DepthProperty { get; }

		public IPropertyReal HeightProperty { get; }

		/// <summary>
		/// Rebuilds Mesh as a box centred on Real3.Zero, with Width, Depth and Height as the three
		/// components of its size. The default 1×1×1 gives half a unit on each side of the origin.
		/// There is no try/catch here, so a builder exception reaches the code that changed the
		/// property.
		/// </summary>
		private void UpdateMesh()
		{
			if (Mesh == null)
				return;

			MeshBuilder.CreateBox(Mesh, AlignedBox.FromCenterSize(Real3.Zero, new Real3(Width, Depth, Height)));
		}

		private void HandleParameterChanged(object sender, EventArgs e)
		{
			UpdateMesh();
		}

		public StencilCuboid(MenuSculpting sculpting) : base(sculpting)
		{
			var widthProperty = new PropertyReal
			{
				Caption = Format.Caption("Width"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 1
			};
			WidthProperty = widthProperty;
			AddFeature(widthProperty, -1);

			var depthProperty = new PropertyReal
			{
				Caption = Format.Caption("Depth"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 1
			};
			DepthProperty = depthProperty;
			AddFeature(depthProperty, -1);

			var heightProperty = new PropertyReal
			{
				Caption = Base.Text.Format.Caption("Height"),
				Coercion = x => Function.Clamp(x, 0, double.MaxValue),
				Value = 1
			};
			HeightProperty = heightProperty;
			AddFeature(heightProperty, -1);

			Icon = new RenderIcon("SculptingStencilCube");

			UpdateMesh();

			WidthProperty.ValueChanged += HandleParameterChanged;
			DepthProperty.ValueChanged += HandleParameterChanged;
			HeightProperty.ValueChanged += HandleParameterChanged;
		}
	}
}
