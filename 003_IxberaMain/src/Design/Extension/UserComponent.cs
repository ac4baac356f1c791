/*
 * Holds a reusable component template: a model, a material and a rule for which domain a placed
 * copy receives, each kept in a property entity that is also what gets serialized. SelectComponent
 * lets the user pick an instance from the layout and takes its model and material into the
 * template. Instantiate then places a new object built from a clone of the model in the current
 * project and sets its domain according to DomainAssignment. Clone and CopyFrom both pass the
 * three values through CopyTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Instances;


namespace Ixbera.Main.Design.Extension
{
    /// <summary>
    /// Represents a user component template.
    /// </summary>
	public class UserComponent : Asset
	{
        #region Public Enums

        /// <summary>
        /// Stored as ulong in DomainAssignmentProperty. None gives placed objects no domain;
        /// MatchingMaterial reuses or creates a domain whose material carries the component
        /// material's name.
        /// </summary>
        public enum DomainAssignmentMode : ulong
        {
            None = 0,
            CastingDomain = 1,
            MoldingDomain = 2,
            MatchingMaterial = 3
        }

        #endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets or sets the component model.
		/// Through this property, the model can be retrieved or assigned.
		/// </summary>
		public IModelData Model
		{
			// Yields null when the property holds anything other than IModelData.
			get { return ModelProperty.Value as IModelData; }
			set { ModelProperty.Value = value; }
		}
		
		/// <summary>
		/// Gets or sets the component material.
		/// Through this property, the material can be retrieved or assigned.
		/// </summary>
		public IMaterial Material
		{
			get { return MaterialProperty.Value as IMaterial; }
			set { MaterialProperty.Value = value; }
		}

        public DomainAssignmentMode DomainAssignment
        {
            // Casts the stored ulong back; a value outside the enum reaches the default branch of
            // Instantiate, which clears the domain.
            get { return (DomainAssignmentMode)DomainAssignmentProperty.Value; }
            set { DomainAssignmentProperty.Value = (ulong)value; }
        }

		#endregion
        
        
		#region Public Data Bindings
		
		public IPropertyEntity ModelProperty { get; }
		public IPropertyEntity MaterialProperty { get; }
        public IPropertyEnumeration DomainAssignmentProperty { get; }

		#endregion
		
		
		#region Public Commands
        public ICommand SelectComponentCommand { get; }
		#endregion

		
		#region Constructors

		public UserComponent()
			: this(UniqueId.CreateFromPRNG())
		{
		}
		
		/// <summary>
		/// Model and material properties are not editable and cannot be unlinked; domain assignment
		/// starts at None.
		/// </summary>
		protected UserComponent(UniqueId id)
			: base(id)
		{
			// Create properties.
			var model = new PropertyEntity()
			{
				Caption = Format.Caption("Model"),
				Editable = false,
				Unlinking = false
			};
			this.ModelProperty = model;
			this.AddFeature(model);

			var material = new PropertyEntity()
			{
				Caption = Format.Caption("Material"),
				Editable = false,
				Unlinking = false
			};
			this.MaterialProperty = material;
			this.AddFeature(material);

            var domainAssignment = new PropertyEnumeration()
            {
                Caption = Format.Caption("DomainAssignment"),
                Type = typeof(DomainAssignmentMode),
                Value = (ulong)DomainAssignmentMode.None
            };
            this.DomainAssignmentProperty = domainAssignment;
            this.AddFeature(domainAssignment);

			var command = new Command()
			{
				Caption = Format.Caption("SelectComponent"),
				Glyph = GlyphType.ItemSelect,
				Description = "TODO: add description",
				Action = this.SelectComponent
			};
			this.SelectComponentCommand = command;
			this.AddFeature(command);
		}
		
		#endregion
		
        
		#region Public Methods
        public override Asset Clone()
        {
            var instance = new UserComponent();
            instance.Initialize(new EntityList());
            instance.CopyFrom(this);
            return instance;
        }
        /// <summary>
        /// Delegates to the source's CopyTo so both directions share one copy path; a null argument
        /// throws.
        /// </summary>
        public void CopyFrom(UserComponent source)
        {
            if (source == null)
                throw new Exception("The source reference cannot be null.");

            source.CopyTo(this);
        }
        public void CopyTo(UserComponent target)
        {
            if (target == null)
                throw new Exception("The target reference cannot be null.");

            base.CopyTo(target);
            target.Model = this.Model;
            target.Material = Material;
            target.DomainAssignment = DomainAssignment;
        }
        public void SelectComponent()
        {
            // Runs the selection as a coroutine, so this returns before the dialog is closed.
            Coroutine.Run(this.SelectionRoutine, "SelectionRoutine");
        }
        public void Instantiate()
        {
            var application = Application.Instance;
            var project = application.ProjectManager.CurrentData;

            // Without a model nothing is created; a failure dialog is shown instead.
            if (Model == null)
            {
                var dialog = new DialogFailure("A valid model is required to instantiate this user component.");
                dialog.Open();
                return;
            }

            // The template's model is cloned, so each placed object gets its own model data.
            IModelData model = Model.Clone();
            Origin origin = Origin.Create(project);
            UnknownObject instance = UnknownObject.Create(project.Workspace, project.Data, origin, model);

            switch (DomainAssignment)
            {
                case DomainAssignmentMode.CastingDomain:
                    instance.Domain = project.Data.DefaultCastingDomain;
                    break;
                case DomainAssignmentMode.MoldingDomain:
                    instance.Domain = project.Data.DefaultMoldingDomain;
                    break;
                case DomainAssignmentMode.MatchingMaterial:
                    {
                        // With no material set, MatchingMaterial leaves the new object's domain
                        // unchanged.
                        if (this.Material != null)
                        {
                            // Domains without a material are skipped by the null-conditional; the
                            // first domain with the same material name is used.
                            IDomain domain = project.Data.Domains.Filter<IDomain>().FirstOrDefault((x) => x.Material?.Name == this.Material.Name);

                            if (domain == null)
                            {
                                instance.Domain = application.ComputationModule.CreateDomain(project.Data);
                                // A new domain gets a clone of the component material and, unlike
                                // AssignDomain in the feeder catalog, no name is set here.
                                instance.Domain.Material = this.Material.Clone();
                            }
                            else
                                instance.Domain = domain;
                        }
                        break;
                    }
                default:
                    instance.Domain = null;
                    break;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Offers every origin under the layout root that has an instance, and changes the template
        /// only when the dialog was not canceled and exactly one entity was selected.
        /// </summary>
        private IEnumerator SelectionRoutine(ICoroutineExecution execution)
        {
            var instances = Application.Instance.ProjectManager.CurrentData.Data.LayoutRoot.Filter<Origin>().Where((x) => x.Instance != null).Select((x) => x.Instance);
            var dialog = new DialogSelectEntity(instances, false);
            yield return dialog.Begin(null);

            // If the dialog was not canceled and exactly one instance was selected, transfer the model.
            if (dialog.Canceled == false && dialog.Selection.Count() == 1)
            {
                Instance instance = dialog.Selection.First() as Instance;

                if (instance != null)
                {
                    // Mesh and shape of the copied model are marked Persistent before it becomes
                    // the template's model.
                    var model = instance.Data.Clone();
                    model.Mesh.Persistent = true;
                    model.Shape.Persistent = true;
                    this.Model = model;
                    // An instance without a domain or material leaves the component without a
                    // material.
                    var material = instance.Domain?.Material?.Clone();
                    this.Material = material;
                }
            }
        }
        #endregion

        #region Public Persistence Methods

        [EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Builds an instance only for the exact type UserComponent; any other type yields
			// null.
			entity = (context.EntityType == typeof(UserComponent)) ? new UserComponent(context.EntityId) : null;
		}
		
		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base asset data is read first, then model, material and domain assignment, in the
            // same order Serialize writes them.
            Asset.Deserialize(context, entity);
			var instance = entity as UserComponent;
			
			if (instance != null)
			{
				context.Deserialize(instance.ModelProperty);
				context.Deserialize(instance.MaterialProperty);
				context.Deserialize(instance.DomainAssignmentProperty);
			}
		}
		
		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
			var instance = entity as UserComponent;

			if (instance != null)
			{
				// Initialization runs with an empty dependency list.
				var dependencies = new EntityList();
				instance.Initialize(dependencies);
			}
		}
		
		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Asset.Serialize(context, entity);
			var instance = entity as UserComponent;
			
			if (instance != null)
			{
				context.Serialize(instance.ModelProperty);
				context.Serialize(instance.MaterialProperty);
				context.Serialize(instance.DomainAssignmentProperty);
			}
		}

		#endregion
    }
    
}
