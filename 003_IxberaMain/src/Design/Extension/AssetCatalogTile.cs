/*
 * Pairs one asset catalog with the archive file info it was loaded from or saved to, and keeps the
 * catalog's name, description and thumbnail mirrored with the file info's title, description and
 * thumbnail in both directions. Visible and Marked are logical properties registered as features,
 * and a context menu offers edit, file, mark and unmark commands that call this tile's own
 * methods. The mirroring handlers are subscribed in OnInitialize and removed in OnDestroy, so the
 * tile must be initialized before syncing or menu naming takes effect, and destroyed to detach
 * from both objects.
 */
using System;
using System.ComponentModel;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design.Extension
{
    /// <summary>
    /// Represents an <see href="AssetCatalog">asset catalog</see>, with associated <see
    /// href="ArchiveFileInfo">file info</see>.
    /// </summary>
    public sealed class AssetCatalogTile : Entity
    {
        /// <summary>
        /// Shared by all six mirroring handlers: each copies a value only when TryEnter succeeds
        /// and calls Exit after the write, so the change event that this write raises on the other
        /// object reaches its handler while the guard is held and is not copied back again.
        /// </summary>
        private FeedbackGuard _ManualPropertySync;
        /// <summary>
        /// Backing delegates for the two events; the explicit add and remove accessors combine into
        /// these fields, and a null field means there are no subscribers.
        /// </summary>
        private EventHandler _InteractRequested;
        private EventHandler _MarkingChanged;

        /// <summary>
        /// Occurs when the user has interacted with this tile.
        /// </summary>

        public event EventHandler InteractRequested
        {
            add { _InteractRequested += value; }
            remove { _InteractRequested -= value; }
        }

        /// <summary>
        /// Raised after MarkedProperty changes, once the mark and unmark commands have been
        /// switched to match the new state.
        /// </summary>
        public event EventHandler MarkingChanged
        {
            add { _MarkingChanged += value; }
            remove { _MarkingChanged -= value; }
        }

        /// <summary>
        /// The catalog this tile stands for; set once in the constructor and never null.
        /// </summary>
        public AssetCatalog Item
        {
            get;
        }

        /// <summary>
        /// The archive file info mirrored with Item; set once in the constructor and never null.
        /// </summary>
        public ArchiveFileInfo FileInfo
        {
            get;
        }

        /// <summary>
        /// Reads and writes go through VisibleProperty, so setting this raises that property's
        /// change notifications.
        /// </summary>
        public Boolean Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        /// <summary>
        /// Backed by MarkedProperty; once the tile is initialized, a change reaches
        /// HandleMarkedChanged.
        /// </summary>
        public Boolean Marked
        {
            get => MarkedProperty.Boolean;
            set => MarkedProperty.Boolean = value;
        }

        /// <summary>
        /// Created in OnInitialize and disposed and cleared in OnDestroy, so it is null before
        /// initialization and after destruction.
        /// </summary>
        private NameSync ContextMenuNameSync
        {
            get;
            set;
        }

        private ICommand ContextMenuEditCommand
        {
            get;
        }

        private ICommand ContextMenuFileCommand
        {
            get;
        }

        /// <summary>
        /// Mark and Unmark are kept so HandleMarkedChanged can switch them; exactly one of the two
        /// is enabled and visible at a time, and the constructor sets the same split for the
        /// initial unmarked state.
        /// </summary>
        private ICommand ContextMenuMarkCommand
        {
            get;
        }

        private ICommand ContextMenuUnmarkCommand
        {
            get;
        }

        /// <summary>
        /// Accesses the <see href="Logical">logical</see> indicating whether this tile is visible. This member
        /// is part of the <see href="Feature">feature</see> set.
        /// </summary>

        public IPropertyLogical VisibleProperty
        {
            get;
        }

        public IPropertyLogical MarkedProperty
        {
            get;
        }

        /// <summary>
        /// Accesses the primary <see href="Command">command</see> that is invoked when
        /// the user interacts with this tile.
        /// </summary>

        public ICommand InteractCommand
        {
            get;
        }

        /// <summary>
        /// Accesses a <see href="CommandMenu">menu</see> that can be used to present a context
        /// menu to the user.
        /// </summary>

        public CommandMenu ContextMenu
        {
            get;
        }

        /// <summary>
        /// Checks item before info, so when both are null the exception names item; the tile's id
        /// comes from UniqueId.CreateFromPRNG, not from either argument.
        /// </summary>
        public AssetCatalogTile(ArchiveFileInfo info, AssetCatalog item) : base(UniqueId.CreateFromPRNG())
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            FileInfo = info ?? throw new ArgumentNullException(nameof(info));
            _ManualPropertySync = new FeedbackGuard();

            // Starts visible; the property is both exposed through VisibleProperty and registered
            // as a feature of the entity.
            PropertyLogical visible = new PropertyLogical
            {
                Caption = Format.Caption("Visible"),
                Boolean = true,
            };
            VisibleProperty = visible;
            AddFeature(visible, -1);

            // Starts unmarked, which matches the initial command states below: Mark enabled and
            // shown, Unmark disabled and hidden.
            PropertyLogical marked = new PropertyLogical
            {
                Caption = Format.Caption("Marked"),
                Boolean = false,
            };
            MarkedProperty = marked;
            AddFeature(marked, -1);

            // Each command below is stored in a private property and added to this menu, and its
            // Action calls the matching public method on this tile.
            ContextMenu = new CommandMenu();

            Command edit = new Command
            {
                Caption = Format.Caption("Edit"),
                Glyph = GlyphType.ItemEdit,
                Description = "Opens the inspector panel for the given asset.",
                Hotkey = new Hotkey("Control + F"),
                Action = Edit,
            };
            ContextMenuEditCommand = edit;
            ContextMenu.AddCommand(edit);

            Command file = new Command
            {
                Caption = Format.Caption("File"),
                Glyph = GlyphType.EntityView,
                Description = "Opens the inspector panel for the given asset.",
                Hotkey = new Hotkey("Control + F"),
                Action = File,
            };
            ContextMenuFileCommand = file;
            ContextMenu.AddCommand(file);

            Command mark = new Command
            {
                Caption = Format.Caption("Mark"),
                Glyph = GlyphType.ItemMarkedTrue,
                Description = "Marks this item for subsequent operations.",
                Enabled = true,
                Visible = true,
                Action = Mark,
            };
            ContextMenuMarkCommand = mark;
            ContextMenu.AddCommand(mark);

            Command unmark = new Command
            {
                Caption = Format.Caption("Unmark"),
                Glyph = GlyphType.ItemMarkedFalse,
                Description = "Unmarks this item for subsequent operations.",
                Enabled = false,
                Visible = false,
                Action = Unmark,
            };
            ContextMenuUnmarkCommand = unmark;
            ContextMenu.AddCommand(unmark);
        }

        /// <summary>
        /// Raises the <see cref="InteractRequested"/> event.
        /// </summary>

        /// <returns>None.</returns>
        public void Interact()
        {
            // With no subscribers this does nothing.
            _InteractRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Edit()
        {
            // Edit shows the entity dialog for the catalog itself, while File shows it for the
            // archive file info.
            Application.Instance.UserInterface.ShowEntityDialog(Item);
        }

        public void File()
        {
            Application.Instance.UserInterface.ShowEntityDialog(FileInfo);
        }

        /// <summary>
        /// Mark and Unmark only set Marked; the command toggling and MarkingChanged follow from
        /// HandleMarkedChanged.
        /// </summary>
        public void Mark()
        {
            Marked = true;
        }

        public void Unmark()
        {
            Marked = false;
        }

        /// <summary>
        /// Initializes this entity as part of <see href="Entity.Initialize"/>.
        /// </summary>

        /// <param name="dependencies">The dependencies that were specified during object construction.</param>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Binds the context menu's naming to this tile until OnDestroy disposes it.
            ContextMenuNameSync = (new NameSync(ContextMenu, this, null));
            // Copies catalog values into the file info before any handler is subscribed, so these
            // writes raise no mirroring back to the catalog; at start the catalog's values replace
            // whatever the file info held.
            FileInfo.Title = Item.Name;
            FileInfo.Description = Item.Description;
            FileInfo.Thumbnail = Item.Thumbnail;

            MarkedProperty.ValueChanged += HandleMarkedChanged;

            // Name changes arrive through the general PropertyChanged event and are filtered by
            // name, while description and thumbnail have their own value-changed events.
            Item.PropertyChanged += HandleCatalogPropertyChanged;
            Item.DescriptionProperty.ValueChanged += HandleCatalogDescriptionChanged;
            Item.ThumbnailProperty.ValueChanged += HandleCatalogThumbnailChanged;

            FileInfo.TitleProperty.ValueChanged += HandleArchiveTitleChanged;
            FileInfo.DescriptionProperty.ValueChanged += HandleArchiveDescriptionChanged;
            FileInfo.ThumbnailProperty.ValueChanged += HandleArchiveThumbnailChanged;
        }

        /// <summary>
        /// Destroys this entity as part of <see href="Entity.Destroy"/>.
        /// </summary>

        protected override void OnDestroy()
        {
            // Removes every handler added in OnInitialize so Item and FileInfo no longer call into
            // this tile; the name sync is disposed before the base class cleanup.
            MarkedProperty.ValueChanged -= HandleMarkedChanged;

            Item.PropertyChanged -= HandleCatalogPropertyChanged;
            Item.DescriptionProperty.ValueChanged -= HandleCatalogDescriptionChanged;
            Item.ThumbnailProperty.ValueChanged -= HandleCatalogThumbnailChanged;

            FileInfo.TitleProperty.ValueChanged -= HandleArchiveTitleChanged;
            FileInfo.DescriptionProperty.ValueChanged -= HandleArchiveDescriptionChanged;
            FileInfo.ThumbnailProperty.ValueChanged -= HandleArchiveThumbnailChanged;

            ContextMenuNameSync.Dispose();
            ContextMenuNameSync = null;

            base.OnDestroy();
        }

        private void HandleMarkedChanged(Object sender, ValueChangedArgs<Logical> e)
        {
            // Mark is offered only while unmarked and Unmark only while marked; e.g. Marked true
            // leaves Mark disabled and hidden and Unmark enabled and visible.
            ContextMenuMarkCommand.Enabled = !Marked;
            ContextMenuMarkCommand.Visible = !Marked;
            ContextMenuUnmarkCommand.Enabled = Marked;
            ContextMenuUnmarkCommand.Visible = Marked;

            _MarkingChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HandleCatalogPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only the Name property is mirrored, into FileInfo.Title; other property names pass
            // through untouched.
            String name = e.PropertyName;

            if (name == nameof(Name) && _ManualPropertySync.TryEnter())
            {
                FileInfo.Title = Item.Name;
                _ManualPropertySync.Exit();
            }
        }

        /// <summary>
        /// The catalog-side handlers copy from Item into FileInfo; the archive-side handlers below
        /// copy the other way.
        /// </summary>
        private void HandleCatalogDescriptionChanged(Object sender, ValueChangedArgs<String> e)
        {
            if (_ManualPropertySync.TryEnter())
            {
                FileInfo.Description = Item.Description;
                _ManualPropertySync.Exit();
            }
        }

        private void HandleCatalogThumbnailChanged(Object sender, ValueChangedArgs<IEntity> e)
        {
            if (_ManualPropertySync.TryEnter())
            {
                FileInfo.Thumbnail = Item.Thumbnail;
                _ManualPropertySync.Exit();
            }
        }

        /// <summary>
        /// Title edits on the file info rename the catalog, the reverse of
        /// HandleCatalogPropertyChanged; the write to Item.Name happens while the guard is held, so
        /// the PropertyChanged it raises is not sent back.
        /// </summary>
        private void HandleArchiveTitleChanged(Object sender, ValueChangedArgs<String> e)
        {
            if (_ManualPropertySync.TryEnter())
            {
                Item.Name = FileInfo.Title;
                _ManualPropertySync.Exit();
            }
        }

        private void HandleArchiveDescriptionChanged(Object sender, ValueChangedArgs<String> e)
        {
            if (_ManualPropertySync.TryEnter())
            {
                Item.Description = FileInfo.Description;
                _ManualPropertySync.Exit();
            }
        }

        private void HandleArchiveThumbnailChanged(Object sender, ValueChangedArgs<IEntity> e)
        {
            if (_ManualPropertySync.TryEnter())
            {
                Item.Thumbnail = FileInfo.Thumbnail;
                _ManualPropertySync.Exit();
            }
        }
    }
}
