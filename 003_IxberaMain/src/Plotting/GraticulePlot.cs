/*
 * Exposes editable grid settings (base size, subdivision, visibility, snapping, sensitivity) and
 * mirrors them onto the Graticule of the WorkspaceView received as a dependency. Changes to base
 * size, subdivision or visibility, and each camera update from a CameraPlot, funnel into
 * UpdateGraticuleConfig, which rewrites the whole graticule state. On camera updates the base size
 * is first recomputed per axis from the visible range, so grid spacing follows zoom. Snap uses the
 * same base size and subdivision to pull positions onto grid lines, with Sensitivity setting how
 * close counts as on a line. UpdateGraticuleConfig does nothing until OnInitialize sets the view,
 * or after OnDestroy clears it.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Color = Ixbera.Base.Color;

namespace Ixbera.Main.Plotting
{
    public class GraticulePlot : PresentableEntity
    {
        // -- fields --

        private readonly double[] _ZoomFactors = { 1.0, 2.0, 5.0 };

        // -- construction --

        public GraticulePlot() : base(UniqueId.CreateFromPRNG())
        {
            // Grid cell size in millimetres per axis, starting at 100 by 100 and stepped by 1
            // through the increment and decrement callbacks.
            var baseSize = new PropertyReal2
            {
                Caption = Format.Caption(nameof(BaseSize))
            };
            baseSize.Unit = "mm";
            baseSize.Precision = 1;
            baseSize.Increment = x => x + 1;
            baseSize.Decrement = x => x - 1;
            baseSize.Value = Real2.One * 100;
            {
                var feature = baseSize as IPropertyReal2;
                BaseSizeProperty = baseSize;
                AddFeature(feature);
            }

            var subdivision = new PropertyNatural
            {
                Caption = Format.Caption(nameof(Subdivision))
            };
            // The coercion keeps the subdivision between 1 and 20, which also keeps Snap from
            // dividing by zero.
            subdivision.Coercion = n => Function.Clamp(n, 1ul, 20ul);
            subdivision.Value = 4;
            {
                var feature = subdivision as IPropertyNatural;
                SubdivisionProperty = subdivision;
                AddFeature(feature);
            }

            var visible = new PropertyLogical
            {
                Caption = Format.Caption(nameof(Visible)),
                GlyphTrue = GlyphType.GraticuleVisibleTrue,
                GlyphFalse = GlyphType.GraticuleVisibleFalse,
                Boolean = true
            };
            {
                var feature = visible as IPropertyLogical;
                VisibleProperty = visible;
                AddFeature(feature);
            }
            VisibleProperty.ToggleCommand.Description = "Toggles the visibility of the graticule.";
            VisibleProperty.ToggleCommand.Hotkey = new Hotkey("V");

            var snapping = new PropertyLogical
            {
                Caption = Format.Caption(nameof(Snapping)),
                GlyphTrue = GlyphType.GraticuleSnappingTrue,
                GlyphFalse = GlyphType.GraticuleSnappingFalse,
                Boolean = false
            };
            {
                var feature = snapping as IPropertyLogical;
                SnappingProperty = snapping;
                AddFeature(feature);
            }
            SnappingProperty.ToggleCommand.Description = "Toggles the graticule snapping feature.";
            SnappingProperty.ToggleCommand.Hotkey = new Hotkey("S");

            // Sensitivity is a percentage clamped to 0..100 and stepped by 10; SnapFraction halves
            // it into the snapping margin on each side of a grid line.
            var sensitivity = new PropertyReal
            {
                Caption = Format.Caption(nameof(Sensitivity))
            };
            sensitivity.Unit = "%";
            sensitivity.Precision = 0;
            sensitivity.Increment = x => x + 10;
            sensitivity.Decrement = x => x - 10;
            sensitivity.Coercion = x => Function.Clamp(x, 0.0, 100.0);
            sensitivity.Value = 100;
            {
                var feature = sensitivity as IPropertyReal;
                SensitivityProperty = sensitivity;
                AddFeature(feature);
            }

            // Snapping and sensitivity are not wired here because only Snap reads them, so they
            // need no push to the graticule.
            BaseSizeProperty.ValueChanged += HandlePropertyChanged;
            SubdivisionProperty.ValueChanged += HandlePropertyChanged;
            VisibleProperty.ValueChanged += HandlePropertyChanged;
        }

        // -- properties --

        public Real2 BaseSize
        {
            get => BaseSizeProperty.Value;
            set => BaseSizeProperty.Value = value;
        }

        public IPropertyReal2 BaseSizeProperty { get; }

        public WorkspaceView View { get; private set; }

        public ulong Subdivision
        {
            get => SubdivisionProperty.Value;
            set => SubdivisionProperty.Value = value;
        }

        public IPropertyNatural SubdivisionProperty { get; }

        public bool Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        public IPropertyLogical VisibleProperty { get; }

        public bool Snapping
        {
            get => SnappingProperty.Boolean;
            set => SnappingProperty.Boolean = value;
        }

        public IPropertyLogical SnappingProperty { get; }

        public double Sensitivity
        {
            get => SensitivityProperty.Value;
            set => SensitivityProperty.Value = value;
        }

        public IPropertyReal SensitivityProperty { get; }

        // -- methods --

        public Real3 Snap(Real3 position)
        {
            if (Snapping)
            {
                // One granule is one subdivision cell, with a base of 1 on the third axis;
                // BaseSize (100, 100) and Subdivision 4 give (25, 25, 0.25).
                var granule = new Real3(BaseSize, 1) / Subdivision;
                // Cell units split each coordinate into a whole cell index and a 0..1 fraction: x
                // 51 gives 2.04, floor 2, fraction 0.04, which at Sensitivity 100 snaps to 0, so
                // the result is 2 * 25 = 50.
                var isotropic = position / granule;
                var floor = Function.Floor(isotropic);
                var fraction = isotropic - floor;
                var snapped = new Real3
                (
                    SnapFraction(fraction.X1),
                    SnapFraction(fraction.X2),
                    SnapFraction(fraction.X3)
                );

                return (floor + snapped) * granule;
            }

            return position;
        }

        /// <summary>
        /// Picks a decade-based spacing for about five intervals across the range. For example, a
        /// range from 0 to 100 gives an interval of 20, a log of 1, and returns 20.
        /// </summary>
        public double FindBaseSize(Range<double> range)
        {
            // Another trace: a range of 0 to 150 gives interval 30 and log 1; 5 * 10 = 50 is too
            // big, so 2 * 10 = 20 is returned.
            double interval = (range.Max - range.Min) / 5;
            double log = Function.Floor(Function.Log10(interval));

            for (int i = _ZoomFactors.Length - 1; i >= 0; --i)
            {
                var factor = Function.Pow10(log) * _ZoomFactors[i];

                if (factor <= interval)
                    return factor;
            }

            // Reached only when no candidate is at most the interval; 1 is then used as the
            // spacing.
            Log.Warning("GraticulePlot.FindBaseSize: invalid base size.");

            return 1;
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Initialization fails with an ArgumentException unless a WorkspaceView is among the
            // dependencies.
            var view = dependencies.Filter<WorkspaceView>().FirstOrDefault()
                       ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: "
                                                      + $"Missing dependency ({typeof(WorkspaceView)}).");

            View = view;

            // Camera-driven rescaling happens only when the view's camera is a CameraPlot;
            // otherwise the base size stays as its property holds it.
            if (View?.Camera is CameraPlot plot)
                plot.CameraUpdated += HandleCameraUpdated;

            // Pushes the current settings once, since earlier property changes found no view and
            // were dropped.
            UpdateGraticuleConfig();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing must happen while View is still set, because the camera is reached
            // through it.
            if (View?.Camera is CameraPlot plot)
                plot.CameraUpdated -= HandleCameraUpdated;

            View = null;

            base.OnDestroy();
        }

        private void UpdateHorizontalBaseSize()
        {
            var range = View.GetCameraRangeHorizontal();
            // Assigning BaseSize goes through BaseSizeProperty, whose ValueChanged the constructor
            // wires to HandlePropertyChanged, so this can already push the full configuration;
            // afterwards only the graticule's first component is replaced.
            BaseSize = new Real2(FindBaseSize(range), BaseSize.X2);
            View.Graticule.BaseSize = new Real3
            (
                BaseSize.X1,
                View.Graticule.BaseSize.X2,
                View.Graticule.BaseSize.X3
            );
        }

        private void UpdateVerticalBaseSize()
        {
            var range = View.GetCameraRangeVertical();
            // Same as the horizontal case for the second axis, keeping the graticule's first and
            // third components.
            BaseSize = new Real2(BaseSize.X1, FindBaseSize(range));
            View.Graticule.BaseSize = new Real3
            (
                View.Graticule.BaseSize.X1,
                BaseSize.X2,
                View.Graticule.BaseSize.X3
            );
        }

        private double SnapFraction(double fraction)
        {
            // Sensitivity 40 gives snap 0.2 and complement 0.8, so fractions up to 0.2 become 0,
            // those from 0.8 become 1, and 0.3 is kept; at 100 both bounds are 0.5 and every
            // fraction snaps.
            var snap = Sensitivity / 200.0;
            var complement = 1.0 - snap;

            if (fraction <= snap)
                return 0;

            if (fraction >= complement)
                return 1;

            return fraction;
        }

        private void UpdateGraticuleConfig()
        {
            if (View?.Graticule == null)
                return;

            // Every setting is rewritten, including a third base component of 1, zero offset and
            // unbounded box, so per-axis values written to the graticule elsewhere are replaced by
            // BaseSize.
            View.Graticule.BaseSize = new Real3(BaseSize, 1);
            View.Graticule.Subdivisions = Subdivision;
            View.Graticule.Offset = Real3.Zero;
            View.Graticule.Tint = Color.Gray;
            View.Graticule.Bounds = AlignedBox.All;
            View.Graticule.LineWidth = 1;
            View.Graticule.EnableBackground = Conversion.ToLogical(Visible);
            View.Graticule.EnableProjection = Conversion.ToLogical(Visible);
            View.Graticule.ColorizePlanes = Logical.False;
            View.Graticule.FadeoutMargin = Logical.False;
            View.Graticule.EnableAntiAliasing = Logical.False;
        }

        private void HandlePropertyChanged(object sender, EventArgs e)
        {
            UpdateGraticuleConfig();
        }

        private void HandleCameraUpdated()
        {
            // Both axes are recomputed from the camera's visible ranges before the full
            // configuration is pushed, so spacing follows pan and zoom.
            UpdateHorizontalBaseSize();
            UpdateVerticalBaseSize();
            UpdateGraticuleConfig();
        }
    }
}
