/*
 * Builds and wires a design project. The constructor creates the editors, panels and menus,
 * passing this project to most of them, registers several menus and a bounds-gizmo property as
 * features, and fills the bottom ribbon. OnInitialize then creates the bounds gizmo, binds it and
 * the workspace basis to project data, and subscribes to data, element-config and root input
 * events. Any change to the layout tree, profiles, subdomains, models or element config calls
 * UpdateGizmoStates, which reapplies the hidden and faint flags. CreateNew shows the required
 * order: the data is initialized with the workspace before the project is built and initialized.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Extension;
using Ixbera.Main.Design.Operation;
using Ixbera.Main.Input;
using Ixbera.Main.Sculpting;
using Ixbera.Main.View;

namespace Ixbera.Main
{
    public sealed class Project : PresentableEntity
    {
        public static readonly string Description = "Design Project File";

        public ProjectInfo Info{get;set;}
        public ProjectWorkspace Workspace{get;}
        public ProjectData Data{get;}
        public MenuProjectInfo File{get;}
        public EditorModels Models{get;}
        public EditorInstances Instances{get;}
        public PanelFeedingZones FeedingZones{get;}
        public EditorBasics Basics{get;}
        public EditorLayout Layout{get;}
        public EditorOverview Overview{get;}
        public EditorMessages Messages{get;}
        public MenuAnnotations Annotations{get;}
        public MenuPlugins Plugins{get;}
        public PanelAssets Assets{get;}
        public PanelMaterials Materials{get;}
        public PanelDemolding Demolding{get;}
        public MenuDomains Domains{get;}
        public MenuBoundaryConditions Boundaries{get;}
        public PanelDiscretization Discretization{get;}
        public MenuSolution Solution{get;}
        public MenuDiscretization LegacyDiscretization{get;}
        public MenuSculpting Sculpting{get;}
        public Duplicate Duplicate{get;}
        /// <summary>
        /// The "as" cast yields null if ActionMenu were another CommandMenu type; the constructor
        /// assigns an ActionMenu instance, so this is non-null after construction.
        /// </summary>
        public ActionMenu Actions{get{ return ActionMenu as ActionMenu; }}
        public ElementModeConfig ElementConfig{get;}

        public EditorBase ActiveEditor{get;set;}

        /// <summary>
        /// Returns the gizmo object representing the major axis-aligned bounding box.
        /// </summary>
        public GizmoBounds BoundsGizmo
        {
            // The gizmo stays null until OnInitialize assigns it, so UpdateGizmoStates and this
            // getter's callers must run after initialization.
            get{ return BoundsGizmoProperty.Value as GizmoBounds; }
            private set{ BoundsGizmoProperty.Value = value; }
        }
        
        public BackgroundUpdater Updater{get;}
        
        public MultiRibbonBar RibbonBarBottom{get;}
        
        public CommandMenu MainMenu{get;}
        public CommandMenu ViewMenu{get;}
        public CommandMenu ActionMenu{get;}
        public CommandMenu EditorMenu{get;}
        public ProjectFileMenu FileMenu{get;}
        public WorkspaceMenu WorkspaceMenu{get;}
        public MenuModeling ModelingMenu{get;}
        public PatternOptions PatternTools{get;}
        public InstanceOptions InstanceTools{get;}
        public LayoutToolMenu LayoutTools{get;}
        public MenuView ViewDialog{get;}

        public IPropertyEntity BoundsGizmoProperty{get;}

        /// <summary>
        /// Updates states of all gizmos according to the config object.
        /// </summary>
        public void UpdateGizmoStates()
        {
            // Each element kind is driven by one config field; Compound and Origin gizmos both
            // follow the Origins setting.
            foreach (Constraint item in Data.LayoutRoot.Filter<Constraint>())
            {
                // Hidden is set only for mode Hidden and Faint only for mode Disabled; any other
                // mode clears both flags.
                item.Gizmo.Hidden = (ElementConfig.Constraints == ElementMode.Hidden);
                item.Gizmo.Faint = (ElementConfig.Constraints == ElementMode.Disabled);
            }

            foreach (Compound item in Data.LayoutRoot.Filter<Compound>())
            {
                item.Gizmo.Hidden = (ElementConfig.Origins == ElementMode.Hidden);
                item.Gizmo.Faint = (ElementConfig.Origins == ElementMode.Disabled);
            }
            foreach (Origin item in Data.LayoutRoot.Filter<Origin>())
            {
                item.Gizmo.Hidden = (ElementConfig.Origins == ElementMode.Hidden);
                item.Gizmo.Faint = (ElementConfig.Origins == ElementMode.Disabled);
            }
            foreach (Vertex item in Data.LayoutRoot.Filter<Vertex>())
            {
                item.Gizmo.Hidden = (ElementConfig.Vertices == ElementMode.Hidden);
                item.Gizmo.Faint = (ElementConfig.Vertices == ElementMode.Disabled);
            }
            foreach (Edge item in Data.LayoutRoot.Filter<Edge>())
            {
                item.Gizmo.Hidden = (ElementConfig.Edges == ElementMode.Hidden);
                item.Gizmo.Faint = (ElementConfig.Edges == ElementMode.Disabled);
            }
            // Profiles and subdomains are taken from the Data collections rather than filtered
            // from the layout tree.
            foreach (Profile item in Data.Profiles)
            {
                item.Gizmo.Hidden = (ElementConfig.Profiles == ElementMode.Hidden);
                item.Gizmo.Faint = (ElementConfig.Profiles == ElementMode.Disabled);
            }
            foreach (Subdomain item in Data.Subdomains)
            {
                // Each subdomain owns three displays: Dummy and Sketch follow the Sketches
                // setting, while Model follows the Models setting.
                item.Dummy.Hidden = (ElementConfig.Sketches == ElementMode.Hidden);
                item.Dummy.Faint = (ElementConfig.Sketches == ElementMode.Disabled);
                item.Sketch.Hidden = (ElementConfig.Sketches == ElementMode.Hidden);
                item.Sketch.Faint = (ElementConfig.Sketches == ElementMode.Disabled);
                item.Model.Hidden = (ElementConfig.Models == ElementMode.Hidden);
                item.Model.Faint = (ElementConfig.Models == ElementMode.Disabled);
            }
            
            // The bounds gizmo is never hidden or faded here; only its interactivity changes, and
            // it is interactive only when Bounds is Enabled.
            BoundsGizmo.Interactive = (ElementConfig.Bounds == ElementMode.Enabled);
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // The gizmo is placed under the workspace gizmo node, and its box is bound to the mold
            // bounds in the project data.
            BoundsGizmo = new GizmoBounds();
            BoundsGizmo.Parent = Workspace.Gizmos;
            BoundsGizmo.BoxProperty.Source = Data.Globals.MoldBoundsProperty;
            // This pushes the current bounds to the views at once, because the ValueChanged
            // handler attached below only reacts to later changes.
            UpdateViewBounds();
            // The workspace basis follows the project data's up direction, forward direction and
            // handedness through property sources.
            Workspace.Basis.UpwardDirectionProperty.Source = Data.BasisUpwardDirectionProperty;
            Workspace.Basis.ForwardDirectionProperty.Source = Data.BasisForwardDirectionProperty;
            Workspace.Basis.HandednessProperty.Source = Data.BasisHandednessProperty;
            BoundsGizmo.BoxProperty.ValueChanged += ((s, e) => UpdateViewBounds());

            // Monitor changes in layout tree
            Data.LayoutRoot.TreeChanged += HandleDataCollectionChanged;
            // All of these collections, and the element config below, route to the same full
            // refresh of gizmo states.
            Data.Profiles.CollectionChanged += HandleDataCollectionChanged;
            Data.Subdomains.CollectionChanged += HandleDataCollectionChanged;
            Data.Models.CollectionChanged += HandleDataCollectionChanged;
            ElementConfig.PropertyChanged += HandleElementConfigPropertyChanged;
            SubscribeRootEvents(Workspace.Root);
            // The background updater starts only after every subscription is in place.
            Updater.Initialize();          
        }

        protected override void OnDestroy()
        {
            // The background task is cancelled before the demolding panel is cleared and the base
            // entity is torn down.
            Updater.CancelUpdateTask();
            Demolding.Clear();
            base.OnDestroy();
        }

        public static Project CreateNew()
        {
            // Order matters: the data takes the workspace as a dependency, and the project is then
            // initialized with an empty dependency list.
            var workspace = new ProjectWorkspace();
            var data = new ProjectData(workspace);
            data.Initialize(new EntityList{workspace});
            var project = new Project(data,workspace);
            project.Initialize(new EntityList());
            
            return project;
        }

        private void UpdateViewBounds()
        {
            // Every open view receives the same mold bounds, taken from the global application
            // instance.
            foreach (WorkspaceView view in Application.Instance.UserInterface.Views)
                view.Bounds = Data.Globals.MoldBounds;
        }
        
        private void SubscribeRootEvents(WorkspaceRoot root)
        {
            root.KeyPressed += HandleKeyPressed;
            root.MouseButtonPressed += HandleMouseButtonPressed;
            root.MouseButtonReleased += HandleMouseButtonReleased;
            root.MouseCursorMoved += HandleMouseCursorMoved;
        }
        
        private void UnsubscribeRootEvents(WorkspaceRoot root)
        {
            root.KeyPressed -= HandleKeyPressed;
            root.MouseButtonPressed -= HandleMouseButtonPressed;
            root.MouseButtonReleased -= HandleMouseButtonReleased;
            root.MouseCursorMoved -= HandleMouseCursorMoved;
        }
        
        private void HandleKeyPressed(object sender, KeyboardEventArgs e)
        {
            // Branches are tested in order; the first match acts and returns, so later branches
            // run only for keys not handled above.
            if (e.Code == KeyCode.I)
            {
                Actions.Inspect = true;
                return;
            }
            // Plain L requires Control, Shift and Alt all up, so a modified L falls through to the
            // branches below. When e.View is null, each comparison against a null KeyState is
            // false and no L branch runs.
            if( e.Code == KeyCode.L && e.View?.Keyboard.GetState(KeyModifier.Control) == KeyState.Up && e.View?.Keyboard.GetState(KeyModifier.Shift) == KeyState.Up && e.View?.Keyboard.GetState(KeyModifier.Alt) == KeyState.Up )
            {
                Workspace.Locator.ShowContextPanel(); 
                return;
            }
            if (e.Code == KeyCode.M)
            {
                Actions.Select = true;
                return;
            }
            if (e.Code == KeyCode.T)
            {
                Actions.Translate = true;
                return;
            }
            if (e.Code == KeyCode.R)
            {
                Actions.Rotate = true;
                return;
            }
            if (e.Code == KeyCode.S)
            {
                Actions.Scale = true;
                return;
            }
            if (e.Code == KeyCode.Return)
            {
                Layout.SelectAll();
                return;
            }
            if (e.Code == KeyCode.Back)
            {
                Layout.ClearSelection();
                Models.MarkNone();
                return;
            }
            // With both Shift and Alt held, this Shift branch wins and the Alt branch is never
            // reached.
            if (e.Code == KeyCode.L && e.View?.Keyboard.GetState(KeyModifier.Shift) == KeyState.Down)
            {
                Workspace.Locator.Position = Real3.Zero;
                return;
            }
            if (e.Code == KeyCode.L && e.View?.Keyboard.GetState(KeyModifier.Alt) == KeyState.Down)
            {
                // Averages the global positions of the selected items in the layout subtree:
                // selected items at (0,0,0) and (2,4,6) give (1,2,3).
                Real3 average = Real3.Zero;
                double count = 0.0;
                foreach ( var item in Data.LayoutRoot.Subtree )
                {
                    if ( item.Gizmo.Selected )
                    {
                        average += item.Transform.GlobalPosition;
                        count += 1.0;
                    }
                }

                // With nothing selected, count stays 0, the division is skipped, and the locator
                // moves to the origin.
                average = ( count > 0.0 ) ? average/count : average;
                Workspace.Locator.Position = average;
                return;
            }
            // Control+L toggles the locator's visibility; it is the last branch, so no return is
            // needed.
            if ( e.Code == KeyCode.L && e.View?.Keyboard.GetState( KeyModifier.Control ) == KeyState.Down )
                Workspace.Locator.Visible = !Workspace.Locator.Visible;
        }

        private void HandleMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
        }
               
        private void HandleMouseButtonReleased(object sender, MouseButtonEventArgs e)
        {
        }
        
        private void HandleMouseCursorMoved(object sender, MouseCursorEventArgs e)
        {
        }

        /// <summary>
        /// Both handlers ignore their arguments and recompute every gizmo state, so the cost grows
        /// with the whole layout on each change.
        /// </summary>
        private void HandleDataCollectionChanged(object sender, EventArgs e)
        {
            UpdateGizmoStates();
        }

        private void HandleElementConfigPropertyChanged(object sender, EventArgs e)
        {
            UpdateGizmoStates();
        }

        /// <summary>
        /// The entity id is drawn from a pseudo-random generator, so each new project gets a fresh
        /// id.
        /// </summary>
        public Project(ProjectData data, ProjectWorkspace workspace) : base(UniqueId.CreateFromPRNG())
        {
            Info = new ProjectInfo();
            // A null workspace throws ArgumentNullException before any menu is built.
            Workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
            AddFeature(WorkspaceMenu = new WorkspaceMenu(this));
            ViewDialog = new MenuView(this);
            AddFeature(FileMenu = new ProjectFileMenu(Application.Instance.ProjectManager));
            Data = data;
            ElementConfig = new ElementModeConfig();
            // Data must already be assigned here, because the workspace graticule is taken from
            // it.
            Workspace.Graticule = Data.Graticule;
            Updater = new BackgroundUpdater(this);

            File = new MenuProjectInfo(this);
            Models = new EditorModels(this);
            Instances = new EditorInstances(this);
            FeedingZones = new PanelFeedingZones(this);
            Basics = new EditorBasics(this);
            Layout = new EditorLayout(this);
            Overview = new EditorOverview(this);
            Messages = new EditorMessages(this);
            
            Annotations = new MenuAnnotations(this);
            Plugins = new MenuPlugins(this);

            Assets = new PanelAssets( this );
            Materials = new PanelMaterials(this);
            Demolding = new PanelDemolding(this);

            Domains = new MenuDomains( this );
            Boundaries = new MenuBoundaryConditions( this );
            Discretization = new PanelDiscretization( this );
            Sculpting = new MenuSculpting(this);
            Solution = new MenuSolution( this );
            // Basics is the default active editor, so it must be created before this line.
            ActiveEditor = Basics;
            LegacyDiscretization = new MenuDiscretization(this);
            AddFeature(ModelingMenu = new MenuModeling(this));
            AddFeature(PatternTools = new PatternOptions(this));
            AddFeature(InstanceTools = new InstanceOptions(this));
            AddFeature(LayoutTools = new LayoutToolMenu(this));
            {
                // The scoped blocks assign the concrete menu types to the CommandMenu-typed
                // properties and register each one as a feature.
                var item = MainMenu = new ProjectMenu(this);
                AddFeature(item);
            }
            {
                var item = ViewMenu = new ViewMenu(ElementConfig);
                AddFeature(item);
            }        
            {
                var item = ActionMenu = new ActionMenu(this);
                AddFeature(item);
            }
            {
                // The editor menu is built from the action and view menus, so both must exist
                // first.
                var item = EditorMenu = new EditorMenu(ActionMenu, ViewMenu);
                AddFeature(item);
            }        

            Duplicate = new Duplicate(this);

            // The property holds the bounds gizmo, is typed to GizmoBounds and is not editable;
            // its value stays null until OnInitialize.
            var prop_0 = new PropertyEntity
            {
                Caption = Format.Caption("BoundsGizmo"),
                Type = typeof(GizmoBounds),
                Editable = false
            };
            BoundsGizmoProperty = prop_0;
            AddFeature(prop_0);

            // Menus appear in the order they are added, and Sculpting.Tools requires Sculpting to
            // be constructed earlier.
            RibbonBarBottom = new MultiRibbonBar();
            RibbonBarBottom.Add(FileMenu);
            RibbonBarBottom.Add(WorkspaceMenu);
            RibbonBarBottom.Add(EditorMenu);
            RibbonBarBottom.Add(LayoutTools);
            RibbonBarBottom.Add(PatternTools);
            RibbonBarBottom.Add(InstanceTools);
            RibbonBarBottom.Add(ModelingMenu);
            RibbonBarBottom.Add(Sculpting.Tools);
            // The file menu is the ribbon's initially shown menu.
            RibbonBarBottom.CurrentMenu = FileMenu;
        }
    }
}
