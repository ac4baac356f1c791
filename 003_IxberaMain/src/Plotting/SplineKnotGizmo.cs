/*
 * Keeps a draggable marker on a plot in step with one spline knot. Two chosen curve axes, either
 * the knot's parameter or one of its value components, map to the marker's X and Y. UpdateBindings
 * builds a pair of setter delegates and a pair of getter delegates for the knot's runtime type and
 * the two axes. Position changes push X and Y into the knot through the setters, and knot
 * modifications pull values back through the getters, with a shared FeedbackGuard around both
 * directions to stop a write from being echoed back. The constructor creates the properties and
 * render settings, OnInitialize binds and subscribes, and OnDestroy undoes both.
 */
using System;
using Ixbera.Base;
using Text = Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Plotting
{
    /// <summary>
    /// Plot gizmo for one knot. The knot and both axes are given at construction as non-editable
    /// properties, while Position and Tint can change afterwards.
    /// </summary>
    public sealed class SplineKnotGizmo : BasicGizmo
    {
        // ==================================
        // Public Properties
        // ==================================

        public ISplineKnot Knot => KnotProperty.Value as ISplineKnot;

        /// <summary>
        /// The axis properties store the enum as a ulong, because the constructor casts it on the
        /// way in, so this getter casts it back to CurveAxis.
        /// </summary>
        public CurveAxis HorizontalAxis => (CurveAxis)HorizontalAxisProperty.Value;

        public CurveAxis VerticalAxis => (CurveAxis)VerticalAxisProperty.Value;

        /// <summary>
        /// X drives the horizontal axis and Y drives the vertical axis. Every sync path writes Z as
        /// 0, and Z is ignored when values are pushed into the knot.
        /// </summary>
        public Real3 Position
        {
            get { return PositionProperty.Value; }
            set { PositionProperty.Value = value; }
        }

        public Color Tint
        {
            get { return TintProperty.Value; }
            set { TintProperty.Value = value; }
        }

        // ==================================
        // Private State
        // ==================================

        private Action<double> UpdateHorizontalKnotData { get; set; }

        /// <summary>
        /// Each setter takes one coordinate and writes it into the knot component chosen by its
        /// axis. It is null when the knot type has no component for that axis.
        /// </summary>
        private Action<double> UpdateVerticalKnotData { get; set; }

        /// <summary>
        /// Each getter reads the knot component chosen by its axis. Callers treat a null getter as
        /// 0 through the ?? operator.
        /// </summary>
        private Func<double> GetHorizontalKnotPosition { get; set; }

        private Func<double> GetVerticalKnotPosition { get; set; }

        /// <summary>
        /// Held while one direction of the sync runs, so a change event raised by that write finds
        /// TryEnter false in the opposite handler and does nothing.
        /// </summary>
        private FeedbackGuard KnotSync { get; } = new FeedbackGuard();

        // ==================================
        // Public Meta Properties
        // ==================================

        public IPropertyEntity KnotProperty { get; }

        public IPropertyEnumeration HorizontalAxisProperty { get; }

        public IPropertyEnumeration VerticalAxisProperty { get; }

        /// <summary>
        /// OnInitialize sets its Source to the transform's global position property, and OnDestroy
        /// clears it again.
        /// </summary>
        public IPropertyReal3 PositionProperty { get; }

        public IPropertyColor TintProperty { get; }

        // ==================================
        // Public Meta Methods
        // ==================================

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            // The base initialization runs before this class binds the position source or
            // subscribes its handlers.
            base.OnInitialize(dependencies);

            PositionProperty.Source = Transform.GlobalPositionProperty;

            // Handlers are attached here rather than in the constructor. OnDestroy detaches
            // exactly these same five handlers.
            VisualStateProperty.ValueChanged += HandleVisualStateChanged;
            HorizontalAxisProperty.ValueChanged += HandleAxisChanged;
            VerticalAxisProperty.ValueChanged += HandleAxisChanged;
            PositionProperty.ValueChanged += HandlePositionChanged;
            TintProperty.ValueChanged += HandleTintChanged;
            Knot.Modified += HandleKnotModifiedChanged;

            // The delegates must exist before the Position write below, because that write reads
            // the knot through the getters.
            UpdateBindings();
            // Seeds the gizmo from the knot. For example, horizontal ParameterT and vertical
            // ValueY on a two-value knot with parameter 0.3 and value (1, 2) gives (0.3, 2, 0).
            // This write happens outside the guard, so the position handler may push the same
            // values back into the knot.
            Position = new Real3(GetHorizontalKnotPosition?.Invoke() ?? 0, GetVerticalKnotPosition?.Invoke() ?? 0, 0);
        }

        protected override void OnDestroy()
        {
            // Teardown mirrors OnInitialize. It unbinds the source, detaches the same handlers,
            // and drops the delegates before the base cleanup runs.
            PositionProperty.Source = null;

            VisualStateProperty.ValueChanged -= HandleVisualStateChanged;
            HorizontalAxisProperty.ValueChanged -= HandleAxisChanged;
            VerticalAxisProperty.ValueChanged -= HandleAxisChanged;
            PositionProperty.ValueChanged -= HandlePositionChanged;
            TintProperty.ValueChanged -= HandleTintChanged;
            Knot.Modified -= HandleKnotModifiedChanged;

            // Nulling the delegates drops the knot references captured in their closures. Any
            // later call made through the ?. operators then becomes a no-op.
            UpdateHorizontalKnotData = null;
            UpdateVerticalKnotData = null;
            GetHorizontalKnotPosition = null;
            GetVerticalKnotPosition = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Recomputes both plot-mode configs from the current VisualState. The constructor calls
        /// it, and so do the tint and visual-state handlers.
        /// </summary>
        private void UpdateRenderConfig()
        {
            var surfaceConfig = GetSurfaceConfig(ViewMode.Plot);
            UpdateSurfaceConfig(surfaceConfig, VisualState);

            var wireframeConfig = GetWireframeConfig(ViewMode.Plot);
            UpdateWireframeConfig(wireframeConfig, VisualState);
        }

        /// <summary>
        /// Surface colors depend only on the state. Idle states use fixed grays, selected states
        /// use hue 0.14 and active states use hue 0.07, each with lightness 0.5, 0.8 or 0.2 for
        /// base, hovered and pushed.
        /// </summary>
        private void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state)
        {
            switch (state)
            {
                // The three idle states are the only ones that turn Graticule on.
                case BasicVisualState.IdleBase:
                    config.Tint = new Color(72, 72, 72, 255);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.IdleHovered:
                    config.Tint = new Color(128, 128, 128, 255);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.IdlePushed:
                    config.Tint = new Color(16, 16, 16, 255);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedBase:
                    config.Tint = Color.FromHSL(0.14, 1, 0.5);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedHovered:
                    config.Tint = Color.FromHSL(0.14, 1, 0.8);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.SelectedPushed:
                    config.Tint = Color.FromHSL(0.14, 1, 0.2);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActiveBase:
                    config.Tint = Color.FromHSL(0.07, 1, 0.5);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActiveHovered:
                    config.Tint = Color.FromHSL(0.07, 1, 0.8);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.ActivePushed:
                    config.Tint = Color.FromHSL(0.07, 1, 0.2);
                    config.Visible = Logical.True;
                    config.Graticule = Logical.False;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 102;
                    break;
                case BasicVisualState.GeneralFaint:
                    // GeneralFaint and ShadowCopy throw NotSupportedException, and any unlisted
                    // value throws ArgumentOutOfRangeException. A new state therefore needs a case
                    // here and in UpdateWireframeConfig.
                    throw new NotSupportedException();
                case BasicVisualState.GeneralHidden:
                    // The hidden state only clears visibility. Tint, graticule, blending and
                    // render layer keep whatever an earlier state wrote into this config.
                    config.Visible = Logical.False;
                    break;
                case BasicVisualState.ShadowCopy:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // These settings are applied after the switch to every state that does not throw, the
            // hidden state included.
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Billboard = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Lighting = LightingMode.Unlit;
        }

        /// <summary>
        /// Wireframe color comes from the Tint property rather than a fixed table. Base states use
        /// Tint as is, hovered states use Tint.MakeLightest and pushed states use Tint.MakeDarkest,
        /// with thickness 2 for base and 3 for the rest.
        /// </summary>
        private void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state)
        {
            switch (state)
            {
                case BasicVisualState.IdleBase:
                    config.Tint = Tint;
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    // The wireframe uses render layer 103, while the surface config uses 102.
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.IdleHovered:
                    config.Tint = Tint.MakeLightest;
                    config.Thickness = 3;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.IdlePushed:
                    config.Tint = Tint.MakeDarkest;
                    config.Thickness = 3;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.SelectedBase:
                    config.Tint = Tint;
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.SelectedHovered:
                    config.Tint = Tint.MakeLightest;
                    config.Thickness = 3;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.SelectedPushed:
                    config.Tint = Tint.MakeDarkest;
                    config.Thickness = 3;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.ActiveBase:
                    config.Tint = Tint;
                    config.Thickness = 2;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.ActiveHovered:
                    config.Tint = Tint.MakeLightest;
                    config.Thickness = 3;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.ActivePushed:
                    config.Tint = Tint.MakeDarkest;
                    config.Thickness = 3;
                    config.Visible = Logical.True;
                    config.Blending = BlendingMode.Opaque;
                    config.RenderLayer = 103;
                    break;
                case BasicVisualState.GeneralFaint:
                    throw new NotSupportedException();
                // As with the surface, only visibility is cleared here, so the earlier tint and
                // thickness remain in the config.
                case BasicVisualState.GeneralHidden:
                    config.Visible = Logical.False;
                    break;
                case BasicVisualState.ShadowCopy:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // Applied after the switch to every state that does not throw.
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Billboard = Logical.True;
        }

        /// <summary>
        /// Does nothing until Mesh exists. The constructor calls it once, and nothing else in this
        /// class rebuilds the mesh.
        /// </summary>
        private void UpdateMesh()
        {
            if (Mesh == null)
                return;

            // Fills Mesh with a circle centered on Real3.Zero, using the constants 0.125 and 8.
            MeshBuilder.CreateCircle(Mesh, Real3.Zero, 0.125, 8);
        }

        /// <summary>
        /// Picks the delegate overloads by the knot's runtime type, then shows the gizmo only when
        /// all four delegates could be built for the current axis pair.
        /// </summary>
        private void UpdateBindings()
        {
            // The type patterns are tested in order. A knot matching none of them leaves the four
            // delegates holding whatever they held before.
            switch (Knot)
            {
                case ISplineKnotReal splineKnotX:
                {
                    UpdateHorizontalKnotData = CreateUpdateAction(splineKnotX, HorizontalAxis);
                    UpdateVerticalKnotData = CreateUpdateAction(splineKnotX, VerticalAxis);
                    GetHorizontalKnotPosition = CreatePositionFunc(splineKnotX, HorizontalAxis);
                    GetVerticalKnotPosition = CreatePositionFunc(splineKnotX, VerticalAxis);
                    break;
                }
                case ISplineKnotReal2 splineKnotXY:
                {
                    UpdateHorizontalKnotData = CreateUpdateAction(splineKnotXY, HorizontalAxis);
                    UpdateVerticalKnotData = CreateUpdateAction(splineKnotXY, VerticalAxis);
                    GetHorizontalKnotPosition = CreatePositionFunc(splineKnotXY, HorizontalAxis);
                    GetVerticalKnotPosition = CreatePositionFunc(splineKnotXY, VerticalAxis);
                    break;
                }
                case ISplineKnotReal3 splineKnotXYZ:
                {
                    UpdateHorizontalKnotData = CreateUpdateAction(splineKnotXYZ, HorizontalAxis);
                    UpdateVerticalKnotData = CreateUpdateAction(splineKnotXYZ, VerticalAxis);
                    GetHorizontalKnotPosition = CreatePositionFunc(splineKnotXYZ, HorizontalAxis);
                    GetVerticalKnotPosition = CreatePositionFunc(splineKnotXYZ, VerticalAxis);
                    break;
                }
                case ISplineKnotReal4 splineKnotXYZW:
                {
                    UpdateHorizontalKnotData = CreateUpdateAction(splineKnotXYZW, HorizontalAxis);
                    UpdateVerticalKnotData = CreateUpdateAction(splineKnotXYZW, VerticalAxis);
                    GetHorizontalKnotPosition = CreatePositionFunc(splineKnotXYZW, HorizontalAxis);
                    GetVerticalKnotPosition = CreatePositionFunc(splineKnotXYZW, VerticalAxis);
                    break;
                }
            }

            // Any null delegate hides the gizmo. For example, a one-value knot has no ValueY, so
            // the pair ParameterT and ValueY produces a null vertical setter and Visible becomes
            // false.
            if (UpdateHorizontalKnotData == null || UpdateVerticalKnotData == null || GetHorizontalKnotPosition == null || GetVerticalKnotPosition == null)
                Visible = false;
            else
                Visible = true;
        }

        /// <summary>
        /// For a one-value knot only ParameterT and ValueX are mapped, and ValueX replaces the
        /// whole scalar value.
        /// </summary>
        private Action<double> CreateUpdateAction(ISplineKnotReal knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return t => knot.Parameter = t;
                case CurveAxis.ValueX:
                    return x => knot.Value = x;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The vector overloads read the current value, replace one component via Set, and assign
        /// the result back, because Value is written as a whole.
        /// </summary>
        private Action<double> CreateUpdateAction(ISplineKnotReal2 knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return t => knot.Parameter = t;
                case CurveAxis.ValueX:
                    // For example, with value (1, 2) and x = 5, Real2.Set((1, 2), 0, 5) is
                    // assigned back as the value with index 0 replaced by 5.
                    return x => knot.Value = Real2.Set(knot.Value, 0ul, x);
                case CurveAxis.ValueY:
                    return y => knot.Value = Real2.Set(knot.Value, 1ul, y);
                default:
                    return null;
            }
        }

        private Action<double> CreateUpdateAction(ISplineKnotReal3 knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return t => knot.Parameter = t;
                case CurveAxis.ValueX:
                    return x => knot.Value = Real3.Set(knot.Value, 0ul, x);
                case CurveAxis.ValueY:
                    return y => knot.Value = Real3.Set(knot.Value, 1ul, y);
                case CurveAxis.ValueZ:
                    return z => knot.Value = Real3.Set(knot.Value, 2ul, z);
                default:
                    return null;
            }
        }

        private Action<double> CreateUpdateAction(ISplineKnotReal4 knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return t => knot.Parameter = t;
                case CurveAxis.ValueX:
                    return x => knot.Value = Real4.Set(knot.Value, 0ul, x);
                case CurveAxis.ValueY:
                    return y => knot.Value = Real4.Set(knot.Value, 1ul, y);
                case CurveAxis.ValueZ:
                    return z => knot.Value = Real4.Set(knot.Value, 2ul, z);
                case CurveAxis.ValueW:
                    return w => knot.Value = Real4.Set(knot.Value, 3ul, w);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The getter overloads match the setters axis for axis. A setter and a getter built for
        /// the same knot and axis are therefore both null or both non-null.
        /// </summary>
        private Func<double> CreatePositionFunc(ISplineKnotReal knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return () => knot.Parameter;
                case CurveAxis.ValueX:
                    return () => knot.Value;
                default:
                    return null;
            }
        }

        private Func<double> CreatePositionFunc(ISplineKnotReal2 knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return () => knot.Parameter;
                case CurveAxis.ValueX:
                    return () => knot.Value.X;
                case CurveAxis.ValueY:
                    return () => knot.Value.Y;
                default:
                    return null;
            }
        }

        private Func<double> CreatePositionFunc(ISplineKnotReal3 knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return () => knot.Parameter;
                case CurveAxis.ValueX:
                    return () => knot.Value.X;
                case CurveAxis.ValueY:
                    return () => knot.Value.Y;
                case CurveAxis.ValueZ:
                    return () => knot.Value.Z;
                default:
                    return null;
            }
        }

        private Func<double> CreatePositionFunc(ISplineKnotReal4 knot, CurveAxis axis)
        {
            switch (axis)
            {
                case CurveAxis.ParameterT:
                    return () => knot.Parameter;
                case CurveAxis.ValueX:
                    return () => knot.Value.X;
                case CurveAxis.ValueY:
                    return () => knot.Value.Y;
                case CurveAxis.ValueZ:
                    return () => knot.Value.Z;
                case CurveAxis.ValueW:
                    return () => knot.Value.W;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Turns a screen-space size into a world-space distance at the depth of worldPos. The
        /// point goes from world to view to clip and onto the screen, is offset by screenSize
        /// divided by view.ScreenResolution, and then comes back to world space.
        /// </summary>
        private double FindColliderRadius(WorkspaceView view, Real3 worldPos, Real2 screenSize)
        {
            var worldPos1 = worldPos;
            var viewPos1 = view.WorldToView(worldPos1);
            var clipPos1 = view.ViewToClip(viewPos1); // create a clip position

            var screenPos2 = view.ClipToScreen(clipPos1) + (screenSize / view.ScreenResolution); // then convert it to screen pos
            // Reusing clipPos1.Z keeps the offset point at the original depth, so the two world
            // points differ only by the screen offset.
            var clipPos2 = view.ScreenToClip(screenPos2, clipPos1.Z); // and back to clip pos

            var viewPos2 = view.ClipToView(clipPos2);
            var worldPos2 = view.ViewToWorld(viewPos2);

            // The result is the world-space length that the given screen size covers at that
            // depth.
            return Function.Distance(worldPos1, worldPos2);
        }

        private void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            // Skipped while the guard is held, which is the case while the knot or axis handler is
            // itself setting Position.
            if (KnotSync.TryEnter())
            {
                // Z is dropped, and the horizontal setter runs before the vertical one. For
                // example, position (0.5, 4, 0) with ParameterT and ValueY sets the parameter to
                // 0.5, then writes 4 into value index 1.
                UpdateHorizontalKnotData?.Invoke(Position.X);
                UpdateVerticalKnotData?.Invoke(Position.Y);
                KnotSync.Exit();
            }
        }

        /// <summary>
        /// Pulls the knot's current values into Position when the knot raises Modified. If Modified
        /// fires while HandlePositionChanged holds the guard, it is ignored, which keeps a pushed
        /// value from coming straight back.
        /// </summary>
        private void HandleKnotModifiedChanged(object sender, SplineKnotModifiedArgs e)
        {
            if (KnotSync.TryEnter())
            {
                // Axes without a getter fall back to 0, although UpdateBindings hides the gizmo in
                // that case.
                Position = new Real3(GetHorizontalKnotPosition?.Invoke() ?? 0, GetVerticalKnotPosition?.Invoke() ?? 0, 0);
                KnotSync.Exit();
            }
        }

        /// <summary>
        /// Tint feeds the wireframe colors, so both configs are rebuilt from the current visual
        /// state.
        /// </summary>
        private void HandleTintChanged(object sender, ValueChangedArgs<Color> e)
        {
            UpdateRenderConfig();
        }

        /// <summary>
        /// Rebuilds the delegates for the new axis pair, then repositions the gizmo from the knot.
        /// Holding the guard keeps that reposition from being written back into the knot.
        /// </summary>
        private void HandleAxisChanged(object sender, ValueChangedArgs<ulong> e)
        {
            if (KnotSync.TryEnter())
            {
                // UpdateBindings may also change Visible when the new axis has no component on
                // this knot type.
                UpdateBindings();
                Position = new Real3(GetHorizontalKnotPosition?.Invoke() ?? 0, GetVerticalKnotPosition?.Invoke() ?? 0, 0);
                KnotSync.Exit();
            }
        }

        /// <summary>
        /// Every visual-state change rebuilds both render configs, and a state the switches do not
        /// support throws from here.
        /// </summary>
        private void HandleVisualStateChanged(object sender, EventArgs e)
        {
            UpdateRenderConfig();
        }

        // ==================================
        // Constructors
        // ==================================

        public SplineKnotGizmo(ISplineKnot knot, CurveAxis horizontalAxis, CurveAxis verticalAxis, Color tint)
        {
            // The knot is fixed for the gizmo's lifetime: its property is neither editable nor
            // mutable, and OnInitialize and OnDestroy both subscribe through it.
            var knotProp = new PropertyEntity()
            {
                Caption = Text.Format.Caption(nameof(Knot)),
                Type = typeof(ISplineKnot),
                Value = knot,
                Editable = false,
                Mutable = false,
            };
            KnotProperty = knotProp;
            AddFeature(knotProp);

            // Axis enums are stored as ulong values, which the axis getters and the
            // ValueChanged<ulong> handler rely on.
            var horizontalAxisProp = new PropertyEnumeration()
            {
                Caption = Text.Format.Caption(nameof(HorizontalAxis)),
                Type = typeof(CurveAxis),
                Value = (ulong)horizontalAxis,
                Editable = false,
            };
            HorizontalAxisProperty = horizontalAxisProp;
            AddFeature(horizontalAxisProp);

            var verticalAxisProp = new PropertyEnumeration()
            {
                Caption = Text.Format.Caption(nameof(VerticalAxis)),
                Type = typeof(CurveAxis),
                Value = (ulong)verticalAxis,
                Editable = false,
            };
            VerticalAxisProperty = verticalAxisProp;
            AddFeature(verticalAxisProp);

            // Position gets no initial value here. OnInitialize assigns its source and seeds it
            // from the knot.
            var posProp = new PropertyReal3()
            {
                Caption = Text.Format.Caption(nameof(Position)),
            };
            PositionProperty = posProp;
            AddFeature(posProp);

            // Tint must exist before UpdateRenderConfig below, because the wireframe config reads
            // it through the Tint getter.
            var tintProp = new PropertyColor()
            {
                Caption = nameof(Tint),
                Value = tint,
            };
            TintProperty = tintProp;
            AddFeature(tintProp);

            // Runs after every property is created. Handlers are not attached until OnInitialize,
            // so none of this class's sync handlers run during these calls.
            UpdateMesh();
            UpdateVisualState();
            UpdateRenderConfig();
        }
    }
}
