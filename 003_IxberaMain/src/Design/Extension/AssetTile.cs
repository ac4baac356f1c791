namespace Ixbera.Main.Design.Extension
{
    using System;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Input;
    using Ixbera.Base.Text;
    using Ixbera.Main.Binding;

    /// <summary>
    /// Represents a component to be displayed in the inspector panel of the development environment.
    /// </summary>
    public sealed class AssetTile : Entity
    {
        private EventHandler _InteractRequested;
        public event EventHandler InteractRequested
        {
            add => _InteractRequested += value;
            remove => _InteractRequested -= value;
        }
        private EventHandler _MarkingChanged;
        public event EventHandler MarkingChanged
        {
            add => _MarkingChanged += value;
            remove => _MarkingChanged -= value;
        }

        /// <summary>
        /// Represents the archived item that the current tile represents.
        /// </summary>
        public Asset Item { get; }

        /// <summary>
        /// Gets the visibility of the current item as a boolean value.
        /// </summary>
        public bool Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        /// <summary>
        /// Gets the marking value of the current item as a boolean value.
        /// </summary>
        public bool Marked
        {
            get => MarkedProperty.Boolean;
            set => MarkedProperty.Boolean = value;
        }

        private NameSync ContextMenuNameSync { get; set; }
        private ICommand ContextMenuEditCommand { get; }
        private ICommand ContextMenuMarkCommand { get; }
        private ICommand ContextMenuUnmarkCommand { get; }

        /// <summary>
        /// Gets the visibility property of the current item.
        /// </summary>
        public IPropertyLogical VisibleProperty { get; }

        /// <summary>
        /// Gets the marking property of the current item.
        /// </summary>
        public IPropertyLogical MarkedProperty { get; }

        /// <summary>
        /// Gets the 'Interact' command which opens an item viewer UI.
        /// </summary>
        public ICommand InteractCommand { get; }

        /// <summary>
        /// Gets the context menu with commands to be used in context of the current item.
        /// </summary>
        public CommandMenu ContextMenu { get; }

        #region ENTITY MANAGEMENT

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // The name sync is created during initialization, not in the constructor. OnDestroy
            // disposes it and assumes initialization has already run.
            ContextMenuNameSync = new NameSync(ContextMenu, this);
        }
        protected override void OnDestroy()
        {
            // Disposing before base.OnDestroy keeps the context menu name in step until this tile
            // is torn down, and then releases the link.
            ContextMenuNameSync.Dispose();
            // Clearing the reference prevents a second dispose of the same name sync.
            ContextMenuNameSync = null;

            base.OnDestroy();
        }

        #endregion

        /// <summary>
        /// Generates an <see cref="InteractRequested"/> event.
        /// </summary>
        public void Interact()
        {
            _InteractRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Edit()
        {
            // Opens the entity dialog for the underlying asset, not for the tile itself.
            Application.Instance.UserInterface.ShowEntityDialog(Item);
        }

        /// <summary>
        /// Marks this item.
        /// </summary>
        public void Mark()
        {
            Marked = true;
        }

        /// <summary>
        /// Unmarks this item.
        /// </summary>
        public void Unmark()
        {
            Marked = false;
        }

        #region EVENT HANDLING

        /// <summary>
        /// Mark and Unmark are mutually exclusive in the menu: only the one that changes the
        /// current state is enabled and visible.
        /// </summary>
        private void HandleMarkedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            ContextMenuMarkCommand.Enabled = !Marked;
            ContextMenuMarkCommand.Visible = !Marked;
            ContextMenuUnmarkCommand.Enabled = Marked;
            ContextMenuUnmarkCommand.Visible = Marked;

            // Listeners are notified after the menu state is updated, so they see a consistent
            // menu.
            _MarkingChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="AssetTile"/> class.
        /// </summary>
        /// <param name="item">Specifies an item this instance is related to.</param>
        public AssetTile(Asset item) : base(UniqueId.CreateFromPRNG())
        {
            // A tile always needs an asset to represent; a null item throws here.
            Item = item ?? throw new ArgumentNullException(nameof(item));

            var visibleProperty = new PropertyLogical() { Caption = "Visible".Caption(), Boolean = true };
            VisibleProperty = visibleProperty;
            AddFeature(VisibleProperty);

            var markedProperty = new PropertyLogical() { Caption = "Marked".Caption(), Boolean = false };
            MarkedProperty = markedProperty;
            AddFeature(MarkedProperty);

            // The caption takes the tile's Name at construction time and is not updated if the
            // name changes later.
            var interactCommand = new Command() { Caption = Name, Action = Interact };
            InteractCommand = interactCommand;
            AddFeature(InteractCommand);

            // Context menu
            ContextMenu = new CommandMenu();
            ContextMenu.AddCommand(ContextMenuEditCommand = new Command()
            {
                Caption = "Edit".Caption(),
                Glyph = GlyphType.ItemEdit,
                Description = "Opens the inspector panel for the given asset.",
                Hotkey = new Hotkey("Control + F"),
                Action = Edit,
            });
            // The initial flags match the initial Marked value of false. If the default for Marked
            // changes, these Enabled and Visible flags must change with it.
            ContextMenu.AddCommand(ContextMenuMarkCommand = new Command()
            {
                Caption = "Mark".Caption(),
                Glyph = GlyphType.ItemMarkedTrue,
                Description = "Marks this item for subsequent operations.",
                Enabled = true,
                Visible = true,
                Action = Mark
            });
            ContextMenu.AddCommand(ContextMenuUnmarkCommand = new Command()
            {
                Caption = "Unmark".Caption(),
                Glyph = GlyphType.ItemMarkedFalse,
                Description = "Unmarks this item for subsequent operations.",
                Enabled = false,
                Visible = false,
                Action = Unmark
            });

            // Event handlers
            MarkedProperty.ValueChanged += HandleMarkedChanged;
        }
    }
}
