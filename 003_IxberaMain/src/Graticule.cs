/*
 * Holds the workspace grid settings as bound properties and snaps positions to that grid. Snap
 * divides space into cells of Resolution / Subdivision. It pulls each coordinate to the nearest
 * cell edge when that coordinate's fraction lies within a margin derived from Sensitivity. Changes
 * to Resolution, Subdivision or Visible are pushed to the primary view's graticule through
 * HandlePropertyChanged. Snapping and Sensitivity are read only when Snap runs.
 */
using Ixbera.Base;
using Text = Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    public class Graticule : PresentableEntity
    {
        public double Resolution
        {
            get => ResolutionProperty.Value;

            set => ResolutionProperty.Value = value;
        }

        public ulong Subdivision
        {
            get => SubdivisionProperty.Value;

            set => SubdivisionProperty.Value = value;
        }

        public bool Visible
        {
            get => VisibleProperty.Boolean;

            set => VisibleProperty.Boolean = value;
        }

        public bool Snapping
        {
            get => SnappingProperty.Boolean;

            set => SnappingProperty.Boolean = value;
        }

        public double Sensitivity
        {
            get => SensitivityProperty.Value;

            set => SensitivityProperty.Value = value;
        }

        public IPropertyReal ResolutionProperty { get; }

        public IPropertyNatural SubdivisionProperty { get; }

        public IPropertyLogical VisibleProperty { get; }

        public IPropertyLogical SnappingProperty { get; }

        public IPropertyReal SensitivityProperty { get; }

        /// <summary>
        /// Returns the input unchanged while Snapping is off. Example with Resolution 100,
        /// Subdivision 10 and Sensitivity 100: the cell is 10. x = 23 gives 2.3, floor 2, fraction
        /// 0.3, which snaps to 0, so the result is 20. x = −3 gives −0.3, floor −1, fraction 0.7,
        /// which snaps to 1, so the result is 0.
        /// </summary>
        public Real3 Snap(Real3 position)
        {
            if (Snapping)
            {
                // The Subdivision property's coercion keeps its value between 1 and 20.
                var basesize = Resolution / Subdivision;

                var auxBase = position / basesize;

                // Using floor rather than truncation keeps each fraction in [0, 1), negative
                // coordinates included.
                var basePart = Function.Floor(auxBase);
                var fractionPart = auxBase - basePart;

                Real3 newPosition = new Real3(SnapFraction(fractionPart.X1), SnapFraction(fractionPart.X2), SnapFraction(fractionPart.X3));

                return (basePart + newPosition) * basesize;
            }
            else
            {
                return position;
            }
        }

        /// <summary>
        /// The margin is Sensitivity / 200 of a cell. At 100 % the margin is 0.5, so every fraction
        /// goes to 0 or 1, with 0.5 itself going to 0. At 20 % the margin is 0.1, so 0.3 stays and
        /// 0.95 goes to 1. At 0 % only an exact 0 matches, and that already equals its snapped
        /// value.
        /// </summary>
        private double SnapFraction(double fraction)
        {
            var margin = Sensitivity / 200.0;
            var plane = 1.0 - margin;

            if (fraction <= margin)
            {
                return 0.0;
            }
            else if (fraction >= plane)
            {
                return 1.0;
            }
            else
            {
                return fraction;
            }
        }

        /// <summary>
        /// Writes to the primary view's graticule. The base size is Resolution on all three axes,
        /// and Visible switches both background and projection drawing. The constructor does not
        /// call this method, so the view is written only once a watched property changes.
        /// </summary>
        private void UpdateGraticule()
        {
            var workspaceView = Application.Instance.UserInterface.PrimaryView;

            workspaceView.Graticule.BaseSize = Real3.One * Resolution;
            workspaceView.Graticule.Subdivisions = Subdivision;
            workspaceView.Graticule.Offset = Real3.Zero;
            workspaceView.Graticule.Tint = Color.Black;
            workspaceView.Graticule.Bounds = AlignedBox.All;
            workspaceView.Graticule.LineWidth = 1.0;
            workspaceView.Graticule.EnableBackground = Conversion.ToLogical(Visible);
            workspaceView.Graticule.EnableProjection = Conversion.ToLogical(Visible);
            workspaceView.Graticule.ColorizePlanes = Logical.False;
            workspaceView.Graticule.FadeoutMargin = Logical.False;
        }

        private void HandlePropertyChanged(object sender, System.EventArgs e)
        {
            UpdateGraticule();
        }

        public Graticule()
            : base(UniqueId.CreateFromPRNG())
        {
            // Resolution is in millimetres with one decimal, steps by 1, is clamped to 1–100000
            // and defaults to 100.
            var resolutionProperty = new PropertyReal() { Caption = Text.Format.Caption("Resolution") };
            resolutionProperty.Unit = "mm";
            resolutionProperty.Precision = 1;
            resolutionProperty.Increment = x => x + 1;
            resolutionProperty.Decrement = x => x - 1;
            resolutionProperty.Coercion = x => Function.Clamp(x, 1, 100000);
            resolutionProperty.Value = 100;
            var resolution = resolutionProperty as IPropertyReal;
            ResolutionProperty = resolutionProperty;
            AddFeature(resolution);

            var subdivisionProperty = new PropertyNatural() { Caption = Text.Format.Caption("Subdivision") };
            subdivisionProperty.Coercion = n => Function.Clamp(n, 1, 20);
            subdivisionProperty.Value = 10;
            var subdivision = subdivisionProperty as IPropertyNatural;
            SubdivisionProperty = subdivisionProperty;
            AddFeature(subdivision);

            var visibleProperty = new PropertyLogical() { Caption = Text.Format.Caption("Visible"), Boolean = false };
            var visible = visibleProperty as IPropertyLogical;
            VisibleProperty = visibleProperty;
            AddFeature(visible);

            var snappingProperty = new PropertyLogical() { Caption = Text.Format.Caption("Snapping"), Boolean = false };
            // The visible local is reused here, so AddFeature below receives the snapping
            // property.
            visible = snappingProperty as IPropertyLogical;
            SnappingProperty = snappingProperty;
            AddFeature(visible);

            // Sensitivity is a percentage clamped to 0–100 and steps by 10. At the default of 100,
            // every snapped coordinate lands on a cell edge. The resolution local is reused below
            // to add this property.
            var sensitivityProperty = new PropertyReal() { Caption = Text.Format.Caption("Sensitivity") };
            sensitivityProperty.Unit = "%";
            sensitivityProperty.Precision = 0;
            sensitivityProperty.Increment = x => x + 10;
            sensitivityProperty.Decrement = x => x - 10;
            sensitivityProperty.Coercion = x => Function.Clamp(x, 0, 100);
            sensitivityProperty.Value = 100;
            resolution = sensitivityProperty as IPropertyReal;
            SensitivityProperty = sensitivityProperty;
            AddFeature(resolution);

            // Handlers are attached after the initial values are set, so those assignments do not
            // trigger UpdateGraticule. Snapping and Sensitivity need no handler because Snap reads
            // them directly.
            ResolutionProperty.ValueChanged += HandlePropertyChanged;
            SubdivisionProperty.ValueChanged += HandlePropertyChanged;
            VisibleProperty.ValueChanged += HandlePropertyChanged;
        }
    }
}
