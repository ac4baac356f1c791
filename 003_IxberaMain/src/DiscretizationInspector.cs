/*
 * Exposes a Discretization through bindable properties and six commands, each of which
 * reconfigures the application's primary view to show one aspect of it. The constructor registers
 * the properties, the domain surface list view, the commands and the vector mapping enumeration as
 * features, and binds each command's Action to the matching Show method. The five field commands
 * share one sequence: create the bounds gizmo under the workspace root if absent, rebuild its box
 * mesh, then point the view's mapping at a scalar field with a color gradient. VectorMapping
 * selects which part of the vector fields is shown, and Discretization must be set before any
 * field command runs because each one dereferences it.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public sealed class DiscretizationInspector : PresentableEntity
    {
        #region Public Nested Types

        /// <summary>
        /// Backed by ulong because VectorMappingProperty stores raw ulong values; the cast in
        /// VectorMapping and the 3UL default in the constructor depend on these exact numbers.
        /// </summary>
        public enum VectorMappingMode : ulong
        {
            ComponentX = 0,
            ComponentY = 1,
            ComponentZ = 2,
            Magnitude = 3
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads through DiscretizationProperty with an "as" cast, so a stored value of another
        /// type reads back as null.
        /// </summary>
        public Discretization Discretization { get => DiscretizationProperty.Value as Discretization; set => DiscretizationProperty.Value = value; }

        public DiscretizationBoundsGizmo BoundsGizmo { get => BoundsGizmoProperty.Value as DiscretizationBoundsGizmo; set => BoundsGizmoProperty.Value = value; }

        public IEnumerable<DomainSurfaceGizmo> DomainSurfaces { get => DomainSurfaceList.Filter<DomainSurfaceGizmo>(); }

        /// <summary>
        /// Converts the stored ulong by a plain cast, so the enum numbers and the property values
        /// must stay aligned.
        /// </summary>
        public VectorMappingMode VectorMapping { get => (VectorMappingMode)VectorMappingProperty.Value; set => VectorMappingProperty.Value = (ulong)value; }

        public PropertyEntity DiscretizationProperty { get; }

        public PropertyEntity BoundsGizmoProperty { get; }

        public EntityList DomainSurfaceList { get; }

        public EntityListView DomainSurfaceListView { get; }

        public ICommand ShowExtractedSurfacesCommand { get; }

        public ICommand ShowDomainFieldCommand { get; }

        public ICommand ShowSubdomainFieldCommand { get; }

        public ICommand ShowDisplacementFieldCommand { get; }

        public ICommand ShowInterfaceFieldCommand { get; }

        public ICommand ShowVolumeFieldCommand { get; }

        public IPropertyEnumeration VectorMappingProperty { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only switches the primary view into the Discretization mode, which is the mode
        /// DomainSurfaceGizmo configures its surface for.
        /// </summary>
        public void ShowExtractedSurfaces()
        {
            Application application = Application.Instance;
            application.UserInterface.PrimaryView.Mode = ViewMode.Discretization;
        }

        /// <summary>
        /// Colors every grid cell by which domain it belongs to, treating domains as categories
        /// with one flat color each.
        /// </summary>
        public void ShowDomainField()
        {
            Application application = Application.Instance;
            ProjectWorkspace workspace = application.ProjectManager.CurrentData.Workspace;
            WorkspaceView mainView = application.UserInterface.PrimaryView;

            // Created lazily and stored through BoundsGizmoProperty, so later commands reuse the
            // same gizmo instead of adding another under the workspace root.
            if (BoundsGizmo == null)
            {
                BoundsGizmo = new DiscretizationBoundsGizmo();
                BoundsGizmo.Parent = workspace.Root;
            }

            // The box is rebuilt on every call, so it follows the current grid bounds even if the
            // Discretization changed since the gizmo was made.
            if (BoundsGizmo.Mesh != null)
            {
                MeshBuilder.CreateBox(BoundsGizmo.Mesh, Discretization.GridLayout.Bounds * 0.99999);
            }

            Dictionary<UniqueId, double> indexLookup = new Dictionary<UniqueId, double>();
            List<Color> colors = new List<Color>();
            ulong colorCount = 0;

            // Slot 0 is black and belongs to cells whose domain id is not in the lookup; the loop
            // below leaves those cells at the value the field was created with.
            colors.Add(Color.Black);

            foreach (Analysis.IDomain key in Discretization.Domains)
            {
                // Pre-increment numbers domains 1..n, matching their colors at positions 1..n;
                // Dictionary.Add throws if two domains share an Id.
                indexLookup.Add(key.Id, ++colorCount);
                colors.Add(key.DisplayColor);
            }

            // Reversing puts black last; with two domains A and B, [Black, A, B] becomes [B, A,
            // Black].
            colors.Reverse();

            ITexture2d texture = TextureHelper.CreateColorGradient(colors.ToArray(), 0);
            IDenseScalarField<double> field = application.DataProvider.CreateDenseScalarFieldReal(Discretization.GridLayout.Bounds, Discretization.GridLayout.Resolution, 0);

            // Relies on DomainField and the new field both following GridLayout, so the same index
            // names the same cell in each.
            for (ulong index = 0; index < field.CellCount; ++index)
            {
                UniqueId key = Discretization.DomainField[index];
                double value;

                if (indexLookup.TryGetValue(key, out value))
                {
                    field[index] = value;
                }
            }

            mainView.Mode = ViewMode.Projection;
            mainView.Mapping.Enabled = Logical.True;
            mainView.Mapping.DataSource = null;
            mainView.Mapping.DataSource = field;
            // The range -0.5 to n+0.5 gives each integer index a band of width one centered on it;
            // with two domains the range is -0.5 to 2.5, three bands for values 0, 1 and 2,
            // matching the three colors. Both interpolation flags are off so band edges stay
            // sharp.
            mainView.Mapping.MinValue = -0.5;
            mainView.Mapping.MaxValue = colorCount + 0.5;
            mainView.Mapping.InterpolateData = Logical.False;
            mainView.Mapping.InterpolateColor = Logical.False;
            mainView.Mapping.ColorGradient = texture;
        }

        /// <summary>
        /// Same categorical coloring as ShowDomainField, but over subdomains, which get generated
        /// hues instead of their own display colors.
        /// </summary>
        public void ShowSubdomainField()
        {
            Application application = Application.Instance;
            ProjectWorkspace workspace = application.ProjectManager.CurrentData.Workspace;
            WorkspaceView mainView = application.UserInterface.PrimaryView;

            if (BoundsGizmo == null)
            {
                BoundsGizmo = new DiscretizationBoundsGizmo();
                BoundsGizmo.Parent = workspace.Root;
            }

            if (BoundsGizmo.Mesh != null)
            {
                MeshBuilder.CreateBox(BoundsGizmo.Mesh, Discretization.GridLayout.Bounds * 0.99999);
            }

            Dictionary<UniqueId, double> indexLookup = new Dictionary<UniqueId, double>();
            List<Color> colors = new List<Color>();
            ulong colorCount = 0;

            colors.Add(Color.Black);

            foreach (Design.Subdomain key in Discretization.Subdomains)
            {
                indexLookup.Add(key.Id, ++colorCount);
                // Passing the colors chosen so far, black included, makes each new hue depend on
                // the ones already picked; saturation and lightness stay fixed at 0.8 and 0.5.
                colors.Add(Color.FromHSL(Color.FindDifferentHue(colors), 0.8, 0.5));
            }

            colors.Reverse();

            ITexture2d texture = TextureHelper.CreateColorGradient(colors.ToArray(), 0);
            IDenseScalarField<double> field = application.DataProvider.CreateDenseScalarFieldReal(Discretization.GridLayout.Bounds, Discretization.GridLayout.Resolution, 0);

            for (ulong index = 0; index < field.CellCount; ++index)
            {
                UniqueId key = Discretization.SubdomainField[index];
                double value;

                if (indexLookup.TryGetValue(key, out value))
                {
                    field[index] = value;
                }
            }

            mainView.Mode = ViewMode.Projection;
            mainView.Mapping.Enabled = Logical.True;
            mainView.Mapping.DataSource = null;
            mainView.Mapping.DataSource = field;
            mainView.Mapping.MinValue = -0.5;
            mainView.Mapping.MaxValue = colorCount + 0.5;
            mainView.Mapping.InterpolateData = Logical.False;
            mainView.Mapping.InterpolateColor = Logical.False;
            mainView.Mapping.ColorGradient = texture;
        }

        /// <summary>
        /// Shows one scalar drawn from the displacement vectors, chosen by VectorMapping, as a
        /// continuous ramp.
        /// </summary>
        public void ShowDisplacementField()
        {
            Application application = Application.Instance;
            ProjectWorkspace workspace = application.ProjectManager.CurrentData.Workspace;
            WorkspaceView mainView = application.UserInterface.PrimaryView;

            if (BoundsGizmo == null)
            {
                BoundsGizmo = new DiscretizationBoundsGizmo();
                BoundsGizmo.Parent = workspace.Root;
            }

            if (BoundsGizmo.Mesh != null)
            {
                MeshBuilder.CreateBox(BoundsGizmo.Mesh, Discretization.GridLayout.Bounds * 0.99999);
            }

            Color[] colors = null;

            // X, Y and Z use hues 0, 0.333 and 0.667 at full saturation, each running from
            // lightness 0.2 to 0.8; Magnitude uses saturation 0, which gives a grey ramp.
            switch (VectorMapping)
            {
                case VectorMappingMode.ComponentX:
                    colors = new Color[] { Color.FromHSL(0, 1, 0.2), Color.FromHSL(0, 1, 0.8) };
                    break;

                case VectorMappingMode.ComponentY:
                    colors = new Color[] { Color.FromHSL(0.333, 1, 0.2), Color.FromHSL(0.333, 1, 0.8) };
                    break;

                case VectorMappingMode.ComponentZ:
                    colors = new Color[] { Color.FromHSL(0.667, 1, 0.2), Color.FromHSL(0.667, 1, 0.8) };
                    break;

                case VectorMappingMode.Magnitude:
                    colors = new Color[] { Color.FromHSL(0, 0, 0.2), Color.FromHSL(0, 0, 0.8) };
                    break;
            }

            ITexture2d texture = TextureHelper.CreateColorGradient(colors, 0);
            IDenseScalarField<double> field = application.DataProvider.CreateDenseScalarFieldReal(Discretization.GridLayout.Bounds, Discretization.GridLayout.Resolution, 0);

            // Second switch over the same mode fills the field with the component that matches the
            // gradient picked above.
            switch (VectorMapping)
            {
                case VectorMappingMode.ComponentX:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.DisplacementField[index].X;
                    }
                    break;

                case VectorMappingMode.ComponentY:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.DisplacementField[index].Y;
                    }
                    break;

                case VectorMappingMode.ComponentZ:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.DisplacementField[index].Z;
                    }
                    break;

                case VectorMappingMode.Magnitude:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.DisplacementField[index].Magnitude;
                    }
                    break;
            }

            mainView.Mode = ViewMode.Projection;
            mainView.Mapping.DataSource = null;
            mainView.Mapping.Enabled = Logical.True;
            mainView.Mapping.DataSource = field;
            // The range comes from the field's own minimum and maximum, so the gradient always
            // spans the data actually present; color interpolation is on here because the values
            // are continuous, unlike the categorical commands.
            mainView.Mapping.MinValue = field.MinValue;
            mainView.Mapping.MaxValue = field.MaxValue;
            mainView.Mapping.InterpolateData = Logical.False;
            mainView.Mapping.InterpolateColor = Logical.True;
            mainView.Mapping.ColorGradient = texture;
        }

        /// <summary>
        /// Extracts from InterfaceField the same way ShowDisplacementField extracts from
        /// DisplacementField, but always uses the fixed nine-color gradient whatever VectorMapping
        /// is.
        /// </summary>
        public void ShowInterfaceField()
        {
            Application application = Application.Instance;
            ProjectWorkspace workspace = application.ProjectManager.CurrentData.Workspace;
            WorkspaceView mainView = application.UserInterface.PrimaryView;

            if (BoundsGizmo == null)
            {
                BoundsGizmo = new DiscretizationBoundsGizmo();
                BoundsGizmo.Parent = workspace.Root;
            }

            if (BoundsGizmo.Mesh != null)
            {
                MeshBuilder.CreateBox(BoundsGizmo.Mesh, Discretization.GridLayout.Bounds * 0.99999);
            }

            Color[] colors = { new Color(255, 255, 239), new Color(255, 255, 0), new Color(255, 127, 0), new Color(255, 0, 0), new Color(191, 0, 63), new Color(127, 0, 127), new Color(95, 0, 127), new Color(31, 0, 95), new Color(0, 0, 63) };
            ITexture2d texture = TextureHelper.CreateColorGradient(colors, 0);
            IDenseScalarField<double> field = application.DataProvider.CreateDenseScalarFieldReal(Discretization.GridLayout.Bounds, Discretization.GridLayout.Resolution, 0);

            switch (VectorMapping)
            {
                case VectorMappingMode.ComponentX:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.InterfaceField[index].X;
                    }
                    break;

                case VectorMappingMode.ComponentY:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.InterfaceField[index].Y;
                    }
                    break;

                case VectorMappingMode.ComponentZ:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.InterfaceField[index].Z;
                    }
                    break;

                case VectorMappingMode.Magnitude:
                    for (ulong index = 0; index < field.CellCount; ++index)
                    {
                        field[index] = Discretization.InterfaceField[index].Magnitude;
                    }
                    break;
            }

            mainView.Mode = ViewMode.Projection;
            mainView.Mapping.DataSource = null;
            mainView.Mapping.Enabled = Logical.True;
            mainView.Mapping.DataSource = field;
            mainView.Mapping.MinValue = field.MinValue;
            mainView.Mapping.MaxValue = field.MaxValue;
            mainView.Mapping.InterpolateData = Logical.False;
            mainView.Mapping.InterpolateColor = Logical.True;
            mainView.Mapping.ColorGradient = texture;
        }

        /// <summary>
        /// Builds no new field: VolumeField is handed to the mapping directly, with a fixed range
        /// of 0 to 2 and a red-yellow-green gradient.
        /// </summary>
        public void ShowVolumeField()
        {
            Application application = Application.Instance;
            ProjectWorkspace workspace = application.ProjectManager.CurrentData.Workspace;
            WorkspaceView mainView = application.UserInterface.PrimaryView;

            if (BoundsGizmo == null)
            {
                BoundsGizmo = new DiscretizationBoundsGizmo();
                BoundsGizmo.Parent = workspace.Root;
            }

            if (BoundsGizmo.Mesh != null)
            {
                MeshBuilder.CreateBox(BoundsGizmo.Mesh, Discretization.GridLayout.Bounds * 0.99999);
            }

            ITexture2d light = TextureHelper.CreateColorGradient(new Color[] { Color.Red, Color.Yellow, Color.Green }, 0);

            mainView.Mode = ViewMode.Projection;
            mainView.Mapping.DataSource = null;
            mainView.Mapping.Enabled = Logical.True;
            mainView.Mapping.DataSource = Discretization.VolumeField;
            mainView.Mapping.MinValue = 0.0;
            mainView.Mapping.MaxValue = 2.0;
            mainView.Mapping.InterpolateData = Logical.False;
            mainView.Mapping.InterpolateColor = Logical.True;
            mainView.Mapping.ColorGradient = light;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Each get-only feature property is assigned here once; captions come from nameof, so
        /// renaming a member also changes its displayed caption.
        /// </summary>
        public DiscretizationInspector() : base(UniqueId.CreateFromPRNG())
        {
            DomainSurfaceList = new EntityList();

            PropertyEntity prop1 = new PropertyEntity();
            prop1.Caption = Format.Caption(nameof(Discretization));
            prop1.Type = typeof(Discretization);
            AddFeature(prop1);
            DiscretizationProperty = prop1;

            PropertyEntity prop2 = new PropertyEntity();
            prop2.Caption = Format.Caption(nameof(BoundsGizmo));
            prop2.Type = typeof(DiscretizationBoundsGizmo);
            AddFeature(prop2);
            BoundsGizmoProperty = prop2;

            // The list view is shown without marking and without a remover.
            EntityListView view1 = new EntityListView(DomainSurfaceList);
            view1.Caption = Format.Caption(nameof(DomainSurfaces));
            view1.Marking = false;
            view1.Remover = null;
            AddFeature(view1);
            DomainSurfaceListView = view1;

            Command command1 = new Command();
            command1.Caption = Format.Caption(nameof(ShowExtractedSurfaces));
            command1.Description = "TBD";
            command1.Glyph = GlyphType.AnalysisIsosurface;
            command1.Action = ShowExtractedSurfaces;
            AddFeature(command1);
            ShowExtractedSurfacesCommand = command1;

            Command command2 = new Command();
            command2.Caption = Format.Caption(nameof(ShowDomainField));
            command2.Description = "TBD";
            command2.Glyph = GlyphType.AnalysisDataDomain;
            command2.Action = ShowDomainField;
            AddFeature(command2);
            ShowDomainFieldCommand = command2;

            Command command3 = new Command();
            command3.Caption = Format.Caption(nameof(ShowSubdomainField));
            command3.Description = "TBD";
            command3.Glyph = GlyphType.FeedingZonesAssignSubdomain;
            command3.Action = ShowSubdomainField;
            AddFeature(command3);
            ShowSubdomainFieldCommand = command3;

            Command command4 = new Command();
            command4.Caption = Format.Caption(nameof(ShowDisplacementField));
            command4.Description = "TBD";
            command4.Glyph = GlyphType.DesignMove;
            command4.Action = ShowDisplacementField;
            AddFeature(command4);
            ShowDisplacementFieldCommand = command4;

            Command command5 = new Command();
            command5.Caption = Format.Caption(nameof(ShowInterfaceField));
            command5.Description = "TBD";
            command5.Glyph = GlyphType.AnalysisBoundaryCondition;
            command5.Action = ShowInterfaceField;
            AddFeature(command5);
            ShowInterfaceFieldCommand = command5;

            Command command6 = new Command();
            command6.Caption = Format.Caption(nameof(ShowVolumeField));
            command6.Description = "TBD";
            command6.Glyph = GlyphType.AnalysisProjection;
            command6.Action = ShowVolumeField;
            AddFeature(command6);
            ShowVolumeFieldCommand = command6;

            PropertyEnumeration prop3 = new PropertyEnumeration();
            prop3.Caption = Format.Caption(nameof(VectorMapping));
            prop3.Type = typeof(VectorMappingMode);
            // 3 is the numeric value of VectorMappingMode.Magnitude, so new inspectors show vector
            // magnitudes by default.
            prop3.Value = 3UL; // Magnitude
            AddFeature(prop3);
            VectorMappingProperty = prop3;
        }

        #endregion
    }
}
