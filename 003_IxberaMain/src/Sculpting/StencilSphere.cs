/*
 * Defines a sculpting stencil shaped as a capped sphere wedge, driven by four editable properties:
 * radius, a cap-height pair, a wedge-angle pair and a closed flag. The constructor creates each
 * property with its coercion and default, registers it through AddFeature, builds the mesh once,
 * and only then subscribes HandleParameterChanged to every property's ValueChanged. After that, a
 * change to any of those properties calls UpdateMesh, which regenerates the shared Mesh in place
 * through MeshBuilder from the current values and does nothing while Mesh is null.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Sculpting
{
    public sealed class StencilSphere : StencilEntity
    {
        /// <summary>
        /// These wrappers read and write the Value of the backing property objects, so a set here
        /// changes the same object the feature list holds, and its ValueChanged subscription
        /// rebuilds the mesh when it fires.
        /// </summary>
        public double Radius
        {
            get { return RadiusProperty.Value; }
            set { RadiusProperty.Value = value; }
        }

        public Real2 CapHeight
        {
            get { return CapHeightProperty.Value; }
            set { CapHeightProperty.Value = value; }
        }

        public Real2 WedgeAngle
        {
            get { return WedgeAngleProperty.Value; }
            set { WedgeAngleProperty.Value = value; }
        }

        public bool Closed
        {
            get { return ClosedProperty.Boolean; }
            set { ClosedProperty.Boolean = value; }
        }

        public IPropertyReal RadiusProperty
        {
            get;
        }

        public IPropertyReal2 CapHeightProperty
        {
            get;
        }

        public IPropertyReal2 WedgeAngleProperty
        {
            get;
        }

        public IPropertyLogical ClosedProperty
        {
            get;
        }

        private void UpdateMesh()
        {
            if (Mesh == null)
                return;

            // Each call rewrites the whole mesh from all four current values, passing X1 and X2 of
            // each pair as separate arguments; the two integer literals stay fixed whatever the
            // radius.
            MeshBuilder.CreateSphereWedgeCapped(Mesh,
                Real3.PositiveX3, Real3.Zero, Radius,
                WedgeAngle.X1, WedgeAngle.X2, CapHeight.X1, CapHeight.X2, 32, 64, Closed);
        }

        private void HandleParameterChanged(Object sender, EventArgs e)
        {
            UpdateMesh();
        }

        public StencilSphere(MenuSculpting sculpting)
            : base(sculpting)
        {
            var radiusProperty = new PropertyReal { Caption = Format.Caption("Radius") };
            radiusProperty.Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue);
            radiusProperty.Value = 1.0;
            RadiusProperty = radiusProperty;
            AddFeature(radiusProperty);

            var capHeightProperty = new PropertyReal2 { Caption = Format.Caption("CapHeight") };
            capHeightProperty.Coercion = v => Function.Clamp(v, 0.0, Double.MaxValue);
            capHeightProperty.Value = Real2.Zero;
            CapHeightProperty = capHeightProperty;
            AddFeature(capHeightProperty);

            var wedgeAngleProperty = new PropertyReal2 { Caption = Format.Caption("WedgeAngle") };
            wedgeAngleProperty.Increment = x => x + 1.0;
            wedgeAngleProperty.Decrement = x => x - 1.0;
            // Each angle component is coerced through Function.Repeat over 0 to 360, and
            // Increment/Decrement step it by 1.0; the default wedge runs from 90 to 180.
            wedgeAngleProperty.Coercion = v => Function.Repeat(v, 0.0, 360.0);
            wedgeAngleProperty.Value = new Real2(90.0, 180.0);
            WedgeAngleProperty = wedgeAngleProperty;
            AddFeature(wedgeAngleProperty);

            var closedProperty = new PropertyLogical { Caption = Format.Caption("Closed"), Boolean = false };
            ClosedProperty = closedProperty;
            AddFeature(closedProperty);

            // The mesh is built once here with the defaults, and the handlers are attached only
            // afterwards, so the default assignments above cause no rebuild; if Mesh is still null
            // at this point, no mesh appears until the first property change.
            Icon = new RenderIcon("SculptingStencilSphere");
            UpdateMesh();

            RadiusProperty.ValueChanged += HandleParameterChanged;
            CapHeightProperty.ValueChanged += HandleParameterChanged;
            WedgeAngleProperty.ValueChanged += HandleParameterChanged;
            ClosedProperty.ValueChanged += HandleParameterChanged;
        }
    }
}
