/*
 * Implements the layout editor of a casting-system design. It creates, links, splits, groups and
 * removes layout elements held under the project's layout root: origins, vertices, edges,
 * compounds, and constraint planes, lines and points. It also routes mouse input to their gizmos.
 * Presses and cursor moves pass through one handler per element type in a fixed order and share a
 * ref flag; a handler clears the flag once it takes a hit, and later handlers that check it stand
 * aside. Selection lives on the gizmos and drives most commands. Graph edits flag related
 * interfaces as Modified, and export rebuilds patterns that are modified or empty before
 * configuring the exporter.
 */
namespace Ixbera.Main.Design
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Main.Binding;
    using Ixbera.Main.Cascade;
    using Ixbera.Main.Design;
    using Ixbera.Main.Input;
    using Pe = Ixbera.Main.Design.Patterns;
    using Format = Ixbera.Base.Text.Format;

    /// <summary>
    /// Provides unified data management and visual interaction for points, lines, planes, constraints and derived representations (origins, transition geometry, component outlines)
    /// forming a layout of layout elements which may be linked to one another in a complex geometry of vertices, edges and paths representing some discrete casting system layout.
    /// </summary>
    public class EditorLayout : EditorBase, IMenuContext
    {
        #region Properties

        #region Public
        /// <inheritdoc/>
        public string Description => "Design and management of the casting system layout.";

        /// <summary>
        /// Assigned once in the constructor to a toggle whose action opens the menu dialog, passing
        /// this editor as the menu context.
        /// </summary>
        public ICommandToggle MenuToggle { get; }

        /// <summary>
        /// Each command property is set once in the constructor to a command that is also
        /// registered through AddFeature; this one runs ShowAll.
        /// </summary>
        public ICommand ShowAllCommand { get; }

        public ICommand ShowNoneCommand { get; }

        public ICommand MarkAllCommand { get; }

        public ICommand MarkNoneCommand { get; }

        /// <summary>
        /// Runs ExportSelection, which starts the export coroutine.
        /// </summary>
        public ICommand ExportSelectionCommand { get; }

        /// <summary>
        /// Runs BuildPatterns; the constructor gives this command a Requirements value that the
        /// other commands do not carry.
        /// </summary>
        public ICommand BuildPatternsCommand { get; }

        /// <summary>
        /// Wraps every selected layout element in a new compound placed at the locator. Afterwards
        /// the selection is cleared on the whole subtree and on all profiles and subdomain
        /// sketches.
        /// </summary>
        public void Compound()
        {
            var compound = Design.Compound.Create(Project.Workspace, Project.Data);

            compound.Position = Project.Workspace.Locator.Position;
            // ToList snapshots the selected elements before relinking, because LinkParent changes
            // the subtree the query walks. A selected element nested inside another selected
            // element is also linked straight under the new compound, leaving its former parent.
            Project.Data.LayoutRoot.Subtree.Where(x => x.Gizmo.Selected).Select(x => x).ToList().ForEach(x => x.LinkParent(compound));

            ClearSelection();
        }
        /// <summary>
        /// Dissolves every selected compound under the layout root by handing its children to its
        /// parent. Nested selected compounds are handled bottom-up, so their children end up under
        /// the nearest unselected ancestor or the root.
        /// </summary>
        public void Decompound()
        {
            DissolveMarkedCompounds(Project.Data.LayoutRoot);

            ClearSelection();
        }
        /// <summary>
        /// Runs as a coroutine because the target compound is picked in a dialog that has to be
        /// awaited.
        /// </summary>
        public void MoveIntoCompound()
        {
            Coroutine.Run(MoveIntoCompoundRoutine, "MoveIntoCompound");
        }
        /// <summary>
        /// Creates an origin at the locator and makes it the only active gizmo by clearing the
        /// workspace selection first.
        /// </summary>
        public void CreateOrigin()
        {
            var origin = Origin.Create(Project);

            origin.Position = Workspace.Locator.Position;
            Workspace.Selection.DeselectAll();
            origin.Gizmo.Active = true;
        }
        /// <summary>
        /// Refuses to stack vertices. If any vertex lies within 1e-06 of the locator by
        /// IsApproxEqual, a warning is shown and nothing is created. Otherwise the new vertex
        /// becomes the single active gizmo.
        /// </summary>
        public void CreateVertex()
        {
            var closeVertices = Project.Data.LayoutRoot.Filter<Vertex>()
                .Where(x => Base.Math.Function.IsApproxEqual(x.Position, Workspace.Locator.Position, 1e-06));

            if (closeVertices.Count() > 0)
            {
                var failure = new DialogWarning("Another vertex already exists at the locator position.");

                failure.Open();

                return;
            }

            var vertex = Vertex.Create(Project);

            vertex.Position = Workspace.Locator.Position;
            Workspace.Selection.DeselectAll();
            vertex.Gizmo.Active = true;
        }
        /// <summary>
        /// Connects exactly two selected vertex gizmos with a new edge. Any other selection size,
        /// or a non-vertex gizmo in either slot, makes the call do nothing. The first selected
        /// entity becomes the head and the second the tail.
        /// </summary>
        public void CreateEdge()
        {
            if (Workspace.Selection.SelectedEntities.Count == 2)
            {
                if (Workspace.Selection.SelectedEntities[0] is VertexGizmo head)
                {
                    if (Workspace.Selection.SelectedEntities[1] is VertexGizmo tail)
                    {
                        var vhead = head.Vertex;
                        var vtail = tail.Vertex;

                        // An existing edge between the same two vertices in either direction ends
                        // the call silently, so A→B and B→A are treated as the same connection and
                        // never both created.
                        foreach (var edge in Project.Data.LayoutRoot.Filter<Edge>())
                            if (edge.Head == vhead && edge.Tail == vtail || edge.Head == vtail && edge.Tail == vhead)
                                return;

                        var newEdge = Edge.Create(Project, vhead, vtail);

                        Workspace.Selection.DeselectAll();
                        newEdge.Gizmo.Active = true;

                        // Every interface the project finds for the head vertex's link is flagged
                        // Modified, because that vertex has just gained an edge; the tail's
                        // interfaces get the same treatment below.
                        foreach (var it in Project.Data.FindInterfaces(vhead.Link))
                            it.Modified = true;

                        foreach (var it in Project.Data.FindInterfaces(vtail.Link))
                            it.Modified = true;
                    }
                }
            }
        }
        /// <summary>
        /// Grows the graph from one selected vertex. A new vertex is placed at the locator and
        /// joined by an edge from the selected vertex (head) to the new one (tail). Unlike
        /// CreateVertex, this does not check for an existing vertex at that spot.
        /// </summary>
        public void ExtendGraph()
        {
            if (Workspace.Selection.SelectedEntities.Count == 1)
            {
                if (Workspace.Selection.SelectedEntities[0] is VertexGizmo head)
                {
                    var vhead = head.Vertex;
                    var vnew = Vertex.Create(Project);

                    vnew.Position = Workspace.Locator.Position;
                    Workspace.Selection.DeselectAll();
                    vnew.Gizmo.Active = true;
                    Edge.Create(Project, vhead, vnew);

                    // Only the selected vertex's interfaces are flagged, since the other endpoint
                    // has just been created.
                    foreach (var it in Project.Data.FindInterfaces(vhead.Link))
                        it.Modified = true;
                }
            }
        }
        /// <summary>
        /// Replaces one selected edge by two edges meeting at a new vertex placed at the old edge's
        /// Center. Direction is kept: an edge A→B becomes A→N and N→B.
        /// </summary>
        public void SplitEdge()
        {
            if (Workspace.Selection.SelectedEntities.Count == 1)
            {
                if (Workspace.Selection.SelectedEntities[0] is EdgeGizmo selected)
                {
                    var old = selected.Edge;
                    var head = old.Head;
                    var tail = old.Tail;
                    var vnew = Vertex.Create(Project);

                    vnew.Position = old.Center;
                    // The edge's path is destroyed first, because it belongs to the edge being
                    // replaced. The edge is then unlinked from its parent before it is destroyed.
                    old.Path?.Destroy();
                    old.LinkParent(null);
                    old.Destroy();
                    Project.Data.LayoutRoot.ChildrenList.Remove(old);
                    Edge.Create(Project, head, vnew);
                    Edge.Create(Project, vnew, tail);
                    Workspace.Selection.DeselectAll();
                    vnew.Gizmo.Active = true;

                    // Both original endpoints are now attached to a different edge, so their
                    // interfaces are flagged Modified.
                    foreach (var it in Project.Data.FindInterfaces(head.Link))
                        it.Modified = true;

                    foreach (var it in Project.Data.FindInterfaces(tail.Link))
                        it.Modified = true;
                }
            }
        }
        /// <summary>
        /// Adds each selected constraint to the constraint list of every selected origin, vertex
        /// and compound. The Contains checks keep each list free of duplicates, so repeating the
        /// command changes nothing. Example: two selected constraints and three selected vertices
        /// give six additions, one per pair. Selecting only constraints, or only targets, binds
        /// nothing.
        /// </summary>
        public void BindConstraints()
        {
            foreach (var constraint in Project.Data.LayoutRoot.Filter<Constraint>())
            {
                if (constraint.Gizmo.Selected)
                {
                    foreach (var origin in Project.Data.LayoutRoot.Filter<Origin>())
                    {
                        if (origin.Gizmo.Selected)
                        {
                            if (!(origin.ConstraintList.Contains(constraint)))
                                origin.ConstraintList.Add(constraint);
                        }
                    }
                    foreach (var vertex in Project.Data.LayoutRoot.Filter<Vertex>())
                    {
                        if (vertex.Gizmo.Selected)
                        {
                            if (!(vertex.ConstraintList.Contains(constraint)))
                                vertex.ConstraintList.Add(constraint);
                        }
                    }
                    foreach (var compound in Project.Data.LayoutRoot.Filter<Compound>())
                    {
                        if (compound.Gizmo.Selected)
                        {
                            if (!(compound.ConstraintList.Contains(constraint)))
                                compound.ConstraintList.Add(constraint);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reverses BindConstraints for the current selection by taking each selected constraint
        /// out of the lists of every selected origin, vertex and compound. Find yields an index,
        /// and removal happens only when that index is below the list's Count.
        /// </summary>
        public void UnbindConstraints()
        {
            foreach (var constraint in Project.Data.LayoutRoot.Filter<Constraint>())
            {
                foreach (var origin in Project.Data.LayoutRoot.Filter<Origin>())
                {
                    if (origin.Gizmo.Selected && constraint.Gizmo.Selected)
                    {
                        var index = origin.ConstraintList.Find(constraint);

                        if (index < origin.ConstraintList.Count)
                            origin.ConstraintList.Remove(index);
                    }
                }
                foreach (var vertex in Project.Data.LayoutRoot.Filter<Vertex>())
                {
                    if (vertex.Gizmo.Selected && constraint.Gizmo.Selected)
                    {
                        var index = vertex.ConstraintList.Find(constraint);

                        if (index < vertex.ConstraintList.Count)
                            vertex.ConstraintList.Remove(index);
                    }
                }
                foreach (var compound in Project.Data.LayoutRoot.Filter<Compound>())
                {
                    if (compound.Gizmo.Selected && constraint.Gizmo.Selected)
                    {
                        var index = compound.ConstraintList.Find(constraint);

                        if (index < compound.ConstraintList.Count)
                            compound.ConstraintList.Remove(index);
                    }
                }
            }
        }
        /// <summary>
        /// Only opens the project's duplicate panel; no copying happens in this method.
        /// </summary>
        public void Duplicate()
        {
            Project.Duplicate.ShowContextPanel();
        }
        /// <summary>
        /// Places a constraint plane whose Support point is the locator. Unlike the vertex and
        /// origin commands, this leaves the selection unchanged.
        /// </summary>
        public void CreatePlane()
        {
            var plane = ConstraintPlane.Create(Project);

            plane.Support = Workspace.Locator.Position;
        }
        /// <summary>
        /// Same as CreatePlane, but for a constraint line whose Support is the locator.
        /// </summary>
        public void CreateLine()
        {
            var line = ConstraintLine.Create(Project);

            line.Support = Workspace.Locator.Position;
        }
        /// <summary>
        /// A constraint point takes the locator as its Position rather than as a Support.
        /// </summary>
        public void CreatePoint()
        {
            var point = ConstraintPoint.Create(Project);

            point.Position = Workspace.Locator.Position;
        }
        /// <summary>
        /// Gathers every selected origin, constraint, vertex, edge, profile and subdomain into one
        /// sequence for the property group editor. Profiles contribute their Data object rather
        /// than the profile itself. Subdomains count as selected through their Sketch gizmo.
        /// Compounds are not gathered.
        /// </summary>
        public void GroupEdit()
        {
            var origins = Project.Data.LayoutRoot.Filter<Origin>().Where(origin => origin.Gizmo.Selected).Select(origin => (IEntity)origin);
            var constraints = Project.Data.LayoutRoot.Filter<Constraint>().Where(constraint => constraint.Gizmo.Selected).Select(constraint => (IEntity)constraint);
            var vertices = Project.Data.LayoutRoot.Filter<Vertex>().Where(vertex => vertex.Gizmo.Selected).Select(vertex => (IEntity)vertex);
            var edges = Project.Data.LayoutRoot.Filter<Edge>().Where(edge => edge.Gizmo.Selected).Select(edge => (IEntity)edge);
            var profiles = Project.Data.Profiles.Cast<Profile>().Where(profile => profile.Gizmo.Selected).Select(profile => (IEntity)profile.Data);
            var subdomains = Project.Data.Subdomains.Cast<Subdomain>().Where(component => component.Sketch.Selected).Select(component => (IEntity)component);
            var entities = Enumerable.Empty<IEntity>()
                .Concat(origins)
                .Concat(constraints)
                .Concat(vertices)
                .Concat(edges)
                .Concat(profiles)
                .Concat(subdomains);

            // Count evaluates all six queries together. Fewer than two entities, for example a
            // single vertex, opens the failure dialog instead of the editor.
            if (entities.Count() >= 2)
            {
                var editor = new PropertyGroupEditor(entities);

                Application.Instance.UserInterface.ShowEntityDialog(editor);
            }
            else
            {
                var warning = new DialogFailure("At least two design toolkit entities must be selected to open the property group editor. Eligible object types are: constraints, vertices, edges, profiles, components and origins.");

                warning.Open();
            }
        }
        /// <summary>
        /// With no argument, the current layout selection is used. The removal set adds every
        /// descendant of a selected element and every edge whose head or tail is removed. It is
        /// built as a list now, before the coroutine starts, so later selection changes do not
        /// alter it.
        /// </summary>
        public void RemoveElements(IEnumerable<LayoutElement> elements = null)
        {
            var selected = (elements != null) ? elements : FindSelection();
            var removable = FindRemovableElements(selected);

            Coroutine.Run(ex => RemoveElementsRoutine(ex, removable), "RemoveElementsRoutine");
        }
        /// <summary>
        /// Selects every origin, constraint, vertex and edge under the layout root, plus every
        /// profile and subdomain sketch. Compounds are not selected here, whereas ClearSelection
        /// clears every element in the subtree.
        /// </summary>
        public void SelectAll()
        {
            foreach (var origin in Project.Data.LayoutRoot.Filter<Origin>())
                origin.Gizmo.Selected = true;

            foreach (var constraint in Project.Data.LayoutRoot.Filter<Constraint>())
                constraint.Gizmo.Selected = true;

            foreach (var vertex in Project.Data.LayoutRoot.Filter<Vertex>())
                vertex.Gizmo.Selected = true;

            foreach (var edge in Project.Data.LayoutRoot.Filter<Edge>())
                edge.Gizmo.Selected = true;

            foreach (var profile in Project.Data.Profiles)
                ((Profile)profile).Gizmo.Selected = true;

            foreach (var component in Project.Data.Subdomains)
                ((Subdomain)component).Sketch.Selected = true;
        }
        /// <summary>
        /// Resets selection on the whole layout subtree, compounds included, and on all profiles
        /// and subdomain sketches. Compound, Decompound and MoveIntoCompoundRoutine call it last,
        /// so their result starts from an empty selection.
        /// </summary>
        public void ClearSelection()
        {
            foreach (var element in Project.Data.LayoutRoot.Subtree)
                element.Gizmo.Selected = false;

            foreach (var profile in Project.Data.Profiles)
                ((Profile)profile).Gizmo.Selected = false;

            foreach (var component in Project.Data.Subdomains)
                ((Subdomain)component).Sketch.Selected = false;
        }
        /// <summary>
        /// Sets Visible on the element itself for constraints, origins, vertices and edges only;
        /// compounds keep their visibility. The else-if chain applies the first matching type to
        /// each element.
        /// </summary>
        public void ShowAll()
        {
            foreach (var element in Project.Data.LayoutRoot.Subtree)
            {
                if (element is Constraint constraint)
                    constraint.Visible = true;

                else if (element is Origin origin)
                    origin.Visible = true;

                else if (element is Vertex vertex)
                    vertex.Visible = true;

                else if (element is Edge edge)
                    edge.Visible = true;
            }
        }
        /// <summary>
        /// Mirror of ShowAll: the same four element types are hidden, and compounds are left as
        /// they are.
        /// </summary>
        public void ShowNone()
        {
            foreach (var element in Project.Data.LayoutRoot.Subtree)
            {
                if (element is Constraint constraint)
                    constraint.Visible = false;

                else if (element is Origin origin)
                    origin.Visible = false;

                else if (element is Vertex vertex)
                    vertex.Visible = false;

                else if (element is Edge edge)
                    edge.Visible = false;
            }
        }
        /// <summary>
        /// Selects the gizmos of constraints, origins, vertices and edges only. Unlike SelectAll,
        /// it leaves profiles and subdomain sketches untouched.
        /// </summary>
        public void MarkAll()
        {
            foreach (var element in Project.Data.LayoutRoot.Subtree)
            {
                if (element is Constraint constraint)
                    constraint.Gizmo.Selected = true;

                else if (element is Origin origin)
                    origin.Gizmo.Selected = true;

                else if (element is Vertex vertex)
                    vertex.Gizmo.Selected = true;

                else if (element is Edge edge)
                    edge.Gizmo.Selected = true;
            }
        }
        /// <summary>
        /// Counterpart of MarkAll. Compounds, profiles and subdomain sketches keep their selection,
        /// whereas ClearSelection resets them too.
        /// </summary>
        public void MarkNone()
        {
            foreach (var element in Project.Data.LayoutRoot.Subtree)
            {
                if (element is Constraint constraint)
                    constraint.Gizmo.Selected = false;

                else if (element is Origin origin)
                    origin.Gizmo.Selected = false;

                else if (element is Vertex vertex)
                    vertex.Gizmo.Selected = false;

                else if (element is Edge edge)
                    edge.Gizmo.Selected = false;
            }
        }
        /// <summary>
        /// Started as a coroutine because the export waits on a file dialog, an update task and
        /// warning dialogs.
        /// </summary>
        public void ExportSelection()
        {
            Coroutine.Run(ExportSelectionRoutine, "ExportSelectionRoutine");
        }
        /// <summary>
        /// The coroutine built by Coroutine.Run, called with false as its third argument, is handed
        /// to Application.Instance.Tasks.Enqueue rather than left to run on its own.
        /// </summary>
        public void BuildPatterns()
        {
            Application.Instance.Tasks.Enqueue(Coroutine.Run(BuildPatternsCoroutine, "BuildPatternsCoroutine", false));
        }
        #endregion

        #region Overridden
        protected override string GetCaption()
        {
            return "Layout";
        }
        #endregion
        #endregion

        #region Mouse click release callback methods for each element type
        /// <summary>
        /// Releases selection on compound subtrees.
        /// </summary>
        private void ReleaseCompounds(MouseButtonEventArgs e)
        {
            // On a left-button release, every compound gizmo is released, not only the one that
            // was pushed. Project.Actions.Inspect is passed to each Release call.
            if (Project.ElementConfig.Compounds == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var compounds = Project.Data.LayoutRoot.Filter<Compound>();

                foreach (var it in compounds)
                    it.Gizmo.Release(Project.Actions.Inspect);
            }
        }
        /// <summary>
        /// Releases graph origins.
        /// </summary>
        private void ReleaseOrigins(MouseButtonEventArgs e)
        {
            // Same release pattern, gated by the origin element mode.
            if (Project.ElementConfig.Origins == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var origins = Project.Data.LayoutRoot.Filter<Origin>();

                foreach (var it in origins)
                    it.Gizmo.Release(Project.Actions.Inspect);
            }
        }
        /// <summary>
        /// Releases graph vertices.
        /// </summary>
        private void ReleaseVertices(MouseButtonEventArgs e)
        {
            // Same release pattern for vertex gizmos, gated by the vertex element mode.
            if (Project.ElementConfig.Vertices == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var vertices = Project.Data.LayoutRoot.Filter<Vertex>();

                foreach (var it in vertices)
                    it.Gizmo.Release(Project.Actions.Inspect);
            }
        }
        /// <summary>
        /// Releases graph edges.
        /// </summary>
        private void ReleaseEdges(MouseButtonEventArgs e)
        {
            // Same release pattern for edge gizmos, gated by the edge element mode.
            if (Project.ElementConfig.Edges == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var edges = Project.Data.LayoutRoot.Filter<Edge>();

                foreach (var edge in edges)
                    edge.Gizmo.Release(Project.Actions.Inspect);
            }
        }
        /// <summary>
        /// Releases solver constraints.
        /// </summary>
        private void ReleaseConstraints(MouseButtonEventArgs e)
        {
            // All constraint gizmos are released here, although only planes can be pushed or
            // hovered.
            if (Project.ElementConfig.Constraints == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var constraints = Project.Data.LayoutRoot.Filter<Constraint>();

                foreach (var constraint in constraints)
                    constraint.Gizmo.Release(Project.Actions.Inspect);
            }
        }
        /// <summary>
        /// Releases profiles.
        /// </summary>
        private void ReleaseProfiles(MouseButtonEventArgs e)
        {
            // Profiles come from Project.Data.Profiles rather than the layout tree, and each entry
            // is cast to Profile.
            if (Project.ElementConfig.Profiles == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                foreach (var it in Project.Data.Profiles)
                    ((Profile)it).Gizmo.Release(Project.Actions.Inspect);
            }
        }
        /// <summary>
        /// Releases subdomains.
        /// </summary>
        private void ReleaseComponents(MouseButtonEventArgs e)
        {
            // Subdomains are gated by the Sketches mode and released through their Sketch gizmo.
            if (Project.ElementConfig.Sketches == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                foreach (var it in Project.Data.Subdomains)
                    ((Subdomain)it).Sketch.Release(Project.Actions.Inspect);
            }
        }
        #endregion

        #region Mouse over callback methods for each element type
        /// <summary>
        /// Updates compound hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverCompounds(MouseCursorEventArgs e, ref bool hoverable)
        {
            // Without a hovered view there is nothing to hit-test, so every compound keeps its
            // current hover state.
            if (e.HoveredView == null)
                return;

            if (Project.ElementConfig.Compounds == ElementMode.Enabled)
            {
                // Every visible compound hit by the world ray is collected with its hit depth.
                // Hidden or missed compounds leave the hover state at once.
                var neighbors = new List<KeyValuePair<double, Compound>>();
                var compounds = Project.Data.LayoutRoot.Filter<Compound>();

                foreach (var it in compounds)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Compound>(depth, it));
                    }
                    else
                    {
                        it.Gizmo.Exit();
                    }
                }

                // Sorting ascending by depth puts the nearest hit first. Example: hits at depths
                // 4.0 and 1.5 become [1.5, 4.0], so the compound at 1.5 is the one that may enter
                // hover.
                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    // The nearest hit enters hover only while no earlier handler has claimed the
                    // cursor; otherwise it exits. All farther hits exit, so at most one compound
                    // is hovered.
                    if (hoverable)
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Enter();
                        hoverable = false;
                    }
                    else
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Exit();
                    }

                    for (int i = 1; i < neighbors.Count; ++i)
                    {
                        neighbors.ElementAt(i).Value.Gizmo.Exit();
                    }
                }
            }
        }
        /// <summary>
        /// Updates origin hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverOrigins(MouseCursorEventArgs e, ref bool hoverable)
        {
            if (e.HoveredView == null)
                return;

            // Same depth-sorted pattern as HoverCompounds. It runs after compounds, so an origin
            // can be hovered only when no compound claimed the cursor.
            if (Project.ElementConfig.Origins == ElementMode.Enabled)
            {
                var neighbors = new List<KeyValuePair<double, Origin>>();
                var origins = Project.Data.LayoutRoot.Filter<Origin>();

                foreach (var it in origins)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Origin>(depth, it));
                    }
                    else
                    {
                        it.Gizmo.Exit();
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    if (hoverable)
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Enter();
                        hoverable = false;
                    }
                    else
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Exit();
                    }

                    for (int i = 1; i < neighbors.Count; ++i)
                    {
                        neighbors.ElementAt(i).Value.Gizmo.Exit();
                    }
                }
            }
        }
        /// <summary>
        /// Updates vertex hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverVertices(MouseCursorEventArgs e, ref bool hoverable)
        {
            if (e.HoveredView == null)
                return;

            // Vertices run after compounds and origins. A vertex nearer the camera than a hit
            // compound still loses, because priority between element types follows the call order,
            // not depth.
            if (Project.ElementConfig.Vertices == ElementMode.Enabled)
            {
                var neighbors = new List<KeyValuePair<double, Vertex>>();
                var vertices = Project.Data.LayoutRoot.Filter<Vertex>();

                foreach (var it in vertices)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Vertex>(depth, it));
                    }
                    else
                    {
                        it.Gizmo.Exit();
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    if (hoverable)
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Enter();
                        hoverable = false;
                    }
                    else
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Exit();
                    }

                    for (int i = 1; i < neighbors.Count; ++i)
                    {
                        neighbors.ElementAt(i).Value.Gizmo.Exit();
                    }
                }
            }
        }
        /// <summary>
        /// Updates edge hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverEdges(MouseCursorEventArgs e, ref bool hoverable)
        {
            if (e.HoveredView == null)
                return;

            // Edges follow the same depth-sorted pattern and rank after compounds, origins and
            // vertices.
            if (Project.ElementConfig.Edges == ElementMode.Enabled)
            {
                var neighbors = new List<KeyValuePair<double, Edge>>();
                var edges = Project.Data.LayoutRoot.Filter<Edge>();

                foreach (var it in edges)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Edge>(depth, it));
                    }
                    else
                    {
                        it.Gizmo.Exit();
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    if (hoverable)
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Enter();
                        hoverable = false;
                    }
                    else
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Exit();
                    }

                    for (int i = 1; i < neighbors.Count; ++i)
                    {
                        neighbors.ElementAt(i).Value.Gizmo.Exit();
                    }
                }
            }
        }
        /// <summary>
        /// Updates constraint hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverConstraints(MouseCursorEventArgs e, ref bool hoverable)
        {
            if (e.HoveredView == null)
                return;

            // Only constraint planes take part, and other constraint kinds keep their hover state.
            // Planes are matched by comparing the gizmo Id with the Id of the screen fragment
            // under the cursor, not by ray depth. Constraints are checked last in
            // OnMouseCursorMoved, so a plane is hovered only when nothing else claimed the cursor.
            if (Project.ElementConfig.Constraints == ElementMode.Enabled)
            {
                var constraints = Project.Data.LayoutRoot.Filter<Constraint>();

                foreach (var it in constraints)
                {
                    if (it is ConstraintPlane plane)
                    {
                        if (plane.Gizmo.Visible && plane.Gizmo.Id == e.ScreenFragment.Id && hoverable)
                        {
                            plane.Gizmo.Enter();
                            hoverable = false;
                        }
                        else
                        {
                            plane.Gizmo.Exit();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Updates profile hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverProfiles(MouseCursorEventArgs e, ref bool hoverable)
        {
            if (e.HoveredView == null)
                return;

            // Profiles are also matched by screen fragment Id. The first visible match enters
            // hover and clears the flag, so any later profile with the same Id exits.
            if (Project.ElementConfig.Profiles == ElementMode.Enabled)
            {
                foreach (Profile it in Project.Data.Profiles)
                {
                    if (it.Gizmo.Visible && it.Gizmo.Id == e.ScreenFragment.Id && hoverable)
                    {
                        it.Gizmo.Enter();
                        hoverable = false;
                    }
                    else
                    {
                        it.Gizmo.Exit();
                    }
                }
            }
        }
        /// <summary>
        /// Updates subdomain hovering status based on the mouse position.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        private void HoverSubdomains(MouseCursorEventArgs e, ref bool hoverable)
        {
            if (e.HoveredView == null)
                return;

            // Subdomains are hit-tested through their sketch collider along the world ray;
            // HoveredView is used only for the null check. A subdomain's Sketch and Dummy gizmos
            // always enter and exit together.
            if (Project.ElementConfig.Sketches == ElementMode.Enabled)
            {
                var neighbors = new List<KeyValuePair<double, Subdomain>>();

                foreach (Subdomain it in Project.Data.Subdomains)
                {
                    if (it.Sketch.Visible && it.Sketch.Collider.TryDetectCollision(e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Subdomain>(depth, it));
                    }
                    else
                    {
                        it.Sketch.Exit();
                        it.Dummy.Exit();
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    if (hoverable)
                    {
                        neighbors.ElementAt(0).Value.Sketch.Enter();
                        neighbors.ElementAt(0).Value.Dummy.Enter();
                        hoverable = false;
                    }
                    else
                    {
                        neighbors.ElementAt(0).Value.Sketch.Exit();
                        neighbors.ElementAt(0).Value.Dummy.Exit();
                    }

                    for (int i = 1; i < neighbors.Count; ++i)
                    {
                        neighbors.ElementAt(i).Value.Sketch.Exit();
                        neighbors.ElementAt(i).Value.Dummy.Exit();
                    }
                }
            }
        }
        #endregion

        #region Mouse click callback methods for each element type
        /// <summary>
        /// Pushes compound gizmo and then either selects it (click), toggles it (shift + click) or enables translation mode.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushCompounds(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            // Pushes the nearest visible compound under the ray. This handler does not read
            // pushable before acting. It only clears pushable after a hit, so edges, profiles,
            // subdomains and constraints later in OnMouseButtonPressed stand aside.
            if (Project.ElementConfig.Compounds == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var neighbors = new List<KeyValuePair<double, Compound>>();
                var compounds = Project.Data.LayoutRoot.Filter<Compound>();

                foreach (var it in compounds)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Compound>(depth, it));
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    neighbors.ElementAt(0).Value.Gizmo.Push();

                    if (Project.Actions.Select)
                    {
                        // With Control up, the selection is replaced by this gizmo alone. With
                        // Control held, the gizmo toggles: toggled is true only when the gizmo was
                        // neither active nor selected. For example, a selected gizmo gives false,
                        // which clears both Active and Selected.
                        if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                        {
                            Workspace.Selection.DeselectAll();
                            neighbors.ElementAt(0).Value.Gizmo.Active = true;
                        }
                        else
                        {
                            var current = neighbors.ElementAt(0).Value.Gizmo;
                            var toggled = !current.Active && !current.Selected;

                            current.Active = toggled;
                            current.Selected = toggled;
                        }
                    }
                    else if (Project.Actions.Translate)
                    {
                        // In translate mode, a drag starts only for a compound that is already
                        // selected. It begins from the compound's position, uses its gizmo
                        // constraint, and is ended by OnMouseButtonReleased.
                        if (neighbors.ElementAt(0).Value.Gizmo.Selected)
                        {
                            var castles = neighbors.ElementAt(0).Value;

                            Workspace.Transformation.Begin(castles.Gizmo.Constraint, castles.Position);
                        }
                    }

                    // Any hit clears pushable in either action mode, even when no selection change
                    // or translation followed.
                    pushable = false;
                }
            }
        }
        /// <summary>
        /// Pushes origin gizmo and then either selects it (click), toggles it (shift + click) or enables translation mode.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushOrigins(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            // Same flow as PushCompounds, for origins. It also acts on its nearest hit without
            // reading pushable, so one click can push both a compound and an origin lying under
            // the ray.
            if (Project.ElementConfig.Origins == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var neighbors = new List<KeyValuePair<double, Origin>>();
                var origins = Project.Data.LayoutRoot.Filter<Origin>();

                foreach (var it in origins)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Origin>(depth, it));
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    neighbors.ElementAt(0).Value.Gizmo.Push();

                    if (Project.Actions.Select)
                    {
                        if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                        {
                            Workspace.Selection.DeselectAll();
                            neighbors.ElementAt(0).Value.Gizmo.Active = true;
                        }
                        else
                        {
                            var current = neighbors.ElementAt(0).Value.Gizmo;
                            var toggled = !current.Active && !current.Selected;

                            current.Active = toggled;
                            current.Selected = toggled;
                        }
                    }
                    else if (Project.Actions.Translate)
                    {
                        if (neighbors.ElementAt(0).Value.Gizmo.Selected)
                        {
                            var origin = neighbors.ElementAt(0).Value;

                            Workspace.Transformation.Begin(origin.Gizmo.Constraint, origin.Position);
                        }
                    }

                    pushable = false;
                }
            }
        }
        /// <summary>
        /// Pushes vertex gizmo and then either selects it (click), toggles it (shift + click) or enables translation mode.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushVertices(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            // Same flow for vertices, including translation of a selected vertex from its current
            // position through its gizmo constraint.
            if (Project.ElementConfig.Vertices == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var neighbors = new List<KeyValuePair<double, Vertex>>();
                var vertices = Project.Data.LayoutRoot.Filter<Vertex>();

                foreach (var it in vertices)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Vertex>(depth, it));
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    neighbors.ElementAt(0).Value.Gizmo.Push();

                    if (Project.Actions.Select)
                    {
                        if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                        {
                            Workspace.Selection.DeselectAll();
                            neighbors.ElementAt(0).Value.Gizmo.Active = true;
                        }
                        else
                        {
                            var current = neighbors.ElementAt(0).Value.Gizmo;
                            var toggled = !current.Active && !current.Selected;

                            current.Active = toggled;
                            current.Selected = toggled;
                        }
                    }
                    else if (Project.Actions.Translate)
                    {
                        if (neighbors.ElementAt(0).Value.Gizmo.Selected)
                        {
                            var vertex = neighbors.ElementAt(0).Value;

                            Workspace.Transformation.Begin(vertex.Gizmo.Constraint, vertex.Position);
                        }
                    }

                    pushable = false;
                }
            }
        }
        /// <summary>
        /// Pushes edge gizmo and then either selects it (click) or toggles it (shift + click).
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushEdges(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            if (Project.ElementConfig.Edges == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var neighbors = new List<KeyValuePair<double, Edge>>();
                var edges = Project.Data.LayoutRoot.Filter<Edge>();

                foreach (var it in edges)
                {
                    if (it.Gizmo.Visible && it.Gizmo.TryFindHit(e.HoveredView, e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Edge>(depth, it));
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    // Unlike the three handlers before it, edges act only while pushable is still
                    // true. They offer selection but no translation.
                    if (pushable)
                    {
                        neighbors.ElementAt(0).Value.Gizmo.Push();
                        pushable = false;

                        if (Project.Actions.Select)
                        {
                            if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                            {
                                Workspace.Selection.DeselectAll();
                                neighbors.ElementAt(0).Value.Gizmo.Active = true;
                            }
                            else
                            {
                                var current = neighbors.ElementAt(0).Value.Gizmo;
                                var toggled = !current.Active && !current.Selected;

                                current.Active = toggled;
                                current.Selected = toggled;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pushes constraint gizmo and then either selects it (click) or toggles it (shift + click). 
        /// No translation possible and no neighbor adjustment necessary.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushConstraints(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            // Only visible constraint planes react, matched by screen fragment Id; the first match
            // while pushable is true is pushed. Constraints are pushed last in
            // OnMouseButtonPressed, so any earlier claim blocks them.
            if (Project.ElementConfig.Constraints == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var constraints = Project.Data.LayoutRoot.Filter<Constraint>();

                foreach (var it in constraints)
                {
                    if (it.Gizmo.Visible)
                    {
                        if (it is ConstraintPlane plane)
                        {
                            if (plane.Gizmo.Id == e.ScreenFragment.Id && pushable)
                            {
                                plane.Gizmo.Push();
                                pushable = false;

                                if (Project.Actions.Select)
                                {
                                    if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                                    {
                                        Workspace.Selection.DeselectAll();
                                        plane.Gizmo.Active = true;
                                    }
                                    else
                                    {
                                        var toggled = !plane.Gizmo.Active && !plane.Gizmo.Selected;

                                        plane.Gizmo.Active = toggled;
                                        plane.Gizmo.Selected = toggled;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pushes profile gizmo and then either selects it (click) or toggles it (shift + click).
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushProfiles(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            // Profiles match by screen fragment Id like planes. Once one is pushed, the cleared
            // flag stops any further profile with the same Id.
            if (Project.ElementConfig.Profiles == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                foreach (Profile it in Project.Data.Profiles)
                {
                    if (it.Gizmo.Visible && it.Gizmo.Id == e.ScreenFragment.Id && pushable)
                    {
                        it.Gizmo.Push();
                        pushable = false;

                        if (Project.Actions.Select)
                        {
                            if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                            {
                                Workspace.Selection.DeselectAll();
                                it.Gizmo.Active = true;
                            }
                            else
                            {
                                var current = it.Gizmo;
                                var toggled = !current.Active && !current.Selected;

                                current.Active = toggled;
                                current.Selected = toggled;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pushes subdomain gizmo and then either selects it (click) or toggles it (shift + click).
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        private void PushComponents(MouseButtonEventArgs e, ref bool pushable)
        {
            if (e.HoveredView == null)
                return;

            // Subdomain sketches are hit-tested by ray depth like layout gizmos. Both Sketch and
            // Dummy are pushed, but selection state is set on Sketch only.
            if (Project.ElementConfig.Sketches == ElementMode.Enabled && e.Button == Base.Input.MouseButton.Left)
            {
                var neighbors = new List<KeyValuePair<double, Subdomain>>();

                foreach (Subdomain it in Project.Data.Subdomains)
                {
                    if (it.Sketch.Visible && it.Sketch.Collider.TryDetectCollision(e.WorldRay, out double depth))
                    {
                        neighbors.Add(new KeyValuePair<double, Subdomain>(depth, it));
                    }
                }

                neighbors.Sort((x, y) => x.Key.CompareTo(y.Key));

                if (neighbors.Count > 0)
                {
                    if (pushable)
                    {
                        neighbors.ElementAt(0).Value.Sketch.Push();
                        neighbors.ElementAt(0).Value.Dummy.Push();
                        pushable = false;

                        if (Project.Actions.Select)
                        {
                            if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Up)
                            {
                                Workspace.Selection.DeselectAll();
                                neighbors.ElementAt(0).Value.Sketch.Active = true;
                            }
                            else
                            {
                                var current = neighbors.ElementAt(0).Value.Sketch;
                                var toggled = !current.Active && !current.Selected;

                                current.Active = toggled;
                                current.Selected = toggled;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Other callback methods for gathering/removing any design toolkit entities specifically
        /// <summary>
        /// Recursively removes compound objects from the subtree by replacing them with their child elements.
        /// </summary>
        private void DissolveMarkedCompounds(Compound compound)
        {
            // Children are snapshotted with ToArray because dissolving a nested compound relinks
            // its children into this one, which changes Children during the loop; the second loop
            // relinks too.
            foreach (LayoutElement child in compound.Children.ToArray())
            {
                if (child is Compound comp)
                    DissolveMarkedCompounds(comp);
            }

            // Post-order: nested compounds are dissolved first, so by now this compound's children
            // include those of any dissolved inner compound. Example: root > A(selected) >
            // B(selected) > V ends as root > V.
            if (compound.Gizmo.Selected)
            {
                foreach (LayoutElement child in compound.Children.ToArray())
                {
                    child.LinkParent(compound.Parent);
                }

                compound.LinkParent(null);
                compound.Destroy();
            }
        }
        /// <summary>
        /// Determines whether or not particular element within the layout tree should be removed based on the provided selection.
        /// </summary>
        /// <param name="element">Layout element to evaluate based on the provided selection.</param>
        private bool ToBeRemoved(LayoutElement element, IEnumerable<LayoutElement> selection)
        {
            // Walks up the parent chain, returning true at the first ancestor found in the
            // selection, and stops at the element directly under the layout root. Example: with
            // selection {C} and vertex V under compound C under the root, V is not selected, so C
            // is checked and found.
            if (selection.Contains(element))
                return true;

            if (element.Parent != Project.Data.LayoutRoot)
                return ToBeRemoved(element.Parent, selection);

            return false;
        }
        /// <summary>
        /// Finds all element removable from the layout tree. 
        /// </summary>
        /// <param name="selection">Current selection of elements to operate on.</param>
        private IEnumerable<LayoutElement> FindRemovableElements(IEnumerable<LayoutElement> selection)
        {
            // subsequent holds selected elements and all their descendants. propagated adds every
            // edge whose head or tail is being removed. Union drops elements found by both
            // queries. ToList fixes the result before removal changes the tree.
            var subsequent = Project.Data.LayoutRoot.Subtree.Where(e => ToBeRemoved(e, selection));
            var propagated = Project.Data.LayoutRoot.Filter<Edge>().Where(e => ToBeRemoved(e.Head, selection) || ToBeRemoved(e.Tail, selection));

            return subsequent.Union(propagated).ToList();
        }
        /// <summary>
        /// Finds all selected elements in the layout tree.
        /// </summary>
        private IEnumerable<LayoutElement> FindSelection()
        {
            // Deferred query, evaluated when FindRemovableElements uses it. Only an element's own
            // flag counts here; descendants are added by ToBeRemoved.
            return Project.Data.LayoutRoot.Subtree.Where(e => e.Gizmo.Selected);
        }
        /// <summary>
        /// Determines whether or not a particular element or any of its ancestors are selected.
        /// </summary>
        private bool IsSelected(LayoutElement element)
        {
            // Unlike ToBeRemoved, this climbs until Parent is null. ExportSelectionRoutine uses it
            // so that everything beneath a selected compound is exported along with it.
            return element.Gizmo.Selected || (element.Parent != null && IsSelected(element.Parent));
        }
        /// <summary>
        /// Determines whether an origin, vertex or compound references the given constraint.
        /// </summary>
        private static bool IsBoundTo(LayoutElement element, Constraint constraint)
        {
            // Only origins, vertices and compounds carry constraint lists; every other element
            // type yields false.
            return (element is Origin origin && origin.ConstraintList.Contains(constraint))
                || (element is Vertex vertex && vertex.ConstraintList.Contains(constraint))
                || (element is Compound compound && compound.ConstraintList.Contains(constraint));
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Asynchronously moves all currently selected layout elements into a compound selected by the user.
        /// </summary>
        /// <param name="execution">Current coroutine execution.</param>
        private IEnumerator MoveIntoCompoundRoutine(ICoroutineExecution execution)
        {
            // Selected compounds and their descendants are excluded as targets, so nothing can be
            // moved into itself or into a compound being moved.
            var candidates = Project.Data.LayoutRoot.Subtree.Where(x => x is Compound && !IsSelected(x)).ToList();

            // The layout root is offered as a target too, so elements can be moved back to the top
            // level.
            candidates.Add(Project.Data.LayoutRoot);

            var dialog = new DialogSelectEntity(candidates, false);

            dialog.Name = "Select the Compound to move into";

            yield return dialog.Begin();

            // Cancelling stops without changes and keeps the selection.
            if (dialog.Canceled == true)
                yield break;

            var firstEntity = dialog.Selection.FirstOrDefault();
            // An empty dialog selection, or a chosen entity that is not a compound, gives null,
            // and nothing is moved.
            var target = firstEntity as Compound;

            if (target != null)
            {
                // ToList snapshots the selected elements before relinking changes the subtree.
                // Each is linked directly under the target, so a selected element nested in
                // another selected element also leaves its own parent.
                Project.Data.LayoutRoot.Subtree.Where(x => x.Gizmo.Selected).Select(x => x).ToList().ForEach(x => x.LinkParent(target));
                ClearSelection();
            }
        }
        /// <summary>
        /// Asynchronously removes provided elements from the layout tree.
        /// </summary>
        /// <param name="execution">Current coroutine execution.</param>
        /// <param name="elements">Current selection of elements to remove from the layout tree.</param>
        private IEnumerator RemoveElementsRoutine(ICoroutineExecution execution, IEnumerable<LayoutElement> elements)
        {
            // Each flag records that the user already agreed to one kind of warning, so each
            // question is asked at most once per removal.
            bool clearDependent = false;
            bool ignoreCompounds = false;

            foreach (var e in elements)
            {
                // For a constraint, the subtree is scanned for an origin, vertex or compound that
                // is not being removed but still references it. The first such reference raises
                // the question. Any answer other than yes ends the routine before anything is
                // destroyed.
                if (e is Constraint constr1 && !clearDependent)
                {
                    foreach (var it in Project.Data.LayoutRoot.Subtree)
                    {
                        // A constraint counts as still in use only when an origin, vertex or
                        // compound that is not itself being removed still references it.
                        if (!elements.Contains(it) && IsBoundTo(it, constr1))
                        {
                            var dialog1 = new DialogQuestion("The current selection contains constraints that are still referenced by origins, vertices or compounds not designated for removal.\nDo you want to continue?", QuestionPhrasingType.YesNo);

                            yield return dialog1.Begin();
                            if (dialog1.Choice != true)
                                yield break;

                            clearDependent = true;
                            break;
                        }
                    }

                    // Skips the compound check, which cannot match a constraint.
                    continue;
                }

                if (e is Compound compound && !ignoreCompounds)
                {
                    // The children of a non-empty compound are already in the list through
                    // FindRemovableElements. After a yes, break leaves the loop, so elements after
                    // this compound are not checked for constraint references.
                    if (compound.Children.Count() > 0)
                    {
                        var dialog2 = new DialogQuestion("The current selection contains non-empty compounds. All child elements will also be removed.\nDo you want to continue?", QuestionPhrasingType.YesNo);

                        yield return dialog2.Begin();
                        if (dialog2.Choice != true)
                            yield break;

                        ignoreCompounds = true;
                        break;
                    }
                }
            }

            // Each element is unlinked from its parent and then destroyed. Children of removed
            // compounds are in the list themselves and are destroyed one by one.
            foreach (var it in elements)
            {
                it.LinkParent(null);
                it.Destroy();
            }

            // Removed constraints are then taken out of every remaining origin, vertex and compound
            // list, so none of them keeps a reference to a destroyed constraint.
            var removedConstraints = elements.Where(x => x is Constraint).ToList();

            // ToList copies each filtered set before the constraint lists are edited.
            Project.Data.LayoutRoot.Filter<Vertex>().ToList().ForEach(x => x.ConstraintList.Remove(removedConstraints));
            Project.Data.LayoutRoot.Filter<Origin>().ToList().ForEach(x => x.ConstraintList.Remove(removedConstraints));
            Project.Data.LayoutRoot.Filter<Compound>().ToList().ForEach(x => x.ConstraintList.Remove(removedConstraints));
        }
        /// <summary>
        /// Coroutine routine which updates all outdated patterns, references the model data behind any marked element and prepares an exporter configuration.
        /// </summary>
        private IEnumerator ExportSelectionRoutine(ICoroutineExecution execution)
        {
            // An element counts as selected when it or any ancestor is, so marking a compound
            // exports everything beneath it. An empty result shows a failure dialog and ends the
            // routine.
            var selection = Project.Data.LayoutRoot.Subtree.Where(IsSelected);

            if (selection.Count() == 0)
            {
                var dialog = new DialogFailure("The selection is empty.");

                yield return dialog.Begin();
                yield break;
            }

            var origins = selection.OfType<Origin>();
            // Vertices contribute their Link and edges their Path, each only when set. These
            // patterns are exported from their builder models, while origins are exported from
            // their instances.
            var links = selection.OfType<Vertex>().Where(x => x.Link != null);
            var paths = selection.OfType<Edge>().Where(x => x.Path != null);
            var patterns = new List<Pattern>();

            patterns.AddRange(links.Select(x => x.Link));
            patterns.AddRange(paths.Select(x => x.Path));

            // A null or empty path from the export dialog cancels before any pattern is rebuilt.
            var filepath = Application.Instance.UserInterface.OpenExportDialog();

            if (string.IsNullOrEmpty(filepath))
                yield break;

            // A pattern is outdated when it is flagged Modified, as the graph edit commands do, or
            // when its built model has an empty shape.
            var outdatedPatterns = patterns.Where(x => x.Modified || x.Builder.Model.Shape.Empty);

            if (outdatedPatterns.Count() > 0)
            {
                // The rebuild runs inside a task dialog that the routine waits for. Afterwards a
                // pattern counts as failed when its shape is still empty. For example, three
                // outdated patterns of which one still has no shape give one name in the warning
                // and two patterns exported.
                var updateDialog = new DialogTask(Coroutine.Run(x => UpdatePatternsRoutine(x, outdatedPatterns), "UpdatePatternsRoutine"));

                yield return updateDialog.Begin();

                var failedPatterns = outdatedPatterns.Where(x => x.Builder.Model.Shape.Empty);

                if (failedPatterns.Count() > 0)
                {
                    String patternWarningMsg = "The following patterns failed to build:\n\n";

                    failedPatterns.ToList().ForEach(x => patternWarningMsg += x.Name + "\n");
                    patternWarningMsg += "\nThese patterns will not be exported.";

                    var patternWarning = new DialogWarning(patternWarningMsg);

                    yield return patternWarning.Begin();

                    patterns = patterns.Except(failedPatterns).ToList();
                }
            }

            // && binds tighter than ||. An origin is empty when it has no instance, or when its
            // instance has neither a shape nor a mesh; an origin with only a mesh is kept.
            var emptyOrigins = origins.Where(x => x.Instance == null || x.Instance.Data.Shape.Empty && x.Instance.Data.Mesh.Empty);

            if (emptyOrigins.Count() > 0)
            {
                String originWarningMsg = "The following origins are empty:\n\n";

                emptyOrigins.ToList().ForEach(x => originWarningMsg += x.Name + "\n");
                originWarningMsg += "\nThese origins will not be exported.";

                var originWarning = new DialogWarning(originWarningMsg);

                yield return originWarning.Begin();

                // Except with ToList builds the reduced origin list immediately, before origins is
                // reassigned.
                origins = origins.Except(emptyOrigins).ToList();
            }

            // The routine waits on the export coroutine, so Result is set to Success only after
            // the exporter has been configured and shown.
            yield return Coroutine.Run(x => ExportModelDataRoutine(x, origins, patterns, filepath), "ExportModelDataRoutine");

            execution.Result = TaskResult.Success;
        }
        /// <summary>
        /// Updates all outdated patterns referenced by the selection asynchronously.
        /// </summary>
        private IEnumerator UpdatePatternsRoutine(ICoroutineExecution execution, IEnumerable<Pattern> patterns)
        {
            // Progress grows by an equal share per pattern: four patterns add 0.25 each, reaching
            // 1.0. Its only caller starts it when at least one pattern is outdated, so the count
            // is never zero there.
            double step = 1.0 / patterns.Count();

            foreach (var it in patterns)
            {
                // The null-conditional call skips a null entry but still advances the progress.
                it?.UpdateModel(); execution.Progress += step;

                // Hands control back to the coroutine runner between patterns.
                yield return null;
            }
        }
        /// <summary>
        /// Composes all the models and necessary metadata into a single exporter configuration.
        /// </summary>
        private IEnumerator ExportModelDataRoutine(ICoroutineExecution execution, IEnumerable<Origin> origins, IEnumerable<Pattern> patterns, string filepath)
        {
            // Fusion is switched on and the path stored. The format follows the extension, matched
            // only in all-lower or all-upper case: "part.step" and "PART.STEP" both give STEP. Any
            // other extension leaves Format as the exporter set it.
            var exporter = Application.Instance.ModelingKernel.CreateModelExporter() as IModelExporter;

            exporter.Fusion = true;
            exporter.Filepath = filepath;

            if (filepath.EndsWith(".stp") || filepath.EndsWith(".STP") || filepath.EndsWith(".step") || filepath.EndsWith(".STEP"))
                exporter.Format = ModelFileFormat.STEP;

            else if (filepath.EndsWith(".igs") || filepath.EndsWith(".IGS") || filepath.EndsWith(".iges") || filepath.EndsWith(".IGES"))
                exporter.Format = ModelFileFormat.IGES;

            else if (filepath.EndsWith(".stl") || filepath.EndsWith(".STL"))
                exporter.Format = ModelFileFormat.STL;

            foreach (var it in origins)
            {
                var item = Application.Instance.ModelingKernel.CreateModelExporterItem();

                // Origin items pass the instance data unchanged and carry the origin's scale,
                // position and rotation as the item transform.
                item.Data = it.Instance.Data;
                item.ScaleOrigin = it.Scale;
                item.PositionOrigin = it.Position;
                item.RotationOrigin = it.Rotation;
                item.Name = it.Name;
                exporter.Models.Add(item);

                yield return null;
            }

            foreach (var it in patterns)
            {
                // For patterns, the global transform is written into the builder's model itself.
                // The item transform is left at unit scale, zero offset and identity rotation so
                // it is not applied twice.
                it.Builder.Model.Scale = it.Model.Transform.GlobalScale;
                it.Builder.Model.Rotation = it.Model.Transform.GlobalRotation;
                it.Builder.Model.Translation = it.Model.Transform.GlobalPosition;
                var item = Application.Instance.ModelingKernel.CreateModelExporterItem();

                item.Data = it.Builder.Model;
                item.ScaleOrigin = Base.Math.Real3.One;
                item.PositionOrigin = Base.Math.Real3.Zero;
                item.RotationOrigin = Base.Math.Quaternion.Identity;
                item.Name = it.Builder.Model.Name;
                exporter.Models.Add(item);

                yield return null;
            }

            // The first item with an empty CAD shape triggers a single warning and ends the check;
            // the export still goes ahead.
            foreach (IEntity entity in exporter.Models)
            {
                if (entity is IModelExporterItem item && item.Data.Shape.Empty)
                {
                    var dialog = new DialogWarning("The current selection contains entities with no valid CAD shape which may the result of prior STL import or primitives/operations not having been built. Exporting triangulated model data is very inefficient and therefore not recommended.");

                    yield return dialog.Begin();

                    break;
                }
            }

            // The configured exporter is shown in the entity dialog rather than run directly here.
            Application.Instance.UserInterface.ShowEntityDialog(exporter);
        }
        /// <summary>
        /// Coroutine routine for asynchronously updating all patterns in the current project.
        /// </summary>
        /// <param name="execution">Current coroutine execution.</param>
        public IEnumerator BuildPatternsCoroutine(ICoroutineExecution execution)
        {
            // count is a double, so the progress below divides as floating point: with three
            // patterns it reads 1/3, 2/3 and 1. With none, the loop never runs.
            double count = Project.Data.Subdomains.Filter<Pattern>().Count(), index = 0;

            foreach (Pattern it in Project.Data.Subdomains.Filter<Pattern>())
            {
                bool failure = false;

                // C# forbids yield return inside a try block that has a catch clause. The
                // exception is therefore only recorded here, and the failure dialog is yielded
                // after the try.
                try { it.UpdateModel(); } catch { failure = true; }

                if (failure)
                {
                    var warning = new DialogFailure("Component model update failed.");

                    yield return warning.Begin();
                }

                execution.Progress = (++index) / count;

                yield return null;
            }

            (Project.ViewMenu as ViewMenu)?.ShowModels();

            // Reached even when some updates failed; failures are reported only through the
            // dialogs shown in the loop.
            execution.Result = TaskResult.Success;
        }
        #endregion

        #region Environment callback override methods
        /// <summary>
        /// Any environment update based on the framebuffers' arrangement.
        /// </summary>
        /// <param name="e">Frameupdate event arguments.</param>
        protected override void OnFrameArrange(Graphics.FrameArrangeEventArgs e)
        {
            // Only forwards to EditorBase; no layout-specific arrangement is added.
            base.OnFrameArrange(e);
        }
        /// <summary>
        /// Environment rendering update for each individual framebuffer.
        /// </summary>
        /// <param name="e">Framerendering event arguments.</param>
        protected override void OnFrameRender(Graphics.FrameRenderEventArgs e)
        {
            base.OnFrameRender(e);
        }
        #endregion

        #region Input callback virtual methods
        /// <summary>
        /// Key press callback method.
        /// </summary>
        /// <param name="e">Keyboard event arguments.</param>
        protected override void OnKeyPressed(KeyboardEventArgs e)
        {
            // Keyboard input is left entirely to EditorBase; the three key callbacks add nothing.
            base.OnKeyPressed(e);
        }
        /// <summary>
        /// Key hold callback method.
        /// </summary>
        /// <param name="e">Keyboard event arguments.</param>
        protected override void OnKeyHeld(KeyboardEventArgs e)
        {
            base.OnKeyHeld(e);
        }
        /// <summary>
        /// Key release callback method.
        /// </summary>
        /// <param name="e">Keyboard event arguments.</param>
        protected override void OnKeyReleased(KeyboardEventArgs e)
        {
            base.OnKeyReleased(e);
        }
        /// <summary>
        /// Mouse button press callback method.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);

            // pushable starts true on every press and is shared by reference, so the call order
            // sets priority between element types: compounds, origins, vertices, edges, profiles,
            // subdomains, then constraints.
            bool pushable = true;

            PushCompounds(e, ref pushable);
            PushOrigins(e, ref pushable);
            PushVertices(e, ref pushable);
            PushEdges(e, ref pushable);
            PushProfiles(e, ref pushable);
            PushComponents(e, ref pushable);
            PushConstraints(e, ref pushable);
        }
        /// <summary>
        /// Mouse button hold callback method.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        protected override void OnMouseButtonHeld(MouseButtonEventArgs e)
        {
            base.OnMouseButtonHeld(e);
        }
        /// <summary>
        /// Mouse button release callback method.
        /// </summary>
        /// <param name="e">Mouse button event arguments.</param>
        protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);

            // Releases go to every enabled element type regardless of which one was pushed.
            ReleaseCompounds(e);
            ReleaseOrigins(e);
            ReleaseVertices(e);
            ReleaseEdges(e);
            ReleaseProfiles(e);
            ReleaseComponents(e);
            ReleaseConstraints(e);

            // A left release in translate mode ends the transformation that PushCompounds,
            // PushOrigins or PushVertices may have begun.
            if (e.Button == Base.Input.MouseButton.Left)
                if (Project.Actions.Translate)
                    Workspace.Transformation.End();
        }
        /// <summary>
        /// Mouse cursor position update callback method.
        /// </summary>
        /// <param name="e">Mouse cursor event arguments.</param>
        protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            // hoverable works like pushable on press: after the first handler claims the cursor,
            // later handlers make their gizmos exit. The type order matches the press order.
            bool hoverable = true;

            HoverCompounds(e, ref hoverable);
            HoverOrigins(e, ref hoverable);
            HoverVertices(e, ref hoverable);
            HoverEdges(e, ref hoverable);
            HoverProfiles(e, ref hoverable);
            HoverSubdomains(e, ref hoverable);
            HoverConstraints(e, ref hoverable);
        }
        /// <summary>
        /// Mouse wheel update callback method.
        /// </summary>
        /// <param name="e">Mouse wheel event arguments.</param>
        protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
        {
            base.OnMouseWheelMoved(e);
        }
        #endregion

        #region Data access callback virtual methods
        /// <summary>
        /// Enter editor callback method.
        /// </summary>
        protected override void OnEnter()
        {
            base.OnEnter();

            // Entering the editor switches every view to design mode. When the project's view menu
            // is a ViewMenu, it shows the layout; BuildPatternsCoroutine later switches it to
            // models.
            foreach (var view in Application.Instance.UserInterface.Views)
                view.Mode = ViewMode.Design;

            if (Project.ViewMenu is ViewMenu menu)
                menu.ShowLayout();
        }
        /// <summary>
        /// Exit editor callback method.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
        }
        /// <summary>
        /// Project data show callback method.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
        }
        /// <summary>
        /// Project data hide callback method.
        /// </summary>
        protected override void OnHide()
        {
            base.OnHide();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="project">Master project providing the data access and GPU context.</param>
        public EditorLayout(Project project) : base(project)
        {
            // The toggle reuses this editor's Caption and Description, and its action opens the
            // menu dialog with the editor as the context.
            CommandToggle t = new CommandToggle()
            {
                Caption = this.Caption,
                Description = this.Description,
                Glyph = GlyphType.DesignEditorLayout,
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
            };

            ICommandToggle toggle = t;
            this.MenuToggle = t;

            // Each feature object is kept in its public property and also registered through
            // AddFeature, so both refer to the same instance.
            this.AddFeature(toggle);

            Command c;
            ICommand command;

            c = new Command()
            {
                Caption = Format.Caption("ShowAll"),
                Description = "Makes all layout elements visible.",
                Glyph = GlyphType.ItemShowAll,
                Action = this.ShowAll,
            };

            // c and command refer to the same object; the concrete variable feeds the property and
            // the interface variable feeds AddFeature.
            command = c;
            this.ShowAllCommand = c;

            this.AddFeature(command);

            c = new Command()
            {
                Caption = Format.Caption("ShowNone"),
                Description = "Makes all layout elements invisible.",
                Glyph = GlyphType.ItemShowNone,
                Action = this.ShowNone,
            };

            command = c;
            this.ShowNoneCommand = c;

            this.AddFeature(command);

            c = new Command()
            {
                Caption = Format.Caption("MarkAll"),
                Description = "Marks all layout elements in the project.",
                Glyph = GlyphType.ItemMarkAll,
                Action = this.MarkAll,
            };

            command = c;
            this.MarkAllCommand = c;

            this.AddFeature(command);

            c = new Command()
            {
                Caption = Format.Caption("MarkNone"),
                Description = "Unmarks all layout elements in the project.",
                Glyph = GlyphType.ItemMarkNone,
                Action = this.MarkNone,
            };

            command = c;
            this.MarkNoneCommand = c;

            this.AddFeature(command);

            // ExportSelection, wired here, runs its work as a coroutine, so the command returns
            // before the export finishes.
            c = new Command()
            {
                Caption = Format.Caption("ExportSelection"),
                Description = "Exports marked layout elements.",
                Glyph = GlyphType.DesignEditorExport,
                Action = this.ExportSelection,
            };

            command = c;
            this.ExportSelectionCommand = c;

            this.AddFeature(command);

            // Building patterns needs the gating and feeding design feature (2).
            c = new Command()
            {
                Caption = Format.Caption("BuildPatterns"),
                Description = "Builds the CAD models for all patterns in the layout.",
                Glyph = GlyphType.GeometryBuild,
                Action = this.BuildPatterns,
                Requirements = 2,
            };

            command = c;
            this.BuildPatternsCommand = c;

            this.AddFeature(command);
        }
        #endregion
    }
}
