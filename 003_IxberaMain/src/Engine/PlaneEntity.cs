/*
 * Describes a plane by a normal and a support point, with visibility, thickness and tint, as bound
 * properties on a PresentableEntity. The constructor creates each property, attaches a coercion
 * where needed, sets the default and registers it with AddFeature. The plain properties forward to
 * those objects, with Visible going through the Boolean view of the logical property.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Engine
{
    public class PlaneEntity : PresentableEntity
    {
        #region Public Properties

        public bool Visible
        {
            get { return VisibleProperty.Boolean; }
            set { VisibleProperty.Boolean = value; }
        }

        public Real3 Normal
        {
            get { return NormalProperty.Value; }
            set { NormalProperty.Value = value; }
        }

        public Real3 Support
        {
            get { return SupportProperty.Value; }
            set { SupportProperty.Value = value; }
        }

        public double Thickness
        {
            get { return ThicknessProperty.Value; }
            set { ThicknessProperty.Value = value; }
        }

        public Color Tint
        {
            get { return TintProperty.Value; }
            set { TintProperty.Value = value; }
        }

        /// <summary>
        /// These are exposed through interfaces, while the constructor stores concrete property
        /// objects in them.
        /// </summary>
        public IPropertyLogical VisibleProperty { get; }

        public IPropertyReal3 NormalProperty { get; }

        public IPropertyReal3 SupportProperty { get; }

        public IPropertyReal ThicknessProperty { get; }

        public IPropertyColor TintProperty { get; }

        #endregion Public Properties

        #region Public Constructors

        public PlaneEntity() : base(UniqueId.CreateFromPRNG())
        {
            {
                var feature = new PropertyLogical() { Caption = Format.Caption("Visible"), Boolean = true };
                AddFeature(feature);
                VisibleProperty = feature;
            }

            {
                var feature = new PropertyReal3() { Caption = Format.Caption("Normal") };
                // A vector that IsApproxZero reports as zero at tolerance 1.0e-6 is replaced by
                // Real3.PositiveX1, and any other vector is normalized, so (0, 3, 4) becomes (0,
                // 0.6, 0.8). This keeps the normal usable as a direction.
                feature.Coercion = (v) => Function.IsApproxZero(v, 1.0e-6) ? Real3.PositiveX1 : v.Normalization();
                // The coercion is attached before the default here, the reverse of the order used
                // in GraticuleConfig.
                feature.Value = Real3.PositiveX1;
                AddFeature(feature);
                NormalProperty = feature;
            }

            {
                var feature = new PropertyReal3() { Caption = Format.Caption("Support") };
                feature.Value = Real3.Zero;
                AddFeature(feature);
                SupportProperty = feature;
            }

            {
                var feature = new PropertyReal() { Caption = Format.Caption("Thickness") };
                // Clamps the thickness to 0 to 10: 15 becomes 10 and -2 becomes 0.
                feature.Coercion = (x) => Function.Clamp(x, 0.0, 10.0);
                feature.Value = 1.00;
                AddFeature(feature);
                ThicknessProperty = feature;
            }

            {
                var feature = new PropertyColor() { Caption = Format.Caption("Tint") };
                feature.Value = Color.Green;
                AddFeature(feature);
                TintProperty = feature;
            }
        }

        #endregion Public Constructors
    }
}
