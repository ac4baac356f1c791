/*
 * Draws a measurement between two MeasuringNode endpoints as a line with a floating length label.
 * Head and Tail are entity properties; whenever either is reassigned, HandleNodeChanged moves the
 * position subscription from the old node to the new one. Position changes and tool mode changes
 * both end in UpdateDisplay, which recomputes Length, rebuilds the line mesh and places the label.
 * Tint changes re-apply the render configs for every view mode. The constructor registers the
 * properties, then subscribes, then runs each update once so the initial state is applied.
 */
using System;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class MeasuringEdge : GizmoEntity
    {
        #region Dependency

        /// <summary>
        /// The owning tool; its Mode decides label visibility, and its ModeProperty is subscribed
        /// in the constructor.
        /// </summary>
        public MeasuringTool Tool { get; }

        #endregion
        #region Feature

        public MeasuringNode Head
        {
            get => HeadProperty.Value as MeasuringNode;
            set => HeadProperty.Value = value;
        }

        public MeasuringNode Tail
        {
            get => TailProperty.Value as MeasuringNode;
            set => TailProperty.Value = value;
        }

        /// <summary>
        /// Yields null if LabelProperty holds anything that is not an OverlayText.
        /// </summary>
        public OverlayText Label
        {
            get => LabelProperty.Value as OverlayText;
        }

        public Color Tint
        {
            get => TintProperty.Value;
            set => TintProperty.Value = value;
        }

        public double Length
        {
            get => LengthProperty.Value;
            private set => LengthProperty.Value = value;
        }

        public PropertyEntity HeadProperty { get; }
        public PropertyEntity TailProperty { get; }
        public PropertyEntity LabelProperty { get; }
        public PropertyColor TintProperty { get; }
        public PropertyReal LengthProperty { get; }

        #endregion
        #region Privacy

        /// <summary>
        /// Hides the surface in every ViewMode, so the edge is seen only through its wireframe.
        /// </summary>
        void UpdateSurfaceConfig()
        {
            foreach (ViewMode mode in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
            {
                var surfaceConfig = GetSurfaceConfig(mode);

                surfaceConfig.Visible = Logical.False;
                surfaceConfig.Billboard = Logical.False;
                surfaceConfig.Rescaling = Logical.False;
            }
        }

        /// <summary>
        /// Copies the current Tint into every mode's wireframe and uses render layer 100 rather
        /// than the layer 0 used by the isosurface entity's configs.
        /// </summary>
        void UpdateWireframeConfig()
        {
            foreach (ViewMode mode in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
            {
                var wireframeConfig = GetWireframeConfig(mode);

                wireframeConfig.Tint = Tint;
                wireframeConfig.Thickness = 1.0;
                wireframeConfig.Clipped = Logical.False;
                wireframeConfig.Bounding = BoundingMode.None;
                wireframeConfig.Visible = Logical.True;
                wireframeConfig.Billboard = Logical.False;
                wireframeConfig.Blending = BlendingMode.Opaque;
                wireframeConfig.RenderLayer = 100;
            }
        }

        void UpdateDisplay()
        {
            // Nothing is computed until both endpoints are set; Length and the label keep their
            // previous values meanwhile.
            if (Head == null || Tail == null)
                return;

            // For Head at (0,0,0) and Tail at (3,4,0), Length becomes 5 and the label below is
            // placed at the midpoint (1.5,2,0).
            Length = Function.Distance(Head.Position, Tail.Position);

            // Without a mesh only the line geometry is skipped; Length and the label are still
            // updated.
            if (Mesh != null)
                MeshBuilder.CreateLineSegment(Mesh, Head.Position, Tail.Position);

            // The text is read back from LengthProperty after Length was set above, so the label
            // shows that property's own input text rather than a string built here.
            Label.Text = LengthProperty.Input;
            Label.Transform.GlobalPosition = (Head.Position + Tail.Position) / 2.0;
            Label.Foreground = Color.White;

            // The label is shown only while the tool is in Length mode and is rebuilt whenever
            // the tool mode changes.
            if (Tool.Mode == MeasuringTool.ModeType.Length)
                Label.Visible = true;
            else
                Label.Visible = false;
        }

        #endregion
        #region Event

        void HandleTintValueChanged(object sender, ValueChangedArgs<Color> e)
        {
            UpdateSurfaceConfig();
            UpdateWireframeConfig();
        }

        void HandleNodePositionValueChanged(object sender, ValueChangedArgs<Real3> e)
        {
            UpdateDisplay();
        }

        void HandleLabelModeChanged(object sender, ValueChangedArgs<ulong> e)
        {
            UpdateDisplay();
        }

        /// <summary>
        /// Shared by Head and Tail: detaching from the previous node stops its moves from redrawing
        /// this edge, and attaching to the new one makes its moves call UpdateDisplay.
        /// </summary>
        void HandleNodeChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            if (e.PreviousValue is MeasuringNode node0)
                node0.PositionProperty.ValueChanged -= HandleNodePositionValueChanged;

            if (e.CurrentValue is MeasuringNode node1)
                node1.PositionProperty.ValueChanged += HandleNodePositionValueChanged;

            UpdateDisplay();
        }

        #endregion

        public MeasuringEdge(MeasuringTool tool)
        {
            if (tool == null) throw new ArgumentNullException(nameof(tool));

            Tool = tool;

            // Parented to this edge, then stored in LabelProperty, which the Label getter reads.
            OverlayText label = new OverlayText();
            label.Parent = this;

            HeadProperty = AddFeature<PropertyEntity>(0, x =>
            {
                x.Caption = Format.Caption("Head");
                x.Type = typeof(MeasuringNode);
            });

            TailProperty = AddFeature<PropertyEntity>(0, x =>
            {
                x.Caption = Format.Caption("Tail");
                x.Type = typeof(MeasuringNode);
            });

            LabelProperty = AddFeature<PropertyEntity>(0, x =>
            {
                x.Caption = Format.Caption("Label");
                x.Type = typeof(OverlayText);
                x.Value = label;
            });

            TintProperty = AddFeature<PropertyColor>(0, x =>
            {
                x.Caption = Format.Caption("Tint");
                x.Value = Color.Black;
            });

            LengthProperty = AddFeature<PropertyReal>(0, x =>
            {
                x.Caption = Format.Caption("Length");
                x.Precision = 2;
                x.Editable = false;
            });

            // Handlers are attached after the properties receive their initial values, so the
            // three explicit update calls below apply the initial black tint and display.
            TintProperty.ValueChanged += HandleTintValueChanged;
            Tool.ModeProperty.ValueChanged += HandleLabelModeChanged;
            HeadProperty.ValueChanged += HandleNodeChanged;
            TailProperty.ValueChanged += HandleNodeChanged;

            UpdateSurfaceConfig();
            UpdateWireframeConfig();
            UpdateDisplay();
        }
    }
}
