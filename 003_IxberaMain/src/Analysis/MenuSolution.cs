/*
 * Runs the analysis menu. It holds the solution objects, shows the selected solution's field on
 * the primary view, and in isosurface mode keeps a surface mesh in step with a threshold value.
 * The constructor builds the commands and properties, creates the solutions and subscribes to
 * events. Changes to the current solution or the display mode call Update, which sets the view's
 * color mapping. In isosurface mode, Update also starts a polling coroutine once. That coroutine
 * launches at most one background extraction at a time, and hiding the menu cancels both the
 * coroutine and any extraction.
 */
using System;
using System.Collections;
using Ixbera.Main.Sculpting;
using Ixbera.Main.Design;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public sealed class MenuSolution : Menu, IMenuContext
    {
        /// <summary>
        /// Uses a ulong base type because DisplayModeProperty stores its value as ulong, and the
        /// DisplayMode accessor casts in both directions.
        /// </summary>
        public enum DisplayModeValue : ulong
        {
            Projection = 0,
            Isosurface = 1,
            Discretization = 2
        }


        #region Properties
        public string Caption => "Analysis";

        public string Description => "Display and control of the calculated solutions.";

        /// <summary>
        /// Writing this goes through DisplayModeProperty, whose ValueChanged subscription runs
        /// HandleDisplayModeChanged and so Update.
        /// </summary>
        public DisplayModeValue DisplayMode { get => (DisplayModeValue) DisplayModeProperty.Value; set => DisplayModeProperty.Value = (ulong) value; }

        public bool Working { get; private set; }

        /// <summary>
        /// Holds the one running isosurface extraction. While it is non-null, the coroutine starts
        /// no new one. It is cleared by the task itself when it finishes, or by OnHideMenu.
        /// </summary>
        public ITask Task { get; private set; }

        public CoroutineTask UpdateTask { get; private set; }

        /// <summary>
        /// Stays non-null from its creation in Update until OnHideMenu nulls it, so at most one
        /// polling coroutine is started per showing of the menu.
        /// </summary>
        public CoroutineTask IsoUpdateTask { get; private set; }

        public IsosurfaceConfig IsosurfaceConfig { get; }

        public Discretization Discretization { get => DiscretizationProperty.Value as Discretization; set => DiscretizationProperty.Value = value; }

        public DiscretizationInspector DomainSurfaceView { get; }

        public ModelSurfaceEntity ModelSurface { get => ModelSurfaceProperty.Value as ModelSurfaceEntity; set => ModelSurfaceProperty.Value = value; }

        public IsosurfaceEntity Isosurface { get => IsosurfaceProperty.Value as IsosurfaceEntity; set => IsosurfaceProperty.Value = value; }

        /// <summary>
        /// Isovalue of the most recently started extraction. Update sets it to -1 so that the next
        /// poll sees a difference from the config value and extracts again.
        /// </summary>
        private double LastIsovalue { get; set; }

        public SolutionBase CurrentSolution { get => CurrentSolutionProperty.Value as SolutionBase; set => CurrentSolutionProperty.Value = value; }

        public SolutionDomainMap DomainMap { get; }

        public SolutionDesignThickness DesignThickness { get; }

        public SolutionDiffusiveModulus DesignModulus { get; }

        public SolutionThermalModulus AdvancedModulus { get; }

        public SolutionSculptThickness SculptThickness { get; }

        public SolutionSculptModulus SculptModulus { get; }

        public SolutionUndercuts Undercuts { get; }

        public HotspotDetection HotspotDetection { get; }

        public VolumetricHotspotDetection VolumetricHotspotDetection { get; }

        public ICommandToggle MenuToggle { get; }

        // Properties
        public IPropertyEnumeration DisplayModeProperty { get; }

        // Commands
        public ICommand ShowDiscretizationCommand { get; }

        public ICommand ShowProjectionCommand { get; }

        public ICommand ShowIsosurfaceCommand { get; }

        public ICommand ShowHotspotsCommand { get; }

        public ICommand ShowClippingCommand { get; }

        public ICommand ShowMappingCommand { get; }

        // References
        public IPropertyEntity DiscretizationProperty { get; }

        public IPropertyEntity ModelSurfaceProperty { get; }

        public IPropertyEntity IsosurfaceProperty { get; }

        public IEntityList Solutions { get; }

        public IPropertyEntity CurrentSolutionProperty { get; }
        #endregion

        #region Members

        /// <summary>
        /// Binds the current solution to the primary view. With no usable solution it detaches the
        /// sources and stops; otherwise it creates the model surface on first use and configures
        /// the mapping and the view mode.
        /// </summary>
        public void Update()
        {
            var primaryView = Application.Instance.UserInterface.PrimaryView;

            // Detaching the isosurface value source and the mapping data here keeps the view and
            // the config from staying bound to a solution that is gone or not initialized.
            if (CurrentSolution == null || !CurrentSolution.Discretization.Initialized)
            {
                IsosurfaceConfig.ValueProperty.Source = null;
                primaryView.Mapping.DataSource = null;
                return;
            }

            // Created once under the workspace surfaces and then reused; later calls only swap its
            // mesh.
            if (ModelSurface == null)
            {
                ModelSurface = new ModelSurfaceEntity();
                ModelSurface.Parent = Workspace.Surfaces;
                ModelSurface.Name = "ModelSurface";
            }

            SolutionBase solution;
            if ((solution = CurrentSolution) != null)
            {
                ModelSurface.Mesh = solution.Discretization.SurfaceMesh;

                // The mapping data source is cleared, then reattached to this solution's field.
                // Its color range runs from the field's own minimum to its maximum.
                primaryView.Mapping.DataSource = null;
                primaryView.Mapping.Enabled = Logical.True;
                primaryView.Mapping.DataSource = solution.Field;
                primaryView.Mapping.MinValue = solution.Field.MinValue;
                primaryView.Mapping.MaxValue = solution.Field.MaxValue;
                primaryView.Mapping.InterpolateData = Logical.True;
                primaryView.Mapping.InterpolateColor = solution.Interpolation ? Logical.True : Logical.False;
                primaryView.Mapping.ColorGradient = solution.Gradient;

                // For DisplayModeValue.Discretization this method leaves the view mode as it is;
                // ShowDiscretization sets that mode itself.
                if (DisplayMode == DisplayModeValue.Projection)
                {
                    primaryView.Mode = ViewMode.Projection;
                }
                else if (DisplayMode == DisplayModeValue.Isosurface)
                {
                    primaryView.Mode = ViewMode.Isosurface;
                    
                    // The threshold range is the field's min and max, and the value is bound to
                    // the solution's own threshold property, so switching solutions switches the
                    // threshold with it.
                    IsosurfaceConfig.Minimum = solution.Field.MinValue;
                    IsosurfaceConfig.Maximum = solution.Field.MaxValue;
                    IsosurfaceConfig.ValueProperty.Source = solution.IsosurfaceThresholdProperty;
                    IsosurfaceConfig.SetUnit(solution.Unit);
                    LastIsovalue = -1;

                    // The null check keeps repeated Update calls from starting a second polling
                    // coroutine.
                    if (IsoUpdateTask == null)
                    {
                        IsoUpdateTask = new CoroutineTask(UpdateIsosurfaceCoroutine,"UpdateIsosurfaceCoroutine",Application.Instance.UserInterface.DefaultClock);
                        IsoUpdateTask.Execute();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the view mode directly rather than through DisplayMode, so Update is not triggered,
        /// and hands the inspector whatever the Discretization property currently holds.
        /// </summary>
        public void ShowDiscretization()
        {
            Application.Instance.UserInterface.PrimaryView.Mode = ViewMode.Discretization;
            DomainSurfaceView.Discretization = Discretization;
            DomainSurfaceView.ShowContextPanel();
        }

        public void ShowProjection()
        {
            DisplayMode = DisplayModeValue.Projection;
        }

        /// <summary>
        /// Setting DisplayMode runs Update through the change handler, and then the isosurface
        /// panel opens.
        /// </summary>
        public void ShowIsosurface()
        {
            DisplayMode = DisplayModeValue.Isosurface;
            IsosurfaceConfig.ShowContextPanel();
        }

        public void ShowHotspots()
        {
            VolumetricHotspotDetection.ShowContextPanel();
        }

        public void ShowClipping()
        {
            Application.Instance.UserInterface.PrimaryView.Clipping.ShowContextPanel();
        }

        public void ShowMapping()
        {
            Application.Instance.UserInterface.PrimaryView.Mapping.ShowContextPanel();
        }
        


        /// <summary>
        /// Finds or creates the isosurface entity, then polls every 50 ms on the UI clock while the
        /// application runs, starting an extraction whenever the threshold has moved.
        /// </summary>
        private IEnumerator UpdateIsosurfaceCoroutine(ICoroutineExecution execution)
        {
            // Reusing an existing workspace entity named "Isosurface" stops repeated coroutine
            // starts from adding duplicate surfaces.
            if ((Isosurface = Workspace.Find("Isosurface") as IsosurfaceEntity) == null)
            {
                Isosurface = new IsosurfaceEntity();
                Isosurface.Parent = Workspace.Surfaces;
                Isosurface.Name = "Isosurface";
            }
            
            while (Application.Instance.Running)
            {
                yield return CoroutineTask.Wait(TimeSpan.FromMilliseconds(50),Application.Instance.UserInterface.DefaultClock);
                
                // The solution is read once here, so the task works on the solution that was
                // current at launch even if the selection changes meanwhile.
                var solution = CurrentSolution;
                // Example: after Update, LastIsovalue is -1 and the config value is 0.5, so a task
                // starts and LastIsovalue becomes 0.5. If the value then moves to 0.6 and 0.7
                // while that task runs, the running Task blocks new ones. The next poll after it
                // finishes extracts only 0.7.
                if (LastIsovalue != IsosurfaceConfig.Value && Task == null && solution != null)
                {
                    double isovalue = IsosurfaceConfig.Value;
                    // Declared before the delegate so the delegate can compare itself against Task
                    // when it finishes.
                    ITask task = null;
                    task = new ParallelTask("RecalculateIsosurface",(ParallelFunction) delegate
                    {
                        RecalculateIsosurface(solution,isovalue);
                        // The task clears itself from the worker when it finishes, if it is still
                        // the current task, which lets the polling loop start the next extraction.
                        if (Task == task) Task = null;
                    });
                    // Task is assigned before Execute, so the completion check inside the delegate
                    // finds itself as the current task.
                    Task = task;
                    Task.Execute();
                    LastIsovalue = isovalue;
                }
            }
        }

        /// <summary>
        /// Rebuilds Isosurface.Mesh at the given level. The extraction call depends on which
        /// discretization type the solution uses, and nothing happens if the field or mesh is null.
        /// </summary>
        private void RecalculateIsosurface(SolutionBase solution, double isoLevel)
        {
            Natural3 resolution = solution.Discretization.BaseLayout.Resolution;
            // Starts at index 1 on every axis and ends at resolution minus 1, so the layer at
            // index 0 is left out; for a 10x10x10 layout the range spans 1 to 9.
            var range = new RegularRange(Natural3.One, resolution - 1ul);

            // The sculpting type is tested separately from the other WorkspaceDiscretization. It
            // extracts against the sculpt distance field and the solution's own domains and
            // indices.
            if (solution.Discretization is Sculpting.WorkspaceDiscretization)
            {
                if (solution.Field != null && Isosurface.Mesh != null)
                {
                    Application.Instance.ComputationModule.ExtractSculptingIsoSurface(solution.Field, solution.Discretization.Domains, Project.Data.Sculpt.DistanceField, solution.Discretization.Indices, range, Project.Data.DefaultCastingDomain.Id, isoLevel, Isosurface.Mesh);
                }
            }
            else if (solution.Discretization is WorkspaceDiscretization)
            {
                if (solution.Field != null && Isosurface.Mesh != null)
                {
                    // This branch reads the displacement, domains and indices from
                    // Project.Data.Analysis rather than from the solution's discretization.
                    Application.Instance.ComputationModule.JointSurfaceExtraction(solution.Field, Project.Data.Analysis.Displacement, Project.Data.Analysis.Domains, Project.Data.Analysis.Indices, range, Project.Data.DefaultCastingDomain.Id, isoLevel, Logical.True, Logical.True, Logical.True, Project.Data.Analysis.TempScalars, Project.Data.Analysis.TempScalars, Isosurface.Mesh);
                }
            }
        }

        /// <summary>
        /// Update runs after the models are shown, which restarts polling if the menu reopens in
        /// isosurface mode.
        /// </summary>
        public void OnShowMenu()
        {
            (Project.ViewMenu as ViewMenu).ShowModels();
            Update();
        }

        /// <summary>
        /// Both tasks are nulled as well as cancelled, so the next Update in isosurface mode
        /// creates a new polling coroutine.
        /// </summary>
        public void OnHideMenu()
        {
            Task?.Cancel();
            // With Task null, a cancelled extraction that still completes fails its Task == task
            // check and cannot clear a newer task.
            Task = null;

            IsoUpdateTask?.Cancel();
            IsoUpdateTask = null;

            CurrentSolution?.ToggleFieldInspectorMode(false);
        }


        /// <summary>
        /// Only cancels the tasks; unlike OnHideMenu it leaves the references set.
        /// </summary>
        private void HandleApplicationShutdown()
        {
            Task?.Cancel();
            IsoUpdateTask?.Cancel();
        }

        private void HandleCurrentSolutionChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            Update();
        }

        private void HandleDisplayModeChanged(object sender, ValueChangedArgs<ulong> e)
        {
            Update();
        }

        /// <summary>
        /// The sender's type picks which solutions reset: analysis data clears the four design
        /// solutions, and sculpt data clears the two sculpt solutions.
        /// </summary>
        private void HandleDiscretizationCleared(object sender, EventArgs e)
        {
            if (sender is WorkspaceDiscretization)
            {
                DesignThickness.State = SolutionState.Uninitialized;
                DesignModulus.State = SolutionState.Uninitialized;
                AdvancedModulus.State = SolutionState.Uninitialized;
                Undercuts.State = SolutionState.Uninitialized;
            }
            else if (sender is Sculpting.WorkspaceDiscretization)
            {
                SculptThickness.State = SolutionState.Uninitialized;
                SculptModulus.State = SolutionState.Uninitialized;
            }
        }

        /// <summary>
        /// Same split as the cleared handler, but it marks solutions Outdated rather than
        /// Uninitialized.
        /// </summary>
        private void HandleDiscretizationUpdated(object sender, EventArgs e)
        {
            if (sender is WorkspaceDiscretization)
            {
                DesignThickness.State = SolutionState.Outdated;
                DesignModulus.State = SolutionState.Outdated;
                AdvancedModulus.State = SolutionState.Outdated;
                Undercuts.State = SolutionState.Outdated;
            }
            else if (sender is Sculpting.WorkspaceDiscretization)
            {
                SculptThickness.State = SolutionState.Outdated;
                SculptModulus.State = SolutionState.Outdated;
            }
        }

        /// <summary>
        /// A sculpt edit outdates only the two sculpt solutions; the design solutions keep their
        /// state.
        /// </summary>
        private void HandleSculptModified(object sender, EventArgs e)
        {
            SculptThickness.State = SolutionState.Outdated;
            SculptModulus.State = SolutionState.Outdated;
        }
        #endregion

        #region Construction
        /// <summary>
        /// Reads the primary view from the running application, so the user interface must exist
        /// before this menu is built.
        /// </summary>
        public MenuSolution(Project project) : base(project)
        {
            // Menu
            MenuToggle = new CommandToggle
            {
                Caption = Caption,
                Description = Description,
                Glyph = GlyphType.EditorAnalysis,
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this)
            };
            // The toggle's action opens the menu dialog with this object as its context.
            AddFeature(MenuToggle);

            // Properties
            DisplayModeProperty = new PropertyEnumeration { Caption = Format.Caption("DisplayMode"), Type = typeof(DisplayModeValue) };
            AddFeature(DisplayModeProperty);

            // Commands
            ShowDiscretizationCommand = new Command { Caption = Format.Caption("ShowDiscretization"), Glyph = GlyphType.EditorDiscretization, Action = ShowDiscretization };
            AddFeature(ShowDiscretizationCommand);
            ShowProjectionCommand = new Command { Caption = Format.Caption("ShowProjection"), Glyph = GlyphType.AnalysisProjection, Action = ShowProjection };
            AddFeature(ShowProjectionCommand);
            ShowIsosurfaceCommand = new Command { Caption = Format.Caption("ShowIsosurface"), Glyph = GlyphType.AnalysisIsosurface, Action = ShowIsosurface };
            AddFeature(ShowIsosurfaceCommand);
            ShowHotspotsCommand = new Command { Caption = Format.Caption("ShowHotspots"), Action = ShowHotspots };
            AddFeature(ShowHotspotsCommand);
            ShowClippingCommand = new Command { Caption = Format.Caption("ShowClipping"), Action = ShowClipping };
            AddFeature(ShowClippingCommand);
            ShowMappingCommand = new Command { Caption = Format.Caption("ShowMapping"), Action = ShowMapping };
            AddFeature(ShowMappingCommand);
            
            CurrentSolutionProperty = new PropertyEntity { Caption = Format.Caption("CurrentSolution"), Type = typeof(SolutionBase) };
            AddFeature(CurrentSolutionProperty);

            WorkspaceView view = Application.Instance.UserInterface.PrimaryView;

            Solutions = new EntityList();
            DesignThickness = new SolutionDesignThickness(Project,view);
            DesignModulus = new SolutionDiffusiveModulus(Project,view);
            AdvancedModulus = new SolutionThermalModulus(Project,view);
            Undercuts = new SolutionUndercuts(Project,view);
            SculptThickness = new SolutionSculptThickness(Project,view);
            SculptModulus = new SolutionSculptModulus(Project,view);

            // All six solutions are always built and receive state changes, but only the licensed
            // ones are listed in Solutions.
            if (DesignThickness.Licensed) Solutions.Add(DesignThickness);
            if (DesignModulus.Licensed) Solutions.Add(DesignModulus);
            if (AdvancedModulus.Licensed) Solutions.Add(AdvancedModulus);
            if (Undercuts.Licensed) Solutions.Add(Undercuts);
            if (SculptThickness.Licensed) Solutions.Add(SculptThickness);
            if (SculptModulus.Licensed) Solutions.Add(SculptModulus);
            
            HotspotDetection = new HotspotDetection(Project);
            VolumetricHotspotDetection = new VolumetricHotspotDetection(Project);
            IsosurfaceConfig = new IsosurfaceConfig();
            DomainSurfaceView = new DiscretizationInspector();

            // References
            DiscretizationProperty = new PropertyEntity { Caption = Format.Caption("Discretization"), Type = typeof(Discretization) };
            AddFeature(DiscretizationProperty);

            ModelSurfaceProperty = new PropertyEntity { Caption = Format.Caption("ModelSurface"), Type = typeof(ModelSurfaceEntity) };
            AddFeature(ModelSurfaceProperty);

            IsosurfaceProperty = new PropertyEntity { Caption = Format.Caption("Isosurface"), Type = typeof(IsosurfaceEntity) };
            AddFeature(IsosurfaceProperty);

            // Events
            Application.Instance.OnShutdown += HandleApplicationShutdown;

            // These two subscriptions are the paths through which selection and display-mode
            // changes reach Update.
            CurrentSolutionProperty.ValueChanged += HandleCurrentSolutionChanged;
            DisplayModeProperty.ValueChanged += HandleDisplayModeChanged;

            // The analysis and sculpt data share one pair of handlers, which tell the sources
            // apart by the sender's type.
            Project.Data.Analysis.Cleared += HandleDiscretizationCleared;
            Project.Data.Analysis.Updated += HandleDiscretizationUpdated;
            Project.Data.Sculpt.Cleared += HandleDiscretizationCleared;
            Project.Data.Sculpt.Updated += HandleDiscretizationUpdated;
            Project.Sculpting.Modified += HandleSculptModified;
        }
        #endregion
    }
}
