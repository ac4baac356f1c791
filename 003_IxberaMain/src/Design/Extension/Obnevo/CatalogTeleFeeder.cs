/*
 * Keeps a catalog of tele feeder assets together with its own list of materials, and turns a
 * feeder's chosen configuration into a compound of cap, neck and volume instances in the current
 * project. Feeders raise requests for instantiation and for the material list, and the catalog
 * answers them through handlers. Those handlers are attached to feeders present at initialization
 * and to each feeder inserted later into AssetList, and detached on removal and on destroy.
 * Cloning copies materials and feeders, then rebinds each feeder's cap and base material by name
 * to the clone's own list. Persistence stores the material list after the base catalog data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design.Instances;

namespace Ixbera.Main.Design.Extension.Obnevo
{
    /// <summary>
    /// Represents a specific asset catalog for Obnevo tele feeder systems.
    /// </summary>
    public class CatalogTeleFeeder : AssetCatalog
    {
        #region Public Properties
        /// <summary>
        /// Gets whether the catalog can be modified or not.
        /// </summary>
		public override bool WriteAccess { get; }

        /// <summary>
        /// Gets materials in the catalog.
        /// </summary>
        public IEnumerable<IMaterial> Materials => MaterialList.Filter<IMaterial>();
        #endregion

        #region Public Data Bindings
        /// <summary>
        /// Gets a material list.
        /// </summary>
        public IEntityList MaterialList { get; }

        /// <summary>
        /// Gets a material list view.
        /// </summary>
        public EntityListView MaterialListView { get; }
        #endregion

		#region Constructors

		/// <summary>
		/// Draws a fresh random id; the persistence Create passes a stored id through the protected
		/// constructor instead.
		/// </summary>
		public CatalogTeleFeeder()
			: this(UniqueId.CreateFromPRNG())
		{
		}
		
		protected CatalogTeleFeeder(UniqueId id)
            : base(id)
		{
            // Editing follows the development license: without it the material view gets no
            // remover and marking is off.
            this.WriteAccess = Application.Instance.HasDevelopmentLicense();
            this.Filter = new FilterTeleFeeder();
            this.MaterialList = new EntityList();
            var view = new EntityListView(this.MaterialList)
            {
                Caption = Format.Caption("Materials"),
                Selector = new MaterialSelector(null),
                Remover = (this.WriteAccess) ? new TeleFeederRemover(this) : null,
                Marking = this.WriteAccess
            };
            this.MaterialListView = view;
			this.AddFeature(view);
        }
		#endregion
        
        #region Public Methods
        /// <summary>
        /// Clones the catalog.
        /// </summary>
        public override AssetCatalog Clone()
        {
            // Initializing before feeders are added means the ItemsChanged subscription made in
            // OnInitialize is in place, so each feeder added below is hooked up through
            // HandleAssetListItemsChanged.
            var instance = new CatalogTeleFeeder();
            instance.Initialize(new EntityList());
            instance.CopyFrom(this);
            // For example a catalog named "Main" yields a clone named "Main (Clone)".
            instance.Name = this.Name + " (Clone)";

            foreach (var material in this.MaterialList.Filter<IMaterial>())
                instance.MaterialList.Add(material.Clone());

            // Replaces each of a configuration's three models with its own clone; a null model
            // stays null.
            Action<TeleFeederConfig> cleanup = (TeleFeederConfig config) =>
            {
                config.FeederCap = config.FeederCap?.Clone();
                config.FeederBase = config.FeederBase?.Clone();
                config.FeederVolume = config.FeederVolume?.Clone();
            };

            foreach (var feeder in this.AssetList.Filter<TeleFeeder>())
            {
                // Applied to all three configurations of the copied feeder before it is added to
                // the clone's list.
                var item = feeder.Clone() as TeleFeeder;
                item.Name = feeder.Name;
                cleanup(item.DeliveryState);
                cleanup(item.MediumCompaction);
                cleanup(item.HighCompaction);
                instance.AssetList.Add(item);
            }

            // Points each cloned feeder's cap and base material at the same-named entry in the
            // clone's MaterialList.
            instance.CleanupMaterials();
            return instance;
		}

        public override Asset Create()
        {
            var asset = new TeleFeeder();
            asset.Initialize(new EntityList());
            this.AssetList.Add(asset);
            return asset;
        }

        /// <summary>
        /// Rebinds MaterialCap and MaterialBase of every feeder to the first material in
        /// MaterialList with the same name, so with duplicate names the first match wins.
        /// </summary>
        public void CleanupMaterials()
        {
            foreach (var feeder in this.AssetList.Filter<TeleFeeder>())
            {
                // Matching is by name, so a feeder whose material name is missing from the list
                // gets a null material. A null MaterialCap or MaterialBase stays null.
                var cache = (feeder.MaterialCap == null) ? null : this.MaterialList.Filter<IMaterial>().FirstOrDefault((x) => x.Name == feeder.MaterialCap.Name);
                feeder.MaterialCap = cache;
                cache = (feeder.MaterialBase == null) ? null : this.MaterialList.Filter<IMaterial>().FirstOrDefault((x) => x.Name == feeder.MaterialBase.Name);
                feeder.MaterialBase = cache;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Feeders already in AssetList are hooked here; the ItemsChanged subscription then covers
        /// feeders inserted afterwards.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            foreach (var feeder in this.AssetList.Filter<TeleFeeder>())
            {
                feeder.InstantiateRequested += new TeleFeederInstantiateRequestEventHandler(this.HandleFeederInstantiateRequested);
                feeder.MaterialsRequested += new TeleFeederMaterialsRequestEventHandler(this.HandleFeederMaterialsRequested);
            }

            this.SubscribeEvents();
        }
        /// <summary>
        /// Detaches the list subscription and every feeder's handlers before the base teardown, in
        /// reverse of OnInitialize.
        /// </summary>
        protected override void OnDestroy()
        {
            this.UnsubscribeEvents();

            foreach (var feeder in this.AssetList.Filter<TeleFeeder>())
            {
                // Removing with a new delegate instance works because delegates compare equal by
                // target and method.
                feeder.InstantiateRequested -= new TeleFeederInstantiateRequestEventHandler(this.HandleFeederInstantiateRequested);
                feeder.MaterialsRequested -= new TeleFeederMaterialsRequestEventHandler(this.HandleFeederMaterialsRequested);
            }

            base.OnDestroy();
        }
        private void SubscribeEvents()
        {
            this.AssetList.ItemsChanged += new ListItemsChangedHandler(this.HandleAssetListItemsChanged);
        }

        private void UnsubscribeEvents()
        {
            this.AssetList.ItemsChanged -= new ListItemsChangedHandler(this.HandleAssetListItemsChanged);
        }

        /// <summary>
        /// Checks feeder, config, the config's three models and both feeder materials in turn,
        /// stopping at the first null with a failure dialog. It then builds cap and neck sleeves
        /// and a volume, parents them to a new compound named after the feeder and places it at the
        /// workspace locator. The cap takes the domain for MaterialCap, the neck that for
        /// MaterialBase, and the volume the project's default casting domain.
        /// </summary>
        private static void InstantiateConfiguration(TeleFeeder feeder, TeleFeederConfig config)
        {
            var project = Application.Instance.ProjectManager.CurrentData;

            if (!AssertReference(feeder, "Please select a valid feeder to be instantiated."))
                return;

            if (!AssertReference(config, "Please select a valid configuration to be instantiated."))
                return;

            if (!AssertReference(config.FeederCap, "The selected configuration has no feeder cap model."))
                return;

            if (!AssertReference(config.FeederBase, "The selected configuration has no feeder neck model."))
                return;

            if (!AssertReference(config.FeederVolume, "The selected configuration has no feeder volume model."))
                return;

            if (!AssertReference(feeder.MaterialCap, "This asset does not specify a material for the feeder cap."))
                return;

            if (!AssertReference(feeder.MaterialBase, "This asset does not specify a material for the feeder base."))
                return;

            var capInstance = CreateFeederSleeve(config.FeederCapProperty);
            var neckInstance = CreateFeederSleeve(config.FeederBaseProperty);
            var volumeInstance = CreateFeederVolume(config.FeederVolumeProperty);
            var compound = Compound.Create(project.Workspace, project.Data);
            compound.Name = feeder.Name;
            capInstance.Origin.LinkParent(compound);
            neckInstance.Origin.LinkParent(compound);
            volumeInstance.Origin.LinkParent(compound);
            AssignDomain(capInstance, feeder.MaterialCap);
            AssignDomain(neckInstance, feeder.MaterialBase);
            volumeInstance.Domain = project.Data.DefaultCastingDomain;
            compound.Position = project.Workspace.Locator.Position;
        }

        /// <summary>
        /// Clones the model held by the property, names it after the property caption and creates a
        /// sleeve with a new origin in the current project; returns null when the property is null
        /// or holds no IModelData.
        /// </summary>
        private static Instance CreateFeederSleeve(IPropertyEntity property)
        {
            var project = Application.Instance.ProjectManager.CurrentData;

            if (property != null)
            {
                if (property.Value is IModelData data)
                {
                    IModelData model = data.Clone();
                    model.Name = property.Caption;
                    Origin origin = Origin.Create(project);
                    FeederSleeve instance = FeederSleeve.Create(project.Workspace, project.Data, origin, model);
                    instance.Name = model.Name;
                    return instance;
                }
            }

            return null;
        }
        /// <summary>
        /// Same steps as CreateFeederSleeve, but creates a FeederVolume.
        /// </summary>
        private static Instance CreateFeederVolume(IPropertyEntity property)
        {
            var project = Application.Instance.ProjectManager.CurrentData;

            if (property != null)
            {
                if (property.Value is IModelData data)
                {
                    IModelData model = data.Clone();
                    model.Name = property.Caption;
                    Origin origin = Origin.Create(project);
                    FeederVolume instance = FeederVolume.Create(project.Workspace, project.Data, origin, model);
                    instance.Name = model.Name;
                    return instance;
                }
            }

            return null;
        }
        /// <summary>
        /// Assigns the project domain whose material has the same name as the given material. The
        /// loop does not stop early, so with several matches the last one wins. With no match a new
        /// domain is created, named after the material and given it; for example a material "Sand"
        /// with no matching domain yields a new domain "Sand".
        /// </summary>
        private static void AssignDomain(Instance component, IMaterial material)
        {
            var application = Application.Instance;
            var project = application.ProjectManager.CurrentData;
            bool found = false;

            foreach (var domain in project.Data.Domains.Filter<IDomain>())
            {
                if (material != null && domain.Material != null && material.Name == domain.Material.Name)
                {
                    component.Domain = domain;
                    found = true;
                }
            }

            if (!found)
            {
                var domain = application.ComputationModule.CreateDomain(project.Data);
                domain.Name = material.Name;
                domain.Material = material;
                component.Domain = domain;
            }
        }
        /// <summary>
        /// Opens a failure dialog with the message and returns false when the reference is null;
        /// otherwise returns true.
        /// </summary>
        private static bool AssertReference(object reference, string message)
        {
            if (reference == null)
            {
                var dialog = new DialogFailure(message);
                dialog.Open();
                return false;
            }

            return true;
        }
        /// <summary>
        /// Keeps request handlers in step with list membership: inserted feeders are hooked,
        /// removed ones unhooked, and other actions or non-feeder items are ignored.
        /// </summary>
        private void HandleAssetListItemsChanged(object sender, ListItemsChangedArgs e)
        {
            if (e.Action == ListItemsChangedAction.Insert)
            {
                if (e.Item is TeleFeeder feeder)
                {
                    feeder.InstantiateRequested += new TeleFeederInstantiateRequestEventHandler(this.HandleFeederInstantiateRequested);
                    feeder.MaterialsRequested += new TeleFeederMaterialsRequestEventHandler(this.HandleFeederMaterialsRequested);
                }
            }
            else if (e.Action == ListItemsChangedAction.Remove)
            {
                if (e.Item is TeleFeeder feeder)
                {
                    feeder.InstantiateRequested -= new TeleFeederInstantiateRequestEventHandler(this.HandleFeederInstantiateRequested);
                    feeder.MaterialsRequested -= new TeleFeederMaterialsRequestEventHandler(this.HandleFeederMaterialsRequested);
                }
            }
        }

        private void HandleFeederInstantiateRequested(object sender, TeleFeederInstantiateRequestEventArgs e)
        {
            InstantiateConfiguration(e.Feeder, e.Config);
        }

        /// <summary>
        /// Answers a feeder's request with this catalog's Materials.
        /// </summary>
        private void HandleFeederMaterialsRequested(object sender, TeleFeederMaterialsRequestEventArgs e)
        {
            e.Materials = this.Materials;
        }
        #endregion

        #region Public Persistence Methods
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Builds an instance only for the exact type CatalogTeleFeeder; any other type yields
            // null.
            entity = (context.EntityType == typeof(CatalogTeleFeeder)) ? new CatalogTeleFeeder(context.EntityId) : null;
        }
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base catalog data is read first, then the material list, in the same order Serialize
            // writes them.
            AssetCatalog.Deserialize(context, entity);
            var instance = entity as CatalogTeleFeeder;

            if (instance != null)
            {
                context.Deserialize(instance.MaterialList);
            }
        }
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            var instance = entity as CatalogTeleFeeder;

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
            AssetCatalog.Serialize(context, entity);
            var instance = entity as CatalogTeleFeeder;

            if (instance != null)
            {
                context.Serialize(instance.MaterialList);
            }
        }
        #endregion
    }
}
