/*
 * Lets the user place a chain of 3D points in a workspace by clicking. It reports the chain's
 * total length and the angle at each inner point, and in surface mode the area of the polygon the
 * points enclose. Left clicks push nodes and connecting edges onto two stacks through CreateNode,
 * right clicks pop the newest through RemoveNode, and Clear empties both. Once three distinct
 * positions exist, a plane is fixed from the oldest of them; it can constrain later clicks and
 * gives the 2D frame for intersection tests and tessellation. Each change ends in Update, which
 * recomputes lengths, angles, tints, the dashed closing edge, self-intersections and the surface
 * mesh in a fixed order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    /// <summary>Entity to measure distances, angles and surfaces between points.</summary>
    public sealed class MeasuringTool : PresentableEntity
    {
        // Measurements:
        //------------------------------------------------------------------------------
        private Stack<MeasuringNode> Nodes;

        /// <summary>
        /// Each edge joins two consecutive nodes in click order, so once any node exists there is
        /// one edge fewer than nodes; the newest edge is on top.
        /// </summary>
        private Stack<MeasuringEdge> Edges;

        /// <summary>
        /// Reference plane built from the three oldest distinct node positions; null until such a
        /// triple exists, and reset to null when one of its nodes is removed.
        /// </summary>
        private MeasuringPlane Plane { get; set; }

        /// <summary>
        /// Filled polygon mesh for surface mode, created once in the constructor and then only
        /// shown or hidden.
        /// </summary>
        private MeasuringSurface Surface { get; }

        /// <summary>
        /// Dashed edge from the oldest to the newest node that closes the polygon in surface mode;
        /// it is not on the Edges stack and never counts toward TotalLength.
        /// </summary>
        private MeasuringEdge ClosingEdge { get; }

        // Validity checks:
        //------------------------------------------------------------------------------
        private bool HasSelfIntersections { get; set; }

        /// <summary>
        /// Set by UpdateNodes when a node lies off the plane, and blocks the surface mesh the same
        /// way.
        /// </summary>
        private bool HasNonPlanarNodes { get; set; }

        // Colors:
        //------------------------------------------------------------------------------
        private Color TintNodeValid => new Color(1.0, 0.5, 0.0, 1.0);

        private Color TintNodeInvalid => Color.Red;

        /// <summary>
        /// Marks the three nodes that define Plane; applied after the off-plane check, so it
        /// overrides the invalid tint on those nodes.
        /// </summary>
        private Color TintNodePlane => Color.Green;

        private Color TintEdgeValid => Color.Black;

        private Color TintEdgeInvalid => Color.Red;

        //------------------------------------------------------------------------------
        public MeasuringTool(ProjectWorkspace workspace)
            : base(UniqueId.CreateFromPRNG())
        {
            // The workspace is required because the gizmo parent and the mouse event below are
            // both taken from it.
            if (workspace == null)
            {
                throw new ArgumentNullException(nameof(workspace));
            }

            // Must be registered before anything below uses Workspace, since that getter reads
            // this property's value.
            AddFeature(WorkspaceProperty = new PropertyEntity
            {
                Caption = Format.Caption("Workspace"),
                Value = workspace, Mutable = false
            });

            AddFeature(EnableProperty = new PropertyLogical
            {
                Caption = Format.Caption("Enable"),
                Value = Logical.False
            });
            AddFeature(ConstrainInputProperty = new PropertyLogical
            {
                Caption = Format.Caption("ConstrainInput"),
                Value = Logical.False,
            });
            // Starts in Length mode; the stored ulong is cast back to ModeType by the Mode
            // property.
            AddFeature(ModeProperty = new PropertyEnumeration
            {
                Caption = Format.Caption("Mode"),
                Type = typeof(ModeType),
                Value = (ulong)ModeType.Length
            });
            // Read-only outputs written by UpdateLengths and UpdateSurface, shown with two
            // decimals.
            AddFeature(TotalLengthProperty = new PropertyReal
            {
                Caption = Format.Caption("TotalLength"),
                Precision = 2L,
                Unit = "mm",
                Editable = false
            });
            AddFeature(SurfaceAreaProperty = new PropertyReal
            {
                Caption = Format.Caption("SurfaceArea"),
                Precision = 2L,
                Unit = "mm²",
                Editable = false
            });

            AddFeature(ClearCommand = new Command
            {
                Caption = Format.Caption("Clear"),
                Glyph = GlyphType.ItemClear,
                Action = Clear
            });

            // Clicks anywhere in the workspace reach HandleMouseButtonPressed, which ignores them
            // while Enable is false.
            Workspace.Root.MouseButtonPressed += HandleMouseButtonPressed;

            Nodes = new Stack<MeasuringNode>();
            Edges = new Stack<MeasuringEdge>();
            Plane = null;
            Surface = new MeasuringSurface { Parent = Workspace.Gizmos, Visible = false };
            ClosingEdge = new MeasuringEdge(this) { Parent = Workspace.Gizmos, Visible = false };
            // Makes the closing edge dashed in every view mode, so it reads differently from the
            // solid edges between clicked nodes.
            foreach (var mode in Enum.GetValues(typeof(ViewMode)).Cast<ViewMode>())
            {
                var wireframe = ClosingEdge.GetWireframeConfig(mode);
                wireframe.Dashed = Logical.True;
                wireframe.DashLength = 10.0;
            }

            // Changes to these two properties redraw through Update; Enable has no handler because
            // it only gates input.
            ConstrainInputProperty.ValueChanged += HandleConstrainInputChanged;
            ModeProperty.ValueChanged += HandleModeChanged;

            // Runs once so totals and visibilities start consistent with the empty stacks.
            Update();
        }

        public IPropertyEntity WorkspaceProperty { get; }

        /// <summary>
        /// Null when the property's value is not a ProjectWorkspace.
        /// </summary>
        public ProjectWorkspace Workspace => WorkspaceProperty.Value as ProjectWorkspace;

        public IPropertyLogical EnableProperty { get; }

        public bool Enable
        {
            get { return EnableProperty.Boolean; }
            set { EnableProperty.Boolean = value; }
        }

        public IPropertyLogical ConstrainInputProperty { get; }

        public bool ConstrainInput
        {
            get { return ConstrainInputProperty.Boolean; }
            set { ConstrainInputProperty.Boolean = value; }
        }

        /// <summary>Determines the process the tool is used for.</summary>
        public enum ModeType : ulong
        {
            Length = 0,
            Angle,
            Position,
            Surface
        }

        public IPropertyEnumeration ModeProperty { get; }

        public ModeType Mode
        {
            get { return (ModeType)ModeProperty.Value; }
            set { ModeProperty.Value = (ulong)value; }
        }

        public IPropertyReal TotalLengthProperty { get; }

        public double TotalLength
        {
            get { return TotalLengthProperty.Value; }
            private set { TotalLengthProperty.Value = value; }
        }

        public IPropertyReal SurfaceAreaProperty { get; }

        public double SurfaceArea
        {
            get { return SurfaceAreaProperty.Value; }
            private set { SurfaceAreaProperty.Value = value; }
        }

        public ICommand ClearCommand { get; }

        /// <summary>
        /// Detaches every node and edge from the scene before emptying the stacks, then drops the
        /// plane; the final Update hides the closing edge and surface because Plane is now null.
        /// </summary>
        public void Clear()
        {
            foreach (var node in Nodes)
            {
                node.Parent = null;
            }
            foreach (var edge in Edges)
            {
                edge.Parent = null;
            }
            Nodes.Clear();
            Edges.Clear();
            if (Plane != null)
            {
                Plane.Parent = null;
                Plane = null;
            }
            Update();
        }

        /// <summary>
        /// Appends a clicked point: the previous newest node loses IsLast, and a new edge runs from
        /// it as Head to the new node as Tail, so edge direction follows click order.
        /// </summary>
        private void CreateNode(Real3 position)
        {
            var node = new MeasuringNode(this);
            node.Parent = Workspace.Gizmos;
            node.Position = position; 
            node.IsLast = true;

            if (Nodes.Count > 0)
            {
                var last = Nodes.Peek(); last.IsLast = false;
                var edge = new MeasuringEdge(this);
                edge.Head = last;
                edge.Tail = node;
                edge.Parent = Workspace.Gizmos;
                Edges.Push(edge);
            }
            Nodes.Push(node);

            // The plane is only created here, never moved: once set it stays fixed while more
            // nodes arrive, until RemoveNode takes away one of its three nodes.
            if (Plane == null)
            {
                MeasuringPlane plane;
                if (TryCreatePlane(out plane))
                {
                    Plane = plane;
                    Plane.Parent = Workspace.Gizmos;
                    Plane.Visible = ConstrainInput;
                }
            }
            Update();
        }

        /// <summary>
        /// Undoes the newest click by popping one node and one edge; with a single node there is no
        /// edge to pop, and on empty stacks only Update runs.
        /// </summary>
        private void RemoveNode()
        {
            if (Nodes.Count > 0)
            {
                var node = Nodes.Pop();
                node.Parent = null;
                node.VisibleProperty.Source = null;
                if (Plane != null)
                {
                    // Losing any of the plane's nodes invalidates it; a new plane is attempted on
                    // the next CreateNode, not here.
                    if ((Plane.Node1 == node) || (Plane.Node2 == node) || (Plane.Node3 == node))
                    {
                        Plane.Parent = null;
                        Plane = null;
                    }
                }
            }
            if (Edges.Count > 0)
            {
                var edge = Edges.Pop();
                edge.Parent = null;
                edge.VisibleProperty.Source = null;
            }
            Update();
            // The new top becomes the end of the chain again, after Update has run.
            if (Nodes.Count > 0)
            {
                Nodes.Peek().IsLast = true;
            }
        }

        /// <summary>
        /// Plane is non-null only with at least three nodes, so Last() (the oldest, as a stack
        /// enumerates newest first) and First() (the newest) always exist here.
        /// </summary>
        private void UpdateClosingEdge()
        {
            if ((Plane != null) && (Mode == ModeType.Surface))
            {
                ClosingEdge.Head = Nodes.Last();
                ClosingEdge.Tail = Nodes.First();
                ClosingEdge.Visible = true;
                ClosingEdge.Label.Visible = false;
            }
            else
            {
                ClosingEdge.Visible = false;
                ClosingEdge.Label.Visible = false;
            }
        }

        private void UpdateLengths()
        {
            var length = 0.0;
            foreach (var edge in Edges)
            {
                length += edge.Length;
            }
            TotalLength = length;
        }

        /// <summary>
        /// For each node, finds its incoming edge (node is Tail) and outgoing edge (node is Head),
        /// then takes the angle between the vectors from the node to its previous and next
        /// neighbours, converted from radians to degrees. Example: nodes (0,0,0), (1,0,0), (1,1,0)
        /// give (-1,0,0) and (0,1,0) at the middle node, so 90. End nodes lack one edge and get -1.
        /// </summary>
        private void UpdateAngles()
        {
            foreach (var node in Nodes)
            {
                MeasuringEdge first;
                MeasuringEdge second;
                if (TryFindEdges(node, out first, out second))
                {
                    node.Angle = (180.0 / System.Math.PI) * Function.Angle(first.Head.Position - first.Tail.Position, second.Tail.Position - second.Head.Position);
                }
                else
                {
                    node.Angle = -1.0;
                }
            }
        }

        /// <summary>
        /// Only in surface mode with a plane: resets edge tints, maps endpoints into the plane's
        /// local frame with the inverted matrix, and tests every pair of edges that share no node,
        /// plus each edge against the closing edge. Edges sharing a node are skipped because they
        /// always meet at that node, which Intersects would count as a hit. Each crossing pair
        /// turns red and sets HasSelfIntersections. Pairs are visited in both orders, which repeats
        /// work but not results.
        /// </summary>
        private void UpdateIntersections()
        {
            if ((Plane != null) && (Mode == ModeType.Surface))
            {
                foreach (var edge in Edges)
                {
                    edge.Tint = TintEdgeValid;
                }
                ClosingEdge.Tint = Color.Black;
                HasSelfIntersections = false;
                foreach (var first in Edges)
                {
                    var f1 = Function.TransformPosition(Plane.InvertedMatrix, first.Head.Position);
                    var f2 = Function.TransformPosition(Plane.InvertedMatrix, first.Tail.Position);
                    foreach (var second in Edges)
                    {
                        if ((first.Head != second.Head) && (first.Head != second.Tail) && (first.Tail != second.Head) && (first.Tail != second.Tail))
                        {
                            var s1 = Function.TransformPosition(Plane.InvertedMatrix, second.Head.Position);
                            var s2 = Function.TransformPosition(Plane.InvertedMatrix, second.Tail.Position);
                            Real2 intersection;
                            if (Intersects(new Segment(f1, f2), new Segment(s1, s2), out intersection))
                            {
                                first.Tint = TintEdgeInvalid;
                                second.Tint = TintEdgeInvalid;
                                HasSelfIntersections = true;
                            }
                        }
                    }
                    if ((first.Head != ClosingEdge.Head) && (first.Head != ClosingEdge.Tail) && (first.Tail != ClosingEdge.Head) && (first.Tail != ClosingEdge.Tail))
                    {
                        var c1 = Function.TransformPosition(Plane.InvertedMatrix, ClosingEdge.Head.Position);
                        var c2 = Function.TransformPosition(Plane.InvertedMatrix, ClosingEdge.Tail.Position);
                        Real2 intersection;
                        if (Intersects(new Segment(f1, f2), new Segment(c1, c2), out intersection))
                        {
                            first.Tint = TintEdgeInvalid;
                            ClosingEdge.Tint = TintEdgeInvalid;
                            HasSelfIntersections = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets every node to the valid tint. In surface mode with a plane, it flags nodes whose
        /// offset from Plane.Support, dotted with Plane.Normal, is not within 1.0E-3 of zero.
        /// </summary>
        private void UpdateNodes()
        {
            foreach (var node in Nodes)
            {
                node.Tint = TintNodeValid;
            }
            if (Plane != null && Mode == ModeType.Surface)
            {
                HasNonPlanarNodes = false;
                foreach (var node in Nodes)
                {
                    if (!Function.IsApproxZero(Function.ProductDot(node.Position - Plane.Support, Plane.Normal), 1.0E-3))
                    {
                        node.Tint = TintNodeInvalid;
                        HasNonPlanarNodes = true;
                    }
                }
                Plane.Node1.Tint = TintNodePlane;
                Plane.Node2.Tint = TintNodePlane;
                Plane.Node3.Tint = TintNodePlane;
            }
        }

        /// <summary>
        /// Builds the filled polygon only when a plane exists and no crossing or off-plane node was
        /// found. Nodes are taken newest first, and their plane-local X1/X2 coordinates form a flat
        /// contour closed by repeating the first point. For four nodes the contour holds ten values
        /// and the vertex and normal arrays five entries each.
        /// </summary>
        private void UpdateSurface()
        {
            if ((Plane != null) && (!HasSelfIntersections) && (!HasNonPlanarNodes))
            {
                var vertices = new Real3[Nodes.Count + 1];
                var normals = new Real3[Nodes.Count + 1];
                var segment = new double[(Nodes.Count + 1) * 2];
                var nodes = Nodes.ToArray();
                for (int n = 0; n < nodes.Length; n++)
                {
                    vertices[n] = nodes[n].Position;
                    normals[n] = Plane.Normal;
                    var position = Function.TransformPosition(Plane.InvertedMatrix, nodes[n].Position);
                    segment[2 * n + 0] = position.X1;
                    segment[2 * n + 1] = position.X2;
                }
                segment[segment.Length - 2] = segment[0];
                segment[segment.Length - 1] = segment[1];
                // The returned list holds vertex indices in groups of three; any index beyond the
                // vertex array marks the triangulation as failed, and the mesh is then not given
                // new data.
                var tesselation = MeasuringTesselation.Tessellate(segment, null);

                var triangles = new Natural3[tesselation.Count / 3];
                var success = true;
                for (int n = 0; n < (tesselation.Count / 3); n++)
                {
                    var triangle = new Natural3((ulong)tesselation[3 * n + 0], (ulong)tesselation[3 * n + 1], (ulong)tesselation[3 * n + 2]);
                    if ((triangle.N1 >= (ulong)vertices.Length) || (triangle.N2 >= (ulong)vertices.Length) || (triangle.N3 >= (ulong)vertices.Length))
                    {
                        success = false;
                        Log.Failure("MeasuringTool: Failed to triangulate surface.");
                    }
                    triangles[n] = triangle;
                }

                // Fills the extra slot to match the closing point of the contour: Peek returns the
                // newest node, which is also nodes[0].
                vertices[Nodes.Count] = Nodes.Peek().Position;
                normals[Nodes.Count] = Plane.Normal;

                if (Surface.Mesh != null)
                {
                    if (success)
                    {
                        Surface.Mesh.SetSurfaceData((ulong)vertices.Length, (ulong)triangles.Length, vertices, normals, triangles);
                    }
                    // The area is read back from the mesh, so it reflects whatever surface data
                    // the mesh last received.
                    SurfaceArea = Surface.Mesh.SurfaceArea;
                }
                // The area is computed in every mode once the checks pass; only the mesh's
                // visibility depends on surface mode.
                if (Mode == ModeType.Surface)
                {
                    Surface.Visible = true;
                }
                else
                {
                    Surface.Visible = false;
                }
            }
            else
            {
                SurfaceArea = 0.0;
                Surface.Visible = false;
            }
        }

        /// <summary>
        /// The plane gizmo is shown exactly while ConstrainInput is on, which is also the condition
        /// under which clicks are projected onto it.
        /// </summary>
        private void UpdatePlaneVisibility()
        {
            if (Plane != null)
            {
                if (ConstrainInput)
                {
                    Plane.Visible = true;
                }
                else
                {
                    Plane.Visible = false;
                }
            }
        }

        /// <summary>
        /// UpdateClosingEdge must precede UpdateIntersections, which tests against the closing
        /// edge's current endpoints. Both validity checks must precede UpdateSurface, which reads
        /// their flags.
        /// </summary>
        private void Update()
        {
            UpdateLengths();
            UpdateAngles();
            UpdateNodes();
            UpdateClosingEdge();
            UpdateIntersections();
            UpdateSurface();
            UpdatePlaneVisibility();
        }

        /// <summary>
        /// Scans all edges; since the edges form a single chain, a node is Tail of at most one edge
        /// and Head of at most one, so both outputs are set only for inner nodes.
        /// </summary>
        private bool TryFindEdges(MeasuringNode node, out MeasuringEdge first, out MeasuringEdge second)
        {
            first = null;
            second = null;
            foreach (var edge in Edges)
            {
                if (edge.Tail == node)
                {
                    first = edge;
                }
                else if (edge.Head == node)
                {
                    second = edge;
                }
            }
            if ((first != null) && (second != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts from the oldest node and walks toward newer ones, adding each one that is not
        /// approximately equal (tolerance 1.0E-6) to any already chosen, until three are chosen.
        /// The first iteration revisits the oldest node and skips it as its own duplicate. Example:
        /// positions A, A, B, C in click order give the plane A, B, C; A, A, B gives none, so a
        /// later click retries.
        /// </summary>
        private bool TryCreatePlane(out MeasuringPlane plane)
        {
            plane = null;
            if (Nodes.Count >= 3)
            {
                var nodes = new List<MeasuringNode>();
                nodes.Capacity = 3;
                var array = Nodes.ToArray();

                nodes.Add(array[array.Length - 1]);
                for (int n = array.Length - 1; n >= 0 && nodes.Count < 3; n--)
                {
                    var node = array[n];
                    var duplicate = false;
                    foreach (var other in nodes)
                    {
                        if (Function.IsApproxEqual(node.Position, other.Position, 1.0E-6))
                        {
                            duplicate = true;
                            break;
                        }
                    }
                    if (!duplicate)
                    {
                        nodes.Add(node);
                    }
                }

                if (nodes.Count == 3)
                {
                    plane = new MeasuringPlane(nodes[0], nodes[1], nodes[2]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Solves v0 + t*d0 = v2 + s*d1 with the 2D cross product as denominator and reports a hit
        /// when both parameters lie in [0, 1], endpoints included. Parallel segments give a zero
        /// denominator, so s and t become infinite or NaN and every comparison fails. Example:
        /// (0,0)-(2,0) against (1,-1)-(1,1) gives denominator 4, s = t = 0.5 and intersection
        /// (1,0).
        /// </summary>
        private static bool Intersects(Segment s0, Segment s1, out Real2 intersection)
        {
            var v0 = s0.V1;
            var v1 = s0.V2;
            var v2 = s1.V1;
            var v3 = s1.V2;
            var d0 = new Real2(v1.X1 - v0.X1, v1.X2 - v0.X2);
            var d1 = new Real2(v3.X1 - v2.X1, v3.X2 - v2.X2);

            var s = (-d0.X2 * (v0.X1 - v2.X1) + d0.X1 * (v0.X2 - v2.X2)) / (-d1.X1 * d0.X2 + d0.X1 * d1.X2);
            var t = (+d1.X1 * (v0.X2 - v2.X2) - d1.X2 * (v0.X1 - v2.X1)) / (-d1.X1 * d0.X2 + d0.X1 * d1.X2);

            if ((s >= 0.0) && (s <= 1.0) && (t >= 0.0) && (t <= 1.0))
            {
                intersection = new Real2(v0.X1 + t * d0.X1, v0.X2 + t * d0.X2);
                return true;
            }
            intersection = Real2.Zero;
            return false;
        }

        /// <summary>
        /// Measuring input is active only while the tool's inspector is open.
        /// </summary>
        protected override void OnInspectorOpen()
        {
            base.OnInspectorOpen();
            Enable = true;
        }
        
        protected override void OnInspectorClose()
        {
            base.OnInspectorClose();
            Enable = false;
        }

        /// <summary>
        /// A left click adds a node and a right click removes the newest one; both require Enable.
        /// </summary>
        private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
            if (Enable && (e.Button == MouseButton.Left))
            {
                Real3 position;
                // With the constraint on and a plane present, the click is projected onto that
                // plane, whatever geometry is under the cursor.
                if (ConstrainInput && (Plane != null))
                {
                    e.HoveredView.FindPlaneProjection(Plane.Support, Plane.Normal, e.ScreenPosition, out position);
                    CreateNode(position);
                }
                else
                {
                    var fragment = e.ScreenFragment;
                    // A non-nil fragment id means the cursor hit scene geometry, and that surface
                    // position is used directly.
                    if (fragment.Id != UniqueId.Nil)
                    {
                        fragment = e.ScreenFragment;
                        CreateNode(fragment.Position);
                    }
                    else
                    {
                        // Over empty space, the click is projected onto the plane through the
                        // origin whose normal is the camera's forward direction.
                        e.HoveredView.FindPlaneProjection(Real3.Zero, e.HoveredView.Camera.Transform.Forward, e.ScreenPosition, out position);
                        CreateNode(position);
                    }
                }
            }
            else if (Enable && (e.Button == MouseButton.Right))
            {
                RemoveNode();
            }
        }

        private void HandleConstrainInputChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // The constraint decides whether the plane gizmo is visible, so the view is
            // recomputed.
            Update();
        }

        private void HandleModeChanged(object sender, ValueChangedArgs<ulong> e)
        {
            // Mode decides whether the closing edge, intersection checks and visible surface are
            // active, so everything is recomputed.
            Update();
        }
    }
}
