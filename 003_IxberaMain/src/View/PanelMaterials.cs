/*
 * Presents the material database as a grid of tiles that the user can navigate, and runs the
 * commands that edit, save, open and restore the database. The constructor registers a menu
 * toggle, two hidden properties and the commands as features, then assigns Root. The Root
 * property's change handler builds a flat cache holding one tile per entity of the tree and makes
 * the root tile current. Each change of the current tile rebuilds TileViewList from the cached
 * tiles of the current group's children. Tile events drive navigation and editing, and they enable
 * Clone, Move and Remove while any tile is marked. Edits and file operations run as coroutines, so
 * they can wait on dialogs; afterwards they add or remove cache tiles and refresh the view.
 */
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Input;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Ixbera.Main.View
{
    /// <summary>
    /// Management panel for the material database.
    /// </summary>
    public sealed class PanelMaterials : Entity, IMenuContext
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelMaterials"/> class. 
        /// </summary>
        /// <param name="project">Project that will be managed with this panel.</param>
        public PanelMaterials(Project project)
            : base(UniqueId.CreateFromPRNG())
        {
            Project = project;
            // The cache must exist before Root is assigned at the end of the constructor, because
            // that assignment runs the root change handler, which fills the cache.
            TileCache = new List<MaterialItemTile>();

            // The toggle's action shows this panel in the user interface's menu dialog.
            ICommandToggle menuToggle = new CommandToggle()
            {
                Caption = "Materials",
                Description = "Management panel for the material database.",
                Glyph = GlyphType.AnalysisDataMaterialArchive,
                Hotkey = new Hotkey("F9"),
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
                Requirements = 32ul
            };
            MenuToggle = menuToggle;
            AddFeature(menuToggle);

            // Assignments to Root go through this hidden property. Its ValueChanged event, wired
            // below, is what rebuilds the tile cache.
            IPropertyEntity rootProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Root)),
                Type = typeof(IMaterialDatabaseRoot),
                Visible = false
            };
            RootProperty = rootProperty;
            AddFeature(rootProperty);

            // CurrentTile lives in this hidden property in the same way. Each change of its value
            // re-renders TileViewList through HandleCurrentTileChanged.
            IPropertyEntity currentTileProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(CurrentTile)),
                Type = typeof(MaterialItemTile),
                Visible = false
            };
            CurrentTileProperty = currentTileProperty;
            AddFeature(currentTileProperty);

            // Each command below calls the public method of the same name. That method either acts
            // at once or starts a coroutine.
            ICommand navigateUpCommand = new Command()
            {
                Caption = Format.Caption(nameof(NavigateUp)),
                Description = "Navigates upwards in the hierarchy of the database.",
                Glyph = GlyphType.NavigateBack,
                Action = NavigateUp
            };
            NavigateUpCommand = navigateUpCommand;
            AddFeature(navigateUpCommand);

            ICommand sortAscendingCommand = new Command()
            {
                Caption = Format.Caption(nameof(SortAscending)),
                Description = "Sorts the visible items by their name in ascending order.",
                Glyph = GlyphType.ItemSortAscending,
                Action = SortAscending
            };
            SortAscendingCommand = sortAscendingCommand;
            AddFeature(sortAscendingCommand);

            ICommand sortDescendingCommand = new Command()
            {
                Caption = Format.Caption(nameof(SortDescending)),
                Description = "Sorts the visible items by their name in descending order.",
                Glyph = GlyphType.ItemSortDescending,
                Action = SortDescending
            };
            SortDescendingCommand = sortDescendingCommand;
            AddFeature(sortDescendingCommand);

            ICommand markAllCommand = new Command()
            {
                Caption = Format.Caption(nameof(MarkAll)),
                Description = "Marks all visible items for subsequent operation.",
                Glyph = GlyphType.ItemMarkAll,
                Action = MarkAll
            };
            MarkAllCommand = markAllCommand;
            AddFeature(markAllCommand);

            ICommand unmarkAllCommand = new Command()
            {
                Caption = Format.Caption(nameof(UnmarkAll)),
                Description = "Unmarks all items for subsequent operation.",
                Glyph = GlyphType.ItemMarkNone,
                Action = UnmarkAll
            };
            UnmarkAllCommand = unmarkAllCommand;
            AddFeature(unmarkAllCommand);

            ICommand createMaterialCommand = new Command()
            {
                Caption = Format.Caption(nameof(CreateMaterial)),
                Description = "Adds a suitable material to the currently visible group.",
                Glyph = GlyphType.ItemCreate,
                Action = CreateMaterial
            };
            CreateMaterialCommand = createMaterialCommand;
            AddFeature(createMaterialCommand);

            ICommand createGroupCommand = new Command()
            {
                Caption = Format.Caption(nameof(CreateGroup)),
                Description = "Creates a subgroup within the currently visible group.",
                Glyph = GlyphType.ItemGroup,
                Action = CreateGroup
            };
            CreateGroupCommand = createGroupCommand;
            AddFeature(createGroupCommand);

            // Clone, Move and Remove start disabled because nothing is marked yet.
            // HandleTileMarkingChanged enables all three while at least one cached tile is marked.
            ICommand cloneCommand = new Command()
            {
                Caption = Format.Caption(nameof(Clone)),
                Description = "Duplicates all marked items within their respective group.",
                Glyph = GlyphType.ItemDuplicate,
                Enabled = false,
                Action = Clone
            };
            CloneCommand = cloneCommand;
            AddFeature(cloneCommand);

            ICommand moveCommand = new Command()
            {
                Caption = Format.Caption(nameof(Move)),
                Description = "Moves all marked items into the currently visible group.",
                Glyph = GlyphType.ItemMove,
                Enabled = false,
                Action = Move
            };
            MoveCommand = moveCommand;
            AddFeature(moveCommand);

            ICommand removeCommand = new Command()
            {
                Caption = Format.Caption(nameof(Remove)),
                Description = "Removes all currently marked items from the database.",
                Glyph = GlyphType.ItemRemove,
                Enabled = false,
                Action = Remove
            };
            RemoveCommand = removeCommand;
            AddFeature(removeCommand);

            ICommand saveCommand = new Command()
            {
                Caption = Format.Caption(nameof(Save)),
                Description = "Saves the current state of the database to the selected filepath.",
                Glyph = GlyphType.ProjectSave,
                Action = Save
            };
            SaveCommand = saveCommand;
            AddFeature(saveCommand);

            ICommand saveAsCommand = new Command()
            {
                Caption = Format.Caption(nameof(SaveAs)),
                Description = "Saves a copy of the current database to a specified location.",
                Glyph = GlyphType.ProjectSaveAsCopy,
                Action = SaveAs
            };
            SaveAsCommand = saveAsCommand;
            AddFeature(saveAsCommand);

            ICommand openCommand = new Command()
            {
                Caption = Format.Caption(nameof(Open)),
                Description = "Opens an existing database file.",
                Glyph = GlyphType.AssetLoad,
                Action = Open
            };
            OpenCommand = openCommand;
            AddFeature(openCommand);

            ICommand restoreCommand = new Command()
            {
                Caption = Format.Caption(nameof(Restore)),
                Description = "Resets the current state of the database to factory defaults.",
                Glyph = GlyphType.ItemUpdate,
                Action = Restore
            };
            RestoreCommand = restoreCommand;
            AddFeature(restoreCommand);

            // Created before the handlers are attached, because UpdateTileView clears and refills
            // this list during the first Root assignment.
            TileViewList = new EntityList();

            // Both handlers must be subscribed before the assignment below. Otherwise the initial
            // root would be stored without any tiles being built, and no tile would become
            // current.
            RootProperty.ValueChanged += HandleRootChanged;
            CurrentTileProperty.ValueChanged += HandleCurrentTileChanged;

            // A non-null root is expected here. Once the change handler runs, RebuildTileCache
            // passes Root to CreateTiles, which throws ArgumentNullException on null.
            Root = Application.Instance.MaterialDatabaseRoot;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the caption of the management panel.
        /// </summary>
        public string Caption => "Materials";

        /// <summary>
        /// Gets the description of the managment panel.
        /// </summary>
        public string Description => "Management panel for the material database.";

        /// <summary>
        /// Gets the project managed by this panel.
        /// </summary>
        public Project Project { get; }

        /// <summary>
        /// Gets or sets the root of the associated material database.
        /// </summary>
        public IMaterialDatabaseRoot Root
        {
            // The as-cast returns null when the property is empty or holds something that isn't a
            // database root.
            get { return RootProperty.Value as IMaterialDatabaseRoot; }
            private set { RootProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the currently displayed <see cref="MaterialItemTile"/>.
        /// </summary>
        public MaterialItemTile CurrentTile
        {
            // As with Root, the as-cast yields null for an empty or non-tile value. UpdateTileView
            // treats a null tile as nothing to show.
            get { return CurrentTileProperty.Value as MaterialItemTile; }
            private set { CurrentTileProperty.Value = value; }
        }

        /// <summary>
        /// Flat list with one tile for every entity reachable from Root, in the depth-first order
        /// CreateTiles visits them. Lookups compare items by reference and scan the list linearly,
        /// so each lookup costs time in proportion to the size of the tree.
        /// </summary>
        private IList<MaterialItemTile> TileCache { get; }

        /// <summary>
        /// Target file of Save. Null or empty means no file is associated yet, so Save asks for
        /// one. SaveAs and Open set this path, and Restore clears it.
        /// </summary>
        private string DatabaseFilePath { get; set; }

        /// <summary>
        /// Starts at SortingMode.None, the enum's default, which keeps the group's own child order.
        /// The mode persists, so every later UpdateTileView applies it again.
        /// </summary>
        private SortingMode Sorting { get; set; }


        /// <summary>
        /// Gets the <see cref="ICommandToggle"/> that enables the management panel menu.
        /// </summary>
        public ICommandToggle MenuToggle { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyEntity"/> that holds the root of the material database.
        /// </summary>
        public IPropertyEntity RootProperty { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyEntity"/> that holds the <see cref="MaterialItemTile"/> currently
        /// presented to the user.
        /// </summary>
        public IPropertyEntity CurrentTileProperty { get; }


        /// <summary>
        /// Gets the <see cref="IEntityList"/> with currently displayed <see cref="MaterialItemTile"/>s.
        /// </summary>
        public IEntityList TileViewList { get; }


        /// <summary>
        /// Gets the <see cref="ICommand"/> to navigate up in the hierarchy.
        /// </summary>
        public ICommand NavigateUpCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to sort the currently displayed tiles by ascending name.
        /// </summary>
        public ICommand SortAscendingCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to sort the currently displayed tiles by descending name.
        /// </summary>
        public ICommand SortDescendingCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to mark all currently visible tiles.
        /// </summary>
        public ICommand MarkAllCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to unmark all tiles.
        /// </summary>
        public ICommand UnmarkAllCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to create a new material below the current group.
        /// </summary>
        public ICommand CreateMaterialCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to create a new group below the current group.
        /// </summary>
        public ICommand CreateGroupCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to clone all marked tiles and items.
        /// </summary>
        public ICommand CloneCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to move all marked tiles below the current group.
        /// </summary>
        public ICommand MoveCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to remove all marked tiles from their respective groups.
        /// </summary>
        public ICommand RemoveCommand { get; }


        /// <summary>
        /// Gets the <see cref="ICommand"/> to save the database to its file location.
        /// </summary>
        public ICommand SaveCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to save the database to a new file location.
        /// </summary>
        public ICommand SaveAsCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to open a database from a file location.
        /// </summary>
        public ICommand OpenCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to restore the default database.
        /// </summary>
        public ICommand RestoreCommand { get; }

        #endregion


        #region Commands

        /// <summary>
        /// Moves one level up in the <see cref="MaterialItemTile"/> hierarchy.
        /// </summary>
        public void NavigateUp()
        {
            // Acts only when the current item has a parent that is an archive entity; at the root
            // level the pattern match fails and nothing changes. A new tile is built for the
            // parent rather than taken from TileCache. Assigning that tile re-renders the view,
            // and the view still resolves the children through the cache.
            if (CurrentTile?.Item?.Parent is IArchiveEntity parentItem)
            {
                var newTile = new MaterialItemTile(parentItem);
                SubscribeTile(newTile);
                CurrentTile = newTile;
            }
        }

        /// <summary>
        /// Sorts the currently visible <see cref="MaterialItemTile"/> by name in ascending order.
        /// </summary>
        public void SortAscending()
        {
            // The mode is stored rather than applied once, so the order survives later refreshes
            // after edits or navigation.
            Sorting = SortingMode.Ascending;
            UpdateTileView();
        }

        /// <summary>
        /// Sorts the currently visible <see cref="MaterialItemTile"/> by name in descending order.
        /// </summary>
        public void SortDescending()
        {
            Sorting = SortingMode.Descending;
            UpdateTileView();
        }

        /// <summary>
        /// Marks all currently visible <see cref="MaterialItemTile"/>.
        /// </summary>
        public void MarkAll()
        {
            // Marks only the tiles in TileViewList, which are the children of the current group.
            // Each assignment raises MarkingChanged, so the enabled state of Clone, Move and
            // Remove is worked out again for every tile.
            foreach (var tile in TileViewList.Filter<MaterialItemTile>())
            {
                tile.Marked = true;
            }
        }

        /// <summary>
        /// Clears all marking from every <see cref="MaterialItemTile"/>.
        /// </summary>
        public void UnmarkAll()
        {
            // Unlike MarkAll, this covers the whole cache, so marks in groups that aren't visible
            // are cleared as well.
            foreach (var tile in TileCache)
            {
                tile.Marked = false;
            }
        }

        /// <summary>
        /// Saves the database to its file location.
        /// </summary>
        public void Save()
        {
            // This method and the command methods below only start the named coroutine and return.
            // The work, including every dialog it waits on, happens in the routines further down.
            Coroutine.Run(SaveRoutine, nameof(SaveRoutine));
        }

        /// <summary>
        /// Saves a copy of the database to a specified file location.
        /// </summary>
        public void SaveAs()
        {
            Coroutine.Run(SaveAsRoutine, nameof(SaveAsRoutine));
        }

        /// <summary>
        /// Opens a database form a file location.
        /// </summary>
        public void Open()
        {
            Coroutine.Run(OpenRoutine, nameof(OpenRoutine));
        }

        /// <summary>
        /// Restores the default database.
        /// </summary>
        public void Restore()
        {
            Coroutine.Run(RestoreRoutine, nameof(RestoreRoutine));
        }

        /// <summary>
        /// Creates a new <see cref="CastingMaterial"/>, <see cref="MoldingMaterial"/> or
        /// <see cref="ExothermicCompound"/> within the currently shown <see cref="MaterialItemTile"/>.
        /// </summary>
        public void CreateMaterial()
        {
            Coroutine.Run(CreateMaterialRoutine, nameof(CreateMaterialRoutine));
        }

        /// <summary>
        /// Creates a new <see cref="MaterialGroup"/> within the currently shown
        /// <see cref="MaterialItemTile"/>.
        /// </summary>
        public void CreateGroup()
        {
            Coroutine.Run(CreateGroupRoutine, nameof(CreateGroupRoutine));
        }

        /// <summary>
        /// Clones the marked <see cref="MaterialItemTile"/>.
        /// </summary>
        public void Clone()
        {
            Coroutine.Run(CloneRoutine, nameof(CloneRoutine));
        }

        /// <summary>
        /// Moves the marked <see cref="MaterialItemTile"/> into the currently shown
        /// <see cref="MaterialItemTile"/>.
        /// </summary>
        public void Move()
        {
            Coroutine.Run(MoveRoutine, nameof(MoveRoutine));
        }

        /// <summary>
        /// Removes the marked <see cref="MaterialItemTile"/> from their current groups.
        /// </summary>
        public void Remove()
        {
            Coroutine.Run(RemoveRoutine, nameof(RemoveRoutine));
        }

        #endregion


        #region Methods

        private void ClearTileCache()
        {
            // Looks up the tile of the root that is assigned now. Removing it first lets
            // CreateTiles rebuild that same root without failing its duplicate check. When the
            // root has no tile yet, nothing is removed.
            if (TryFindTile(Root, out var root))
            {
                RemoveTiles(root);
            }
        }

        private void RebuildTileCache()
        {
            ClearTileCache();
            // The root's tile becomes current, so after any root change the view starts at the top
            // of the hierarchy. This assignment already re-renders through
            // HandleCurrentTileChanged; the next call renders again with the finished cache.
            CurrentTile = CreateTiles(Root);
            UpdateTileView();
        }

        /// <summary>
        /// Builds tiles depth-first for the entity and every descendant reachable through
        /// ChildrenList, adding each tile to TileCache and subscribing to its events. Only the top
        /// tile is returned; the others are reached through the cache. Example: a root holding
        /// groups A and B, where A holds material M, adds the tiles root, A, M, B in that order.
        /// </summary>
        private MaterialItemTile CreateTiles(IArchiveEntity entity)
        {
            if (entity is null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            // An entity may own at most one tile, because TryFindTile returns the first match. A
            // second tile for the same item throws here, which is why RebuildTileCache clears the
            // root's tiles first.
            if (TileCache.Count(x => ReferenceEquals(x.Item, entity)) > 0)
            {
                throw new Exception("Item already contained in tile cache.");
            }

            var tile = new MaterialItemTile(entity);
            SubscribeTile(tile);
            TileCache.Add(tile);

            // Only groups have children, so a material ends the recursion with its single tile.
            if (entity is IMaterialGroup group)
            {
                foreach (var child in group.ChildrenList.Filter<IArchiveEntity>())
                {
                    CreateTiles(child);
                }
            }

            return tile;
        }

        /// <summary>
        /// Removes the tile and, for a group, the tiles of all its descendants. The walk follows
        /// the item's current ChildrenList, so callers run it before they detach the item. Children
        /// without a tile are skipped rather than treated as errors.
        /// </summary>
        private void RemoveTiles(MaterialItemTile tile)
        {
            if (tile is null)
            {
                throw new ArgumentNullException(nameof(tile));
            }

            if (tile.Item is IMaterialGroup group)
            {
                foreach (var item in group.ChildrenList.Filter<IArchiveEntity>())
                {
                    if (TryFindTile(item, out var subtile))
                    {
                        RemoveTiles(subtile);
                    }
                }
            }

            TileCache.Remove(tile);
            // Unsubscribing stops events from the discarded tile reaching this panel's handlers.
            UnsubscribeTile(tile);
        }

        /// <summary>
        /// Compares by reference, so an equal but distinct entity never matches. Returns false and
        /// a null tile when no tile matches.
        /// </summary>
        private bool TryFindTile(IHierarchicalEntity entity, out MaterialItemTile tile)
        {
            foreach (var otherTile in TileCache)
            {
                if (ReferenceEquals(otherTile.Item, entity))
                {
                    tile = otherTile;
                    return true;
                }
            }

            tile = null;
            return false;
        }

        /// <summary>
        /// Re-renders TileViewList from the children of the current group. Every child must already
        /// have a cached tile and the current tile must be a group; either violation throws. A null
        /// CurrentTile leaves the list untouched.
        /// </summary>
        private void UpdateTileView()
        {
            if (CurrentTile != null)
            {
                var children = new List<MaterialItemTile>();

                if (CurrentTile.Item is IMaterialGroup group)
                {
                    foreach (var item in group.ChildrenList.Filter<IArchiveEntity>())
                    {
                        if (TryFindTile(item, out var subtile))
                        {
                            children.Add(subtile);
                        }
                        else
                        {
                            throw new Exception("Tile missing for child item.");
                        }
                    }
                }
                else
                {
                    throw new Exception("The current tile must represent a material group.");
                }

                // Sorting runs on the child tiles before filtering. Example: children named Steel,
                // Brass and Iron come out as Brass, Iron, Steel in ascending mode, and stay as
                // Steel, Brass, Iron with None.
                var newTiles = ApplySorting(children);
                var finalTiles = ApplyFilter(newTiles);

                // The list is cleared and refilled rather than patched, so the view always mirrors
                // the group's current children.
                TileViewList.Clear();
                foreach (var tile in finalTiles)
                {
                    TileViewList.Add(tile);
                }
            }
        }

        /// <summary>
        /// OrderBy and OrderByDescending use the default string comparer and are stable, so tiles
        /// with equal names keep their child order. Sorted results are copied into lists; with None
        /// the input comes back unchanged.
        /// </summary>
        private IEnumerable<MaterialItemTile> ApplySorting(IEnumerable<MaterialItemTile> tiles)
        {
            switch (Sorting)
            {
                case SortingMode.Ascending:
                    return tiles.OrderBy(x => x.Item.Name).ToList();

                case SortingMode.Descending:
                    return tiles.OrderByDescending(x => x.Item.Name).ToList();

                default:
                    return tiles;
            }
        }

        private IEnumerable<MaterialItemTile> ApplyFilter(IEnumerable<MaterialItemTile> tiles)
        {
            foreach (var tile in tiles)
            {
            }

            return tiles;
        }

        /// <summary>
        /// Each tile is subscribed once, when it is created, and UnsubscribeTile undoes this when
        /// the tile is removed. Subscribing twice would run every handler twice per event.
        /// </summary>
        private void SubscribeTile(MaterialItemTile tile)
        {
            tile.InteractRequested += HandleTileInteractRequested;
            tile.NavigateRequested += HandleTileNavigateRequested;
            tile.EditRequested += HandleTileEditRequested;
            tile.MarkingChanged += HandleTileMarkingChanged;
        }

        private void UnsubscribeTile(MaterialItemTile tile)
        {
            tile.InteractRequested -= HandleTileInteractRequested;
            tile.NavigateRequested -= HandleTileNavigateRequested;
            tile.EditRequested -= HandleTileEditRequested;
            tile.MarkingChanged -= HandleTileMarkingChanged;
        }

        /// <summary>
        /// True when the descendant is the ancestor itself or the ancestor appears in its parent
        /// chain. Example: material M in subgroup S under CastingMaterials gives true for S and for
        /// CastingMaterials, and false for MoldingMaterials. A null descendant gives false, and so
        /// does a null ancestor, because the walk stops before it reaches null.
        /// </summary>
        private bool DescendsFrom(IArchiveEntity descendant, IMaterialGroup ancestor)
        {
            if (descendant != null && ReferenceEquals(descendant, ancestor))
            {
                return true;
            }

            var parent = descendant?.Parent;
            while (parent != null)
            {
                if (ReferenceEquals(parent, ancestor))
                {
                    return true;
                }

                parent = parent.Parent;
            }

            return false;
        }

        private IEnumerable<MaterialItemTile> FindAncestralTiles(IEnumerable<MaterialItemTile> tiles)
        {
            var result = new List<MaterialItemTile>();
            var groups = tiles.Where(x => x.Item is IMaterialGroup);

            foreach (var tile in tiles)
            {
                var hasGroupAncestor = false;

                foreach (var group in groups)
                {
                    if (!ReferenceEquals(tile, group) &&
                        DescendsFrom(tile.Item, group.Item as IMaterialGroup))
                    {
                        hasGroupAncestor = true;
                        break;
                    }
                }

                if (!hasGroupAncestor)
                {
                    result.Add(tile);
                }
            }

            return result;
        }

        /// <summary>
        /// Only the five top-level groups of the current Root count. Any other group, and any
        /// entity that isn't a group, returns false. The list is rebuilt on each call, so it always
        /// follows the Root assigned at that moment.
        /// </summary>
        private bool IsBasicCategory(IArchiveEntity entity)
        {
            if (entity is IMaterialGroup group)
            {
                var basicGroups = new List<IMaterialGroup>
                {
                    Root.CastingMaterials,
                    Root.MoldingMaterials,
                    Root.ExothermicCompounds,
                    Root.HeatExchangeDevices,
                    Root.SpecialFluids
                };

                return basicGroups.Contains(group);
            }

            return false;
        }

        /// <summary>
        /// Deep-copies a group. The group itself is cloned, then each material child is cloned and
        /// each subgroup is cloned recursively, and all copies are linked under the new group.
        /// Children of any other type are left out. The returned copy gets no parent here; the
        /// caller attaches it.
        /// </summary>
        private IMaterialGroup CloneGroup(IMaterialGroup original)
        {
            var clone = original.Clone();

            foreach (var child in original.Children)
            {
                if (child is IMaterial childMaterial)
                {
                    childMaterial.Clone().LinkParent(clone);
                }
                else
                if (child is IMaterialGroup childGroup)
                {
                    CloneGroup(childGroup).LinkParent(clone);
                }
            }

            return clone;
        }

        /// <summary>
        /// Unmarks every descendant tile of a group, but not the tile passed in. RemoveRoutine
        /// relies on this so that only the topmost marked items stay marked. If group G and its
        /// material M are both marked, M is unmarked and removing G takes M's tile with it.
        /// </summary>
        private void UnmarkChildren(MaterialItemTile tile)
        {
            if (tile.Item is IMaterialGroup group)
            {
                foreach (var child in group.Children)
                {
                    if (TryFindTile(child, out var subtile))
                    {
                        subtile.Unmark();
                        UnmarkChildren(subtile);
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the entity up the parent chain until it meets one of the five basic
        /// categories. Example: material M in subgroup S under MoldingMaterials yields
        /// MoldingMaterials after two steps. Reaching a null parent, such as above the root,
        /// returns false with a null category.
        /// </summary>
        private bool TryFindBasicCategory(IHierarchicalEntity entity, out IMaterialGroup category)
        {
            if (entity is null)
            {
                category = null;
                return false;
            }

            if (entity is IMaterialGroup group)
            {
                if (IsBasicCategory(group))
                {
                    category = group;
                    return true;
                }
                else
                {
                    return TryFindBasicCategory(group.Parent, out category);
                }
            }

            return TryFindBasicCategory(entity.Parent, out category);
        }

        #endregion


        #region Normal Filesystem Locations

        /// <summary>
        /// Resolves the Resources folder under the user's personal folder and creates it if it is
        /// absent. CreateDirectory also creates the missing intermediate folder. This folder is the
        /// starting location of every file dialog in this panel.
        /// </summary>
        private static string CreateResourcesPath()
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var application = System.IO.Path.Combine(personal, "Ixbera");
            var directory = System.IO.Path.Combine(application, "Resources");

            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            return directory;
        }

        private static string CreateDefaultFilePath()
        {
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var application = System.IO.Path.Combine(personal, "Ixbera");
            var directory = System.IO.Path.Combine(application, "Resources");

            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            return System.IO.Path.Combine(directory, "Materials.vmd");
        }

        #endregion


        #region Coroutines

        /// <summary>
        /// Clones every marked item next to its original once both checks have run.
        /// AssertVisibleSelection may first unmark tiles outside the current group, if the user
        /// chooses to ignore them.
        /// </summary>
        private IEnumerator CloneRoutine(ICoroutineExecution execution)
        {
            yield return Coroutine.Branch(execution, AssertNoBaseCategory, nameof(AssertNoBaseCategory));
            yield return Coroutine.Branch(execution, AssertVisibleSelection, nameof(AssertVisibleSelection));

            // The marked set is copied into an array first. CreateTiles adds tiles to TileCache
            // inside the loop, and enumerating a List while it changes throws
            // InvalidOperationException.
            foreach (var tile in TileCache.Where(x => x.Marked).ToArray())
            {
                if (tile.Item is IMaterialGroup group)
                {
                    var clonedGroup = CloneGroup(group);
                    // The deep copy is linked to the original's parent, so it appears as a
                    // sibling. Tiles for the copy and all its copied contents are created
                    // afterwards from the linked copy.
                    clonedGroup.LinkParent(group.Parent);

                    CreateTiles(clonedGroup);
                }
                else
                if (tile.Item is IMaterial material)
                {
                    var clonedMaterial = material.Clone();
                    clonedMaterial.LinkParent(material.Parent);

                    CreateTiles(clonedMaterial);
                }
                else
                {
                    // An item of any other type shows the failure dialog, and the loop then goes
                    // on with the remaining tiles.
                    yield return new DialogFailure("Unknown item type.").Begin();
                }
            }

            // Clearing every mark also disables Clone, Move and Remove, through the marking
            // handler, once no tile remains marked.
            UnmarkAll();
            UpdateTileView();
        }

        /// <summary>
        /// Reparents every marked item, visible or not, into the current group after a series of
        /// checks. Any failing check shows a dialog and ends the routine before anything is moved.
        /// </summary>
        private IEnumerator MoveRoutine(ICoroutineExecution execution)
        {
            yield return Coroutine.Branch(execution, AssertNoBaseCategory, nameof(AssertNoBaseCategory));

            if (CurrentTile.Item is IMaterialGroup destination)
            {
                // The root itself is refused as a target, even though it is a group.
                if (ReferenceEquals(CurrentTile.Item, Root))
                {
                    yield return new DialogFailure("Items cannot be moved to the root level.").Begin();
                    yield break;
                }

                // This query is lazy and is evaluated again in each loop below. Reparenting
                // doesn't change marks, so every loop sees the same tiles.
                var markedTiles = TileCache.Where(x => x.Marked);

                foreach (var tile in markedTiles)
                {
                    // A marked group cannot move into itself or into anything below it, because
                    // that would make the hierarchy circular. Example: with group S marked,
                    // viewing S's subgroup T fails, because T descends from S.
                    if (tile.Item is IMaterialGroup item && DescendsFrom(destination, item))
                    {
                        yield return new DialogFailure(
                            "Items cannot be moved into their own descendants or themselves.").Begin();
                        yield break;
                    }
                }

                // The destination must lie under a basic category, and each marked item whose own
                // category can be found must share it. Example: a material under CastingMaterials
                // cannot go into a subgroup of MoldingMaterials. Marked items with no category
                // pass this check.
                if (TryFindBasicCategory(destination, out var targetCategory))
                {
                    foreach (var tile in markedTiles)
                    {
                        if (TryFindBasicCategory(tile.Item, out var sourceCategory) &&
                            !ReferenceEquals(sourceCategory, targetCategory))
                        {
                            yield return new DialogFailure(
                                "Items cannot be moved between different basic categories.").Begin();
                            yield break;
                        }
                    }
                }
                else
                {
                    yield return new DialogFailure("Item is not connected to any basic category.").Begin();
                    yield break;
                }

                // The tile cache needs no update here. Tiles are keyed by item reference and
                // UpdateTileView reads children from the groups, so the moved items' tiles are
                // found under their new parent.
                foreach (var tile in markedTiles)
                {
                    tile.Item.LinkParent(destination);
                }

                UnmarkAll();
                UpdateTileView();
            }
            else
            {
                yield return new DialogFailure("Current tile is not a group.").Begin();
            }
        }

        /// <summary>
        /// Deletes the marked items after the two checks and a yes/no confirmation. Any answer
        /// other than yes leaves everything unchanged.
        /// </summary>
        private IEnumerator RemoveRoutine(ICoroutineExecution execution)
        {
            yield return Coroutine.Branch(execution, AssertNoBaseCategory, nameof(AssertNoBaseCategory));
            yield return Coroutine.Branch(execution, AssertVisibleSelection, nameof(AssertVisibleSelection));

            var question = new DialogQuestion(
                "All marked items will be deleted from the database.\n\nDo you want to continue?",
                QuestionPhrasingType.YesNo);
            yield return question.Begin();

            if (question.Choice == true)
            {
                // First unmarks the descendants of marked groups so that only the topmost marked
                // items remain. Otherwise a material would be processed again after its group's
                // RemoveTiles had already dropped its tile.
                TileCache
                    .Where(x => x.Marked)
                    .ToList()
                    .ForEach(x => UnmarkChildren(x));

                // The snapshot is taken after the unmarking, because RemoveTiles changes TileCache
                // while the loop runs.
                var globalRemovedItems = TileCache
                    .Where(x => x.Marked)
                    .ToArray();

                foreach (var tile in globalRemovedItems)
                {
                    if (tile.Item is IMaterialGroup group)
                    {
                        var ancestor = tile.Item as IHierarchicalEntity;

                        // Tiles are removed before the item is detached, because RemoveTiles walks
                        // the group's current children to find the tiles beneath it.
                        RemoveTiles(tile);

                        // The group is detached from its parent and then its subtree is unlinked.
                        // A material, further down, only needs the detach.
                        ancestor.LinkParent(null);
                        ancestor.UnlinkSubtree();

                        // Yielding between items spreads the removal over several coroutine steps
                        // instead of doing it all in one.
                        yield return null;
                    }
                    else if (tile.Item is IMaterial material)
                    {
                        var ancestor = tile.Item as IArchiveEntity;

                        RemoveTiles(tile);

                        ancestor.LinkParent(null);

                        yield return null;
                    }
                    else
                    {
                        // An unknown type stops the routine. Items handled earlier stay removed,
                        // and the UnmarkAll and refresh below are skipped.
                        yield return new DialogFailure("Unknown archive item type.").Begin();
                        yield break;
                    }
                }

                UnmarkAll();
                UpdateTileView();
            }
        }

        /// <summary>
        /// Adds a material whose kind follows the basic category the current group lies under:
        /// casting materials, molding materials or exothermic compounds. The categories are tested
        /// in that order. The other two categories, and groups outside any category, fail with a
        /// dialog. Each branch sets execution.Result.
        /// </summary>
        private IEnumerator CreateMaterialRoutine(ICoroutineExecution execution)
        {
            Application app = Application.Instance;
            IUserInterface userInterface = app.UserInterface;

            if (CurrentTile.Item is IMaterialGroup group)
            {
                if (DescendsFrom(group, Root.CastingMaterials))
                {
                    // The new item is linked into the current group and given a placeholder name
                    // and description. Its tile is created only after linking, so the refresh
                    // finds it among the group's children.
                    var item = app.ComputationModule.CreateCastingMaterial();
                    item.Thumbnail = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMaterial.png");
                    item.LinkParent(group);
                    item.Name = "New Casting Material";
                    item.Description = "Enter description here...";

                    // The entity dialog call isn't yielded, so the routine goes on to create the
                    // tile in the same step.
                    userInterface.ShowEntityDialog(item);

                    CreateTiles(item);
                    UpdateTileView();
                    execution.Result = TaskResult.Success;
                }
                else
                if (DescendsFrom(group, Root.MoldingMaterials))
                {
                    var item = app.ComputationModule.CreateMoldingMaterial();
                    item.Thumbnail = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMaterial.png");
                    item.LinkParent(group);
                    item.Name = "New Molding Material";
                    item.Description = "Enter description here...";

                    userInterface.ShowEntityDialog(item);

                    CreateTiles(item);
                    UpdateTileView();
                    execution.Result = TaskResult.Success;
                }
                else
                if (DescendsFrom(group, Root.ExothermicCompounds))
                {
                    var item = app.ComputationModule.CreateExothermicCompound();
                    item.Thumbnail = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMaterial.png");
                    item.LinkParent(group);
                    item.Name = "New Exothermic Compound";
                    item.Description = "Enter description here...";

                    userInterface.ShowEntityDialog(item);

                    CreateTiles(item);
                    UpdateTileView();
                    execution.Result = TaskResult.Success;
                }
                else
                if (DescendsFrom(group, Root.HeatExchangeDevices) ||
                    DescendsFrom(group, Root.SpecialFluids))
                {
                    // These two categories are recognised, but new materials are refused for them.
                    yield return new DialogFailure(
                        "Adding materials to this category is currently disabled.").Begin();
                    execution.Result = TaskResult.Failure;
                }
                else
                {
                    yield return new DialogFailure(
                        "Parent must be a material group that descends from a root group.").Begin();
                    execution.Result = TaskResult.Failure;
                }
            }
            else
            {
                yield return new DialogFailure(
                    "Parent must be a material group.").Begin();
                execution.Result = TaskResult.Failure;
            }
        }

        /// <summary>
        /// Adds a subgroup only under the three material categories. The other two categories, and
        /// groups outside any category, fail with a dialog.
        /// </summary>
        private IEnumerator CreateGroupRoutine(ICoroutineExecution execution)
        {
            if (CurrentTile.Item is IMaterialGroup group)
            {
                if (DescendsFrom(group, Root.CastingMaterials) ||
                    DescendsFrom(group, Root.MoldingMaterials) ||
                    DescendsFrom(group, Root.ExothermicCompounds))
                {
                    Application app = Application.Instance;

                    // The group is created only once its name and description are accepted.
                    var dialog = new DialogMaterialGroupEditor("Enter the name and description of the new material group.", QuestionPhrasingType.OkCancel)
                    {
                        GroupName = "New Material Group",
                        GroupDescription = "Enter description here..."
                    };
                    yield return dialog.Begin();
                    if (dialog.Choice != true)
                    {
                        execution.Result = TaskResult.Failure;
                        yield break;
                    }

                    // Once the dialog is accepted, the group is created, linked into the current
                    // group and given the entered name and description before its tile is built.
                    var newGroup = app.ComputationModule.CreateMaterialGroup();
                    newGroup.Thumbnail = TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailMaterial.png");
                    newGroup.LinkParent(group);
                    newGroup.Name = dialog.GroupName;
                    newGroup.Description = dialog.GroupDescription;

                    CreateTiles(newGroup);
                    UpdateTileView();
                    execution.Result = TaskResult.Success;
                }
                else
                if (DescendsFrom(group, Root.HeatExchangeDevices) ||
                    DescendsFrom(group, Root.SpecialFluids))
                {
                    yield return new DialogFailure(
                        "Adding groups to this category is currently disabled.").Begin();
                    execution.Result = TaskResult.Failure;
                }
                else
                {
                    yield return new DialogFailure(
                        "A new material group must be child of a root group.").Begin();
                    execution.Result = TaskResult.Failure;
                }
            }
            else
            {
                yield return new DialogFailure(
                    "Parent must be a material group.").Begin();
                execution.Result = TaskResult.Failure;
            }
        }

        /// <summary>
        /// Writes Root to DatabaseFilePath, asking for a path first if none is set. Without a root
        /// the routine ends with no dialog and no result set.
        /// </summary>
        private IEnumerator SaveRoutine(ICoroutineExecution execution)
        {
            if (Root is null)
            {
                yield break;
            }

            if (string.IsNullOrEmpty(DatabaseFilePath))
            {
                // The chosen path is stored directly, so later saves reuse it without asking.
                // Cancelling leaves the path empty and ends with a failure.
                DatabaseFilePath = Application.Instance.UserInterface.ShowSaveFileDialog(
                    "Save Material Database",
                    "Material Database Files|*.vmd",
                    CreateResourcesPath());

                if (string.IsNullOrEmpty(DatabaseFilePath))
                {
                    yield return new DialogFailure("A valid filepath must be specified.").Begin();
                    execution.Result = TaskResult.Failure;
                    yield break;
                }
            }

            // The archive holds the root as its only content entity, with an empty environment.
            var content = new IEntity[] { Root };
            var environment = new IEntity[] { };
            // The status dialog stays open across two half-second waits on the execution's clock,
            // one before and one after writing, which keeps it on screen for at least a second.
            var status = new DialogStatus() { Message = "Please wait for the operation to complete..." };
            status.Open();

            yield return CoroutineTask.Wait(TimeSpan.FromMilliseconds(500), execution.Clock);

            // Writing runs synchronously inside this step, and the writer is disposed when the
            // block ends.
            using (IArchiveWriter writer = Archive.Write(
                "Material Database",
                "Ixbera GmbH",
                "Material Database",
                "Collection of Material Records",
                Timestamp.Now,
                null,
                content,
                environment))
            {
                writer.WriteToFile(DatabaseFilePath);
            }

            yield return CoroutineTask.Wait(TimeSpan.FromMilliseconds(500), execution.Clock);

            status.Close();
        }

        /// <summary>
        /// Always asks for a new path and writes a copy there, using the same archive layout as
        /// Save.
        /// </summary>
        private IEnumerator SaveAsRoutine(ICoroutineExecution execution)
        {
            if (Root is null)
            {
                yield break;
            }

            var filepath = Application.Instance.UserInterface.ShowSaveFileDialog(
                "Duplicate Material Database",
                "Material Database Files|*.vmd",
                CreateResourcesPath());

            if (string.IsNullOrEmpty(filepath))
            {
                yield return new DialogFailure("A valid filepath must be specified.").Begin();
                execution.Result = TaskResult.Failure;
                yield break;
            }

            var content = new IEntity[] { Root };
            var environment = new IEntity[] { };
            var status = new DialogStatus() { Message = "Please wait for the operation to complete..." };
            status.Open();

            yield return CoroutineTask.Wait(TimeSpan.FromMilliseconds(500), execution.Clock);

            using (IArchiveWriter writer = Archive.Write(
                "Material Database",
                "Ixbera GmbH",
                "Material Database",
                "Collection of Material Records",
                Timestamp.Now,
                null,
                content,
                environment))
            {
                writer.WriteToFile(filepath);
            }

            yield return CoroutineTask.Wait(TimeSpan.FromMilliseconds(500), execution.Clock);

            status.Close();

            // The new path becomes the database's file only after the write, so a later Save
            // targets the copy. Cancelling the dialog keeps the old path.
            DatabaseFilePath = filepath;
        }

        /// <summary>
        /// Loads a database from a chosen file and makes its root current, both in the application
        /// and in this panel.
        /// </summary>
        private IEnumerator OpenRoutine(ICoroutineExecution execution)
        {
            var filepath = Application.Instance.UserInterface.ShowOpenFileDialog(
                "Open Material Database",
                "Material Database Files|*.vmd",
                CreateResourcesPath());

            if (string.IsNullOrEmpty(filepath))
            {
                yield return new DialogFailure("A valid filepath must be specified.").Begin();
                execution.Result = TaskResult.Failure;
                yield break;
            }

            // The reader starts with an empty content array. After reading, the root is looked up
            // in reader.Content.
            var content = new IEntity[] { };

            using (IArchiveReader reader = Archive.Read(content))
            {
                // The read task runs on the user interface's high speed clock and is started with
                // Execute. The progress dialog is awaited until it returns, followed by a
                // one-second pause.
                CoroutineTask task = reader.ReadFromFile(
                    Application.Instance.UserInterface.HighSpeedClock,
                    filepath);
                task.Execute();

                yield return new DialogTask(task).Begin();
                yield return CoroutineTask.Wait(TimeSpan.FromSeconds(1));

                // Only a successful read whose content holds a database root replaces the current
                // root.
                if (task.Result == TaskResult.Success)
                {
                    if (!reader.Content.TryFind<IMaterialDatabaseRoot>(out var root))
                    {
                        yield return new DialogFailure(
                            "Unable to find database root in the specified archive.").Begin();
                        execution.Result = TaskResult.Failure;
                        yield break;
                    }

                    // The application's root is replaced before Root. The Root change handler then
                    // drops the previous root's tiles, unlinks its subtree unless it is the
                    // default database's root, and rebuilds the cache.
                    Application.Instance.MaterialDatabaseRoot = root;

                    Root = root;
                    // Remembering the path makes Save write back to the opened file.
                    DatabaseFilePath = filepath;

                    execution.Result = TaskResult.Success;
                }
                else
                {
                    yield return new DialogFailure(
                        "Reading operation was unsuccessful.").Begin();
                    execution.Result = TaskResult.Failure;
                }
            }
        }

        /// <summary>
        /// Resets the default database after an OK/Cancel warning and makes its root current.
        /// </summary>
        private IEnumerator RestoreRoutine(ICoroutineExecution execution)
        {
            var warning = new DialogQuestion(
                "Warning! The default material database will be restored. All unsaved changes are lost. This cannot be undone.",
                QuestionPhrasingType.OkCancel);
            yield return warning.Begin();

            if (warning.Choice == true)
            {
                MaterialDatabaseDefault coreDatabase = Application.Instance.DefaultMaterials;
                coreDatabase.Restore();

                Application.Instance.MaterialDatabaseRoot = coreDatabase.Root;

                Root = coreDatabase.Root;
                // Clearing the path makes the next Save ask for a file instead of overwriting the
                // one last opened or saved.
                DatabaseFilePath = null;
            }
        }

        private IEnumerator PasteRoutine(ICoroutineExecution execution)
        {
            yield break;
        }

        /// <summary>
        /// Fails when any marked tile, visible or not, is one of the five basic categories;
        /// otherwise sets Success.
        /// </summary>
        private IEnumerator AssertNoBaseCategory(ICoroutineExecution execution)
        {
            var markedTiles = TileCache.Where(x => x.Marked);

            if (markedTiles.Any(x => IsBasicCategory(x.Item)))
            {
                yield return new DialogFailure("Modifying the basic categories is not allowed.").Begin();
                execution.Result = TaskResult.Failure;
                yield break;
            }

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Finds marked tiles that are not in TileViewList and asks whether to ignore them. Yes
        /// unmarks them; No keeps them marked, so the operation includes them. The result is
        /// Success in both cases.
        /// </summary>
        private IEnumerator AssertVisibleSelection(ICoroutineExecution execution)
        {
            var markedTiles = TileCache.Where(x => x.Marked).ToArray();

            if (markedTiles.Any(x => !TileViewList.Contains(x)))
            {
                var question = new DialogQuestion(
                    "There are marked items outside of the currently visible group.\n\n" +
                    "Should these be ignored during the next operation?",
                    QuestionPhrasingType.YesNo);
                yield return question.Begin();

                if (question.Choice == true)
                {
                    markedTiles
                        .Where(x => !TileViewList.Contains(x))
                        .ToList()
                        .ForEach(x => x.Unmark());
                }
            }

            execution.Result = TaskResult.Success;
        }

        #endregion


        #region Event Handling

        /// <summary>
        /// Runs whenever Root is assigned, including the first assignment at the end of the
        /// constructor. The previous root's tiles are dropped and its subtree unlinked before the
        /// cache is rebuilt for the new root. A previous root that is the same reference as the
        /// root of Application.Instance.DefaultMaterials is left linked.
        /// </summary>
        private void HandleRootChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            if (e.PreviousValue is IMaterialDatabaseRoot oldRoot && 
                !ReferenceEquals(oldRoot, Application.Instance.DefaultMaterials.Root))
            {
                if (TryFindTile(oldRoot, out var tile))
                {
                    RemoveTiles(tile);
                }

                oldRoot.UnlinkSubtree();
            }

            RebuildTileCache();
        }

        /// <summary>
        /// Every change of CurrentTile ends here and re-renders the visible tiles: entering a
        /// group, going up a level, or a root rebuild.
        /// </summary>
        private void HandleCurrentTileChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            UpdateTileView();
        }

        /// <summary>
        /// Interaction opens a group by making its tile current, or shows the editor for a
        /// material. Other item types get a failure dialog that is opened directly.
        /// </summary>
        private void HandleTileInteractRequested(object sender, EventArgs e)
        {
            if (sender is MaterialItemTile tile)
            {
                if (tile.Item is IMaterialGroup)
                {
                    CurrentTile = tile;
                }
                else
                if (tile.Item is IMaterial material)
                {
                    Application.Instance.UserInterface.ShowEntityDialog(material);
                }
                else
                {
                    var dialog = new DialogFailure("Invalid item type.");
                    dialog.Open();
                }
            }
        }

        /// <summary>
        /// Navigation accepts group tiles only. Any other item shows a failure dialog.
        /// </summary>
        private void HandleTileNavigateRequested(object sender, EventArgs e)
        {
            if (sender is MaterialItemTile tile)
            {
                if (tile.Item is IMaterialGroup)
                {
                    CurrentTile = tile;
                }
                else
                {
                    var dialog = new DialogFailure("Invalid item type.");
                    dialog.Open();
                }
            }
        }

        /// <summary>
        /// Editing opens the entity dialog for groups and materials alike, and leaves CurrentTile
        /// unchanged.
        /// </summary>
        private void HandleTileEditRequested(object sender, EventArgs e)
        {
            if (sender is MaterialItemTile tile)
            {
                if (tile.Item is IMaterialGroup group)
                {
                    Application.Instance.UserInterface.ShowEntityDialog(group);
                }
                else
                if (tile.Item is IMaterial material)
                {
                    Application.Instance.UserInterface.ShowEntityDialog(material);
                }
                else
                {
                    var dialog = new DialogFailure("Invalid item type.");
                    dialog.Open();
                }
            }
        }

        /// <summary>
        /// Counts marked tiles across the whole cache, not just the visible ones, and enables
        /// Clone, Move and Remove when the count is above zero. Each mark change rescans the cache,
        /// so MarkAll over n visible tiles performs n scans.
        /// </summary>
        private void HandleTileMarkingChanged(object sender, EventArgs e)
        {
            var counter = 0;

            foreach (var tile in TileCache)
            {
                if (tile.Marked)
                {
                    counter++;
                }
            }

            if (counter > 0)
            {
                CloneCommand.Enabled = true;
                MoveCommand.Enabled = true;
                RemoveCommand.Enabled = true;
            }
            else
            {
                CloneCommand.Enabled = false;
                MoveCommand.Enabled = false;
                RemoveCommand.Enabled = false;
            }
        }

        #endregion

        /// <summary>
        /// None is the default value, so a new panel shows children in group order until a sort
        /// command runs.
        /// </summary>
        private enum SortingMode
        {
            None,
            Ascending,
            Descending
        }

        #region IMenuContext Implementation

        /// <summary>
        /// Showing or hiding the menu doesn't change the panel's state.
        /// </summary>
        public void OnShowMenu() { }
        public void OnHideMenu() { }

        #endregion
    }
}
