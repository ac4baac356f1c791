/*
 * Abstract three-axis transform gizmo that picks its axis handle type from the runtime subclass
 * and parents the three handles under itself. Each handle's ManipulationActive change reaches
 * HandleDraggingActiveChanged. That handler ORs the three flags into this gizmo's own
 * ManipulationActive and picks the first active axis in X, Y, Z order. While a handle is active,
 * ShowAxisLine gives this entity a long line along that axis in the handle's Tint, shows it, and
 * hides all three handles. When none is active it hides itself and shows the handles again.
 */
namespace Ixbera.Main
{
    using System;
    using Ixbera.Base;
    using Text = Ixbera.Base.Text;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;
    using Ixbera.Main.Design;

    public abstract class GizmoTransform : GizmoEntity
    {
        public GizmoTransformAxis AxisX { get; }

        public GizmoTransformAxis AxisY { get; }

        public GizmoTransformAxis AxisZ { get; }

        public GizmoPivot Pivot { get; }

        /// <summary>
        /// Mirrors ManipulationActiveProperty; only the class and its subclasses can set it, and
        /// HandleDraggingActiveChanged keeps it equal to the OR of the three axes.
        /// </summary>
        public bool ManipulationActive
        {
            get => ManipulationActiveProperty.Boolean;
            protected set => ManipulationActiveProperty.Boolean = value;
        }

        public PropertyLogical ManipulationActiveProperty { get;  }

        public GizmoTransform(GizmoPivot pivot) : base()
        {
            // A null pivot throws before any handle is created.
            Pivot = pivot ?? throw new ArgumentNullException(nameof(pivot));

            // In a base constructor `this` already has the derived runtime type, so the pattern
            // match picks the handle type of the concrete subclass: position, rotation or scale
            // handles for the three axes X1, X2 and X3.
            switch (this)
            {
                case GizmoTransformPosition position:
                    AxisX = new GizmoTransformPositionAxis(Real3.Axis.X1);
                    AxisY = new GizmoTransformPositionAxis(Real3.Axis.X2);
                    AxisZ = new GizmoTransformPositionAxis(Real3.Axis.X3);
                    break;

                case GizmoTransformRotation rotation:
                    AxisX = new GizmoTransformRotationAxis(Real3.Axis.X1);
                    AxisY = new GizmoTransformRotationAxis(Real3.Axis.X2);
                    AxisZ = new GizmoTransformRotationAxis(Real3.Axis.X3);
                    break;

                case GizmoTransformScale scale:
                    AxisX = new GizmoTransformScaleAxis(Real3.Axis.X1);
                    AxisY = new GizmoTransformScaleAxis(Real3.Axis.X2);
                    AxisZ = new GizmoTransformScaleAxis(Real3.Axis.X3);
                    break;

                // Any other subclass of GizmoTransform fails here, so a new transform kind needs
                // its own case before it can be constructed.
                default: throw new Exception();
            }

            // Caption is built from the property name; the flag starts False, since no handle is
            // active at construction.
            var manipulationActiveProperty = new PropertyLogical() { Caption = Text.Format.Caption(nameof(ManipulationActive)) };
            manipulationActiveProperty.Value = Logical.False;
            AddFeature(ManipulationActiveProperty = manipulationActiveProperty);

            // Each handle gets a fixed Design-mode surface tint (X red, Y green, Z blue) and the
            // same change handler; the handler reads all three flags, so it does not matter which
            // handle raised the event.
            AxisX.Parent = this;
            AxisX.GetSurfaceConfig(ViewMode.Design).Tint = Color.Red;
            AxisX.ManipulationActiveProperty.ValueChanged += HandleDraggingActiveChanged;

            AxisY.Parent = this;
            AxisY.GetSurfaceConfig(ViewMode.Design).Tint = Color.Green;
            AxisY.ManipulationActiveProperty.ValueChanged += HandleDraggingActiveChanged;

            AxisZ.Parent = this;
            AxisZ.GetSurfaceConfig(ViewMode.Design).Tint = Color.Blue;
            AxisZ.ManipulationActiveProperty.ValueChanged += HandleDraggingActiveChanged;

            CreateSurfaceConfig1();
        }

        /// <summary>
        /// This entity's own surface configs for all six view modes: visible, clear tint, edges
        /// only, back faces culled, no rescaling, layer 100. The entity itself starts hidden only
        /// once ShowAxisLine(null) sets Visible to false.
        /// </summary>
        private void CreateSurfaceConfig1()
        {
            var viewModelConfig = GetSurfaceConfig(ViewMode.Model);
            viewModelConfig.Tint = Color.Clear;
            viewModelConfig.Graticule = Logical.False;
            viewModelConfig.Pointer = Logical.False;
            viewModelConfig.Clipped = Logical.False;
            viewModelConfig.Bounding = BoundingMode.None;
            viewModelConfig.Visible = Logical.True;
            viewModelConfig.Mapping = MappingMode.None;
            viewModelConfig.Rescaling = Logical.False;
            // Edges filling on a line-segment mesh means the axis line is drawn through the
            // wireframe configs rather than as a surface.
            viewModelConfig.Filling = FillingMode.Edges;
            viewModelConfig.Culling = CullingMode.BackFaces;
            viewModelConfig.Blending = BlendingMode.Opaque;
            viewModelConfig.Lighting = LightingMode.Unlit;
            viewModelConfig.RenderLayer = 100;

            var designModelConfig = GetSurfaceConfig(ViewMode.Design);
            designModelConfig.Tint = Color.Clear;
            designModelConfig.Graticule = Logical.False;
            designModelConfig.Pointer = Logical.False;
            designModelConfig.Clipped = Logical.False;
            designModelConfig.Bounding = BoundingMode.None;
            designModelConfig.Visible = Logical.True;
            designModelConfig.Mapping = MappingMode.None;
            designModelConfig.Rescaling = Logical.False;
            designModelConfig.Filling = FillingMode.Edges;
            designModelConfig.Culling = CullingMode.BackFaces;
            designModelConfig.Blending = BlendingMode.Opaque;
            designModelConfig.Lighting = LightingMode.Unlit;
            designModelConfig.RenderLayer = 100;

            var sculptingModelConfig = GetSurfaceConfig(ViewMode.Sculpting);
            sculptingModelConfig.Tint = Color.Clear;
            sculptingModelConfig.Graticule = Logical.False;
            sculptingModelConfig.Pointer = Logical.False;
            sculptingModelConfig.Clipped = Logical.False;
            sculptingModelConfig.Bounding = BoundingMode.None;
            sculptingModelConfig.Visible = Logical.True;
            sculptingModelConfig.Mapping = MappingMode.None;
            sculptingModelConfig.Rescaling = Logical.False;
            sculptingModelConfig.Filling = FillingMode.Edges;
            sculptingModelConfig.Culling = CullingMode.BackFaces;
            sculptingModelConfig.Blending = BlendingMode.Opaque;
            sculptingModelConfig.Lighting = LightingMode.Unlit;
            sculptingModelConfig.RenderLayer = 100;

            var projectionModelConfig = GetSurfaceConfig(ViewMode.Projection);
            projectionModelConfig.Tint = Color.Clear;
            projectionModelConfig.Graticule = Logical.False;
            projectionModelConfig.Pointer = Logical.False;
            projectionModelConfig.Clipped = Logical.False;
            projectionModelConfig.Bounding = BoundingMode.None;
            projectionModelConfig.Visible = Logical.True;
            projectionModelConfig.Mapping = MappingMode.None;
            projectionModelConfig.Rescaling = Logical.False;
            projectionModelConfig.Filling = FillingMode.Edges;
            projectionModelConfig.Culling = CullingMode.BackFaces;
            projectionModelConfig.Blending = BlendingMode.Opaque;
            projectionModelConfig.Lighting = LightingMode.Unlit;
            projectionModelConfig.RenderLayer = 100;


            var isosurfaceModelConfig = GetSurfaceConfig(ViewMode.Isosurface);
            isosurfaceModelConfig.Tint = Color.Clear;
            isosurfaceModelConfig.Graticule = Logical.False;
            isosurfaceModelConfig.Pointer = Logical.False;
            isosurfaceModelConfig.Clipped = Logical.False;
            isosurfaceModelConfig.Bounding = BoundingMode.None;
            isosurfaceModelConfig.Visible = Logical.True;
            isosurfaceModelConfig.Mapping = MappingMode.None;
            isosurfaceModelConfig.Rescaling = Logical.False;
            isosurfaceModelConfig.Filling = FillingMode.Edges;
            isosurfaceModelConfig.Culling = CullingMode.BackFaces;
            isosurfaceModelConfig.Blending = BlendingMode.Opaque;
            isosurfaceModelConfig.Lighting = LightingMode.Unlit;
            isosurfaceModelConfig.RenderLayer = 100;


            var customModelConfig = GetSurfaceConfig(ViewMode.Custom);
            customModelConfig.Tint = Color.Clear;
            customModelConfig.Graticule = Logical.False;
            customModelConfig.Pointer = Logical.False;
            customModelConfig.Clipped = Logical.False;
            customModelConfig.Bounding = BoundingMode.None;
            customModelConfig.Visible = Logical.True;
            customModelConfig.Mapping = MappingMode.None;
            customModelConfig.Rescaling = Logical.False;
            customModelConfig.Filling = FillingMode.Edges;
            customModelConfig.Culling = CullingMode.BackFaces;
            customModelConfig.Blending = BlendingMode.Opaque;
            customModelConfig.Lighting = LightingMode.Unlit;
            customModelConfig.RenderLayer = 100;
        }

        /// <summary>
        /// Copies the active handle's Tint into this entity's wireframe config for every view mode,
        /// so the guide line takes that handle's colour; it runs on each activation, overwriting
        /// the previous axis's colour.
        /// </summary>
        private void CreateWireframeConfig1(GizmoTransformAxis axis)
        {
            var viewModelConfig = GetWireframeConfig(ViewMode.Model);
            viewModelConfig.Tint = axis.Tint;
            viewModelConfig.Thickness = 1f;
            viewModelConfig.Clipped = Logical.False;
            viewModelConfig.Bounding = BoundingMode.None;
            viewModelConfig.Visible = Logical.True;
            viewModelConfig.Blending = BlendingMode.Opaque;
            viewModelConfig.RenderLayer = 100;

            var designModelConfig = GetWireframeConfig(ViewMode.Design);
            designModelConfig.Tint = axis.Tint;
            designModelConfig.Thickness = 1f;
            designModelConfig.Clipped = Logical.False;
            designModelConfig.Bounding = BoundingMode.None;
            designModelConfig.Visible = Logical.True;
            designModelConfig.Blending = BlendingMode.Opaque;
            designModelConfig.RenderLayer = 100;

            var sculptingModelConfig = GetWireframeConfig(ViewMode.Sculpting);
            sculptingModelConfig.Tint = axis.Tint;
            sculptingModelConfig.Thickness = 1f;
            sculptingModelConfig.Clipped = Logical.False;
            sculptingModelConfig.Bounding = BoundingMode.None;
            sculptingModelConfig.Visible = Logical.True;
            sculptingModelConfig.Blending = BlendingMode.Opaque;
            sculptingModelConfig.RenderLayer = 100;

            var projectionModelConfig = GetWireframeConfig(ViewMode.Projection);
            projectionModelConfig.Tint = axis.Tint;
            projectionModelConfig.Thickness = 1f;
            projectionModelConfig.Clipped = Logical.False;
            projectionModelConfig.Bounding = BoundingMode.None;
            projectionModelConfig.Visible = Logical.True;
            projectionModelConfig.Blending = BlendingMode.Opaque;
            projectionModelConfig.RenderLayer = 100;

            var isosurfaceModelConfig = GetWireframeConfig(ViewMode.Isosurface);
            isosurfaceModelConfig.Tint = axis.Tint;
            isosurfaceModelConfig.Thickness = 1f;
            isosurfaceModelConfig.Clipped = Logical.False;
            isosurfaceModelConfig.Bounding = BoundingMode.None;
            isosurfaceModelConfig.Visible = Logical.True;
            isosurfaceModelConfig.Blending = BlendingMode.Opaque;
            isosurfaceModelConfig.RenderLayer = 100;

            var customModelConfig = GetWireframeConfig(ViewMode.Custom);
            customModelConfig.Tint = axis.Tint;
            customModelConfig.Thickness = 1f;
            customModelConfig.Clipped = Logical.False;
            customModelConfig.Bounding = BoundingMode.None;
            customModelConfig.Visible = Logical.True;
            customModelConfig.Blending = BlendingMode.Opaque;
            customModelConfig.RenderLayer = 100;
        }

        /// <summary>
        /// A non-null handle switches to "guide line" display: the line takes the handle's colour
        /// and axis, this entity is shown, and every handle is hidden, including the active one.
        /// Null reverses the visibility and leaves the mesh and colours as they were.
        /// </summary>
        private void ShowAxisLine(GizmoTransformAxis gizmo)
        {
            if (gizmo != null)
            {
                CreateWireframeConfig1(gizmo);

                if (Mesh != null)
                {
                    // The segment spans from -100000 to +100000 along the handle's axis, around
                    // this entity's local origin, so it reads as an unbounded axis line. It is
                    // skipped when Mesh is null, but visibility still changes.
                    MeshBuilder.CreateLineSegment(Mesh,
                        Real3.FromAxis(gizmo.Axis) * -100000,
                        Real3.FromAxis(gizmo.Axis) * +100000);
                }

                Visible = true;
                AxisX.Visible = false;
                AxisY.Visible = false;
                AxisZ.Visible = false;
            }
            else
            {
                Visible = false;
                AxisX.Visible = true;
                AxisY.Visible = true;
                AxisZ.Visible = true;
            }
        }


        /// <summary>
        /// Runs on every change of any handle's flag. Example: X goes True, so ManipulationActive
        /// becomes True and the line is drawn along X. When X goes back to False with Y and Z
        /// inactive, ManipulationActive becomes False and ShowAxisLine(null) restores the handles.
        /// </summary>
        private void HandleDraggingActiveChanged(object sender, ValueChangedArgs<Logical> e)
        {
            ManipulationActive = AxisX.ManipulationActive ||
                                 AxisY.ManipulationActive ||
                                 AxisZ.ManipulationActive;

            // If several handles are active at once, X takes priority over Y and Y over Z for the
            // guide line.
            if (AxisX.ManipulationActive)
            {
                ShowAxisLine(AxisX);
            }
            else if (AxisY.ManipulationActive)
            {
                ShowAxisLine(AxisY);
            }
            else if (AxisZ.ManipulationActive)
            {
                ShowAxisLine(AxisZ);
            }
            else
            {
                ShowAxisLine(null);
            }
        }
    }
}
