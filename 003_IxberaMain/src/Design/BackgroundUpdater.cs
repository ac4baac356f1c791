/*
 * Runs a repeating coroutine that keeps a project's derived design data in step with its layout.
 * Each tick assigns link and path components to vertices and edges, then pushes global and
 * feeder-neck settings into profiles and patterns, derives profile normals and tangents, and
 * refreshes properties and sketches. The overview figures are refreshed every 25th tick, and
 * messages and annotations every 50th. An exception in a tick is parked in UpdateException and
 * handed to a second coroutine, which asks the user whether to stop the task. BuildModels runs a
 * shorter chain synchronously and ends by rebuilding the pattern models.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Main.Design.Instances;
using Ixbera.Main.Design.Patterns;

namespace Ixbera.Main.Design
{
    public sealed class BackgroundUpdater
    {
        // Public Properties

        public Project Project { get; }

        // Internal Properties

        CoroutineTask UpdateTask { get; set; }

        Exception UpdateException { get; set; }

        // Public Methods

        public void RestartUpdateTask()
        {
            CancelUpdateTask();

            // Cancelling first keeps two update loops from running at once; the new task ticks on
            // the user interface's default clock.
            UpdateTask = new CoroutineTask(UpdateCoroutine, "UpdateCoroutine", Application.Instance.UserInterface.DefaultClock);
            UpdateTask.Execute();
        }

        public void CancelUpdateTask()
        {
            // Does nothing when no task has been started, and leaves the cancelled task in
            // UpdateTask.
            UpdateTask?.Cancel();
        }

        public void Initialize()
        {
            UpdateTask = new CoroutineTask(UpdateCoroutine, "UpdateCoroutine", Application.Instance.UserInterface.DefaultClock);
            UpdateTask.Execute();
        }

        public void BuildModels()
        {
            // The order matters: UpdateFeederNeck runs after UpdateGlobals, so neck settings,
            // fillet increment included, override the global value for neck profiles. Properties
            // are then computed from the settings and normals already copied in.
            UpdateGlobals();
            UpdateFeederNeck();
            UpdateProfileNormals();
            UpdateProfileProperties();
            UpdatePatternProperties();
            UpdatePatternModels();
        }

        // Private Methods

        void UpdateViewBounds()
        {
            var views = Application.Instance.UserInterface.Views;

            foreach (WorkspaceView view in views)
            {
                view.Bounds = Project.Data.Globals.MoldBounds;
            }
        }

        /// <summary>
        /// Loops forever, one pass per tick; the try block makes a failure in any step end that
        /// pass instead of the coroutine, and the next tick starts again from AssignComponents.
        /// </summary>
        public IEnumerator UpdateCoroutine(ICoroutineExecution execution)
        {
            while (true)
            {
                try
                {
                    AssignComponents();

                    UpdateGlobals();
                    UpdateFeederNeck();
                    UpdateProfileNormals();
                    UpdateProfileTangents();
                    UpdateProfileProperties();
                    UpdatePatternProperties();
                    UpdateProfileSketches();
                    UpdatePatternSketches();

                    // With Iteration counting ticks, this runs on ticks 25, 50, 75 and so on; tick
                    // 50 also refreshes messages and annotations below.
                    if (execution.Iteration % 25 == 0)
                    {
                        UpdateOverviewValues();
                    }

                    if (execution.Iteration % 50 == 0)
                    {
                        Project.Messages.UpdateItems();
                        UpdateAnnotations();
                    }
                }
                catch (Exception ex)
                {
                    UpdateException = ex;
                }

                // A parked exception makes this tick yield a ProcessException task on the same
                // clock instead of a plain null yield.
                if (UpdateException != null)
                {
                    yield return new CoroutineTask(ProcessException, "ProcessException", execution.Clock);
                }
                else
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Chooses a link type from each auto-assigned vertex's edge count: one edge gets End, two
        /// edges get Joint when their profile normals at this vertex are equal and Slope otherwise,
        /// and three or more get Joint. A vertex with no edges keeps its link. A link that already
        /// has the right type is kept, so components are not rebuilt every tick.
        /// </summary>
        void AssignComponents()
        {
            foreach (var vertex in Project.Data.LayoutRoot.Filter<Vertex>())
            {
                if (vertex.AutoAssign)
                {
                    var edges = Project.Data.FindEdges(vertex).ToArray();


                    if (edges.Length == 1)
                    {
                        if (!(vertex.Link is End))
                        {
                            vertex.Link?.Destroy();
                            End.Create(Project.Workspace, Project.Data, vertex);
                        }
                    }
                    else if (edges.Length == 2)
                    {
                        // Each edge contributes the profile at whichever of its ends is this
                        // vertex: head profile if the vertex is the head, else tail profile.
                        var normal1 = edges[0].Head == vertex ? edges[0].HeadProfileData.Normal : edges[0].TailProfileData.Normal;
                        var normal2 = edges[1].Head == vertex ? edges[1].HeadProfileData.Normal : edges[1].TailProfileData.Normal;

                        if (normal1 == normal2)
                        {
                            if (!(vertex.Link is Joint))
                            {
                                // The old link of the wrong type is destroyed before the
                                // replacement is created on this vertex.
                                vertex.Link?.Destroy();
                                Joint.Create(Project.Workspace, Project.Data, vertex);
                            }
                        }
                        else
                        {
                            if (!(vertex.Link is Slope))
                            {
                                vertex.Link?.Destroy();
                                Slope.Create(Project.Workspace, Project.Data, vertex);
                            }
                        }
                    }
                    else if (edges.Length > 2)
                    {
                        if (!(vertex.Link is Joint))
                        {
                            vertex.Link?.Destroy();
                            Joint.Create(Project.Workspace, Project.Data, vertex);
                        }
                    }
                }
            }

            foreach (var edge in Project.Data.LayoutRoot.Filter<Edge>())
            {
                if (edge.AutoAssign)
                {
                    // Only edges that have no path yet get a Straight; an existing path of any
                    // type is left as it is.
                    if (edge.Path == null)
                    {
                        Straight.Create(Project.Workspace, Project.Data, edge);
                    }
                }
            }
        }

        void UpdateGlobals()
        {
            foreach (Profile profile in Project.Data.Profiles)
            {
                // Only profiles that opt in take the global fillet increment, while every pattern
                // below takes both the increment and the gravity vector regardless.
                if (profile.Data.UseGlobalFilletIncrement)
                {
                    profile.Data.FilletIncrement = Project.Data.Globals.FilletIncrement;
                }
            }

            foreach (var pattern in Project.Data.Subdomains.Filter<Pattern>())
            {
                pattern.FilletIncrement = Project.Data.Globals.FilletIncrement;
                pattern.GravityVector = Project.Data.Globals.GravityVector;
            }
        }

        void UpdateProfileNormals()
        {
            foreach (Profile profile in Project.Data.Profiles)
            {
                // The normal comes from the plane constraints that both edge ends share. For
                // example, head planes {A, B} and tail planes {B, C} intersect to {B}, so B's
                // normal is used. Zero or several shared planes leave the normal unchanged.
                if (profile.Data.FindNormal)
                {
                    var headVertex = profile.Path.Edge.Head;
                    var tailVertex = profile.Path.Edge.Tail;
                    var combinedConstraints = new HashSet<Constraint>(headVertex.Constraints);
                    combinedConstraints.IntersectWith(tailVertex.Constraints);
                    combinedConstraints.RemoveWhere(c => !(c is ConstraintPlane));

                    if (combinedConstraints.Count == 1)
                    {
                        var constraintPlane = combinedConstraints.First() as ConstraintPlane;

                        profile.Data.Normal = constraintPlane.Normal;
                    }
                }
            }

            foreach (var subdomain in Project.Data.Subdomains)
            {
                if (subdomain is FeederVertical feeder && feeder.ProfileHead.FindNormal)
                {
                    // A vertical feeder takes the normal of the first plane constraint found on
                    // its vertex and ignores any further ones.
                    foreach (var resource in feeder.Vertex.Constraints)
                    {
                        if (resource is ConstraintPlane plane)
                        {
                            feeder.ProfileHead.Normal = plane.Normal;
                            break;
                        }
                    }
                }
            }
        }

        void UpdateProfileTangents()
        {
            // Profiles without a path keep their previous tangent.
            foreach (var profile in Project.Data.Profiles.Filter<Profile>())
            {
                if (profile.Path != null)
                {
                    profile.Data.Tangent = profile.Path.GetTangent(profile);
                }
            }
        }

        void UpdateProfileProperties()
        {
            foreach (Profile profile in Project.Data.Profiles)
            {
                profile.UpdateProperties();
            }
        }

        void UpdateProfileSketches()
        {
            foreach (Profile profile in Project.Data.Profiles)
            {
                profile.UpdateSketch();
            }
        }

        void UpdatePatternProperties()
        {
            foreach (var pattern in Project.Data.Subdomains.Filter<Pattern>())
            {
                pattern.UpdateProperties();
            }
        }

        void UpdatePatternSketches()
        {
            // All pattern sketches are updated in a first pass before any dummy is touched in the
            // second.
            foreach (var pattern in Project.Data.Subdomains.Filter<Pattern>())
            {
                pattern.UpdateSketch();
            }

            foreach (var pattern in Project.Data.Subdomains.Filter<Pattern>())
            {
                // A dummy is rebuilt only for a sketch mesh that exists and has no wireframe;
                // otherwise any dummy mesh is cleared.
                if (pattern.Sketch.Mesh != null && !pattern.Sketch.Mesh.HasWireframe)
                {
                    pattern.UpdateDummy();
                }
                else
                {
                    pattern.Dummy.Mesh?.Clear();
                }
            }
        }

        void UpdatePatternModels()
        {
            var subdomains = Project.Data.Subdomains;

            foreach (var pattern in subdomains.Filter<Pattern>())
            {
                try
                {
                    // The model is flagged as modified before UpdateModel. A failure is logged
                    // under the pattern's name, and the loop goes on to the remaining patterns.
                    pattern.Model.Modified = true;
                    pattern.UpdateModel();
                }
                catch
                {
                    Log.Failure("Failed to update model for " + pattern.Name + ".");
                }
            }
        }

        void UpdateFeederNeck()
        {
            var subdomains = Project.Data.Subdomains;

            foreach (var subdomain in subdomains)
            {
                // Copies the feeder's neck profile settings onto both interfaces of a feeder-neck
                // straight.
                if (subdomain is Straight straight &&
                    straight.FeederNeck)
                {
                    var profiles = Project.Data.FindInterfaces(straight).ToArray();

                    // Applies only when the straight has exactly two interfaces, one linked to a
                    // Feeder and the other to an End; any other pairing is skipped.
                    if (profiles.Length == 2)
                    {
                        var feeder = (Feeder)null;

                        if (profiles[0].Link is Feeder && profiles[1].Link is End)
                        {
                            feeder = profiles[0].Link as Feeder;
                        }
                        else if (profiles[1].Link is Feeder && profiles[0].Link is End)
                        {
                            feeder = profiles[1].Link as Feeder;
                        }
                        else
                        {
                            continue;
                        }

                        foreach (var profile in profiles)
                        {
                            profile.Data.UseGlobalFilletIncrement = feeder.Builder.ProfileNeck.UseGlobalFilletIncrement;
                            profile.Data.CalculationBasis = feeder.Builder.ProfileNeck.CalculationBasis;
                            profile.Data.Shape = feeder.Builder.ProfileNeck.Shape;

                            // Only the quantity that matches the calculation basis is copied: area
                            // for Area, height for Height, and neither for any other basis.
                            switch (feeder.Builder.ProfileNeck.CalculationBasis)
                            {
                                case ProfileCalculationBasis.Area:

                                    profile.Data.TotalArea = feeder.Builder.ProfileNeck.TotalArea;
                                    break;

                                case ProfileCalculationBasis.Height:

                                    profile.Data.TotalHeight = feeder.Builder.ProfileNeck.TotalHeight;
                                    break;
                            }

                            profile.Data.PartingRatio = feeder.Builder.ProfileNeck.PartingRatio;
                            profile.Data.DraftAngle = feeder.Builder.ProfileNeck.DraftAngle;
                            profile.Data.Diameter = feeder.Builder.ProfileNeck.Diameter;
                            profile.Data.FilletIncrement = feeder.Builder.ProfileNeck.FilletIncrement;
                            profile.Data.FilletRatio = feeder.Builder.ProfileNeck.FilletRatio;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums volume and weight per category into the project overview. Each volume is scaled by
        /// 0.001 before being passed to ComputeMass; a subdomain without a mesh adds 0, and one
        /// without a matching material adds volume but no weight.
        /// </summary>
        void UpdateOverviewValues()
        {
            double densityScale = 0.001;
            
            // Bounding Box

            var boundsGizmo = Project.BoundsGizmo;
            var boundingBox = boundsGizmo.Box;

            var boundingBoxVolume = boundingBox.Volume * densityScale;
            var boundingBoxWeight = 0.0;

            if (Project.Data.BoundingVolumeDomain?.Material is IMaterial material)
            {
                // The bounding box weight stays 0 when the bounding volume domain or its material
                // is missing.
                boundingBoxWeight = ComputeMass(boundingBoxVolume, material);
            }

            Project.Overview.BoundingBoxVolume = boundingBoxVolume;
            Project.Overview.BoundingBoxWeight = boundingBoxWeight;

            // Mold Inserts

            double moldVolume = 0.0;
            double moldWeight = 0.0;

            foreach (Subdomain subdomain in Project.Data.Subdomains)
            {
                if (subdomain is MoldSection section)
                {
                    var submold = section.Model.Mesh?.SolidVolume * densityScale ?? 0.0;

                    moldVolume += submold;

                    if (section.Domain?.Material is IMoldingMaterial subMaterial)
                    {
                        moldWeight += ComputeMass(submold, subMaterial);
                    }
                }
            }

            Project.Overview.MoldVolume = moldVolume;
            Project.Overview.MoldWeight = moldWeight;

            // Cast Parts

            double partVolume = 0.0;
            double partWeight = 0.0;

            foreach (Subdomain subdomain in Project.Data.Subdomains)
            {
                if (subdomain is CastPart castPart)
                {
                    var subpart = castPart.Model.Mesh?.SolidVolume * densityScale ?? 0.0;

                    partVolume += subpart;

                    if (castPart.Domain?.Material is ICastingMaterial subMaterial)
                    {
                        partWeight += ComputeMass(subpart, subMaterial);
                    }
                }
            }

            Project.Overview.PartVolume = partVolume;
            Project.Overview.PartWeight = partWeight;

            // Circulation Casts

            double circulationVolume = 0.0;
            double circulationWeight = 0.0;

            foreach (Subdomain subdomain in Project.Data.Subdomains)
            {
                // Feeder volumes, gating systems and patterns all count as circulation.
                if (subdomain is FeederVolume || subdomain is GatingSystem || subdomain is Pattern)
                {
                    var subcirculation = subdomain.Model.Mesh?.SolidVolume * densityScale ?? 0.0;

                    circulationVolume += subcirculation;

                    if (subdomain.Domain?.Material is ICastingMaterial subMaterial)
                    {
                        circulationWeight += ComputeMass(subcirculation, subMaterial);
                    }
                }
            }

            Project.Overview.CirculationVolume = circulationVolume;
            Project.Overview.CirculationWeight = circulationWeight;

            Project.Overview.TotalCavityVolume = Project.Overview.PartVolume + Project.Overview.CirculationVolume;
            Project.Overview.TotalCavityWeight = Project.Overview.PartWeight + Project.Overview.CirculationWeight;

            double percentConversion = 100.0;
            
            // Casting yield is the part share of the cavity, in percent; for example, part 30 and
            // circulation 10 give 30 / 40 × 100 = 75. A zero cavity yields 0 instead of dividing
            // by zero.
            if (Project.Overview.TotalCavityVolume > 0)
            {
                Project.Overview.CastingYield = (Project.Overview.PartVolume / Project.Overview.TotalCavityVolume) * percentConversion;
            }
            else
            {
                Project.Overview.CastingYield = 0.0;
            }
        }

        void UpdateAnnotations()
        {
            foreach (var e in Project.Data.Annotations)
            {
                // Only annotations in solution style are refreshed. With no current solution or
                // field the value is 0, and the null unit formats as empty. For example, 3.14159
                // with unit u gives "3.14 u".
                if (e is Annotation annotation && annotation.Style == AnnotationStyle.Solution)
                {
                    var solution = Project.Solution.CurrentSolution;
                    var value = solution?.Field?[annotation.Position] ?? 0.0;
                    var unit = solution?.Unit;
                    annotation.Value = string.Format("{0:0.00} {1}", value, unit);
                }
            }
        }

        /// <summary>
        /// Evaluates the material's density curve at 25.0 and multiplies it by the volume scaled by
        /// 0.000001. For example, a volume of 2000 gives 0.002 × density.
        /// </summary>
        double ComputeMass(double volume, IMaterial material)
        {
            var temperature = 25.0;
            var density = ((ICurveReal)material.VolumetricMassDensity).Evaluate(temperature);
            var scale = 0.000001;

            return (volume * scale) * density;
        }

        IEnumerator ProcessException(ICoroutineExecution execution)
        {
            if (UpdateException != null)
            {
                Log.Exception(UpdateException);
                
                var dialog = new Main.Binding.DialogQuestion($"The project updater has caught an exception:\n\n{UpdateException.Message}\n\nDo you want to cancel the background task?", Main.Binding.QuestionPhrasingType.YesNo);

                // Yields the dialog so the coroutine resumes only once the user has answered.
                yield return dialog.Begin(null);

                if (dialog.Choice == true)
                {
                    // Answering yes cancels the update loop and drops it. Either way the exception
                    // is cleared, so a surviving loop yields normally on its next tick.
                    UpdateTask?.Cancel();
                    UpdateTask = null;
                }

                UpdateException = null;
            }

            yield return null;
        }

        // Construction and Destruction

        public BackgroundUpdater(Project project)
        {
            Project = project;
        }
    }
}
