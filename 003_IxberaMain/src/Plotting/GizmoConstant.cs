using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Plotting {
    /// <summary>
    /// Gizmo with a handle to edit a constant in a plot.
    /// </summary>
    public class GizmoConstant : BasicGizmo {
        #region Types
        /// <summary>
        /// Which axis the constant is perpenticular to.
        /// </summary>
        public enum ConstantAxis : ulong {
            /// <summary>
            /// The numbers are stored in AxisProperty as ulong; changing them changes the meaning
            /// of stored values.
            /// </summary>
            Horizontal = 0,
            Vertical = 1,
        }
        #endregion

        #region Members
        /// <summary>
        /// The constant value.
        /// </summary>
        public double Value {
            get { return ValueProperty.Value; }
            set { ValueProperty.Value = value; }
        }
        /// <summary>
        /// The axis along which the constant line is drawn.
        /// </summary>
        public ConstantAxis Axis {
            // Casts straight from the stored ulong; a value outside the enum matches no case in
            // UpdateMesh, so no line is drawn.
            get { return (ConstantAxis)AxisProperty.Value; }
            set { AxisProperty.Value = (ulong)value; }
        }
        /// <summary>
        /// The tint of the edge.
        /// </summary>
        public Color Tint {
            get { return TintProperty.Value; }
            set { TintProperty.Value = value; }
        }
        #endregion

        #region Visuals
        /// <summary>
        /// The constant value property.
        /// </summary>
        public IPropertyReal ValueProperty { get; }
        /// <summary>
        /// The axis property.
        /// </summary>
        public IPropertyEnumeration AxisProperty { get; }
        /// <summary>
        /// The edge tint property.
        /// </summary>
        public IPropertyColor TintProperty { get; }
        #endregion

        /// <summary>
        /// Initialization of library content.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies) {
            base.OnInitialize(dependencies);

            // Subscribe to property changes.
            VisualStateProperty.ValueChanged += HandleVisualStateChanged;
            // Every subscription here must have its removal in OnDestroy, or handlers keep the
            // gizmo alive.
            ValueProperty.ValueChanged += HandleValueChanged;
            AxisProperty.ValueChanged += HandleAxisChanged;
            TintProperty.ValueChanged += HandleTintChanged;
        }
        /// <summary>
        /// Destructor of library content.
        /// </summary>
        protected override void OnDestroy() {
            // Unsubscribe from property changes.
            VisualStateProperty.ValueChanged -= HandleVisualStateChanged;
            ValueProperty.ValueChanged -= HandleValueChanged;
            AxisProperty.ValueChanged -= HandleAxisChanged;
            TintProperty.ValueChanged -= HandleTintChanged;

            base.OnDestroy();
        }

        /// <summary>
        /// Updaes the mesh according to the value.
        /// </summary>
        void UpdateMesh() {
            // Without a mesh there is nothing to draw into, so value and axis changes before it
            // exists are ignored.
            if(Mesh == null) {
                return;
            }
            switch(Axis) {
            case ConstantAxis.Horizontal:
                // The line spans from -1E6 to 1E6 so it reaches across any normal plot range as an
                // endless constant.
                MeshBuilder.CreateLineSegment(Mesh,
                    new Real3(-1E6, Value, 0.0), new Real3(1E6, Value, 0.0));

            break;
            case ConstantAxis.Vertical:
                MeshBuilder.CreateLineSegment(Mesh,
                    new Real3(Value, -1E6, 0.0), new Real3(Value, 1E6, 0.0));

            break;
            }
        }


        /// <summary>
        /// Updates the render config to be in sync with the current state and tint color.
        /// </summary>
        void UpdateRenderConfig() {
            var config1 = GetSurfaceConfig(ViewMode.Plot);
            var config2 = GetWireframeConfig(ViewMode.Plot);
            // Set visual state
            UpdateSurfaceConfig(config1, VisualState);
            UpdateWireframeConfig(config2, VisualState);
        }
        void UpdateSurfaceConfig(SurfaceConfig config, BasicVisualState state) {
            switch(state) {
            default:
                break;
            }
        }
        void UpdateWireframeConfig(WireframeConfig config, BasicVisualState state) {
            switch(state) {
            default:
                // Every visual state gets the same dashed, unclipped, opaque line in the tint,
                // drawn on layer 100, so the handle looks the same whether or not it is selected.
                config.Tint = Tint;
                config.Thickness = 1.0;
                config.Clipped = Logical.False;
                config.Bounding = BoundingMode.None;
                config.Visible = Logical.True;
                config.Blending = BlendingMode.Opaque;
                config.Dashed = Logical.True;
                config.DashLength = 8.0;
                config.RenderLayer = 100;
            break;
            }
        }
        /// <summary>
        /// Updates all render configs when the visual state changes.
        /// </summary>
        void HandleVisualStateChanged(object sender, System.EventArgs e) {
            UpdateRenderConfig();
        }
        /// <summary>
        /// Updates the mesh when the value changes.
        /// </summary>
        void HandleValueChanged(object sender, ValueChangedArgs<double> e) {
            UpdateMesh();
        }
        /// <summary>
        /// Updates the mesh when the axis changes.
        /// </summary>
        void HandleAxisChanged(object sender, ValueChangedArgs<ulong> e) {
            UpdateMesh();
        }
        /// <summary>
        /// Updates the configs when the tint changes.
        /// </summary>
        void HandleTintChanged(object sender, ValueChangedArgs<Color> e) {
            UpdateRenderConfig();
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public GizmoConstant(
            double parameter,
            ConstantAxis axis,
            Color tint
            ) : base() {

            // Create value property.
            AddFeature(ValueProperty = new PropertyReal() {
                Caption = Format.Caption(nameof(Value)),
                Value = parameter,
            }, -1);
            // Create axis property.
            AddFeature(AxisProperty = new PropertyEnumeration() {
                Caption = Format.Caption(nameof(Axis)),
                Type = typeof(ConstantAxis),
                Value = (ulong)axis,
            }, -1);
            // Create edge tint property.
            AddFeature(TintProperty = new PropertyColor() {
                Caption = "Tint",
                Value = tint,
            }, -1);

            // Render config and mesh are set in the constructor because change events only fire
            // for later edits.
            UpdateRenderConfig();
            UpdateMesh();
        }
    }
}
