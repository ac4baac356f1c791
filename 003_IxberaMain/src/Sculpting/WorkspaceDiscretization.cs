/*
 * Holds the grid-based fields derived from a discretized workspace and stores them with the
 * project. Initialize builds a grid layout from bounds and spacing and a block layout from it,
 * allocates twelve dense fields at the grid's bounds and resolution, and raises Updated. Serialize
 * and Deserialize walk the same sequence: save flag, initialized flag, both layouts, three
 * solution states, nine fields as blobs, then mesh and exported model, stopping early when either
 * flag is false. After loading, the initialization hook recreates the three fields that are never
 * saved.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Analysis;
using Ixbera.Main.Design;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Sculpting
{
	///
	/// <summary>
	/// Stores discretization-dependent geometry variables.
	/// </summary>
	///
	public sealed class WorkspaceDiscretization : PresentableEntity, IWorkspaceDiscretization
	{
		/// <summary>
		/// Raised only by Clear, which does not release any field or reset Initialized; handlers
		/// decide what to drop.
		/// </summary>
		public event EventHandler Cleared;
		/// <summary>
		/// Raised at the end of Initialize, after every field and the mesh have been created.
		/// </summary>
		public event EventHandler Updated;


		/// <summary>
		/// Backed by a persisted property, so the flag survives a save and gates whether layouts
		/// and fields are written or read.
		/// </summary>
		public bool Initialized
		{
			get => this.InitializedProperty.Boolean;
			private set => this.InitializedProperty.Boolean = value;
		}

		/// <summary>
		/// When false, Serialize writes only this flag and Deserialize reads only this flag, so the
		/// rest of the discretization is not stored.
		/// </summary>
		public bool SaveWithProject
		{
			get => this.SaveWithProjectProperty.Boolean;
			private set => this.SaveWithProjectProperty.Boolean = value;
		}
		
		public RegularGridLayout BaseLayout
		{
			get => this.BaseLayoutProperty.Value as RegularGridLayout;
			private set => this.BaseLayoutProperty.Value = value;
		}

		public RegularBlockLayout SculptLayout
		{
			get => this.SculptLayoutProperty.Value as RegularBlockLayout;
			private set => this.SculptLayoutProperty.Value = value;
		}

		/// <summary>
		/// The field properties are plain auto-properties, not registered features. They are
		/// persisted by hand as blobs in Serialize, or recreated after load.
		/// </summary>
		public IDenseDataField<UniqueId> Subdomains
		{ get; private set; }

		public IDenseVectorField<Real3> Displacement
		{ get; private set; }

		public IDenseVectorField<Integer3> Indices
		{ get; private set; }

		public IDenseScalarField<long> ParityMap
		{ get; private set; }

		public IDenseScalarField<double> Proximity
		{ get; private set; }

		public IDenseScalarField<double> DistanceField
		{ get; private set; }

		public IDenseScalarField<double> Thickness
		{ get; private set; }

		public IDenseDataField<UniqueId> Domains
		{ get; private set; }

		public IDenseScalarField<double> DiffusiveModulus
		{ get; private set; }

		public IDenseScalarField<double> Undercuts
		{ get; private set; }

		public IDenseScalarField<double> UndercutsRaw
		{ get; private set; }

		public IDenseScalarField<double> UndercutsTemp
		{ get; private set; }

		public IDenseDataField<UniqueId> DummyFieldId
		{ get; private set; }

		public IDenseScalarField<double> TempScalars
		{ get; private set; }

		public IDenseVectorField<Real3> DummyFieldReal3
		{ get; private set; }

		public IRenderMesh SurfaceMesh
		{
			get => this.SurfaceMeshProperty.Value as IRenderMesh;
			private set => this.SurfaceMeshProperty.Value = value;
		}

		public ImportModel ExportedModel
		{
			get => this.ExportedModelProperty.Value as ImportModel;
			set => this.ExportedModelProperty.Value = value;
		}

		/// <summary>
		/// The enumeration property stores the value as UInt64, so both accessors cast. The setter
		/// is public so other code can record solve progress, which is then saved with the project.
		/// </summary>
		public SolutionState ThicknessState
		{
			get => (SolutionState)this.ThicknessStateProperty.Value;
			set => this.ThicknessStateProperty.Value = (UInt64)value;
		}

		public SolutionState ModulusState
		{
			get => (SolutionState)this.ModulusStateProperty.Value;
			set => this.ModulusStateProperty.Value = (UInt64)value;
		}

		public SolutionState UndercutsState
		{
			get => (SolutionState)this.UndercutsStateProperty.Value;
			set => this.UndercutsStateProperty.Value = (UInt64)value;
		}


		public IPropertyLogical InitializedProperty
		{ get; }

		public IPropertyLogical SaveWithProjectProperty
		{ get; }

		public IPropertyEntity BaseLayoutProperty
		{ get; }

		public IPropertyEntity SculptLayoutProperty
		{ get; }

		public IPropertyEntity SurfaceMeshProperty
		{ get; }

		public IPropertyEntity ExportedModelProperty
		{ get; }

		public IPropertyEnumeration ThicknessStateProperty
		{ get; }

		public IPropertyEnumeration ModulusStateProperty
		{ get; }

		public IPropertyEnumeration UndercutsStateProperty
		{ get; }



		/// <summary>
		/// BaseLayout must be assigned first, because the block layout and every field take their
		/// bounds, resolution or cell size from it.
		/// </summary>
		public void Initialize(AlignedBox bounds, double spacing)
		{
			///
			/// Creates the data required for discretization.
			///
			this.BaseLayout = RegularGridLayout.Create(bounds, spacing);
			// Reuses the base grid's resolution, cell size and center, passing 24 on each axis as
			// the second argument, so the two layouts describe the same region.
			this.SculptLayout = new RegularBlockLayout(this.BaseLayout.Resolution, new Natural3(24, 24, 24), this.BaseLayout.CellSize,
				this.BaseLayout.Bounds.Center, true);

			this.Subdomains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, UniqueId.Nil);

			this.Displacement = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, Real3.Zero);

			// Each cell starts as the negation of Integer3.One.
			this.Indices = Application.Instance.DataProvider.CreateDenseVectorFieldInteger3(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, -Integer3.One);

			this.ParityMap = Application.Instance.DataProvider.CreateDenseScalarFieldInteger(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0);

			// Proximity and DistanceField start at five cell widths along X1; for example, a cell
			// size of 0.5 gives an initial 2.5 in every cell.
			this.Proximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, this.BaseLayout.CellSize.X1 * 5.0);

			this.DistanceField = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, this.BaseLayout.CellSize.X1 * 5.0);

			this.Thickness = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);

			this.Domains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, UniqueId.Nil);

			this.DiffusiveModulus = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);

			this.DummyFieldId = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, UniqueId.Nil);

			this.TempScalars = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, 0.0);

			this.DummyFieldReal3 = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(
				this.BaseLayout.Bounds, this.BaseLayout.Resolution, Real3.Zero);

			/// mesh
			this.SurfaceMesh = Application.Instance.DataProvider.CreateRenderMesh();
			// Set only after all allocations, so listeners reacting to Updated see a fully built
			// state.
			this.Initialized = true;
			this.Updated?.Invoke(this, EventArgs.Empty);
		}


		/// <summary>
		/// Only logs and notifies; the fields, layouts and Initialized flag are left as they are.
		/// </summary>
		public void Clear()
		{
			Log.Report("Clearing discretization data.");
			this.Cleared?.Invoke(this, EventArgs.Empty);
		}


		/// <summary>
		/// Builds an instance only when the requested type is exactly this class, and reuses the
		/// context's id so a loaded entity keeps its stored identity; otherwise entity is null.
		/// </summary>
		[EntityConstruction()]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			entity = context.EntityType == typeof(WorkspaceDiscretization) ?
				new WorkspaceDiscretization(context.EntityId) : null;
		}

		/// <summary>
		/// Reads in exactly the order Serialize writes, with the same early returns. Reordering
		/// either method makes saved projects unreadable. When SaveWithProject was false,
		/// Initialized is never read and keeps its constructor default of false.
		/// </summary>
		[EntityDeserialization()]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			WorkspaceDiscretization discretization = entity as WorkspaceDiscretization;

			if ( !(discretization is null) )
			{
				context.Deserialize( discretization.SaveWithProjectProperty );
				if ( !discretization.SaveWithProject )
				{ return; }

				context.Deserialize( discretization.InitializedProperty );
				if ( !discretization.Initialized )
				{ return; }

				context.Deserialize( discretization.BaseLayoutProperty );
				context.Deserialize( discretization.SculptLayoutProperty );
				context.Deserialize( discretization.ThicknessStateProperty );
				context.Deserialize( discretization.ModulusStateProperty );
				context.Deserialize( discretization.UndercutsStateProperty );

				// Each field follows the same pattern: load the next blob into context.Buffer,
				// create a placeholder with an empty box, a resolution of one and a default value,
				// then let the field's Deserialize fill it from the buffer. The nine blobs must be
				// read in the order Serialize wrote them.
				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.Subdomains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(
					new AlignedBox(), Natural3.One, new UniqueId());
				discretization.Subdomains.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.Displacement = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(
					new AlignedBox(), Natural3.One, new Real3());
				discretization.Displacement.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.Indices = Application.Instance.DataProvider.CreateDenseVectorFieldInteger3(
					new AlignedBox(), Natural3.One, new Integer3());
				discretization.Indices.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.ParityMap = Application.Instance.DataProvider.CreateDenseScalarFieldInteger(
					new AlignedBox(), Natural3.One, 0);
				discretization.ParityMap.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.Proximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
					new AlignedBox(), Natural3.One, 0.0);
				discretization.Proximity.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.DistanceField = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
					new AlignedBox(), Natural3.One, 0.0);
				discretization.DistanceField.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.Thickness = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
					new AlignedBox(), Natural3.One, 0.0);
				discretization.Thickness.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.Domains = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(
					new AlignedBox(), Natural3.One, new UniqueId());
				discretization.Domains.Deserialize( context.Buffer );

				context.ExperimentalDeserializeBLOB( context.Buffer );
				discretization.DiffusiveModulus = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
					new AlignedBox(), Natural3.One, 0.0);
				discretization.DiffusiveModulus.Deserialize( context.Buffer );

				// The mesh and exported model come after all the blobs, matching their position in
				// Serialize.
				context.Deserialize( discretization.SurfaceMeshProperty );
				context.Deserialize( discretization.ExportedModelProperty );
			}
		}

		/// <summary>
		/// Runs for loaded entities. It recreates the scratch fields that Serialize skips, sized
		/// from the BaseLayout that Deserialize restored. Entities loaded with Initialized false
		/// keep these three fields unset.
		/// </summary>
		[EntityInitialization()]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			if ( entity is WorkspaceDiscretization discretization && discretization.Initialized )
			{
				discretization.DummyFieldId = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(
					discretization.BaseLayout.Bounds, discretization.BaseLayout.Resolution, UniqueId.Nil);

				discretization.TempScalars = Application.Instance.DataProvider.CreateDenseScalarFieldReal(
					discretization.BaseLayout.Bounds, discretization.BaseLayout.Resolution, 0.0);


				discretization.DummyFieldReal3 = Application.Instance.DataProvider.CreateDenseVectorFieldReal3(
					discretization.BaseLayout.Bounds, discretization.BaseLayout.Resolution, Real3.Zero);
			}
		}

		/// <summary>
		/// Writes the save flag first so a reader can stop after it. The initialized flag follows,
		/// and layouts and fields are written only when both flags are true.
		/// </summary>
		[EntitySerialization()]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			WorkspaceDiscretization discretization = entity as WorkspaceDiscretization;
			
			if ( !(discretization is null) )
			{
				context.Serialize( discretization.SaveWithProjectProperty );
				if ( !discretization.SaveWithProject )
				{ return; }

				context.Serialize( discretization.InitializedProperty );
				if ( !discretization.Initialized )
				{ return; }

				context.Serialize( discretization.BaseLayoutProperty );
				context.Serialize( discretization.SculptLayoutProperty );
				context.Serialize( discretization.ThicknessStateProperty );
				context.Serialize( discretization.ModulusStateProperty );
				context.Serialize( discretization.UndercutsStateProperty );

				// The field writes itself into the shared buffer, and that buffer is then stored
				// as a blob of DataSize bytes. This is the counterpart of the
				// read-then-Deserialize step in Deserialize.
				void SerializeField( IRegularField field )
				{
					field.Serialize( context.Buffer );
					context.ExperimentalSerializeBLOB( context.Buffer, (Int32)field.DataSize );
				}

				// These nine fields, in this order, are exactly the blobs Deserialize expects. The
				// dummy and temporary fields are left out and rebuilt by the initialization hook.
				SerializeField( discretization.Subdomains );
				SerializeField( discretization.Displacement );
				SerializeField( discretization.Indices );
				SerializeField( discretization.ParityMap );
				SerializeField( discretization.Proximity );
				SerializeField( discretization.DistanceField );
				SerializeField( discretization.Thickness );
				SerializeField( discretization.Domains );
				SerializeField( discretization.DiffusiveModulus );
				
				context.Serialize( discretization.SurfaceMeshProperty );
				context.Serialize( discretization.ExportedModelProperty );
			}
		}


		/// <summary>
		/// A new discretization gets a random id. The id constructor is the one Create uses to
		/// restore a stored identity.
		/// </summary>
		public WorkspaceDiscretization()
			: this(UniqueId.CreateFromPRNG())
		{}

		public WorkspaceDiscretization(UniqueId id)
			: base(id)
		{
			// Each property is created, configured, kept in a typed reference for the accessors
			// above, and registered with AddFeature. Initialized is read-only and starts false
			// until Initialize runs.
			PropertyLogical propertyInitialized = new PropertyLogical()
			{
				Caption = Text.Format.Caption("Initialized")
			};

			propertyInitialized.Editable = false;
			propertyInitialized.Boolean = false;

			IProperty property = propertyInitialized;
			this.InitializedProperty = property as IPropertyLogical;
			this.AddFeature(property);


			// Editable and off by default, so a new discretization is not written with the project
			// until the user switches it on. The two glyphs show the on and off states.
			PropertyLogical propertySaveWithProject = new PropertyLogical()
			{
				Caption = Text.Format.Caption("SaveWithProject"),
				GlyphFalse = GlyphType.ProjectSavingDisabled,
				GlyphTrue = GlyphType.ProjectSave
			};

			propertySaveWithProject.Editable = true;
			propertySaveWithProject.Boolean = false;

			property = propertySaveWithProject;
			this.SaveWithProjectProperty = property as IPropertyLogical;
			this.AddFeature(property);


			// The layout properties are read-only and start empty. Their Type restricts them to
			// the grid and block layout classes read back by the accessors.
			PropertyEntity propertyBaseLayout = new PropertyEntity()
			{
				Caption = Text.Format.Caption("BaseLayout")
			};

			propertyBaseLayout.Editable = false;
			propertyBaseLayout.Type = typeof(RegularGridLayout);
			propertyBaseLayout.Value = null;

			property = propertyBaseLayout;
			this.BaseLayoutProperty = property as IPropertyEntity;
			this.AddFeature(property);


			PropertyEntity propertySculptLayout = new PropertyEntity()
			{
				Caption = Text.Format.Caption("SculptLayout")
			};

			propertySculptLayout.Editable = false;
			propertySculptLayout.Type = typeof(RegularBlockLayout);
			propertySculptLayout.Value = null;
			
			property = propertySculptLayout;
			this.SculptLayoutProperty = property as IPropertyEntity;
			this.AddFeature(property);


			// Editable and Value are left at the property's defaults here, unlike the layout
			// properties.
			PropertyEntity propertySurfaceMesh = new PropertyEntity()
			{
				Caption = Text.Format.Caption("SurfaceMesh"),
				Type = typeof(IRenderMesh)
			};

			property = propertySurfaceMesh;
			this.SurfaceMeshProperty = property as IPropertyEntity;
			this.AddFeature(property);


			// The property's type is Design.Model while the ExportedModel getter casts with as to
			// ImportModel, so a stored value of any other type reads back as null.
			PropertyEntity propertyExportedModel = new PropertyEntity()
			{
				Caption = Text.Format.Caption("ExportedModel"),
				Type = typeof(Ixbera.Main.Design.Model)
			};

			property = propertyExportedModel;
			this.ExportedModelProperty = property as IPropertyEntity;
			this.AddFeature(property);


			// The three state properties are hidden and read-only, start as Uninitialized, and are
			// changed only through the public state setters.
			PropertyEnumeration propertyThicknessState = new PropertyEnumeration()
			{
				Caption = Text.Format.Caption("ThicknessState"),
				Type = typeof(SolutionState)
			};

			propertyThicknessState.Editable = false;
			propertyThicknessState.Visible = false;
			propertyThicknessState.Value = (UInt64)SolutionState.Uninitialized;

			property = propertyThicknessState;
			this.ThicknessStateProperty = property as IPropertyEnumeration;
			this.AddFeature(property);

			PropertyEnumeration propertyModulusState = new PropertyEnumeration()
			{
				Caption = Text.Format.Caption("ModulusState"),
				Type = typeof(SolutionState)
			};

			propertyModulusState.Editable = false;
			propertyModulusState.Visible = false;
			propertyModulusState.Value = (UInt64)SolutionState.Uninitialized;

			property = propertyModulusState;
			this.ModulusStateProperty = property as IPropertyEnumeration;
			this.AddFeature(property);

			PropertyEnumeration propertyUndercutsState = new PropertyEnumeration()
			{
				Caption = Text.Format.Caption("UndercutsState"),
				Type = typeof(SolutionState)
			};

			propertyUndercutsState.Editable = false;
			propertyUndercutsState.Visible = false;
			propertyUndercutsState.Value = (UInt64)SolutionState.Uninitialized;

			property = propertyUndercutsState;
			this.UndercutsStateProperty = property as IPropertyEnumeration;
			this.AddFeature(property);
		}
	}
}
