/*
 * Turns one face of the parent GizmoBounds box, chosen by Direction, into a draggable handle. A
 * left press on this entity starts a drag. Each cursor move projects the cursor onto the line
 * through the last drag point along Direction and stores the result in Offset. UpdateBox then
 * moves the matching Min or Max face of the parent's box to that coordinate, while keeping a
 * minimum thickness. UpdateGeometry separately rebuilds the face quad from the current box and
 * lays the Projection plane over it; Projection's visibility follows this entity's through a
 * handler attached in the constructor.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Main.Input;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    //==================================================
    // C L A S S
    // GizmoBoundsPlane
    //==================================================
    public sealed class GizmoBoundsPlane : GizmoEntity
    {
        //------------------------------
        // P U B L I C   P R O P E R T I E S
        //..............................
        public Real3.Direction Direction { get; }
        /// <summary>
        /// Last cursor point projected onto the drag line; UpdateBox reads only the coordinate on
        /// this plane's own axis.
        /// </summary>
        public Real3 Offset { get; private set; }

        //------------------------------
        // P R I V A T E   P R O P E R T I E S
        //..............................
        private bool DraggingActive { get; set; }
        /// <summary>
        /// Point the current drag line passes through. It is set from the picked hit on press,
        /// moved to each projected point during a drag, and reset to zero on release.
        /// </summary>
        private Real3 DraggingStart { get; set; }
        /// <summary>
        /// Helper plane created in the constructor; UpdateGeometry places it on this face, and
        /// HandleVisibleChanged keeps its visibility equal to this entity's.
        /// </summary>
        private PlaneEntity Projection { get; }

        //------------------------------
        // P U B L I C   M E T H O D S
        //..............................
        public void UpdateBox()
        {
            // Minimum thickness kept on the dragged axis, so a face can't be moved onto or past
            // the opposite face.
            var tolerance = 0.01;

            if (Parent is GizmoBounds bounds)
            {
                var box = bounds.Box;

                // Negative directions move Box.Min and positive directions move Box.Max; the other
                // limit is passed to FromLimits unchanged.
                switch (Direction)
                {
                    case Real3.Direction.NegativeX1:
                        {
                            // d is how far Offset lies outside the min face along X1. If
                            // FromDirection yields (-1,0,0) here, then v.X1 = Min.X1 - d =
                            // Offset.X1, and Min's other coordinates are kept. With Min.X1 = 1 and
                            // Max.X1 = 5: Offset.X1 = 0.3 gives d = 0.7 and v.X1 = 0.3, while
                            // Offset.X1 = 6 gives 6, which is above 4.99 and is clamped to 4.99.
                            double d = box.Min.X1 - Offset.X1;
                            Real3 v = box.Min + Real3.FromDirection(Direction) * d;
                            if (v.X1 > box.Max.X1 - tolerance) { v = new Real3(box.Max.X1 - tolerance, v.X2, v.X3); }
                            bounds.Box = AlignedBox.FromLimits(v, box.Max);
                            break;
                        }
                    case Real3.Direction.PositiveX1:
                        {
                            // Mirror of the negative case on Box.Max: with a (1,0,0) direction,
                            // v.X1 becomes Offset.X1. With Min.X1 = 1, Max.X1 = 5 and Offset.X1 =
                            // 0.5, v.X1 = 0.5 is below 1.01, so it is clamped to 1.01.
                            double d = Offset.X1 - box.Max.X1;
                            Real3 v = box.Max + Real3.FromDirection(Direction) * d;
                            if (v.X1 < box.Min.X1 + tolerance) { v = new Real3(box.Min.X1 + tolerance, v.X2, v.X3); }
                            bounds.Box = AlignedBox.FromLimits(box.Min, v);
                            break;
                        }
                    case Real3.Direction.NegativeX2:
                        {
                            // The X2 cases repeat the X1 logic on the second coordinate; each
                            // clamp replaces only the X2 component of v.
                            double d = box.Min.X2 - Offset.X2;
                            Real3 v = box.Min + Real3.FromDirection(Direction) * d;
                            if (v.X2 > box.Max.X2 - tolerance) { v = new Real3(v.X1, box.Max.X2 - tolerance, v.X3); }
                            bounds.Box = AlignedBox.FromLimits(v, box.Max);
                            break;
                        }
                    case Real3.Direction.PositiveX2:
                        {
                            double d = Offset.X2 - box.Max.X2;
                            Real3 v = box.Max + Real3.FromDirection(Direction) * d;
                            if (v.X2 < box.Min.X2 + tolerance) { v = new Real3(v.X1, box.Min.X2 + tolerance, v.X3); }
                            bounds.Box = AlignedBox.FromLimits(box.Min, v);
                            break;
                        }
                    case Real3.Direction.NegativeX3:
                        {
                            // The X3 cases follow the same pattern, with each clamp replacing only
                            // the X3 component.
                            double d = box.Min.X3 - Offset.X3;
                            Real3 v = box.Min + Real3.FromDirection(Direction) * d;
                            if (v.X3 > box.Max.X3 - tolerance) { v = new Real3(v.X1, v.X2, box.Max.X3 - tolerance); }
                            bounds.Box = AlignedBox.FromLimits(v, box.Max);
                            break;
                        }
                    case Real3.Direction.PositiveX3:
                        {
                            double d = Offset.X3 - box.Max.X3;
                            Real3 v = box.Max + Real3.FromDirection(Direction) * d;
                            if (v.X3 < box.Min.X3 + tolerance) { v = new Real3(v.X1, v.X2, box.Min.X3 + tolerance); }
                            bounds.Box = AlignedBox.FromLimits(box.Min, v);
                            break;
                        }
                }
            }
        }
        public void UpdateGeometry()
        {
            // One quad for the face: four corners, four edges around its rim, and two triangles
            // that split it along a diagonal.
            var vertices = new Real3[4];
            var normals = new Real3[4];
            var edges = new Natural2[4];
            var faces = new Natural3[2];

            // Without a GizmoBounds parent no case runs, and every array keeps its default
            // entries, which are still passed on below.
            if (Parent is GizmoBounds bounds)
            {
                var box = bounds.Box;

                switch (Direction)
                {
                    // Each case pins the face's own axis to Min (negative directions) or Max
                    // (positive directions) and walks the other two axes through Min and Max. All
                    // four normals equal the face direction.
                    case Real3.Direction.NegativeX1:
                        vertices[0] = new Real3(box.Min.X, box.Min.Y, box.Min.Z);
                        vertices[1] = new Real3(box.Min.X, box.Max.Y, box.Min.Z);
                        vertices[2] = new Real3(box.Min.X, box.Min.Y, box.Max.Z);
                        vertices[3] = new Real3(box.Min.X, box.Max.Y, box.Max.Z);
                        normals[0] = Real3.NegativeX1;
                        normals[1] = Real3.NegativeX1;
                        normals[2] = Real3.NegativeX1;
                        normals[3] = Real3.NegativeX1;
                        edges[0] = new Natural2(+2, +3);
                        edges[1] = new Natural2(+3, +1);
                        edges[2] = new Natural2(+1, +0);
                        edges[3] = new Natural2(+0, +2);
                        // Opposite faces use opposite triangle orders. NegativeX1, PositiveX2 and
                        // NegativeX3 list (2,3,1) and (1,0,2), while PositiveX1, NegativeX2 and
                        // PositiveX3 use (0,1,3) and (3,2,0). In each case the edge loop follows
                        // the same order.
                        faces[0] = new Natural3(2, 3, 1);
                        faces[1] = new Natural3(1, 0, 2);
                        break;
                    case Real3.Direction.PositiveX1:
                        vertices[0] = new Real3(box.Max.X, box.Min.Y, box.Min.Z);
                        vertices[1] = new Real3(box.Max.X, box.Max.Y, box.Min.Z);
                        vertices[2] = new Real3(box.Max.X, box.Min.Y, box.Max.Z);
                        vertices[3] = new Real3(box.Max.X, box.Max.Y, box.Max.Z);
                        normals[0] = Real3.PositiveX1;
                        normals[1] = Real3.PositiveX1;
                        normals[2] = Real3.PositiveX1;
                        normals[3] = Real3.PositiveX1;
                        edges[0] = new Natural2(+0, +1);
                        edges[1] = new Natural2(+1, +3);
                        edges[2] = new Natural2(+3, +2);
                        edges[3] = new Natural2(+2, +0);
                        faces[0] = new Natural3(0, 1, 3);
                        faces[1] = new Natural3(3, 2, 0);
                        break;
                    case Real3.Direction.NegativeX2:
                        vertices[0] = new Real3(box.Min.X, box.Min.Y, box.Min.Z);
                        vertices[1] = new Real3(box.Max.X, box.Min.Y, box.Min.Z);
                        vertices[2] = new Real3(box.Min.X, box.Min.Y, box.Max.Z);
                        vertices[3] = new Real3(box.Max.X, box.Min.Y, box.Max.Z);
                        normals[0] = Real3.NegativeX2;
                        normals[1] = Real3.NegativeX2;
                        normals[2] = Real3.NegativeX2;
                        normals[3] = Real3.NegativeX2;
                        edges[0] = new Natural2(+0, +1);
                        edges[1] = new Natural2(+1, +3);
                        edges[2] = new Natural2(+3, +2);
                        edges[3] = new Natural2(+2, +0);
                        faces[0] = new Natural3(0, 1, 3);
                        faces[1] = new Natural3(3, 2, 0);
                        break;
                    case Real3.Direction.PositiveX2:
                        vertices[0] = new Real3(box.Min.X, box.Max.Y, box.Min.Z);
                        vertices[1] = new Real3(box.Max.X, box.Max.Y, box.Min.Z);
                        vertices[2] = new Real3(box.Min.X, box.Max.Y, box.Max.Z);
                        vertices[3] = new Real3(box.Max.X, box.Max.Y, box.Max.Z);
                        normals[0] = Real3.PositiveX2;
                        normals[1] = Real3.PositiveX2;
                        normals[2] = Real3.PositiveX2;
                        normals[3] = Real3.PositiveX2;
                        edges[0] = new Natural2(+2, +3);
                        edges[1] = new Natural2(+3, +1);
                        edges[2] = new Natural2(+1, +0);
                        edges[3] = new Natural2(+0, +2);
                        faces[0] = new Natural3(2, 3, 1);
                        faces[1] = new Natural3(1, 0, 2);
                        break;
                    case Real3.Direction.NegativeX3:
                        vertices[0] = new Real3(box.Min.X, box.Min.Y, box.Min.Z);
                        vertices[1] = new Real3(box.Max.X, box.Min.Y, box.Min.Z);
                        vertices[2] = new Real3(box.Min.X, box.Max.Y, box.Min.Z);
                        vertices[3] = new Real3(box.Max.X, box.Max.Y, box.Min.Z);
                        normals[0] = Real3.NegativeX3;
                        normals[1] = Real3.NegativeX3;
                        normals[2] = Real3.NegativeX3;
                        normals[3] = Real3.NegativeX3;
                        edges[0] = new Natural2(+2, +3);
                        edges[1] = new Natural2(+3, +1);
                        edges[2] = new Natural2(+1, +0);
                        edges[3] = new Natural2(+0, +2);
                        faces[0] = new Natural3(2, 3, 1);
                        faces[1] = new Natural3(1, 0, 2);
                        break;
                    case Real3.Direction.PositiveX3:
                        vertices[0] = new Real3(box.Min.X, box.Min.Y, box.Max.Z);
                        vertices[1] = new Real3(box.Max.X, box.Min.Y, box.Max.Z);
                        vertices[2] = new Real3(box.Min.X, box.Max.Y, box.Max.Z);
                        vertices[3] = new Real3(box.Max.X, box.Max.Y, box.Max.Z);
                        normals[0] = Real3.PositiveX3;
                        normals[1] = Real3.PositiveX3;
                        normals[2] = Real3.PositiveX3;
                        normals[3] = Real3.PositiveX3;
                        edges[0] = new Natural2(+0, +1);
                        edges[1] = new Natural2(+1, +3);
                        edges[2] = new Natural2(+3, +2);
                        edges[3] = new Natural2(+2, +0);
                        faces[0] = new Natural3(0, 1, 3);
                        faces[1] = new Natural3(3, 2, 0);
                        break;
                }
            }

            // The mesh is optional; when it is absent, only Projection is updated.
            if (Mesh != null)
                Mesh.SetData((ulong)vertices.Length, (ulong)vertices.Length, (ulong)faces.Length, vertices, normals, edges, faces);

            // Projection is placed through the first corner with the face normal, so its plane
            // lies on the face.
            Projection.Support = vertices[0];
            Projection.Normal = normals[0];
        }

        //------------------------------
        // P R I V A T E   M E T H O D S
        //..............................
        private void CreateSurfaceConfig()
        {
            // In both view modes the surface is a visible grey at half alpha, translucent,
            // BlinnPhong lit, on render layer 0. It uses no culling, so the quad is drawn from
            // either side.
            var modelConfig = GetSurfaceConfig(ViewMode.Model);

            modelConfig.Tint = new Color(0.2, 0.2, 0.2, 0.5);
            modelConfig.Graticule = Logical.False;
            modelConfig.Pointer = Logical.False;
            modelConfig.Clipped = Logical.False;
            modelConfig.Bounding = BoundingMode.None;
            modelConfig.Visible = Logical.True;
            modelConfig.Mapping = MappingMode.None;
            modelConfig.Rescaling = Logical.False;
            modelConfig.Billboard = Logical.False;
            modelConfig.Filling = FillingMode.Faces;
            modelConfig.Culling = CullingMode.None;
            modelConfig.Blending = BlendingMode.Translucent;
            modelConfig.Lighting = LightingMode.BlinnPhong;
            modelConfig.RenderLayer = 0;

            var designConfig = GetSurfaceConfig(ViewMode.Design);

            designConfig.Tint = new Color(0.2, 0.2, 0.2, 0.5);
            designConfig.Graticule = Logical.False;
            designConfig.Pointer = Logical.False;
            designConfig.Clipped = Logical.False;
            designConfig.Bounding = BoundingMode.None;
            designConfig.Visible = Logical.True;
            designConfig.Mapping = MappingMode.None;
            designConfig.Rescaling = Logical.False;
            designConfig.Billboard = Logical.False;
            designConfig.Filling = FillingMode.Faces;
            designConfig.Culling = CullingMode.None;
            designConfig.Blending = BlendingMode.Translucent;
            designConfig.Lighting = LightingMode.BlinnPhong;
            designConfig.RenderLayer = 0;
        }
        private void CreateWireframeConfig()
        {
            // The outline in both modes is a lighter grey at half alpha, one unit thick,
            // translucent, on layer 0.
            var modelConfig = GetWireframeConfig(ViewMode.Model);

            modelConfig.Tint = new Color(0.5, 0.5, 0.5, 0.5);
            modelConfig.Thickness = 1.0;
            modelConfig.Clipped = Logical.False;
            modelConfig.Bounding = BoundingMode.None;
            modelConfig.Visible = Logical.True;
            modelConfig.Billboard = Logical.False;
            modelConfig.Blending = BlendingMode.Translucent;
            modelConfig.RenderLayer = 0;

            var designConfig = GetWireframeConfig(ViewMode.Design);

            designConfig.Tint = new Color(0.5, 0.5, 0.5, 0.5);
            designConfig.Thickness = 1.0;
            designConfig.Clipped = Logical.False;
            designConfig.Bounding = BoundingMode.None;
            designConfig.Visible = Logical.True;
            designConfig.Billboard = Logical.False;
            designConfig.Blending = BlendingMode.Translucent;
            designConfig.RenderLayer = 0;
        }
        private void RegisterProjection()
        {
            var projections = Application.Instance.UserInterface.Views;

            foreach (var p in projections)
            {
            }
        }
        private void UnregisterProjection()
        {
            var projections = Application.Instance.UserInterface.Views;

            foreach (var p in projections)
            {
            }
        }

        //------------------------------
        // P R I V A T E   M E T H O D S
        //..............................
        private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // The handler ignores the event's values and rereads Visible, copying it onto
            // Projection.
            Projection.Visible = Visible;
        }

        //------------------------------
        // P R O T E C T E D   M E T H O D S
        //..............................
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            // A drag starts only on a left press whose picked screen fragment carries this
            // entity's Id. DraggingStart takes the picked position, so the first move projects
            // from the point that was hit.
            if (e.Button == MouseButton.Left)
            {
                if (e.ScreenFragment.Id == Id)
                {
                    DraggingActive = true;
                    DraggingStart = e.ScreenFragment.Position;
                }
            }
        }
        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            if (e.Button == MouseButton.Left)
            {
                // Any left release ends the drag, including one whose press landed on another
                // entity.
                DraggingActive = false;
                DraggingStart = Real3.Zero;
            }
        }
        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            // DraggingActive is tested first, so no projection is computed while idle.
            // FindLineProjection maps the cursor onto the line through DraggingStart along this
            // plane's direction; when it returns false, the move is ignored.
            if (DraggingActive && e.HoveredView.FindLineProjection(DraggingStart, Real3.FromDirection(Direction), e.ScreenPosition, out Real3 point))
            {
                if (Parent is GizmoBounds)
                {
                    // The projected point becomes both the new Offset and the origin of the next
                    // drag line. UpdateBox then moves the face to it.
                    Offset = point;
                    DraggingStart = point;
                    UpdateBox();
                }
            } 
        }

        //------------------------------
        // P U B L I C   M E T H O D S
        //..............................
        public static Color GetTint(Real3.Direction direction)
        {
            // Both directions on an axis share a color: X1 red, X2 green, X3 blue. Any other value
            // yields default(Color).
            switch (direction)
            {
                case Real3.Direction.NegativeX1: return Color.Red;
                case Real3.Direction.PositiveX1: return Color.Red;
                case Real3.Direction.NegativeX2: return Color.Green;
                case Real3.Direction.PositiveX2: return Color.Green;
                case Real3.Direction.NegativeX3: return Color.Blue;
                case Real3.Direction.PositiveX3: return Color.Blue;
            }
            return default(Color);
        }

        //------------------------------
        // C O N S T R U C T O R S
        //..............................
        public GizmoBoundsPlane(Real3.Direction direction)
        {
            Direction = direction;

            // Projection is built hidden, two units thick and tinted by axis, before the Visible
            // handler is attached, so the handler always finds it assigned.
            Projection = new PlaneEntity
            {
                Visible = false,
                Thickness = 2.0,
                Tint = GetTint(direction)
            };

            ((IProperty<Logical>)VisibleProperty).ValueChanged += HandleVisibleChanged;

            RegisterProjection();
            CreateSurfaceConfig();
            CreateWireframeConfig();
        }

        //------------------------------
        // D E S T R U C T O R S
        //..............................
        ~GizmoBoundsPlane()
        {
            UnregisterProjection();
        }
    }
}
