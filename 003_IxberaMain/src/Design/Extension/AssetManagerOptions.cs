namespace Ixbera.Main.Design.Extension
{
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Input;
    using Ixbera.Base.Text;
    using Ixbera.Main.Binding;
    using Logical = System.Boolean;
    using Text = System.String;

    /// <summary>
    /// Represents the options for managing asset archive directories.
    /// </summary>
    public sealed class AssetManagerOptions : PresentableEntity
    {
        /// <summary>
        /// Gets a property representing the text expression for addressing specific assets based on their names.
        /// </summary>
        public Text TextFilter
        {
            get => TextFilterProperty.Value;
            set => TextFilterProperty.Value = value;
        }

        /// <summary>
        /// Gets a property representing whether the text-based filtering is case-sensitive or not.
        /// </summary>
        public Logical CaseSensitive
        {
            get => CaseSensitiveProperty.Boolean;
            set => CaseSensitiveProperty.Boolean = value;
        }

        /// <summary>
        /// Gets a property representing the text expression for addressing specific assets based on their names.
        /// </summary>
        public IPropertyString TextFilterProperty { get; }

        /// <summary>
        /// Gets a property representing whether the text-based filtering is case-sensitive or not.
        /// </summary>
        public IPropertyLogical CaseSensitiveProperty { get; }

        /// <summary>
        /// Gets a list of registered asset directories.
        /// </summary>
        public IEntityList DirectoryList { get; }

        /// <summary>
        /// Creates a new instance of the <see cref="AssetManagerOptions"/> class.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // A null entity is returned for any other requested type, so this factory creates only
            // AssetManagerOptions instances.
            entity = context.EntityType == typeof(AssetManagerOptions) ? new AssetManagerOptions(context.EntityId) : null;
        }
        /// <summary>
        /// Deserializes this entity from an XML document node.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Deserialize and Serialize handle the same three members in the same order; keep the
            // two methods in step when adding or reordering members.
            if (entity is AssetManagerOptions options)
            {
                context.Deserialize(options.TextFilterProperty);
                context.Deserialize(options.CaseSensitiveProperty);
                context.Deserialize(options.DirectoryList);
            }
        }
        /// <summary>
        /// Initializes the properties of this instance.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
        }
        /// <summary>
        /// Serializes this entity into an XML document node.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is AssetManagerOptions options)
            {
                context.Serialize(options.TextFilterProperty);
                context.Serialize(options.CaseSensitiveProperty);
                context.Serialize(options.DirectoryList);
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="AssetManagerOptions"/> class.
        /// </summary>
        public AssetManagerOptions() : this(UniqueId.CreateFromPRNG()) { }

        /// <summary>
        /// Creates a new instance of the <see cref="AssetManagerOptions"/> class.
        /// </summary>
        /// <param name="id">Specifies the ID of the new instance.</param>
        public AssetManagerOptions(UniqueId id) : base(id)
        {
            // Initialize the text filter property.
            var textFilterProperty = new PropertyString()
            {
                Caption = "TextFilter".Caption()
            };
            // The filter text starts as an empty string rather than null, so a filter that has
            // never been edited is never null.
            textFilterProperty.Editable = true;
            textFilterProperty.Value = string.Empty;
            TextFilterProperty = textFilterProperty;
            AddFeature(TextFilterProperty);

            // Initialize the case sensitivity property.
            var caseSensitiveProperty = new PropertyLogical() { Caption = "CaseSensitive".Caption(), Boolean = false };
            CaseSensitiveProperty = caseSensitiveProperty;
            AddFeature(CaseSensitiveProperty);

            // Every new options instance starts with one recursive directory entry pointing at the
            // assets path. On load, the saved DirectoryList is read into this same list object.
            DirectoryList = new EntityList();
            var initialDirectory = new DirectoryItem()
            {
                Path = ArchiveManager.GetAssetsPath(),
                Recursive = true
            };
            // Recursive is set to true, so this default entry also covers the subfolders of the
            // assets path.
            DirectoryList.Add(initialDirectory);
        }
    }
}
