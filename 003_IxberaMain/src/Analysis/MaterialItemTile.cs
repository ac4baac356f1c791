/*
 * Presents one archive item as a tile whose commands turn user actions into events for the owner
 * to handle. Interact, Edit and Navigate only raise their events. Mark and Unmark change the
 * Marked logical property. A change to that property runs HandleMarkedChanged, which swaps the
 * Mark and Unmark context menu entries and then raises MarkingChanged.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
    public sealed class MaterialItemTile : PresentableEntity
    {
        /// <summary>
        /// Backing delegates for the explicit event accessors. Each raiser uses a null-conditional
        /// invoke, so raising an event that has no subscribers does nothing.
        /// </summary>
        private System.EventHandler _InteractRequested;
        private System.EventHandler _EditRequested;
        private System.EventHandler _NavigateRequested;
        private System.EventHandler _MarkingChanged;

        public event System.EventHandler InteractRequested { add { _InteractRequested += value; } remove { _InteractRequested -= value; } }

        public event System.EventHandler EditRequested { add { _EditRequested += value; } remove { _EditRequested -= value; } }

        public event System.EventHandler NavigateRequested { add { _NavigateRequested += value; } remove { _NavigateRequested -= value; } }

        public event System.EventHandler MarkingChanged { add { _MarkingChanged += value; } remove { _MarkingChanged -= value; } }

        /// <summary>
        /// A new 512x512 value is built on every read.
        /// </summary>
        public static Natural2 ThumbnailSize { get { return new Natural2(512, 512); } }

        #region Properties
        /// <summary>
        /// Set once in the constructor and never null.
        /// </summary>
        public IArchiveEntity Item { get; }

        public bool Visible { get { return this.VisibleProperty.Boolean; } set { this.VisibleProperty.Boolean = value; } }

        /// <summary>
        /// Reads and writes go through MarkedProperty, so the value has a single store, and changes
        /// reach the ValueChanged handler wired in the constructor.
        /// </summary>
        public bool Marked { get { return this.MarkedProperty.Boolean; } set { this.MarkedProperty.Boolean = value; } }
        #endregion

        #region Private Commands
        /// <summary>
        /// Navigate is shown only when the item is an IMaterialGroup, while Edit is always shown.
        /// Mark and Unmark are toggled by HandleMarkedChanged.
        /// </summary>
        private ICommand ContextMenuNavigateCommand { get; }
        private ICommand ContextMenuEditCommand { get; }
        private ICommand ContextMenuMarkCommand { get; }
        private ICommand ContextMenuUnmarkCommand { get; }
        #endregion

        #region Public Commands
        public ICommand InteractCommand { get; }
        #endregion

        #region Property Fields
        public IPropertyLogical VisibleProperty { get; }

        public IPropertyLogical MarkedProperty { get; }
        #endregion

        #region Collection Fields
        public CommandMenu ContextMenu { get; }
        #endregion

        #region Methods
        /// <summary>
        /// The tile takes no action itself. Whoever subscribes to InteractRequested decides what
        /// interacting means.
        /// </summary>
        public void Interact() { _InteractRequested?.Invoke(this, System.EventArgs.Empty); }

        public void Navigate() { _NavigateRequested?.Invoke(this, System.EventArgs.Empty); }

        public void Edit() { _EditRequested?.Invoke(this, System.EventArgs.Empty); }

        /// <summary>
        /// Only the property is set here. The menu update and the MarkingChanged event come from
        /// the property's change handler, not from this method.
        /// </summary>
        public void Mark() { this.Marked = true; }

        public void Unmark() { this.Marked = false; }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Keeps this rule: exactly one of Mark and Unmark is enabled and visible. For example,
        /// when Marked becomes true, Mark is hidden and disabled while Unmark is shown and enabled.
        /// MarkingChanged is raised last, so its listeners see the updated menu.
        /// </summary>
        private void HandleMarkedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            this.ContextMenuMarkCommand.Enabled = !this.Marked;
            this.ContextMenuMarkCommand.Visible = !this.Marked;

            this.ContextMenuUnmarkCommand.Enabled = this.Marked;
            this.ContextMenuUnmarkCommand.Visible = this.Marked;

            _MarkingChanged?.Invoke(this, System.EventArgs.Empty);
        }
        #endregion
        
        #region Initialization
        /// <summary>
        /// Each tile gets a fresh random id, so two tiles built for the same item are distinct
        /// entities.
        /// </summary>
        public MaterialItemTile(IArchiveEntity item)  : base(UniqueId.CreateFromPRNG())
        {
            // Item must be specified.
            this.Item = item ?? throw new System.ArgumentNullException("item");

            // The interact command is captioned with the item's name at construction time;
            // renaming the item later does not update it.
            this.AddFeature(this.InteractCommand = new Command()
            {
                Caption = item.Name,
                Action = this.Interact,
            });

            // Tiles start visible and unmarked. The initial states of the Mark and Unmark commands
            // below are set by hand to match Marked being false.
            this.AddFeature(this.VisibleProperty = new PropertyLogical()
            {
                Caption = Format.Caption("Visible"),
                Boolean = true,
            });

            this.AddFeature(this.MarkedProperty = new PropertyLogical()
            {
                Caption = Format.Caption("Marked"),
                Boolean = false,
            });

            // The context menu is not added as a feature; only its commands live inside it.
            this.ContextMenu = new CommandMenu();
            this.ContextMenu.AddCommand(this.ContextMenuNavigateCommand = new Command()
            {
                Caption = Format.Caption("Navigate"),
                Glyph = GlyphType.ItemStepIn,
                Description = "Inspects the logical children of this item.",
                Action = this.Navigate,
                Visible = item is IMaterialGroup,
            });

            this.ContextMenu.AddCommand(this.ContextMenuEditCommand = new Command()
            {
                Caption = Format.Caption("Edit"),
                Glyph = GlyphType.ItemEdit,
                Description = "Opens the inspector panel for the given item.",
                Action = this.Edit,
            });

            this.ContextMenu.AddCommand(this.ContextMenuMarkCommand = new Command()
            {
                Caption = Format.Caption("Mark"),
                Glyph = GlyphType.ItemMarkedTrue,
                Description = "Marks this item for subsequent operations.",
                Enabled = true,
                Visible = true,
                Action = this.Mark,
            });

            // Unmark starts hidden and disabled because Marked starts false. If the initial Marked
            // value changes, these flags must change too, since the handler only runs on later
            // changes.
            this.ContextMenu.AddCommand(this.ContextMenuUnmarkCommand = new Command()
            {
                Caption = Format.Caption("Unmark"),
                Glyph = GlyphType.ItemMarkedFalse,
                Description = "Unmarks this item for subsequent operations.",
                Enabled = false,
                Visible = false,
                Action = this.Unmark,
            });

            // The handler is subscribed after the initial values are set, so building the tile
            // does not raise MarkingChanged.
            this.MarkedProperty.ValueChanged += this.HandleMarkedChanged;
        }
        #endregion
    }
}
