namespace Ixbera.Main.Design.Extension
{
    using System;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Text;
    using Text = System.String;

    /// <summary>
    /// An asset archive filter for user-defined components.
    /// </summary>
    public sealed class FilterUserComponents : Entity, IAssetFilter
    {
        /// <summary>
        /// The numeric values are persisted through the enumeration property as UInt64; renumbering
        /// them changes how stored filters are read back.
        /// </summary>
        public enum ComponentTypeCode : UInt64
        {
            All = 0,
            Part = 1,
            Feeder = 2,
            Chill = 3,
            Tank = 4,
            Airplane = 5
        }

        private EventHandler _ConfigChanged;
        public event EventHandler ConfigChanged
        {
            add => _ConfigChanged += value;
            remove => _ConfigChanged -= value;
        }

        /// <summary>
        /// Represents a text search filter to be applied to the asset name.
        /// </summary>
        public Text Text
        {
            get => TextProperty.Value;
            set => TextProperty.Value = value;
        }

        /// <summary>
        /// Represents an enumeration filter used to search for a particular component based on its type.
        /// For example, feeder or tank.
        /// </summary>
        public ComponentTypeCode ComponentType
        {
            get => (ComponentTypeCode)ComponentTypeProperty.Value;
            set => ComponentTypeProperty.Value = (UInt64)value;
        }

        /// <summary>
        /// Represents a property for <see cref="Text"/>.
        /// </summary>
        public IPropertyString TextProperty { get; }

        /// <summary>
        /// Represents a property for <see cref="ComponentType"/>.
        /// </summary>
        public IPropertyEnumeration ComponentTypeProperty { get; }

        /// <inheritdoc />
        public bool Apply(Asset asset)
        {
            if (asset is UserComponent component)
            {
                // The text match is case-sensitive and checks both name and description. An empty
                // Text matches every component. A null Name, Description or Text throws.
                bool stage1 = (component.Name.Contains(Text) || component.Description.Contains(Text));
                // ComponentType is not checked here, so every type passes this second stage.
                bool stage2 = true;
                return stage1 && stage2;
            }
            // Assets that are not user components are always rejected.
            return false;
        }

        #region ENTITY MANAGEMENT

        /// <inheritdoc />
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            SubscribeEvents();
        }
        /// <inheritdoc />
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            base.OnDestroy();
        }

        // Events are subscribed only after the entity completes deserialiation and initialization.
        private void SubscribeEvents()
        {
        }
        // Events are unsubscribed before the entity starts destruction.
        private void UnsubscribeEvents()
        {
        }

        #endregion

        #region EVENT HANDLING

        private void HandleConfigValueChanged(Object sender, EventArgs e)
        {
            _ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="FilterUserComponents"/> class.
        /// </summary>
        public FilterUserComponents() : base(UniqueId.CreateFromPRNG())
        {
            Name = "Default filter for user-defined components";

            var textProperty = new PropertyString() { Caption = "Text".Caption(), Value = string.Empty };
            TextProperty = textProperty;
            AddFeature(TextProperty);

            var typeProperty = new PropertyEnumeration() { Caption = "ComponentType".Caption(), Type = typeof(ComponentTypeCode), Value = (UInt64)ComponentTypeCode.All };
            ComponentTypeProperty = typeProperty;
            AddFeature(ComponentTypeProperty);

            // Event subscriptions.
            TextProperty.ValueChanged += HandleConfigValueChanged;
            // Both properties are wired in the constructor, so ConfigChanged is raised for any
            // edit, including edits made before initialization.
            ComponentTypeProperty.ValueChanged += HandleConfigValueChanged;
        }
    }
}
