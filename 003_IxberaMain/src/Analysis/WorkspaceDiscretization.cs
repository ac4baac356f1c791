/*
 * Keeps a set of dense per-cell fields over one regular grid layout, plus a render mesh and
 * per-result solution states, exposed through bindable properties. Initialize allocates every
 * field at the layout's bounds and resolution with fixed fill values, sets the initialized flag
 * and raises Updated. Clear drops the flag and the layout and raises Cleared. Saving writes a save
 * flag, then an initialized flag, and stops as soon as either is false. Otherwise it writes the
 * layout, three state values and eight fields as blobs in a fixed order that Deserialize must read
 * back in the same order. After loading, the initialization hook reallocates the fields that were
 * not stored.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Analysis;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// The flags, layout, mesh and states are mirrored in feature properties registered by the
    /// constructor. The dense fields are plain properties and are not features.
    /// </summary>
    public sealed class WorkspaceDiscretization : PresentableEntity, IWorkspaceDiscretization
    {
        /// <summary>
        /// Raised only at the end of Clear, after Initialized and BaseLayout are reset.
        /// </summary>
        public event EventHandler Cleared;
        /// <summary>
        /// Raised only at the end of Initialize(RegularGridLayout), after every field exists and
        /// Initialized is true.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Set true by Initialize and false by Clear. Serialize and Deserialize store or restore
        /// the fields only when it is true.
        /// </summary>
        public bool Initialized
        {
            get => this.InitializedProperty.Boolean;
            private set => this.InitializedProperty.Boolean = value;
        }
        /// <summary>
        /// The setter is private, but the backing property is editable, so the UI changes it
        /// through SaveWithProjectProperty. When false, Serialize writes nothing beyond this flag.
        /// </summary>
        public bool SaveWithProject
        {
            get => this.SaveWithProjectProperty.Boolean;
            private set => this.SaveWithProjectProperty.Boolean = value;
        }
        /// <summary>
        /// Read with "as", so this returns null when the property holds nothing (for example after
        /// Clear) or holds another type.
        /// </summary>
        public RegularGridLayout BaseLayout 
        { 
            get => this.BaseLayoutProperty.Value as RegularGridLayout; 
            private set => this.BaseLayoutProperty.Value = value; 
        }
        /// <summary>
        /// Filled with UniqueId.Nil on Initialize; stored with the project.
        /// </summary>
        public IDenseDataField<UniqueId> Subdomains
        {
            get; 
            private set;
        }
        /// <summary>
        /// Filled with Real3.Half on Initialize; stored with the project.
        /// </summary>
        public IDenseVectorField<Real3> Displacement
        {
            get; 
            private set;
        }

        /// <summary>
        /// Not stored; after loading it is rebuilt filled with zero vectors.
        /// </summary>
        public IDenseVectorField<Real3> Interfaces
        {
            get;
            private set;
        }

        /// <summary>
        /// Not stored; after loading it is rebuilt at 0.0 per cell.
        /// </summary>
        public IDenseScalarField<double> Volume
        {
            get; 
            private set;
        }
        /// <summary>
        /// Filled with -Integer3.One on Initialize, so each component starts at -1; stored with the
        /// project.
        /// </summary>
        public IDenseVectorField<Integer3> Indices
        {
            get; 
            private set;
        }
        /// <summary>
        /// Starts at 0 per cell; stored with the project.
        /// </summary>
        public IDenseScalarField<long> Parity
        {
            get; 
            private set;
        }
        /// <summary>
        /// Starts at UniqueId.Nil; stored with the project.
        /// </summary>
        public IDenseDataField<UniqueId> Domains
        {
            get; 
            private set;
        }
        /// <summary>
        /// Starts at double.MaxValue per cell; stored with the project.
        /// </summary>
        public IDenseScalarField<double> Proximity
        {
            get; 
            private set;
        }
        /// <summary>
        /// Starts at double.MaxValue per cell, like Proximity; stored with the project.
        /// </summary>
        public IDenseScalarField<double> Thickness
        {
            get; 
            private set;
        }
        /// <summary>
        /// Starts at 0.0; stored with the project.
        /// </summary>
        public IDenseScalarField<double> DiffusiveModulus
        {
            get; 
            private set;
        }
        /// <summary>
        /// Not stored and rebuilt at 0.0 after loading; ThermalModulusState is not stored either,
        /// so it stays Outdated.
        /// </summary>
        public IDenseScalarField<double> ThermalModulus
        {
            get;
            private set;
        }
        /// <summary>
        /// Not stored; rebuilt at 0.0 after loading.
        /// </summary>
        public IDenseScalarField<double> Temperature
        {
            get;
            private set;
        }
        /// <summary>
        /// Not stored; after loading it is rebuilt at 0.0, and Deserialize forces UndercutsState to
        /// Outdated to match.
        /// </summary>
        public IDenseScalarField<double> Undercuts
        {
            get;
            private set;
        }
        /// <summary>
        /// Scratch field that is never stored; Initialize and the post-load hook both allocate it
        /// fresh over the same grid.
        /// </summary>
        public IDenseDataField<UniqueId> TempIds
        {
            get;
            private set;
        }
        /// <summary>
        /// Scratch scalar field, never stored, reallocated at 0.0 after loading.
        /// </summary>
        public IDenseScalarField<double> TempScalars
        {
            get;
            private set;
        }
        /// <summary>
        /// Scratch vector field, never stored, reallocated with zero vectors after loading.
        /// </summary>
        public IDenseVectorField<Real3> TempVectors
        {
            get;
            private set;
        }
        /// <summary>
        /// Stored through SurfaceMeshProperty as the last item of the saved data.
        /// </summary>
        public IRenderMesh SurfaceMesh 
        { 
            get => this.SurfaceMeshProperty.Value as IRenderMesh; 
            private set => this.SurfaceMeshProperty.Value = value; 
        }
        /// <summary>
        /// Kept in an enumeration property as a ulong and cast back on read. It is stored with the
        /// project.
        /// </summary>
        public SolutionState ThicknessState 
        { 
            get => (SolutionState)(this.ThicknessStateProperty.Value);
            set => this.ThicknessStateProperty.Value = (ulong)value;
        }
        /// <summary>
        /// Serialize never writes this one, so after loading it keeps the constructor default
        /// Outdated.
        /// </summary>
        public SolutionState DomainState 
        { 
            get => (SolutionState)(this.DomainStateProperty.Value); 
            set => this.DomainStateProperty.Value = (ulong)value; 
        }
        /// <summary>
        /// Stored with the project and restored as saved.
        /// </summary>
        public SolutionState ModulusState 
        { 
            get => (SolutionState)(this.ModulusStateProperty.Value); 
            set => this.ModulusStateProperty.Value = (ulong)value; 
        }

        /// <summary>
        /// Not stored, so it is Outdated after every load.
        /// </summary>
        public SolutionState ThermalModulusState
        {
            get => (SolutionState)(this.ThermalModulusStateProperty.Value);
            set => this.ThermalModulusStateProperty.Value = (ulong)value;
        }
        /// <summary>
        /// Stored, but Deserialize overwrites it with Outdated right after reading it.
        /// </summary>
        public SolutionState UndercutsState
        {
            get => (SolutionState)(this.UndercutsStateProperty.Value);
            set => this.UndercutsStateProperty.Value = (ulong)value;
        }
        /// <summary>
        /// Each of these is created once in the constructor and registered as a feature; being
        /// getter-only, the reference never changes.
        /// </summary>
        public IPropertyLogical InitializedProperty { get; }
        public IPropertyLogical SaveWithProjectProperty { get; }
        public IPropertyEntity BaseLayoutProperty { get; }
        public IPropertyEntity SurfaceMeshProperty { get; }
        public IPropertyEnumeration DomainStateProperty { get; }
        public IPropertyEnumeration ThicknessStateProperty { get; }
        public IPropertyEnumeration ModulusStateProperty { get; }
        public IPropertyEnumeration ThermalModulusStateProperty { get; }
        public IPropertyEnumeration UndercutsStateProperty { get; }

        /// <summary>
        /// The layout must not be null, because its bounds and resolution are read straight back.
        /// Calling this again replaces every field with a fresh one but leaves the solution states
        /// as they were.
        /// </summary>
        public void Initialize(RegularGridLayout layout)
        {
            this.BaseLayout = layout;
            // Every field shares the same bounds and resolution, so a given cell index refers to
            // the same location in all of them.
            this.Subdomains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(this.BaseLayout.Bounds, this.BaseLayout.Resolution, UniqueId.Nil);
            this.Domains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(this.BaseLayout.Bounds, this.BaseLayout.Resolution, UniqueId.Nil);
            this.Displacement = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(this.BaseLayout.Bounds, this.BaseLayout.Resolution, Real3.Half);
            this.Interfaces = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(this.BaseLayout.Bounds, this.BaseLayout.Resolution, Real3.Zero);
            this.Volume = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);
            this.Indices = Application.Instance.DataProvider.CreateDenseVectorFieldInteger3(this.BaseLayout.Bounds, this.BaseLayout.Resolution, -Integer3.One);
            this.Parity = Application.Instance.DataProvider.CreateDenseScalarFieldInteger(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0);
            this.DiffusiveModulus = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);
            this.ThermalModulus = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);
            this.Temperature = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);
            this.Proximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, double.MaxValue);
            this.Thickness = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, double.MaxValue);
            this.Undercuts = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);
            this.TempIds = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(this.BaseLayout.Bounds, this.BaseLayout.Resolution, UniqueId.Nil);
            this.TempScalars = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);
            this.TempVectors = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(this.BaseLayout.Bounds, this.BaseLayout.Resolution, Real3.Zero);
            // A new empty mesh replaces any previous one.
            this.SurfaceMesh = Application.Instance.DataProvider.CreateRenderMesh();
            // The flag is set before Updated fires, so handlers see Initialized as true.
            this.Initialized = true;
            this.Updated?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Only the flag and the layout are reset. Field references, the mesh and the states stay
        /// as they were, so the field properties still return the old data while Initialized is
        /// false.
        /// </summary>
        public void Clear()
        {
            Log.Report("Clearing discretization data.");
            this.Initialized = false;
            // With Initialized false, a later save stops after the flag and the post-load hook
            // does nothing, so the null layout is never read there.
            this.BaseLayout = null;
            this.Cleared?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Factory hook: yields a new instance with the context's id for this exact type and null
        /// for any other type.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            entity = context.EntityType == typeof(WorkspaceDiscretization) ? new WorkspaceDiscretization(context.EntityId) : null;
        }
        /// <summary>
        /// Reads items in exactly the order Serialize writes them. An early return leaves the
        /// remaining flags and states at their constructor defaults.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is WorkspaceDiscretization self)
            {
                context.Deserialize(self.SaveWithProjectProperty);
                // Initialized then stays at its default false, so the post-load hook skips field
                // allocation.
                if (self.SaveWithProject == false) return; // nothing to save
                context.Deserialize(self.InitializedProperty);
                if (self.Initialized == false) return; // nothing to save

                context.Deserialize(self.BaseLayoutProperty);
                context.Deserialize(self.ThicknessStateProperty);
                context.Deserialize(self.ModulusStateProperty);
                context.Deserialize(self.UndercutsStateProperty);
                // Undercuts itself is not stored and is rebuilt empty, so its saved Ready state
                // could not be trusted.
                self.UndercutsState = SolutionState.Outdated;

                // Loads the next blob into the shared buffer. The field created next then reads
                // from it, mirroring Serialize, which writes each field into the buffer and then
                // emits it as one blob.
                context.ExperimentalDeserializeBLOB(context.Buffer);
                // The placeholder has default bounds, a one-cell resolution and a default fill,
                // and is created only so it can read its data from the buffer.
                self.Subdomains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(default, Natural3.One, default);
                self.Subdomains.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.Displacement = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(default, Natural3.One, default);
                self.Displacement.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.Indices = Application.Instance.DataProvider.CreateDenseVectorFieldInteger3(default, Natural3.One, default);
                self.Indices.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.Parity = Application.Instance.DataProvider.CreateDenseScalarFieldInteger(default, Natural3.One, 0);
                self.Parity.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.Domains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(default, Natural3.One, default);
                self.Domains.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.Proximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(default, Natural3.One, 0.0);
                self.Proximity.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.Thickness = Application.Instance.DataProvider.CreateDenseScalarFieldReal(default, Natural3.One, 0.0);
                self.Thickness.Deserialize(context.Buffer);

                context.ExperimentalDeserializeBLOB(context.Buffer);
                self.DiffusiveModulus = Application.Instance.DataProvider.CreateDenseScalarFieldReal(default, Natural3.One, 0.0);
                self.DiffusiveModulus.Deserialize(context.Buffer);

                // The mesh comes last, matching its place in Serialize.
                context.Deserialize(self.SurfaceMeshProperty);
            }
        }
        /// <summary>
        /// Runs after loading; rebuilds the scratch and other unstored fields from the restored layout
        /// because they are never stored. Skipped when not initialized, since BaseLayout may then be null.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            // Fails both for other entity types and for a load that stopped at one of the flags,
            // where BaseLayout may be null.
            if (entity is WorkspaceDiscretization self && self.Initialized)
            {
                self.TempIds = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(self.BaseLayout.Bounds, self.BaseLayout.Resolution, UniqueId.Nil);
                self.TempScalars = Application.Instance.DataProvider.CreateDenseScalarFieldReal(self.BaseLayout.Bounds, self.BaseLayout.Resolution, 0.0);
                self.TempVectors = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(self.BaseLayout.Bounds, self.BaseLayout.Resolution, Real3.Zero);
                self.Interfaces = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(self.BaseLayout.Bounds, self.BaseLayout.Resolution, Real3.Zero);
                self.Volume = Application.Instance.DataProvider.CreateDenseScalarFieldReal(self.BaseLayout.Bounds, self.BaseLayout.Resolution, 0.0);
                // ThermalModulus and Undercuts start empty again here; their states are Outdated
                // after loading, so they match.
                self.ThermalModulus = Application.Instance.DataProvider.CreateDenseScalarFieldReal(self.BaseLayout.Bounds, self.BaseLayout.Resolution, 0.0);
                self.Temperature = Application.Instance.DataProvider.CreateDenseScalarFieldReal(self.BaseLayout.Bounds, self.BaseLayout.Resolution, 0.0);
                self.Undercuts = Application.Instance.DataProvider.CreateDenseScalarFieldReal(self.BaseLayout.Bounds, self.BaseLayout.Resolution, 0.0);
            }
        }
        /// <summary>
        /// The write order here is the contract that Deserialize reads by. Adding, removing or
        /// reordering an item breaks loading of projects saved by the other side.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is WorkspaceDiscretization self)
            {
                context.Serialize(self.SaveWithProjectProperty);
                // Only this flag is written; the reader reads it back and stops at the same point.
                if (self.SaveWithProject == false) return; // nothing to save
                context.Serialize(self.InitializedProperty);
                if (self.Initialized == false) return; // nothing to save

                context.Serialize(self.BaseLayoutProperty);
                context.Serialize(self.ThicknessStateProperty);
                context.Serialize(self.ModulusStateProperty);
                context.Serialize(self.UndercutsStateProperty);

                self.Subdomains.Serialize(context.Buffer);
                // The blob length is the field's DataSize converted to int. The field is first
                // written into the shared buffer, which this call then emits as one blob.
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Subdomains.DataSize);

                self.Displacement.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Displacement.DataSize);
               
                self.Indices.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Indices.DataSize);

                self.Parity.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Parity.DataSize);

                self.Domains.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Domains.DataSize);

                self.Proximity.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Proximity.DataSize);

                self.Thickness.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.Thickness.DataSize);

                self.DiffusiveModulus.Serialize(context.Buffer);
                context.ExperimentalSerializeBLOB(context.Buffer, (int)self.DiffusiveModulus.DataSize);

                // Written last, after all eight field blobs.
                context.Serialize(self.SurfaceMeshProperty);
            }
        }

        /// <summary>
        /// Gives each new instance a fresh id from the PRNG.
        /// </summary>
        public WorkspaceDiscretization() : this(UniqueId.CreateFromPRNG()) { }
        /// <summary>
        /// Registers nine features in a fixed order. Both flags start false and every solution
        /// state starts Outdated.
        /// </summary>
        public WorkspaceDiscretization(UniqueId id) : base(id)
        {
            var initializedCheckbox = new PropertyLogical()
            {
                Caption = Format.Caption("Initialized"), 
                Editable = false,
                Boolean = false
            };
            this.InitializedProperty = initializedCheckbox;
            base.AddFeature(initializedCheckbox);

            // The only property here marked editable, with separate glyphs for the saving and
            // not-saving states.
            var saveWithProjectCheckbox = new PropertyLogical()
            {
                Caption = Format.Caption("SaveWithProject"), 
                Editable = true,
                Boolean = false,
                GlyphTrue =  GlyphType.ProjectSave, 
                GlyphFalse = GlyphType.ProjectSavingDisabled
            };
            this.SaveWithProjectProperty = saveWithProjectCheckbox;
            base.AddFeature(saveWithProjectCheckbox);


            // Read-only in the UI; only Initialize, Clear and loading change the layout.
            var baseLayoutProperty = new PropertyEntity() {Caption = Format.Caption("BaseLayout"), Editable = false };
            this.BaseLayoutProperty = baseLayoutProperty;
            base.AddFeature(baseLayoutProperty);

            var surfaceMeshProperty = new PropertyEntity() { Caption = Format.Caption("SurfaceMesh"), Type = typeof(IRenderMesh) };
            this.SurfaceMeshProperty = surfaceMeshProperty;
            base.AddFeature(surfaceMeshProperty);

            // The five state properties are hidden and read-only, so only code changes them.
            var domainStateProperty = new PropertyEnumeration() { Caption = Format.Caption("DomainState"), Type = typeof(SolutionState), Editable = false, Visible = false, Value = (ulong)SolutionState.Outdated };
            this.DomainStateProperty = domainStateProperty;
            base.AddFeature(domainStateProperty);

            var thicknessStateProperty = new PropertyEnumeration() { Caption = Format.Caption("ThicknessState"), Type = typeof(SolutionState), Editable = false, Visible = false, Value = (ulong)SolutionState.Outdated };
            this.ThicknessStateProperty = thicknessStateProperty;
            base.AddFeature(thicknessStateProperty);

            var modulusStateProperty = new PropertyEnumeration() { Caption = Format.Caption("ModulusState"), Type = typeof(SolutionState), Editable = false, Visible = false, Value = (ulong)SolutionState.Outdated };
            this.ModulusStateProperty = modulusStateProperty;
            base.AddFeature(modulusStateProperty);

            var thermalModulusStateProperty = new PropertyEnumeration() { Caption = Format.Caption("ThermalModulusState"), Type = typeof(SolutionState), Editable = false, Visible = false, Value = (ulong)SolutionState.Outdated };
            this.ThermalModulusStateProperty = thermalModulusStateProperty;
            base.AddFeature(thermalModulusStateProperty);

            var undercutsStateProperty = new PropertyEnumeration() { Caption = Format.Caption("UndercutsState"), Type = typeof(SolutionState), Editable = false, Visible = false, Value = (ulong)SolutionState.Outdated };
            this.UndercutsStateProperty = undercutsStateProperty;
            base.AddFeature(undercutsStateProperty);
        }
    }
}
