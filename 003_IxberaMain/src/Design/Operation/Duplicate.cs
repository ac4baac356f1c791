/*
 * Copies the current layout selection to the locator position as one operation whose options are
 * exposed as bindable properties. Apply gathers the selected origins, constraints, vertices, edges
 * and compounds, clones each kind in turn, and keeps an original-to-clone map for each kind. Later
 * steps use these maps to rewire references: vertices map to edges, constraints to origins and
 * vertices, and compounds to parents. After all clones exist, their parent links are restored, and
 * the selection can then be cleared or moved to the copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Design.Operation
{
    public sealed class Duplicate : PresentableEntity
    {
        private Project Project { get; }

        /// <summary>
        /// When on, an edge whose head and tail are both selected is copied even if the edge itself
        /// is not selected.
        /// </summary>
        public IPropertyLogical IncludeInnerEdgesProperty { get; }

        public bool IncludeInnerEdges
        {
            get => this.IncludeInnerEdgesProperty.Boolean;
            set => this.IncludeInnerEdgesProperty.Boolean = value;
        }

        /// <summary>
        /// When on, the instance, link or path attached to each copied origin, vertex or edge is
        /// cloned onto its copy.
        /// </summary>
        public IPropertyLogical IncludeSubdomainsProperty { get; }

        public bool IncludeSubdomains
        {
            get => this.IncludeSubdomainsProperty.Boolean;
            set => this.IncludeSubdomainsProperty.Boolean = value;
        }

        public IPropertyLogical IncludeProfilesProperty { get; }

        public bool IncludeProfiles
        {
            get => this.IncludeProfilesProperty.Boolean;
            set => this.IncludeProfilesProperty.Boolean = value;
        }

        /// <summary>
        /// When on, copies reference constraints: the cloned constraint if it was duplicated as
        /// well, otherwise the original one.
        /// </summary>
        public IPropertyLogical BindConstraintsProperty { get; }

        public bool BindConstraints
        {
            get => this.BindConstraintsProperty.Boolean;
            set => this.BindConstraintsProperty.Boolean = value;
        }

        public IPropertyLogical ClearSelectionProperty { get; }

        public bool ClearSelection
        {
            get => this.ClearSelectionProperty.Boolean;
            set => this.ClearSelectionProperty.Boolean = value;
        }

        public IPropertyLogical SelectDuplicatesProperty { get; }

        public bool SelectDuplicates
        {
            get => this.SelectDuplicatesProperty.Boolean;
            set => this.SelectDuplicatesProperty.Boolean = value;
        }

        public ICommand ApplyCommand { get; }

        public void Apply()
        {
            // An element counts as selected if it or any ancestor is selected, so selecting a
            // compound takes everything under it.
            List<Origin> selectedOrigins = this.Project.Data.LayoutRoot.Filter<Origin>().Where(IsSelected).ToList();

            List<Constraint> selectedConstraints = this.Project.Data.LayoutRoot.Filter<Constraint>().Where(IsSelected).ToList();

            List<Vertex> selectedVertices = this.Project.Data.LayoutRoot.Filter<Vertex>().Where(IsSelected).ToList();
            // Vertices are collected first because the inner-edge test checks both endpoints
            // against this list.
            List<Edge> selectedEdges = this.Project.Data.LayoutRoot.Filter<Edge>().Where(x => IsSelected(x) || (this.IncludeInnerEdges && selectedVertices.Contains(x.Head) && selectedVertices.Contains(x.Tail))).ToList();

            List<Compound> selectedCompounds = this.Project.Data.LayoutRoot.Filter<Compound>().Where(IsSelected).ToList();

            // The first element with an active gizmo is the reference point; with none, the
            // reference is the locator itself and the offset is zero.
            LayoutElement container = this.Project.Data.LayoutRoot.Filter<LayoutElement>().FirstOrDefault(x => x.Gizmo.Active);
            var position = this.Project.Workspace.Locator.Position;
            var referencePosition = (container is null) ? position : container.Transform.GlobalPosition;
            // Example: locator at (5,0,0) and active container at (2,0,0) give an offset of
            // (3,0,0), added to every copied position.
            var offset = position - referencePosition;

            var constraintMap = new Dictionary<Constraint, Constraint>();
            // Constraints are cloned before origins and vertices so their constraint lists can be
            // pointed at the copies.
            foreach (var eachSelectedConstraint in selectedConstraints)
            {
                var clonedConstraint = eachSelectedConstraint.Clone(this.Project, offset);
                constraintMap.Add(eachSelectedConstraint, clonedConstraint);
            }

            var originMap = new Dictionary<Origin, Origin>();
            foreach (var eachSelectedOrigin in selectedOrigins)
            {
                var clonedOrigin = Origin.Create(this.Project);
                originMap.Add(eachSelectedOrigin, clonedOrigin);
                clonedOrigin.Position = eachSelectedOrigin.Position + offset;
                clonedOrigin.Rotation = eachSelectedOrigin.Rotation;
                clonedOrigin.Scale = eachSelectedOrigin.Scale;

                if (this.BindConstraints)
                {
                    foreach (var eachConstraint in eachSelectedOrigin.Constraints)
                    {
                        if (constraintMap.TryGetValue(eachConstraint, out var clonedConstraint))
                        {
                            clonedOrigin.ConstraintList.Add(clonedConstraint);
                        }
                        else
                        {
                            clonedOrigin.ConstraintList.Add(eachConstraint);
                        }
                    }
                }

                if (this.IncludeSubdomains)
                {
                    // The clone destroys any instance already on the fresh origin before attaching
                    // its own copy.
                    eachSelectedOrigin.Instance?.Clone(this.Project.Workspace, this.Project.Data, clonedOrigin);
                }
            }

            var vertexMap = new Dictionary<Vertex, Vertex>();
            foreach (var eachSelectedVertex in selectedVertices)
            {
                var clonedVertex = Vertex.Create(this.Project);
                vertexMap.Add(eachSelectedVertex, clonedVertex);
                clonedVertex.Position = eachSelectedVertex.Position + offset;

                if (this.BindConstraints)
                {
                    foreach (var eachConstraint in eachSelectedVertex.Constraints)
                    {
                        if (constraintMap.TryGetValue(eachConstraint, out var clonedConstraint))
                        {
                            clonedVertex.ConstraintList.Add(clonedConstraint);
                        }
                        else
                        {
                            clonedVertex.ConstraintList.Add(eachConstraint);
                        }
                    }
                }

                if (this.IncludeSubdomains)
                {
                    eachSelectedVertex.Link?.Clone(this.Project.Workspace, this.Project.Data, clonedVertex);
                }
            }

            var edgeMap = new Dictionary<Edge, Edge>();
            foreach (var eachSelectedEdge in selectedEdges)
            {
                // An edge is copied only when both endpoints were copied; a selected edge with an
                // unselected endpoint is skipped.
                if (vertexMap.TryGetValue(eachSelectedEdge.Head, out var clonedHeadVertex) && vertexMap.TryGetValue(eachSelectedEdge.Tail, out var clonedTailVertex))
                {
                    var clonedEdge = Edge.Create(this.Project, clonedHeadVertex, clonedTailVertex);
                    edgeMap.Add(eachSelectedEdge, clonedEdge);

                    if (this.IncludeProfiles)
                    {
                        // Profiles are copied onto the new edge's profile data only when
                        // IncludeProfiles is on; otherwise the edge keeps the profiles Edge.Create
                        // gave it.
                        eachSelectedEdge.HeadProfileData.CopyPropertiesTo(clonedEdge.HeadProfileData);
                        eachSelectedEdge.TailProfileData.CopyPropertiesTo(clonedEdge.TailProfileData);
                    }

                    if (this.IncludeSubdomains)
                    {
                        eachSelectedEdge.Path?.Clone(this.Project.Workspace, this.Project.Data, clonedEdge);
                    }
                }
            }

            var compoundMap = new Dictionary<Compound, Compound>();
            foreach (var eachSelectedCompound in selectedCompounds)
            {
                var clonedCompound = Compound.Create(this.Project.Workspace, this.Project.Data);
                compoundMap.Add(eachSelectedCompound, clonedCompound);
                clonedCompound.Position = eachSelectedCompound.Position + offset;
                clonedCompound.Rotation = eachSelectedCompound.Rotation;
                clonedCompound.Scale = eachSelectedCompound.Scale;
                clonedCompound.Name = eachSelectedCompound.Name + " (Clone)";
            }

            // Runs only after every map is complete, since any copy may need a copied compound as
            // its parent.
            RestoreClonedHierarchy(originMap, compoundMap);
            RestoreClonedHierarchy(constraintMap, compoundMap);
            RestoreClonedHierarchy(vertexMap, compoundMap);
            RestoreClonedHierarchy(edgeMap, compoundMap);
            // Passing the compound map as both arguments nests copied compounds under copied
            // parent compounds.
            RestoreClonedHierarchy(compoundMap, compoundMap);

            if (this.ClearSelection)
            {
                this.Project.Layout.ClearSelection();
            }

            if (this.SelectDuplicates)
            {
                foreach (var eachClonedOrigin in originMap.Values)
                {
                    eachClonedOrigin.Gizmo.Selected = true;
                }

                foreach (var eachClonedConstraint in constraintMap.Values)
                {
                    eachClonedConstraint.Gizmo.Selected = true;
                }

                foreach (var eachClonedVertex in vertexMap.Values)
                {
                    eachClonedVertex.Gizmo.Selected = true;
                }

                foreach (var eachClonedEdge in edgeMap.Values)
                {
                    eachClonedEdge.Gizmo.Selected = true;
                }

                foreach (var eachClonedCompound in compoundMap.Values)
                {
                    eachClonedCompound.Gizmo.Selected = true;
                }
            }

            this.Project.UpdateGizmoStates();

            // Walks up the parent chain recursively and stops at the first selected element or at
            // the root.
            bool IsSelected(LayoutElement element)
            {
                if (element.Gizmo.Selected) { return true; }
                if (element.Parent is null) { return false; }
                return IsSelected(element.Parent);
            }
        }


        /// <summary>
        /// For each copy whose original's parent is a duplicated compound, links the copy to that
        /// compound's copy; if the parent was not duplicated, no parent link is made here.
        /// </summary>
        private void RestoreClonedHierarchy<T>(Dictionary<T, T> elements, Dictionary<Compound, Compound> compounds) where T : LayoutElement
        {
            foreach (var each in elements)
            {
                var originalElement = each.Key;
                var clonedElement = each.Value;

                foreach (var eachCompound in compounds.Where(x => x.Key == originalElement.Parent))
                {
                    clonedElement.LinkParent(eachCompound.Value);
                }
            }
        }

        public Duplicate(Project project)
            : base(UniqueId.CreateFromPRNG())
        {
            this.Project = project;

            {
                // The four include and bind options start on, while ClearSelection and
                // SelectDuplicates start off.
                var property = new PropertyLogical
                {
                    Caption = Text.Format.Caption("IncludeInnerEdges"),

                    Boolean = true
                };
                this.IncludeInnerEdgesProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyLogical
                {
                    Caption = Text.Format.Caption("IncludeSubdomains"),

                    Boolean = true
                };
                this.IncludeSubdomainsProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyLogical
                {
                    Caption = Text.Format.Caption("IncludeProfiles"),

                    Boolean = true
                };
                this.IncludeProfilesProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyLogical
                {
                    Caption = Text.Format.Caption("BindConstraints"),

                    Boolean = true
                };
                this.BindConstraintsProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyLogical
                {
                    Caption = Text.Format.Caption("ClearSelection"),

                    Boolean = false
                };
                this.ClearSelectionProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyLogical
                {
                    Caption = Text.Format.Caption("SelectDuplicates"),

                    Boolean = false
                };
                this.SelectDuplicatesProperty = property;
                this.AddFeature(property);
            }

            {
                // Runs Apply, so invoking the command and calling the method do the same thing.
                var command = new Command
                {
                    Caption = Text.Format.Caption("Apply"),
                    Glyph = GlyphType.ItemApply,
                    Action = this.Apply
                };
                this.ApplyCommand = command;
                this.AddFeature(command);
            }


        }
    }
}
