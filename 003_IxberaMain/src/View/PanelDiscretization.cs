/*
 * Holds the settings for discretizing the workspace (cell count in millions of cells, cell spacing
 * in millimetres, a flag for superimposing faces) and runs the discretization as queued coroutine
 * tasks. Count and spacing are kept in step by two ValueChanged handlers. Each handler rebuilds
 * the project's current grid layout from the mold bounds and redraws the graticule, and SyncInput
 * keeps one handler's write from re-entering the other. Update queues UpdateRoutine, which runs
 * the sanity checks and re-initializes the analysis fields on the current grid layout. It then
 * runs a parallel task that preprocesses origin faces and samples all geometry into those fields,
 * stores a new Discretization on the solution and extracts one surface gizmo per domain.
 * SculptingUpdate runs the same checks and then hands the spacing to the project's legacy
 * discretization.
 */
namespace Ixbera.Main.View
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Base.Text;
    using Ixbera.Main.Analysis;
    using Ixbera.Main.Binding;
    using Ixbera.Main.Data;
    using Ixbera.Main.Design;
    using Ixbera.Main.Design.Patterns;
    using Application = Ixbera.Main.Application;

    public sealed class PanelDiscretization
        : Menu, IMenuContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PanelDiscretization"/> class.
        /// </summary>
        /// <param name="project">The parent project.</param>
        public PanelDiscretization(Project project)
            : base(project)
        {
            // Created before anything else because both ValueChanged handlers subscribed at the
            // end of the constructor call TryEnter and Exit on it.
            SyncInput = new FeedbackGuard();

            // Opens this panel as a menu dialog, passing the panel itself as the menu context.
            AddFeature(MenuToggle = new CommandToggle
            {
                Caption = Caption,
                Description = Description,
                Glyph = GlyphType.EditorDiscretization,
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this)
            }, -1);

            // The seven preset commands only write CellCount, so the preset then flows through
            // HandleCellCountChanged like a typed value.
            AddFeature(ResolutionMinCommand = new Command
            {
                Caption = "ResolutionMin".Caption(),
                Action = ResolutionMin,
                Glyph = GlyphType.DiscretizationResolutionMin
            }, -1);

            AddFeature(ResolutionVeryLowCommand = new Command
            {
                Caption = "ResolutionVeryLow".Caption(),
                Action = ResolutionVeryLow,
                Glyph = GlyphType.DiscretizationResolutionVeryLow
            }, -1);

            AddFeature(ResolutionLowCommand = new Command
            {
                Caption = "ResolutionLow".Caption(),
                Action = ResolutionLow,
                Glyph = GlyphType.DiscretizationResolutionLow
            }, -1);

            AddFeature(ResolutionMediumCommand = new Command
            {
                Caption = "ResolutionMedium".Caption(),
                Action = ResolutionMedium,
                Glyph = GlyphType.DiscretizationResolutionMedium
            }, -1);

            AddFeature(ResolutionHighCommand = new Command
            {
                Caption = "ResolutionHigh".Caption(),
                Action = ResolutionHigh,
                Glyph = GlyphType.DiscretizationResolutionHigh
            }, -1);

            AddFeature(ResolutionVeryHighCommand = new Command
            {
                Caption = "ResolutionVeryHigh".Caption(),
                Action = ResolutionVeryHigh,
                Glyph = GlyphType.DiscretizationResolutionVeryHigh
            }, -1);

            AddFeature(ResolutionMaxCommand = new Command
            {
                Caption = "ResolutionMax".Caption(),
                Action = ResolutionMax,
                Glyph = GlyphType.DiscretizationResolutionMax
            }, -1);

            // Value is in millions of cells. The coercion only clamps from below, so 0 is accepted
            // here but later rejected by SanityCheckRoutine, and values above 64 are also only
            // caught there.
            AddFeature(CellCountProperty = new PropertyReal()
            {
                Caption = "CellCount",
                Unit = "Mio.",
                Precision = 1,
                Coercion = x => Function.Max(0, x),
                Value = 1.0
            }, -1);

            // Clamped to [0.01, 1000] mm, so an entry of 0.001 becomes 0.01 and an infinite
            // spacing from FindSpacing becomes 1000.
            AddFeature(CellSpacingProperty = new PropertyReal()
            {
                Caption = "CellSpacing",
                Unit = "mm",
                Precision = 2,
                Coercion = x => Function.Clamp(x, 0.01, 1000),
                Value = 1.0
            }, -1);

            AddFeature(IgnoreSuperimposingFacesProperty = new PropertyLogical()
            {
                Caption = "IgnoreSuperimposingFaces".Caption(),
                Value = Logical.True
            }, -1);

            // Passes quiet = false, so failures and progress are shown in dialogs rather than only
            // logged.
            AddFeature(UpdateCommand = new Command
            {
                Caption = "Update",
                Action = () => Update(false),
                Glyph = GlyphType.ItemUpdate
            }, -1);

            // Runs the legacy path through SculptingUpdateRoutine instead of the analysis sampling
            // done by UpdateRoutine.
            AddFeature(SculptingUpdateCommand = new Command
            {
                Caption = "Sculpting Update",
                Action = () => SculptingUpdate(false),
                Glyph = GlyphType.ItemUpdate,
                Requirements = 4ul
            }, -1);

            // Subscribed after the initial values are set, so the initializers do not rebuild the
            // grid layout or touch the graticule during construction.
            CellCountProperty.ValueChanged += HandleCellCountChanged;
            CellSpacingProperty.ValueChanged += HandleSpacingChanged;
        }

        /// <summary>
        /// Gets an immutable view of current caption.
        /// </summary>
        public string Caption
        {
            get { return "Discretization"; }
        }

        /// <summary>
        /// Gets an immutable view of current description.
        /// </summary>
        public string Description
        {
            get { return "Settings for generating workspace discretizations."; }
        }

        /// <summary>
        /// Gets or sets the cell count in Megavoxels.
        /// </summary>
        public double CellCount
        {
            // Read and written in millions of cells, so 8 here means 8,000,000 cells.
            get { return this.CellCountProperty.Value; }
            set { this.CellCountProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the cell spacing in millimeters.
        /// </summary>
        public double CellSpacing
        {
            // Writing this raises HandleSpacingChanged through CellSpacingProperty, which rewrites
            // CellCount from the resulting grid layout.
            get { return this.CellSpacingProperty.Value; }
            set { this.CellSpacingProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether superimposing faces are ignored.
        /// </summary>
        public bool IgnoreSuperimposingFaces
        {
            get { return this.IgnoreSuperimposingFacesProperty.Boolean; }
            set { this.IgnoreSuperimposingFacesProperty.Boolean = value; }
        }

        /// <summary>
        /// Guards against feedback between the input change handlers.
        /// </summary>
        private FeedbackGuard SyncInput
        {
            get;
        }

        #region Interfaces

        /// <summary>
        /// A selectable command (toggle) for showing the menu dialog.
        /// </summary>
        public ICommandToggle MenuToggle
        {
            get;
        }

        /// <summary>
        /// Gets the set minimum commnad.
        /// </summary>
        public ICommand ResolutionMinCommand
        {
            get;
        }

        /// <summary>
        /// Gets the set very low resolution command.
        /// </summary>
        public ICommand ResolutionVeryLowCommand
        {
            get;
        }

        /// <summary>
        /// Gets the set low resolution command.
        /// </summary>
        public ICommand ResolutionLowCommand
        {
            get;
        }
        /// <summary>
        /// Gets the set medium resolution command.
        /// </summary>
        public ICommand ResolutionMediumCommand
        {
            get;
        }

        /// <summary>
        /// Gets the set high resolution command.
        /// </summary>
        public ICommand ResolutionHighCommand
        {
            get;
        }

        /// <summary>
        /// Gets the set very high resolution command.
        /// </summary>
        public ICommand ResolutionVeryHighCommand
        {
            get;
        }

        /// <summary>
        /// Gets the set max command.
        /// </summary>
        public ICommand ResolutionMaxCommand
        {
            get;
        }

        /// <summary>
        /// The cell count.
        /// </summary>
        public IPropertyReal CellCountProperty
        {
            get;
        }

        /// <summary>
        /// The cell spacing.
        /// </summary>
        public IPropertyReal CellSpacingProperty
        {
            get;
        }

        /// <summary>
        /// Toggles superimposing faces support.
        /// </summary>
        public IPropertyLogical IgnoreSuperimposingFacesProperty
        {
            get;
        }

        /// <summary>
        /// Updates the discretization. Will be executed inside a task context.
        /// </summary>
        public ICommand UpdateCommand
        {
            get;
        }

        /// <summary>
        /// Updates the discretization. Will be executed inside a task context.
        /// </summary>
        public ICommand SculptingUpdateCommand
        {
            get;
        }

        /// <summary>
        /// Creates a new discretization.
        /// </summary>
        /// <param name="quiet">Hide error messages.</param>
        /// <returns>The enqueued task.</returns>
        public CoroutineTask Update(Boolean quiet)
        {
            // The lambda captures quiet for the routine. The task is only queued on the
            // application's task list, and the caller gets it back at once, before it runs.
            CoroutineTask task = new CoroutineTask((ICoroutineExecution ex) => UpdateRoutine(ex, quiet),
                nameof(UpdateRoutine));
            Application.Instance.Tasks.Enqueue(task);
            return task;
        }

        /// <summary>
        /// Creates a new discretization.
        /// </summary>
        /// <param name="quiet">Hide error messages.</param>
        /// <returns>The enqueued task.</returns>
        public CoroutineTask SculptingUpdate(Boolean quiet)
        {
            // Same queuing as Update, but for SculptingUpdateRoutine.
            CoroutineTask task = new CoroutineTask((ICoroutineExecution ex) => SculptingUpdateRoutine(ex, quiet),
                nameof(SculptingUpdateRoutine));
            Application.Instance.Tasks.Enqueue(task);
            return task;
        }
        
        /// <summary>
        /// Set minimum resolution.
        /// </summary>
        public void ResolutionMin()
        {
            // The presets double from 1 to 64 million cells. 64 is the upper bound accepted by
            // SanityCheckRoutine, so ResolutionMax is the largest count that passes the check.
            this.CellCount = 1;
        }

        /// <summary>
        /// Set very low resolution.
        /// </summary>
        public void ResolutionVeryLow()
        {
            this.CellCount = 2;
        }

        /// <summary>
        /// Set low resolution.
        /// </summary>
        public void ResolutionLow()
        {
            this.CellCount = 4;
        }

        /// <summary>
        /// Set medium resolution.
        /// </summary>
        public void ResolutionMedium()
        {
            this.CellCount = 8;
        }

        /// <summary>
        /// Set high resolution.
        /// </summary>
        public void ResolutionHigh()
        {
            this.CellCount = 16;
        }

        /// <summary>
        /// Set very high resolution.
        /// </summary>
        public void ResolutionVeryHigh()
        {
            this.CellCount = 32;
        }

        /// <summary>
        /// Set max resolution.
        /// </summary>
        public void ResolutionMax()
        {
            this.CellCount = 64;
        }
        #endregion

        #region Routines

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, setting
        /// execution.Result to Failure. In quiet mode the message is only logged; otherwise a
        /// failure dialog is shown and the routine waits for it. Result becomes Success only after
        /// every check has passed.
        /// </summary>
        public IEnumerator SanityCheckRoutine(ICoroutineExecution execution, Boolean quiet)
        {
            // Check if the bounding volume is valid.
            if (!Project.Data.Globals.MoldBounds.IsPositive)
            {
                if (quiet)
                {
                    Log.Failure("The specified bounding box is invalid.");
                }
                else
                {
                    DialogFailure dlg = new DialogFailure("The specified bounding box is invalid.");
                    yield return dlg.Begin(null);
                }
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // Check if the given parameters are valid.
            if (CellCount <= 0 || 64 < CellCount)
            {
                if (quiet)
                {
                    Log.Failure("The specified cell count is out of range.");
                }
                else
                {
                    DialogFailure dlg = new DialogFailure("The specified cell count is out of range.");
                    yield return dlg.Begin(null);
                }
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // Check if each domain has a valid material.
            foreach (IEntity child in Project.Data.Domains)
            {
                if (((IDomain)child).Material == null)
                {
                    if (quiet)
                    {
                        Log.Failure("Valid materials must be assigned to all domains.");
                    }
                    else
                    {
                        DialogFailure dlg = new DialogFailure("Valid materials must be assigned to all domains.");
                        yield return dlg.Begin(null);
                    }
                    execution.Result = TaskResult.Failure;
                    yield break;
                }
            }

            // Check if exists a default casting domain.
            if (Project.Data.DefaultCastingDomain == null)
            {
                if (quiet)
                {
                    Log.Failure("The project has no default casting domain.");
                }
                else
                {
                    DialogFailure dlg = new DialogFailure("The project has no default casting domain.");
                    yield return dlg.Begin(null);
                }
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // Check if exists a default molding domain.
            if (Project.Data.DefaultMoldingDomain == null)
            {
                if (quiet)
                {
                    Log.Failure("The project has no default molding domain.");
                }
                else
                {
                    DialogFailure dlg = new DialogFailure("The project has no default molding domain.");
                    yield return dlg.Begin(null);
                }
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // Check if all subdomains are assigned to a domain.
            foreach (Subdomain child in Project.Data.Subdomains)
            {
                if (child.Domain == null)
                {
                    if (quiet)
                    {
                        Log.Failure("The subdomain '" + child.Name + "' is not assigned to a domain.");
                    }
                    else
                    {
                        DialogFailure dlg = new DialogFailure("The subdomain '" + child.Name + "' is not assigned to a domain.");
                        yield return dlg.Begin(null);
                    }
                    execution.Result = TaskResult.Failure;
                    yield break;
                }
            }

            execution.Result = TaskResult.Success;
        }

        public IEnumerator UpdateRoutine(ICoroutineExecution execution, Boolean quiet)
        {
            // The sanity checks run as a branch of this execution before any analysis data is
            // touched.
            yield return Coroutine.Branch(execution, (ICoroutineExecution ex) => SanityCheckRoutine(ex, quiet), nameof(SanityCheckRoutine));

            // Existing analysis data is cleared only when it was initialized. It is then
            // re-initialized on CurrentGridLayout, which the change handlers and OnShowMenu
            // rebuild from the spacing.
            if (Project.Data.Analysis.Initialized)
            {
                Project.Data.Analysis.Clear();
            }
            Project.Data.Analysis.Initialize(Project.Data.CurrentGridLayout);

            // The shares passed below are the widths of the progress ranges in the comment. Each
            // method divides its share among its own items, so the total progress runs towards
            // 1.0.
            ParallelTask parallelTask = new ParallelTask("Computing Workspace Discretization".Caption(), (IParallelExecution info) =>
            {
                // BuildMeshFaceTree: [0, 0.2]
                // SampleGeometries: [0.2, 1]
                BuildMeshFaceTree(info, 0.2);
                // Runs after BuildMeshFaceTree because SampleGeometries samples the Faces of each
                // origin instance that BuildMeshFaceTree fills.
                SampleGeometries(info, 0.8);
            });
            parallelTask.Execute();

            // In quiet mode the parallel task's status is polled once per coroutine step, copying
            // its progress to this execution. Otherwise a task dialog is shown and the routine
            // waits on it.
            if (quiet)
            {
                // Spin loop.
                while (parallelTask.Status == TaskStatus.Executing)
                {
                    execution.Progress = parallelTask.Progress;
                    yield return null;
                }
            }
            else
            {
                DialogTask dlg = new DialogTask(parallelTask);
                yield return dlg.Begin(null);
            }

            // Create new solution from discretization.
            Project.Solution.Discretization = new Discretization(
                Project.Data.Analysis.BaseLayout,
                Project.Data.Analysis.Domains,
                Project.Data.Analysis.Subdomains,
                Project.Data.Analysis.Displacement,
                Project.Data.Analysis.Interfaces,
                Project.Data.Analysis.Volume,
                Project.Data.Domains.Filter<IDomain>(),
                Project.Data.Subdomains.Filter<Subdomain>(),
                Project.Data.InterfaceConditions.Filter<IInterfaceCondition>());

            // Must run after the Discretization above is assigned, because
            // GenerateDomainSurfacesRoutine reads its grid layout, fields and domains from
            // Project.Solution.
            yield return Coroutine.Run(GenerateDomainSurfacesRoutine, nameof(GenerateDomainSurfacesRoutine));
            // Forces a garbage collection and waits for pending finalizers once the large fields
            // and meshes of the run have been replaced.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.WaitForFullGCComplete();
        }

        public IEnumerator SculptingUpdateRoutine(ICoroutineExecution execution, Boolean quiet)
        {
            yield return Coroutine.Branch(execution, (ICoroutineExecution ex) => SanityCheckRoutine(ex, quiet), nameof(SanityCheckRoutine));

            // The legacy discretization is given this panel's spacing before its own update
            // command is executed.
            Project.LegacyDiscretization.CellSpacing = CellSpacing;
            Project.LegacyDiscretization.UpdateCommand.Execute();

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.WaitForFullGCComplete();
        }

        #endregion

        /// <summary>
        /// Counts the origins first so the share is split evenly: share 0.2 over 4 origins adds
        /// 0.05 per origin. Origins without an instance add nothing, so the total can stay below
        /// share. With no origins the division gives infinity, but then the second loop has nothing
        /// to add.
        /// </summary>
        public void BuildMeshFaceTree(IParallelExecution info, Double share)
        {
            Int32 count = 0;
            foreach (Origin origin in Project.Data.LayoutRoot.Filter<Origin>())
            {
                count += 1;
            }
            Double progress = share / count;

            foreach (Origin origin in Project.Data.LayoutRoot.Filter<Origin>())
            {
                if (origin.Instance != null)
                {
                    // Faces is emptied before MeshPreprocessing writes into it, so faces from an
                    // earlier run are not kept.
                    origin.Instance.Faces.Clear();
                    Real4x4 local = Real4x4.AffineTransformation(origin.Scale, origin.Rotation, origin.Position);
                    Real4x4 global = Real4x4.AffineTransformation(origin.Instance.Data.Scale, origin.Instance.Data.Rotation, origin.Instance.Data.Translation);
                    // The mesh is preprocessed with the origin's own scale, rotation and position
                    // combined with the instance data's scale, rotation and translation.
                    Application.Instance.ComputationModule.MeshPreprocessing(origin.Instance.Faces, origin.Instance.Data.Mesh, local.ProductMatrix(global));
                    info.Progress += progress;
                }
            }
        }

        /// <summary>
        /// Detaches the previous surface gizmos and copies the domain and displacement fields into
        /// grids padded by one cell on every side. It then extracts one surface mesh per domain and
        /// yields after each one, so the work is spread over several coroutine steps.
        /// </summary>
        public IEnumerator GenerateDomainSurfacesRoutine(ICoroutineExecution ex)
        {
            foreach (DomainSurfaceGizmo gizmo in Project.Solution.DomainSurfaceView.DomainSurfaces)
            {
                // Old gizmos are unparented and their meshes dropped before the list is cleared,
                // so they no longer hang under the workspace root.
                gizmo.Parent = null;
                gizmo.Mesh = null;
            }
            Project.Solution.DomainSurfaceView.DomainSurfaceList.Clear();

            // Extents grow by one cell size and the resolution by 2: a 100×80×60 grid becomes
            // 102×82×62, and source cell (0,0,0) lands at (1,1,1).
            AlignedBox newBounds = AlignedBox.FromCenterExtents(Project.Solution.Discretization.GridLayout.Bounds.Center, Project.Solution.Discretization.GridLayout.Bounds.Extents + Project.Solution.Discretization.GridLayout.CellSize);
            Natural3 newResolution = Project.Solution.Discretization.GridLayout.Resolution + Natural3.One * 2;
            // Covers the whole padded grid, from 0 to newResolution − 1 on each axis.
            RegularRange newRange = new RegularRange(Natural3.Zero, newResolution - Natural3.One);
            // The border cells keep UniqueId.Nil as domain and Real3.Half as displacement, so
            // cells on the original grid edge still have neighbours on every side.
            IDenseDataField<UniqueId> fieldDomain = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(newBounds, newResolution, UniqueId.Nil);
            IDenseVectorField<Integer3> indexMap = Application.Instance.DataProvider.CreateDenseVectorFieldInteger3(newBounds, newResolution, Integer3.Zero);
            IDenseVectorField<Real3> fieldDisplacement = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(newBounds, newResolution, Real3.Half);
            IDenseScalarField<Double> fieldSurfaceArea = Application.Instance.DataProvider.CreateDenseScalarFieldReal(newBounds, newResolution, 0);
            IDenseScalarField<Double> fieldCellVolume = Application.Instance.DataProvider.CreateDenseScalarFieldReal(newBounds, newResolution, 0);
            foreach (Natural3 index in Project.Solution.Discretization.GridLayout.Range)
            {
                fieldDomain[index + Natural3.One] = Project.Solution.Discretization.DomainField[index];
                fieldDisplacement[index + Natural3.One] = Project.Solution.Discretization.DisplacementField[index];
            }

            foreach (IDomain domain in Project.Solution.Discretization.Domains)
            {
                DomainSurfaceGizmo gizmo = new DomainSurfaceGizmo(domain.DisplayColor);
                gizmo.Name = domain.Name;
                // indexMap is shared by all domains, so it is cleared before each extraction.
                indexMap.Clear();
                Application.Instance.ComputationModule.GeoSurfaceExtraction(fieldDisplacement, fieldDomain, indexMap, newRange, domain.Id, Logical.True, Logical.True, Logical.True, fieldSurfaceArea, fieldCellVolume, gizmo.Mesh);
                // The gizmo is attached to the workspace and listed only after its mesh has been
                // filled.
                gizmo.Parent = Project.Workspace.Root;
                Project.Solution.DomainSurfaceView.DomainSurfaceList.Add(gizmo);

                yield return null;
            }
        }

        /// <summary>
        /// Collects the meshes for the merged surface and the items to sample, then samples the
        /// origin instances and Link/Path patterns into the analysis fields. Next it merges the
        /// surface, maps subdomains to domains, extracts domain surface areas, and computes
        /// interfaces and volumes. The progress shares are 0.5 for sampling, 0.05 for merging, 0.1
        /// for the domain map, 0.25 for extraction, 0.05 for interfaces and 0.05 for volumes, which
        /// sum to share.
        /// </summary>
        public void SampleGeometries(IParallelExecution info, Double share)
        {
            List<Origin> originList = new List<Origin>();
            List<Pattern> patternList = new List<Pattern>();

            // Collect origin mesh data.
            List<Tuple<IRenderMesh, Real4x4>> dataList = new List<Tuple<IRenderMesh, Real4x4>>();
            foreach (Origin origin in Project.Data.LayoutRoot.Filter<Origin>())
            {
                if (origin.Instance != null)
                {
                    originList.Add(origin);
                    // Every instanced origin is sampled, but only those whose domain material is
                    // an ICastingMaterial contribute a mesh to the merged surface.
                    if (origin.Instance.Domain.Material is ICastingMaterial)
                    {
                        Real4x4 local = Real4x4.AffineTransformation(origin.Scale, origin.Rotation, origin.Position);
                        Real4x4 global = Real4x4.AffineTransformation(origin.Instance.Data.Scale, origin.Instance.Data.Rotation, origin.Instance.Data.Translation);
                        dataList.Add(Tuple.Create(origin.Instance.Data.Mesh, local.ProductMatrix(global)));
                    }
                }
            }

            // Sort origins with respect to discretization rank of the instanced domain.
            originList.Sort((Origin m1, Origin m2) =>
            {
                Int64 x = m1.Instance.Domain.DiscretizationRank;
                Int64 y = m2.Instance.Domain.DiscretizationRank;
                return x.CompareTo(y);
            });

            // Collect global child data.
            foreach (IEntity child in Project.Data.Subdomains)
            {
                // Link is tested before Path. Other kinds of subdomain entries, and patterns
                // without a mesh, are neither sampled nor merged.
                if (child is Link link)
                {
                    if (link.Model.Mesh != null)
                    {
                        patternList.Add(link);
                        dataList.Add(Tuple.Create(link.Model.Mesh, link.Model.Transform.Matrix));
                    }
                }
                else if (child is Path path)
                {
                    if (path.Model.Mesh != null)
                    {
                        patternList.Add(path);
                        dataList.Add(Tuple.Create(path.Model.Mesh, path.Model.Transform.Matrix));
                    }
                }
            }

            var itemCount = originList.Count + patternList.Count;
            // Half the share is split over all items: share 0.8 with 3 origins and 1 pattern gives
            // 0.1 each. With no items the division gives infinity, but neither loop runs.
            Double progress = share * 0.5 / itemCount;

            // Sample each child.
            foreach (Origin ori in originList)
            {
                // The execution status is checked before each item is sampled.
                info.CheckStatus();
                // Samples the instance Faces built by BuildMeshFaceTree into the shared
                // Subdomains, Proximity, Displacement and Parity fields, tagged with the
                // instance's Id.
                Application.Instance.ComputationModule.SampleGeometry(Project.Data.Analysis.Subdomains, Project.Data.Analysis.Proximity, Project.Data.Analysis.Displacement, Project.Data.Analysis.Parity, ori.Instance.Faces, Project.Discretization.IgnoreSuperimposingFaces, Project.Data.Analysis.BaseLayout.Range, ori.Instance.Id, 5);
                Log.Report("Sampling '" + ori.Name + "'...");
                info.Progress += progress;
            }

            // Sample each child.
            foreach (Pattern pat in patternList)
            {
                info.CheckStatus();
                // Patterns are sampled after every origin, using the pattern's own Faces and Id.
                Application.Instance.ComputationModule.SampleGeometry(Project.Data.Analysis.Subdomains, Project.Data.Analysis.Proximity, Project.Data.Analysis.Displacement, Project.Data.Analysis.Parity, pat.Faces, Project.Discretization.IgnoreSuperimposingFaces, Project.Data.Analysis.BaseLayout.Range, pat.Id, 5);
                Log.Report("Sampling '" + pat.Name + "'...");
                info.Progress += progress;
            }

            // Merge continuous surface.
            MeshHelper.Merge(dataList, Project.Data.Analysis.SurfaceMesh);
            info.Progress += share * 0.05;

            // Create a domain map based on subdomain surfaces.
            CreateDomainMap();
            info.Progress += share * 0.1;

            // Clear ID-mapping.
            progress = share * 0.25 / Project.Data.Domains.Count;
            // TempScalars is zeroed because each extraction below writes into it, and the
            // interface computation then reads it.
            Project.Data.Analysis.TempScalars.Fill(0);

            // Build interface conditions.
            foreach (IEntity child in Project.Data.Domains)
            {
                info.CheckStatus();
                // Runs surface extraction on the analysis Displacement and Domains fields for each
                // domain Id, collecting scalars into TempScalars.
                Application.Instance.ComputationModule.GeoSurfaceExtraction(Project.Data.Analysis.Displacement, Project.Data.Analysis.Domains, Project.Data.Analysis.Indices, Project.Data.Analysis.BaseLayout.Range, child.Id, Logical.False, Logical.True, Logical.True, Project.Data.Analysis.TempScalars, null, null);
                info.Progress += progress;
            }
            // The interface computation reads Domains and the TempScalars filled above and writes
            // Interfaces. Await blocks this worker until it finishes, so the progress step follows
            // completion.
            ITask task1 = Application.Instance.ComputationModule.CreateInterfaceComputation(Project.Data.Analysis.Domains, Project.Data.Analysis.TempScalars, Project.Data.Analysis.Interfaces).Execute();
            task1.Execute();
            task1.Await();
            info.Progress += share * 0.05;

            // Compute domain volumes.
            ITask task2 = Application.Instance.ComputationModule.CreateVolumeComputation(Project.Data.Analysis.Displacement, Project.Data.Analysis.Volume).Execute();
            task2.Execute();
            task2.Await();
            info.Progress += share * 0.05;
        }

        /// <summary>
        /// Builds a subdomain-to-domain lookup from every Subdomain entry, then rewrites each cell
        /// of the Domains field from that cell's subdomain id. A cell whose id has a domain in the
        /// lookup gets that domain; any other id, including Nil, gets the bounding volume domain.
        /// Dictionary.Add throws if two subdomains share an Id.
        /// </summary>
        private void CreateDomainMap()
        {
            UniqueId defaultId = Project.Data.DefaultCastingDomain.Id;
            UniqueId boundingId = Project.Data.BoundingVolumeDomain.Id;

            // Create subdomain-domain dictionary.
            Dictionary<UniqueId, UniqueId> dictionary = new Dictionary<UniqueId, UniqueId>();
            foreach (IEntity child in Project.Data.Subdomains)
            {
                if (child is Subdomain subdomain)
                {
                    dictionary.Add(subdomain.Id, subdomain.Domain.Id);
                }
            }

            // Map subdomains to domains.
            foreach (Natural3 index in Project.Data.Analysis.BaseLayout.Range)
            {
                UniqueId subId = Project.Data.Analysis.Subdomains[index];
                if (dictionary.TryGetValue(subId, out UniqueId domainId))
                {
                    Project.Data.Analysis.Domains[index] = domainId;
                }
                else
                {
                    Project.Data.Analysis.Domains[index] = boundingId;
                }
            }
        }

        #region Helpers

        private void UpdateGraticule()
        {
            WorkspaceView view = Application.Instance.UserInterface.PrimaryView;
            // Shows the current grid layout as the graticule of the primary view.
            Project.Data.CurrentGridLayout.ShowGraticule(view);
        }

        private void DisableGraticule()
        {
            WorkspaceView view = Application.Instance.UserInterface.PrimaryView;
            // Only projection and background are switched off; the graticule object itself stays
            // on the view.
            view.Graticule.EnableProjection = Logical.False;
            view.Graticule.EnableBackground = Logical.False;
        }

        /// <summary>
        /// Returns the edge of a cube whose volume is the bounds volume divided by the cell count.
        /// For example, 200×100×50 mm = 1,000,000 mm³ gives 1 mm at 1,000,000 cells and 0.5 mm at
        /// 8,000,000. A count of 0 gives infinity, which the spacing coercion clamps to 1000.
        /// </summary>
        private Double FindSpacing(AlignedBox requestedBounds, UInt64 requestedCellCount)
        {
            return Math.Pow(requestedBounds.Volume / requestedCellCount, 1.0 / 3.0);
        }

        #endregion

        #region IMenu Features

        /// <summary>
        /// When the menu opens, spacing is taken as given: the grid layout is rebuilt from it and
        /// CellCount is rewritten from that layout's real cell count.
        /// </summary>
        public void OnShowMenu()
        {
            (Project.ViewMenu as ViewMenu).ShowModels();
            Application.Instance.UserInterface.PrimaryView.Mode = ViewMode.Model;

            Project.Data.CurrentGridLayout = RegularGridLayout.Create(Project.Data.Globals.MoldBounds, CellSpacing);
            // A layout with 2,500,000 cells gives 2.5. This write is made outside SyncInput, so
            // HandleCellCountChanged can react to it and re-derive CellSpacing from the count.
            CellCount = Project.Data.CurrentGridLayout.CellCount / 1.0e6;
            UpdateGraticule();
        }

        public void OnHideMenu()
        {
            // Hiding the menu only turns the graticule off; the current grid layout is left as it
            // is.
            DisableGraticule();
        }

        #endregion

        #region Event Handler

        private void HandleCellCountChanged(Object sender, ValueChangedArgs<Double> e)
        {
            // The body runs only when the guard can be entered, so the CellSpacing write below
            // does not run HandleSpacingChanged's body.
            if (SyncInput.TryEnter())
            {
                // The cast to UInt64 truncates: 1.2345678 million gives 1,234,567 cells. CellCount
                // itself is not written back, so the count stays as entered even if the rebuilt
                // layout has a different number of cells.
                CellSpacing = FindSpacing(Project.Data.Globals.MoldBounds, (UInt64)(CellCount * 1.0e6));

                Project.Data.CurrentGridLayout = RegularGridLayout.Create(Project.Data.Globals.MoldBounds, CellSpacing);
                UpdateGraticule();

                SyncInput.Exit();
            }
        }

        private void HandleSpacingChanged(Object sender, ValueChangedArgs<Double> e)
        {
            // Spacing drives the count: the layout is rebuilt from the spacing and CellCount is
            // set from the layout's cell count. The guard keeps that write from re-deriving the
            // spacing.
            if (SyncInput.TryEnter())
            {
                Project.Data.CurrentGridLayout = RegularGridLayout.Create(Project.Data.Globals.MoldBounds, CellSpacing);
                CellCount = Project.Data.CurrentGridLayout.CellCount / 1.0e6;
                UpdateGraticule();

                SyncInput.Exit();
            }
        }

        #endregion
    }
}
