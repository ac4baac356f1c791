/*
 * Builds one axis handle of a transform gizmo. The handle is an entity tied to a single axis. Its
 * mesh is imported from an STL model chosen by the subclass, and its surface and wireframe are
 * tinted red, green or blue by that axis. The constructor first registers three properties as
 * features, then imports the model and waits for it, then writes the render settings for each
 * listed view mode. Subclasses read Axis to choose ModelFilepath, and set ManipulationActive and
 * ManipulationReference from their mouse handlers to carry a drag from one event to the next.
 */
using Ixbera.Base;
using Text = Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    public abstract class GizmoTransformAxis : GizmoEntity
    {
        /// <summary>
        /// Path of the STL model that the constructor imports into Mesh. It is read while the base
        /// constructor is still running, so an override can rely on Axis, which is already set by
        /// then, but not on anything the subclass constructor assigns.
        /// </summary>
        protected abstract string ModelFilepath { get; }

        /// <summary>
        /// Computed from Axis on every read: X1, X2 and X3 give red, green and blue, and any other
        /// value gives Color.Clear. The render configs copy this value once, during construction.
        /// </summary>
        public Color Tint
        {
            get
            {
                switch (Axis)
                {
                    case Real3.Axis.X1:
                        return Color.Red;

                    case Real3.Axis.X2:
                        return Color.Green;

                    case Real3.Axis.X3:
                        return Color.Blue;

                    default:
                        return Color.Clear;
                }
            }
        }

        /// <summary>
        /// The enumeration property stores a ulong, so the value is cast back to the axis type on
        /// each read.
        /// </summary>
        public Real3.Axis Axis => (Real3.Axis)AxisProperty.Value;

        /// <summary>
        /// True from a primary press that hits this handle until the next primary release. The
        /// subclasses check it before applying any cursor movement.
        /// </summary>
        public bool ManipulationActive
        {
            get => ManipulationActiveProperty.Boolean;

            protected set => ManipulationActiveProperty.Boolean = value;
        }

        /// <summary>
        /// Last projected drag point in world space. Subclasses overwrite it after each applied
        /// step, so each move acts only on the change since the previous event. They reset it to
        /// Real3.Zero on release.
        /// </summary>
        public Real3 ManipulationReference
        {
            get => ManipulationReferenceProperty.Value;

            protected set => ManipulationReferenceProperty.Value = value;
        }

        public PropertyEnumeration AxisProperty { get; }

        public PropertyLogical ManipulationActiveProperty { get; }

        public PropertyReal3 ManipulationReferenceProperty { get; }

        /// <summary>
        /// Gives the model surface the same settings in each of the six view modes set here: the
        /// axis tint, no graticule, pointer, clipping, bounding or mapping, rescaling on, filled
        /// faces, back faces culled, opaque, unlit, render layer 100. A change to how the handle
        /// looks must be repeated in every block.
        /// </summary>
        private void CreateSurfaceConfig1()
        {
            var config = GetSurfaceConfig(ViewMode.Model);
            config.Tint = Tint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Blending = BlendingMode.Opaque;
            config.Lighting = LightingMode.Unlit;
            config.RenderLayer = 100;

            config = GetSurfaceConfig(ViewMode.Design);
            config.Tint = Tint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Blending = BlendingMode.Opaque;
            config.Lighting = LightingMode.Unlit;
            config.RenderLayer = 100;

            config = GetSurfaceConfig(ViewMode.Sculpting);
            config.Tint = Tint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Blending = BlendingMode.Opaque;
            config.Lighting = LightingMode.Unlit;
            config.RenderLayer = 100;

            config = GetSurfaceConfig(ViewMode.Projection);
            config.Tint = Tint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Blending = BlendingMode.Opaque;
            config.Lighting = LightingMode.Unlit;
            config.RenderLayer = 100;

            config = GetSurfaceConfig(ViewMode.Isosurface);
            config.Tint = Tint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Blending = BlendingMode.Opaque;
            config.Lighting = LightingMode.Unlit;
            config.RenderLayer = 100;

            config = GetSurfaceConfig(ViewMode.Custom);
            config.Tint = Tint;
            config.Graticule = Logical.False;
            config.Pointer = Logical.False;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Mapping = MappingMode.None;
            config.Rescaling = Logical.True;
            config.Filling = FillingMode.Faces;
            config.Culling = CullingMode.BackFaces;
            config.Blending = BlendingMode.Opaque;
            config.Lighting = LightingMode.Unlit;
            config.RenderLayer = 100;
        }

        /// <summary>
        /// Wireframe counterpart of the surface settings. It uses the axis tint, thickness 1.0, no
        /// clipping or bounding, visible, opaque and render layer 100, in the same six view modes.
        /// </summary>
        private void CreateWireframeConfig1()
        {
            var config = GetWireframeConfig(ViewMode.Model);
            config.Tint = Tint;
            config.Thickness = 1.0;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 100;

            config = GetWireframeConfig(ViewMode.Design);
            config.Tint = Tint;
            config.Thickness = 1.0;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 100;

            config = GetWireframeConfig(ViewMode.Sculpting);
            config.Tint = Tint;
            config.Thickness = 1.0;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 100;

            config = GetWireframeConfig(ViewMode.Projection);
            config.Tint = Tint;
            config.Thickness = 1.0;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 100;

            config = GetWireframeConfig(ViewMode.Isosurface);
            config.Tint = Tint;
            config.Thickness = 1.0;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 100;

            config = GetWireframeConfig(ViewMode.Custom);
            config.Tint = Tint;
            config.Thickness = 1.0;
            config.Clipped = Logical.False;
            config.Bounding = BoundingMode.None;
            config.Visible = Logical.True;
            config.Blending = BlendingMode.Opaque;
            config.RenderLayer = 100;
        }

        public GizmoTransformAxis(Real3.Axis axis)
        {
            // The axis must be set first. ModelFilepath and Tint both read it further down, so it
            // has to exist before the import and the config methods run. The property is marked
            // not mutable.
            var axisProperty = new PropertyEnumeration() { Caption = Text.Format.Caption("Axis"), Type = typeof(Real3.Axis) };
            axisProperty.Value = (ulong)axis;
            axisProperty.Mutable = false;
            AxisProperty = axisProperty;
            AddFeature(AxisProperty);

            // The handle starts inactive with a zero reference and stays so until a press hits it.
            var manipulationActiveProperty = new PropertyLogical() { Caption = Text.Format.Caption("ManipulationActive") };
            manipulationActiveProperty.Value = Logical.False;
            ManipulationActiveProperty = manipulationActiveProperty;
            AddFeature(ManipulationActiveProperty);

            var manipulationReferenceProperty = new PropertyReal3() { Caption = Text.Format.Caption("ManipulationReference") };
            manipulationReferenceProperty.Value = Real3.Zero;
            ManipulationReferenceProperty = manipulationReferenceProperty;
            AddFeature(ManipulationReferenceProperty);

            // Execute followed by Await makes the constructor block until the STL import into Mesh
            // has finished, so a constructed handle already holds its geometry.
            var importer = new LegacyModelImporter();
            var task = importer.ImportSTLFile(ModelFilepath, Mesh);
            task.Execute();
            task.Await();

            // Runs last because both methods copy Tint, which depends on the axis set above.
            CreateSurfaceConfig1();
            CreateWireframeConfig1();
        }
    }
}
