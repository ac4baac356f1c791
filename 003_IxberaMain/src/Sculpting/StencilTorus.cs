/*
 * Defines a sculpting stencil shaped as a torus or a torus sector, driven by radius, thickness,
 * start and end angles and a closed flag. The constructor creates and registers each property with
 * its coercion and default, builds the mesh once, then subscribes every ValueChanged to
 * HandleParameterChanged so later edits call UpdateMesh. UpdateMesh picks the full torus when
 * Closed is true and the sector otherwise, and turns any exception from MeshBuilder into a failure
 * dialog instead of letting it propagate.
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
    public sealed class StencilTorus : StencilEntity
    {
        public double Radius
        {
            get { return RadiusProperty.Value; }
            set { RadiusProperty.Value = value; }
        }

        /// <summary>
        /// Thickness is passed alongside Radius to both builder calls; both are coerced with
        /// Function.Clamp between 0 and Double.MaxValue.
        /// </summary>
        public double Thickness
        {
            get { return ThicknessProperty.Value; }
            set { ThicknessProperty.Value = value; }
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

        public IPropertyReal RadiusProperty
        {
            get;
        }

        public IPropertyReal ThicknessProperty
        {
            get;
        }

        public IPropertyReal AngleStartProperty
        {
            get;
        }

        public IPropertyReal AngleEndProperty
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

            // Exceptions are caught here rather than rethrown, so a value the builder rejects
            // shows up as a dialog, and the property setter that triggered the rebuild returns
            // normally; this also covers the initial build in the constructor.
            try
            {
                // With Closed true, AngleStart and AngleEnd are not passed at all, so editing them
                // still triggers a rebuild but leaves the full torus unchanged; with the defaults
                // (Closed false, start 0, end 180) the first build is a sector.
                if (Closed)
                {
                    MeshBuilder.CreateTorus(Mesh,
                        Real3.PositiveX3, Radius, Thickness, 128, 64);
                }
                else
                {
                    MeshBuilder.CreateTorusSector(Mesh,
                        Real3.PositiveX3, Radius, Thickness, AngleStart, AngleEnd, 128, 64);
                }
            }
            catch (Exception ex)
            {
                var message = new DialogFailure(ex.Message);
                message.Open();
            }
        }

        private void HandleParameterChanged(Object sender, EventArgs e)
        {
            UpdateMesh();
        }

        public StencilTorus(MenuSculpting sculpting)
            : base(sculpting)
        {
            var radiusProperty = new PropertyReal { Caption = Format.Caption("Radius") };
            radiusProperty.Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue);
            radiusProperty.Value = 20.0;
            RadiusProperty = radiusProperty;
            AddFeature(radiusProperty);

            var thicknessProperty = new PropertyReal { Caption = Format.Caption("Thickness") };
            thicknessProperty.Coercion = x => Function.Clamp(x, 0.0, Double.MaxValue);
            thicknessProperty.Value = 5.0;
            ThicknessProperty = thicknessProperty;
            AddFeature(thicknessProperty);

            var angleStartProperty = new PropertyReal { Caption = Format.Caption("AngleStart") };
            angleStartProperty.Increment = x => x + 1.0;
            angleStartProperty.Decrement = x => x - 1.0;
            // Both angles go through Function.Repeat over 0 to 360 and step by 1.0 per
            // Increment/Decrement; they are coerced independently, so AngleEnd can be below
            // AngleStart and the builder receives them as they are.
            angleStartProperty.Coercion = x => Function.Repeat(x, 0.0, 360.0);
            angleStartProperty.Value = 0.0;
            AngleStartProperty = angleStartProperty;
            AddFeature(angleStartProperty);

            var angleEndProperty = new PropertyReal { Caption = Format.Caption("AngleEnd") };
            angleEndProperty.Increment = x => x + 1.0;
            angleEndProperty.Decrement = x => x - 1.0;
            angleEndProperty.Coercion = x => Function.Repeat(x, 0.0, 360.0);
            angleEndProperty.Value = 180.0;
            AngleEndProperty = angleEndProperty;
            AddFeature(angleEndProperty);

            var closedProperty = new PropertyLogical { Caption = Format.Caption("Closed"), Boolean = false };
            ClosedProperty = closedProperty;
            AddFeature(closedProperty);

            Icon = new RenderIcon("SculptingStencilTorus");
            // As in StencilSphere, the handlers are attached only after this first build, so the
            // default assignments above trigger no extra rebuilds.
            UpdateMesh();

            RadiusProperty.ValueChanged += HandleParameterChanged;
            ThicknessProperty.ValueChanged += HandleParameterChanged;
            AngleStartProperty.ValueChanged += HandleParameterChanged;
            AngleEndProperty.ValueChanged += HandleParameterChanged;
            ClosedProperty.ValueChanged += HandleParameterChanged;
        }
    }
}
