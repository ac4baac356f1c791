/*
 * Places a marker at one of the eight corners of the parent GizmoBounds box and draws it as three
 * short wire arms. The LocationType given to the constructor picks Box.Min or Box.Max for each
 * coordinate. UpdatePosition moves the transform to that corner. UpdateMesh builds the arms,
 * signed so they point from the corner into the box. Both methods read the box only when Parent is
 * a GizmoBounds. The constructor sets render configs that hide the surface and show a white
 * wireframe.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Main.Input;
using Ixbera.Main.Engine;

namespace Ixbera.Main
{
    //==================================================
    // C L A S S
    // GizmoBoundsCorner
    //==================================================
    public sealed class GizmoBoundsCorner : GizmoEntity
    {
        //------------------------------
        // L O C A T I O N   T Y P E
        //..............................
        public enum LocationType { LeftBackDown, RightBackDown, LeftFrontDown, RightFrontDown, LeftBackUp, RightBackUp, LeftFrontUp, RightFrontUp }

        //------------------------------
        // P U B L I C   P R O P E R T I E S
        //..............................
        public LocationType Location { get; }

        //------------------------------
        // P U B L I C   M E T H O D S
        //..............................
        public void UpdatePosition()
        {
            // Without a GizmoBounds parent there is no box to read, so the transform stays where
            // it was.
            if (Parent is GizmoBounds bounds)
            {
                // X1 runs Left (Min) to Right (Max), X2 runs Back (Min) to Front (Max), and X3
                // runs Down (Min) to Up (Max). Each case takes every coordinate from Box.Min or
                // Box.Max on that basis. For a box from (0,0,0) to (2,3,4), RightFrontDown lands
                // at (2,3,0) and LeftBackUp at (0,0,4).
                switch (Location)
                {
                    case LocationType.LeftBackDown: Transform.GlobalPosition = new Real3(bounds.Box.Min.X1, bounds.Box.Min.X2, bounds.Box.Min.X3); break;
                    case LocationType.RightBackDown: Transform.GlobalPosition = new Real3(bounds.Box.Max.X1, bounds.Box.Min.X2, bounds.Box.Min.X3); break;
                    case LocationType.LeftFrontDown: Transform.GlobalPosition = new Real3(bounds.Box.Min.X1, bounds.Box.Max.X2, bounds.Box.Min.X3); break;
                    case LocationType.RightFrontDown: Transform.GlobalPosition = new Real3(bounds.Box.Max.X1, bounds.Box.Max.X2, bounds.Box.Min.X3); break;
                    case LocationType.LeftBackUp: Transform.GlobalPosition = new Real3(bounds.Box.Min.X1, bounds.Box.Min.X2, bounds.Box.Max.X3); break;
                    case LocationType.RightBackUp: Transform.GlobalPosition = new Real3(bounds.Box.Max.X1, bounds.Box.Min.X2, bounds.Box.Max.X3); break;
                    case LocationType.LeftFrontUp: Transform.GlobalPosition = new Real3(bounds.Box.Min.X1, bounds.Box.Max.X2, bounds.Box.Max.X3); break;
                    case LocationType.RightFrontUp: Transform.GlobalPosition = new Real3(bounds.Box.Max.X1, bounds.Box.Max.X2, bounds.Box.Max.X3); break;
                }
            }
        }

        //------------------------------
        // P U B L I C   M E T H O D S
        //..............................
        public void UpdateMesh()
        {
            // Returns before any arrays are built when there is no mesh to fill.
            if (Mesh == null)
                return;

            // Vertex 0 is the corner itself and keeps its default value; vertices 1 to 3 get the
            // arm tips set below. Normals are never assigned and stay at their defaults.
            var vertices = new Real3[4];
            var normals = new Real3[4];
            var edges = new Natural2[3];

            // All three edges start at vertex 0, so the wireframe is three separate arms that
            // share the corner point rather than a closed shape.
            edges[0] = new Natural2(0, 1);
            edges[1] = new Natural2(0, 2);
            edges[2] = new Natural2(0, 3);

            if (Parent is GizmoBounds bounds)
            {
                // Each arm is half a unit along one axis. Its sign points from the corner toward
                // the box interior: a side taken from Min gets a positive arm and a side taken
                // from Max a negative one. For RightFrontDown (Max X1, Max X2, Min X3) the tips
                // are -0.5 on X1, -0.5 on X2 and +0.5 on X3.
                switch (Location)
                {
                    case LocationType.LeftBackDown:
                        vertices[1] = 0.5 * Real3.PositiveX1;
                        vertices[2] = 0.5 * Real3.PositiveX2;
                        vertices[3] = 0.5 * Real3.PositiveX3;
                        break;
                    case LocationType.RightBackDown:
                        vertices[1] = 0.5 * Real3.NegativeX1;
                        vertices[2] = 0.5 * Real3.PositiveX2;
                        vertices[3] = 0.5 * Real3.PositiveX3;
                        break;
                    case LocationType.LeftFrontDown:
                        vertices[1] = 0.5 * Real3.PositiveX1;
                        vertices[2] = 0.5 * Real3.NegativeX2;
                        vertices[3] = 0.5 * Real3.PositiveX3;
                        break;
                    case LocationType.RightFrontDown:
                        vertices[1] = 0.5 * Real3.NegativeX1;
                        vertices[2] = 0.5 * Real3.NegativeX2;
                        vertices[3] = 0.5 * Real3.PositiveX3;
                        break;
                    case LocationType.LeftBackUp:
                        vertices[1] = 0.5 * Real3.PositiveX1;
                        vertices[2] = 0.5 * Real3.PositiveX2;
                        vertices[3] = 0.5 * Real3.NegativeX3;
                        break;
                    case LocationType.RightBackUp:
                        vertices[1] = 0.5 * Real3.NegativeX1;
                        vertices[2] = 0.5 * Real3.PositiveX2;
                        vertices[3] = 0.5 * Real3.NegativeX3;
                        break;
                    case LocationType.LeftFrontUp:
                        vertices[1] = 0.5 * Real3.PositiveX1;
                        vertices[2] = 0.5 * Real3.NegativeX2;
                        vertices[3] = 0.5 * Real3.NegativeX3;
                        break;
                    case LocationType.RightFrontUp:
                        vertices[1] = 0.5 * Real3.NegativeX1;
                        vertices[2] = 0.5 * Real3.NegativeX2;
                        vertices[3] = 0.5 * Real3.NegativeX3;
                        break;
                }
            }

            // Without a GizmoBounds parent the switch is skipped, so the data passed here has all
            // four vertices at their default value.
            Mesh.SetWireframeData((ulong)vertices.Length, (ulong)edges.Length, vertices, normals, edges);
        }

        //------------------------------
        // P R I V A T E   M E T H O D S
        //..............................
        private void CreateSurfaceConfig()
        {
            // For both view modes the surface pass is set with Visible false and a clear tint, so
            // only the wireframe arms appear. All other surface settings are identical for the two
            // modes.
            var modelConfig = GetSurfaceConfig(ViewMode.Design);

            modelConfig.Tint = Color.Clear;
            modelConfig.Graticule = Logical.False;
            modelConfig.Pointer = Logical.False;
            modelConfig.Clipped = Logical.False;
            modelConfig.Bounding = BoundingMode.None;
            modelConfig.Visible = Logical.False;
            modelConfig.Mapping = MappingMode.None;
            modelConfig.Rescaling = Logical.True;
            modelConfig.Billboard = Logical.False;
            modelConfig.Filling = FillingMode.Faces;
            modelConfig.Culling = CullingMode.None;
            modelConfig.Blending = BlendingMode.Opaque;
            modelConfig.Lighting = LightingMode.Unlit;
            modelConfig.RenderLayer = 100;

            var designConfig = GetSurfaceConfig(ViewMode.Model);

            designConfig.Tint = Color.Clear;
            designConfig.Graticule = Logical.False;
            designConfig.Pointer = Logical.False;
            designConfig.Clipped = Logical.False;
            designConfig.Bounding = BoundingMode.None;
            designConfig.Visible = Logical.False;
            designConfig.Mapping = MappingMode.None;
            designConfig.Rescaling = Logical.True;
            designConfig.Billboard = Logical.False;
            designConfig.Filling = FillingMode.Faces;
            designConfig.Culling = CullingMode.None;
            designConfig.Blending = BlendingMode.Opaque;
            designConfig.Lighting = LightingMode.Unlit;
            designConfig.RenderLayer = 100;
        }
        private void CreateWireframeConfig()
        {
            // Both view modes get a visible, fully opaque white wireframe, one unit thick, on
            // render layer 100. GizmoBoundsPlane uses layer 0 for its own passes.
            var designConfig = GetWireframeConfig(ViewMode.Design);

            designConfig.Tint = new Color(1.0, 1.0, 1.0, 1.0);
            designConfig.Thickness = 1.0;
            designConfig.Clipped = Logical.False;
            designConfig.Bounding = BoundingMode.None;
            designConfig.Visible = Logical.True;
            designConfig.Billboard = Logical.False;
            designConfig.Blending = BlendingMode.Translucent;
            designConfig.RenderLayer = 100;

            var modelConfig = GetWireframeConfig(ViewMode.Model);

            modelConfig.Tint = new Color(1.0, 1.0, 1.0, 1.0);
            modelConfig.Thickness = 1.0;
            modelConfig.Clipped = Logical.False;
            modelConfig.Bounding = BoundingMode.None;
            modelConfig.Visible = Logical.True;
            modelConfig.Billboard = Logical.False;
            modelConfig.Blending = BlendingMode.Translucent;
            modelConfig.RenderLayer = 100;
        }

        //------------------------------
        // C O N S T R U C T O R S
        //..............................
        public GizmoBoundsCorner(LocationType location)
        {
            // Location has only a getter, so a corner keeps the Location given here for its whole
            // lifetime.
            Location = location;

            CreateSurfaceConfig();
            CreateWireframeConfig();
        }
    }
}
