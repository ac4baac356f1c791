using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Design.Extension
{
    /// <summary>
    /// Asset listing.
    /// </summary>
    public sealed class PanelAssets : Entity, IMenuContext
    {
        /// <inheritdoc/>
        public string Caption => "Assets";

        /// <inheritdoc/>
        public string Description => "Listing of available asset files.";

        /// <summary>
        /// Gets the associated <see cref="Ixbera.Base.Binding.Project"/>.
        /// </summary>
        public Project Project { get; }

        /// <summary>
        /// Gets or sets the current <see cref="AssetCatalogTile"/>, or <c>null</c> if there is none.
        /// </summary>
        public AssetCatalogTile CurrentCatalogTile
        {
            // A value that is not an AssetCatalogTile reads back as null, so it counts as having
            // no catalog open.
            get => CurrentCatalogTileProperty.Value as AssetCatalogTile;
            set => CurrentCatalogTileProperty.Value = value;
        }

        /// <summary>
        /// Gets an enumeration of all loaded catalog files, with their associated <see cref="ArchiveFileInfo"/>.
        /// </summary>
        private IDictionary<ArchiveFileInfo, AssetCatalog> CatalogFiles { get; }

        /// <summary>
        /// Gets the menu toggle.
        /// </summary>
        public ICommandToggle MenuToggle { get; }

        /// <summary>
        /// Gets the <see cref="IListViewModel{TItem}"/> of shown tiles.
        /// </summary>
        public IEntityList TileViewList { get; }

        /// <summary>
        /// Gets the <see cref="IPropertyEntity"/> for the current asset catalog tile.
        /// </summary>
        public IPropertyEntity CurrentCatalogTileProperty { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to navigate back to the asset catalog selection.
        /// </summary>
        public ICommand NavigateUpCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to show or hide the filter panel.
        /// </summary>
        public ICommand ShowFilterCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to sort ascending by name.
        /// </summary>
        public ICommand SortAscendingCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to sort descending by name.
        /// </summary>
        public ICommand SortDescendingCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to mark all tiles.
        /// </summary>
        public ICommand MarkAllCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to unmark all tiles.
        /// </summary>
        public ICommand UnmarkAllCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to create a new asset catalog.
        /// </summary>
        public ICommand NewCatalogCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to open an asset catalog archive file.
        /// </summary>
        public ICommand OpenCatalogCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to close the current asset catalog.
        /// </summary>
        public ICommand CloseCatalogCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to save the current asset catalog.
        /// </summary>
        public ICommand SaveCatalogCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to save the current asset catalog as a new archive.
        /// </summary>
        public ICommand SaveCatalogAsCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to create a new asset.
        /// </summary>
        public ICommand CreateAssetCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to duplicate all marked assets.
        /// </summary>
        public ICommand DuplicateAssetsCommand { get; }

        /// <summary>
        /// Gets the <see cref="ICommand"/> to remove all marked assets.
        /// </summary>
        public ICommand RemoveAssetsCommand { get; }

        /// <summary>
        /// Creates a new instance of the <see cref="PanelAssets"/> class.
        /// </summary>
        /// <param name="project">The associated <see cref="Ixbera.Base.Binding.Project"/>.</param>
        public PanelAssets(Project project) : base(UniqueId.CreateFromPRNG())
        {
            // Initialization.
            Project = project;

            // Catalogs are keyed by their file info object, so two infos for the same file are
            // stored as two separate entries.
            CatalogFiles = new Dictionary<ArchiveFileInfo, AssetCatalog>();
            TileViewList = new EntityList();

            // Commands.
            MenuToggle = AddFeature(new CommandToggle
            {
                Caption = Caption,
                Description = Description,
                Glyph = GlyphType.AssetDatabase,
                Hotkey = new Hotkey("F9"),
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
                Requirements = 2ul,
            });

            // Starting at null means the panel opens on the catalog list. The change handler is
            // bound later, so this first value starts no rebuild.
            CurrentCatalogTileProperty = AddFeature(new PropertyEntity
            {
                Caption = Format.Caption(nameof(CurrentCatalogTile)),
                Value = null,
            });

            NavigateUpCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(NavigateUp)),
                Description = $"Navigates back to the asset catalog selection.",
                Glyph = GlyphType.ItemStepOut,
                Hotkey = new Hotkey("Control + A"),
                Action = NavigateUp,
            });

            ShowFilterCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(ShowFilter)),
                Description = $"Shows the current filter settings.",
                Glyph = GlyphType.ItemFilter,
                Hotkey = new Hotkey("Control + A"),
                Action = ShowFilter,
            });

            SortAscendingCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(SortAscending)),
                Description = "Sorts items in ascending order.",
                Glyph = GlyphType.ItemSortAscending,
                Hotkey = new Hotkey("Control + A"),
                Action = SortAscending,
            });

            SortDescendingCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(SortDescending)),
                Description = "Sorts items in descending order.",
                Glyph = GlyphType.ItemSortDescending,
                Hotkey = new Hotkey("Control + A"),
                Action = SortDescending,
            });

            MarkAllCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(MarkAll)),
                Description = "Marks all items.",
                Glyph = GlyphType.ItemMarkAll,
                Hotkey = new Hotkey("Control + A"),
                Action = MarkAll,
            });

            UnmarkAllCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(UnmarkAll)),
                Description = "Unmarks all items.",
                Glyph = GlyphType.ItemMarkNone,
                Hotkey = new Hotkey("Control + A"),
                Action = UnmarkAll,
            });

            NewCatalogCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(NewCatalog)),
                Description = $"Creates a new asset catalog.",
                Glyph = GlyphType.ProjectNew,
                Hotkey = new Hotkey("Control + A"),
                Action = NewCatalog,
            });

            OpenCatalogCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(OpenCatalog)),
                Description = $"Opens an asset catalog archive.",
                Glyph = GlyphType.AssetLoad,
                Hotkey = new Hotkey("Control + A"),
                Action = OpenCatalog,
            });

            // Catalog-dependent commands start disabled. UpdateCommandStates at the end of the
            // constructor sets their first real state.
            CloseCatalogCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(CloseCatalog)),
                Description = "Closes the current asset catalog.",
                Glyph = GlyphType.AssetUnload,
                Hotkey = new Hotkey("Control + A"),
                Action = CloseCatalog,
                Enabled = false,
            });

            SaveCatalogCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(SaveCatalog)),
                Description = "Saves the changes made to the current asset catalog.",
                Glyph = GlyphType.ProjectSave,
                Hotkey = new Hotkey("Control + A"),
                Action = SaveCatalog,
                Enabled = false
            });

            SaveCatalogAsCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(SaveCatalogAs)),
                Description = $"Saves the current catalog as a new asset catalog archive.",
                Glyph = GlyphType.ProjectSaveAsCopy,
                Hotkey = new Hotkey("Control + A"),
                Action = SaveCatalogAs,
                Enabled = false
            });

            CreateAssetCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(CreateAsset)),
                Description = "Creates a new asset in the current asset catalog.",
                Glyph = GlyphType.ItemCreate,
                Hotkey = new Hotkey("Control + A"),
                Action = CreateAsset,
                Enabled = false,
            });

            DuplicateAssetsCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(DuplicateAssets)),
                Description = $"Duplicates the marked assets in the current asset catalog.",
                Glyph = GlyphType.ItemDuplicate,
                Hotkey = new Hotkey("Control + A"),
                Action = DuplicateAssets,
                Enabled = false,
            });

            RemoveAssetsCommand = AddFeature(new Command
            {
                Caption = Format.Caption(nameof(RemoveAssets)),
                Description = $"Removes marked assets from the current asset catalog.",
                Glyph = GlyphType.ItemRemove,
                Hotkey = new Hotkey("Control + A"),
                Action = RemoveAssets,
                Enabled = false,
            });

            // Event binding.
            CurrentCatalogTileProperty.ValueChanged += HandleCurrentCatalogTileChanged;

            // Finalization.
            UpdateCommandStates();
        }

        /// <summary>
        /// Adds the given catalog to the user interface.
        /// </summary>
        /// <param name="catalog">The <see cref="AssetCatalog"/> to add.</param>
        /// <param name="info">The <see cref="ArchiveFileInfo"/> associated with the catalog.</param>
        /// <returns>The created <see cref="AssetCatalogTile"/>.</returns>
        public AssetCatalogTile AddCatalog(AssetCatalog catalog, ArchiveFileInfo info)
        {
            // The indexer replaces any catalog already stored under the same info without an
            // error. A tile is still created every time, so the same catalog can be shown twice.
            CatalogFiles[info] = catalog;
            return CreateTile(info, catalog);
        }

        /// <summary>
        /// Navigates back to the asset catalog selection.
        /// </summary>
        public void NavigateUp()
        {
            // Navigation runs as a queued task, so it takes effect after any task already queued,
            // such as a rebuild in progress.
            Application.Instance.Tasks.Enqueue(new CoroutineTask(NavigateUpRoutine, nameof(NavigateUpRoutine)));
        }

        /// <summary>
        /// Shows the current filter settings.
        /// </summary>
        public void ShowFilter()
        {
            var ui = Application.Instance.UserInterface;

            // The filter belongs to the current catalog, so with no catalog open there is nothing
            // to show.
            if (CurrentCatalogTile is not null)
            {
                ui.ShowEntityDialog(CurrentCatalogTile.Item.Filter);
            }
        }

        /// <summary>
        /// Sorts items in ascending order.
        /// </summary>
        public void SortAscending()
        {
            RebuildTileView(reversed: false);
        }

        /// <summary>
        /// Sorts items in descending order.
        /// </summary>
        public void SortDescending()
        {
            RebuildTileView(reversed: true);
        }

        /// <summary>
        /// Marks all items.
        /// </summary>
        public void MarkAll()
        {
            // Only the tile kind of the current view is marked: catalog tiles in the list, asset
            // tiles inside a catalog.
            if (CurrentCatalogTile is null)
            {
                TileViewList.Filter<AssetCatalogTile>().ToList().ForEach(x => x.Marked = true);
            }
            else
            {
                TileViewList.Filter<AssetTile>().ToList().ForEach(x => x.Marked = true);
            }
        }

        /// <summary>
        /// Unmarks all items.
        /// </summary>
        public void UnmarkAll()
        {
            if (CurrentCatalogTile is null)
            {
                TileViewList.Filter<AssetCatalogTile>().ToList().ForEach(x => x.Marked = false);
            }
            else
            {
                TileViewList.Filter<AssetTile>().ToList().ForEach(x => x.Marked = false);
            }
        }

        /// <summary>
        /// Creates a new asset catalog.
        /// </summary>
        public void NewCatalog()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(NewCatalogRoutine, nameof(NewCatalogRoutine)));
        }

        /// <summary>
        /// Opens an asset catalog archive.
        /// </summary>
        public void OpenCatalog()
        {
            // A catalog can only be opened from the catalog list. The call is ignored while a
            // catalog is shown.
            if (CurrentCatalogTile is null)
            {
                AssetFileHelper.Open();
            }
        }

        /// <summary>
        /// Closes the current catalog.
        /// </summary>
        public void CloseCatalog()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(CloseCatalogRoutine, nameof(CloseCatalogRoutine)));
        }

        /// <summary>
        /// Saves the current catalog.
        /// </summary>
        public void SaveCatalog()
        {
            // This repeats the rule behind the enabled state, so a save called directly without
            // write access does nothing.
            if (CurrentCatalogTile is not null && CurrentCatalogTile.Item.WriteAccess)
            {
                AssetFileHelper.Save(CurrentCatalogTile.Item, CurrentCatalogTile.FileInfo);
            }
        }

        /// <summary>
        /// Saves the current catalog as a new archive.
        /// </summary>
        public void SaveCatalogAs()
        {
            if (CurrentCatalogTile is not null && CurrentCatalogTile.Item.WriteAccess)
            {
                AssetFileHelper.SaveAs(CurrentCatalogTile.Item, CurrentCatalogTile.FileInfo);
            }
        }

        /// <summary>
        /// Creates a new asset.
        /// </summary>
        public void CreateAsset()
        {
            if (CurrentCatalogTile is not null)
            {
                // If Item is null, asset is null and CreateTile throws ArgumentNullException.
                var asset = CurrentCatalogTile.Item?.Create();
                CreateTile(asset);
            }
        }

        /// <summary>
        /// Duplicates all marked assets in the current catalog.
        /// </summary>
        public void DuplicateAssets()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(DuplicateAssetsRoutine, nameof(DuplicateAssetsRoutine)));
        }

        /// <summary>
        /// Removes all marked assets from the current catalog.
        /// </summary>
        public void RemoveAssets()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(RemoveAssetsRoutine, nameof(RemoveAssetsRoutine)));
        }

        /// <summary>
        /// Binds events to the given <see cref="AssetCatalogTile"/>.
        /// </summary>
        private void SubscribeTile(AssetCatalogTile tile)
        {
            tile.InteractRequested += HandleTileInteractRequested;
            tile.MarkingChanged += HandleMarkingChanged;
        }

        /// <summary>
        /// Binds events to the given <see cref="AssetTile"/>.
        /// </summary>
        private void SubscribeTile(AssetTile tile)
        {
            tile.InteractRequested += HandleTileInteractRequested;
            tile.MarkingChanged += HandleMarkingChanged;
        }

        /// <summary>
        /// Unbinds events from the given <see cref="AssetCatalogTile"/>.
        /// </summary>
        private void UnsubscribeTile(AssetCatalogTile tile)
        {
            tile.InteractRequested -= HandleTileInteractRequested;
            tile.MarkingChanged -= HandleMarkingChanged;
        }

        /// <summary>
        /// Unbinds events from the given <see cref="AssetTile"/>.
        /// </summary>
        private void UnsubscribeTile(AssetTile tile)
        {
            tile.InteractRequested -= HandleTileInteractRequested;
            tile.MarkingChanged -= HandleMarkingChanged;
        }

        /// <summary>
        /// Clears the tile view.
        /// </summary>
        private void ClearTileView()
        {
            // ToList copies the tiles before removing them, so TileViewList is not changed while
            // it is being enumerated.
            TileViewList.Filter<AssetCatalogTile>().ToList().ForEach(x => RemoveTile(x));
            TileViewList.Filter<AssetTile>().ToList().ForEach(x => RemoveTile(x));
        }

        /// <summary>
        /// Rebuilds the tile view.
        /// </summary>
        /// <param name="reversed">Whether the tiles are sorted in descending order.</param>
        private void RebuildTileView(bool reversed = false)
        {
            // The sort direction is captured in the lambda, so a later call cannot change the
            // direction of a rebuild already queued.
            Application.Instance.Tasks.Enqueue(new CoroutineTask((ex) => RebuildTileViewRoutine(ex, reversed), nameof(RebuildTileViewRoutine)));
        }

        /// <summary>
        /// Creates a new asset tile toward the user interface.
        /// </summary>
        private AssetTile CreateTile(Asset asset)
        {
            if (asset is null)
            {
                throw new ArgumentNullException(nameof(asset));
            }

            // Each new tile is added at the end of TileViewList. Sort order comes only from the
            // order in which RebuildTileViewRoutine creates tiles.
            var result = new AssetTile(asset);
            result.Initialize(new EntityList());
            SubscribeTile(result);

            TileViewList.Add(result);
            return result;
        }

        /// <summary>
        /// Creates a new catalog tile toward the user interface.
        /// </summary>
        private AssetCatalogTile CreateTile(ArchiveFileInfo info, AssetCatalog catalog)
        {
            if (catalog is null)
            {
                throw new ArgumentNullException(nameof(catalog));
            }

            var result = new AssetCatalogTile(info, catalog);
            result.Initialize(new EntityList());
            SubscribeTile(result);

            TileViewList.Add(result);
            return result;
        }

        /// <summary>
        /// Removes the given asset tile from the user interface.
        /// </summary>
        private void RemoveTile(AssetTile assetTile)
        {
            if (assetTile is null)
            {
                throw new ArgumentNullException(nameof(assetTile));
            }

            // The tile is taken out of the list before its events are unbound and it is destroyed,
            // so the view never holds a destroyed tile.
            TileViewList.Remove(assetTile);
            UnsubscribeTile(assetTile);

            assetTile.Destroy();
        }
        /// <summary>
        /// Removes the given catalog tile from the user interface.
        /// </summary>
        private void RemoveTile(AssetCatalogTile catalogTile)
        {
            if (catalogTile is null)
            {
                throw new ArgumentNullException(nameof(catalogTile));
            }

            TileViewList.Remove(catalogTile);
            UnsubscribeTile(catalogTile);

            catalogTile.Destroy();
        }

        /// <summary>
        /// Applies the current filter to all asset tiles.
        /// </summary>
        private void ApplyFilter()
        {
            // Only asset tiles are filtered. Tiles the filter rejects are hidden, not removed, so
            // their Marked state still counts for duplicate and remove.
            if (CurrentCatalogTile is not null && CurrentCatalogTile.Item?.Filter is IAssetFilter filter)
            {
                TileViewList.Filter<AssetTile>().ToList().ForEach(tile => tile.Visible = filter.Apply(tile.Item));
            }
        }

        /// <summary>
        /// Disables all commands.
        /// </summary>
        private void DisableCommands()
        {
            NavigateUpCommand.Enabled = false;
            ShowFilterCommand.Enabled = false;
            SortAscendingCommand.Enabled = false;
            SortDescendingCommand.Enabled = false;
            MarkAllCommand.Enabled = false;
            UnmarkAllCommand.Enabled = false;
            NewCatalogCommand.Enabled = false;
            OpenCatalogCommand.Enabled = false;
            CloseCatalogCommand.Enabled = false;
            SaveCatalogCommand.Enabled = false;
            SaveCatalogAsCommand.Enabled = false;
            CreateAssetCommand.Enabled = false;
            DuplicateAssetsCommand.Enabled = false;
            RemoveAssetsCommand.Enabled = false;
        }

        /// <summary>
        /// Updates the state of applicable commands.
        /// </summary>
        private void UpdateCommandStates()
        {
            // The marking flags are read from the tiles now in the view, so they only describe
            // what the rebuild has shown. hasMarkingCatalog is computed but no command state uses
            // it.
            var hasMarkingCatalog = TileViewList.Filter<AssetCatalogTile>().Any(tile => tile.Marked);
            var hasMarkingAsset = TileViewList.Filter<AssetTile>().Any(tile => tile.Marked);

            var noCatalog = CurrentCatalogTile is null;
            // Write access is read only when a catalog is current, so Item is not dereferenced
            // when there is none.
            var allowWrite = !noCatalog && CurrentCatalogTile.Item.WriteAccess;

            NavigateUpCommand.Enabled = !noCatalog;
            ShowFilterCommand.Enabled = !noCatalog;
            SortAscendingCommand.Enabled = true;
            SortDescendingCommand.Enabled = true;
            MarkAllCommand.Enabled = true;
            UnmarkAllCommand.Enabled = true;
            NewCatalogCommand.Enabled = noCatalog;
            OpenCatalogCommand.Enabled = noCatalog;
            CloseCatalogCommand.Enabled = !noCatalog;
            SaveCatalogCommand.Enabled = allowWrite;
            SaveCatalogAsCommand.Enabled = allowWrite;
            CreateAssetCommand.Enabled = !noCatalog;
            // Duplicate and remove depend only on marked asset tiles. They are never enabled while
            // the catalog list is shown, because that list holds no AssetTile.
            DuplicateAssetsCommand.Enabled = hasMarkingAsset;
            RemoveAssetsCommand.Enabled = hasMarkingAsset;
        }

        /// <summary>
        /// A task routine that navigates back to the asset catalog selection.
        /// </summary>
        private IEnumerator NavigateUpRoutine(ICoroutineExecution execution)
        {
            CurrentCatalogTile = null;
            yield break;
        }

        /// <summary>
        /// A task routine that creates a new asset catalog.
        /// </summary>
        private IEnumerator NewCatalogRoutine(ICoroutineExecution execution)
        {
            var catalog = new Obnevo.CatalogTeleFeeder();
            catalog.Initialize(new EntityList());

            // A new catalog has no backing file yet, so every argument of its file info is null.
            // It is only tracked in CatalogFiles, keyed by this new info object.
            var info = new ArchiveFileInfo(null, null, null);
            info.Initialize(new EntityList());

            AddCatalog(catalog, info);
            yield break;
        }

        /// <summary>
        /// A task routine that closes the current catalog, with before first asking to save changes.
        /// </summary>
        private IEnumerator CloseCatalogRoutine(ICoroutineExecution execution)
        {
            if (CurrentCatalogTile is AssetCatalogTile currentTile)
            {
                if (currentTile.Item.WriteAccess)
                {
                    var question = new DialogQuestion($"Do you want to save the current catalog?", QuestionPhrasingType.YesNo);
                    // The routine waits for the dialog to close before it reads Choice.
                    yield return question.Begin(null);

                    if (question.Choice == true)
                    {
                        // Closing goes on after this save whatever its result, because the save
                        // result is not checked.
                        yield return AssetFileHelper.BeginSave(currentTile.Item, currentTile.FileInfo, true);
                    }
                }

                // The file entry is removed and destroyed whatever the answer to the save question
                // is, and after any save has finished. Choosing No drops the unsaved changes.
                CatalogFiles.Remove(currentTile.FileInfo);
                currentTile.FileInfo.Destroy();

                // Clearing the current tile fires HandleCurrentCatalogTileChanged, which rebuilds
                // the catalog list without the closed catalog.
                CurrentCatalogTile = null;
            }
        }

        /// <summary>
        /// A task routine that duplicates all marked assets in the current catalog.
        /// </summary>
        private IEnumerator DuplicateAssetsRoutine(ICoroutineExecution execution)
        {
            if (CurrentCatalogTile is not null)
            {
                var catalog = CurrentCatalogTile.Item;

                Action<AssetTile> duplicate = (tile) =>
                {
                    var newAsset = catalog.Duplicate(tile.Item);
                    CreateTile(newAsset);
                };

                // The marked tiles are copied first. New duplicate tiles are added to TileViewList
                // during the loop, and they are not themselves duplicated again in this pass.
                TileViewList
                    .Filter<AssetTile>()
                    .Where(x => x.Marked)
                    .ToList()
                    .ForEach(duplicate);
            }

            yield break;
        }

        /// <summary>
        /// A task routine that removes all marked assets from the current catalog.
        /// </summary>
        private IEnumerator RemoveAssetsRoutine(ICoroutineExecution execution)
        {
            if (CurrentCatalogTile is not null)
            {
                var catalog = CurrentCatalogTile.Item;

                Action<AssetTile> remove = (tile) =>
                {
                    // The asset is removed from the catalog before its tile is destroyed, so the
                    // model and the view stay in step for each item.
                    catalog.Remove(tile.Item);
                    RemoveTile(tile);
                };

                // The marked tiles are copied first because RemoveTile takes each one out of
                // TileViewList during the loop.
                TileViewList
                    .Filter<AssetTile>()
                    .Where(x => x.Marked)
                    .ToList()
                    .ForEach(remove);
            }

            yield break;
        }

        /// <summary>
        /// A task routine that rebuilds the entire tile view.
        /// </summary>
        private IEnumerator RebuildTileViewRoutine(ICoroutineExecution execution, bool reversed)
        {
            // Commands stay disabled while the rebuild runs over several frames, so no command can
            // act on a half-built list. UpdateCommandStates at the end turns them back on.
            DisableCommands();
            // Both tile kinds are cleared, because the view may be switching between the catalog
            // list and the asset list of one catalog.
            ClearTileView();

            if (CurrentCatalogTile is null)
            {
                var orderedCatalogs = reversed
                    ? CatalogFiles.OrderByDescending(x => x.Value.Name)
                    : CatalogFiles.OrderBy(x => x.Value.Name);

                foreach (var kv in orderedCatalogs)
                {
                    CreateTile(kv.Key, kv.Value);
                    // Yielding after each tile spreads a large rebuild over several task steps,
                    // one tile per step.
                    yield return null;
                }
            }
            else
            {
                // If the current catalog has a null Item, orderedAssets is null and the foreach
                // below throws.
                var orderedAssets = reversed
                    ? CurrentCatalogTile.Item?.Assets.OrderByDescending(x => x.Name)
                    : CurrentCatalogTile.Item?.Assets.OrderBy(x => x.Name);

                foreach (var asset in orderedAssets)
                {
                    CreateTile(asset);
                    yield return null;
                }

                ApplyFilter();
            }

            // This is the only place the command states are recomputed after navigation or a sort.
            // If the routine stops before it is reached, every command stays disabled.
            UpdateCommandStates();
        }

        /// <inheritdoc/>
        public void OnShowMenu()
        {

        }

        /// <inheritdoc/>
        public void OnHideMenu()
        {

        }

        /// <summary>
        /// Event handler for <see cref="ValueChangedHandler{TValue}"/> of <see cref="CurrentCatalogTile"/>.
        /// </summary>
        private void HandleCurrentCatalogTileChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            // The filter handler moves with the current catalog, so only the shown catalog's
            // filter changes can reapply visibility. Without the unsubscribe, a catalog that is no
            // longer shown would keep filtering the tiles of the next one.
            if (e.PreviousValue is AssetCatalogTile previousCatalogTile)
            {
                previousCatalogTile.Item.Filter.ConfigChanged -= HandleFilterChanged;
            }

            if (e.CurrentValue is AssetCatalogTile currentCatalogTile)
            {
                currentCatalogTile.Item.Filter.ConfigChanged += HandleFilterChanged;
            }

            // Any change of the current tile, including to null, rebuilds the view in ascending
            // order, so a descending sort made earlier is not kept after opening or leaving a
            // catalog.
            RebuildTileView(reversed: false);
        }

        /// <summary>
        /// Event handler for <see cref="AssetCatalogTile.InteractRequested"/> and <see cref="AssetTile.InteractRequested"/>.
        /// </summary>
        private void HandleTileInteractRequested(object sender, EventArgs e)
        {
            if (sender is AssetTile assetTile)
            {
                Application.Instance.UserInterface.ShowEntityDialog(assetTile.Item);
            }
            else if (sender is AssetCatalogTile catalogTile)
            {
                // Opening a catalog tile makes it current, which through the property change
                // switches the view to its assets.
                CurrentCatalogTile = catalogTile;
            }
        }

        /// <summary>
        /// Event handler for <see cref="AssetCatalogTile.EditRequested"/> and <see cref="AssetTile.EditRequested"/>.
        /// </summary>
        private void HandleTileEditRequested(object sender, EventArgs e)
        {
            var ui = Application.Instance.UserInterface;

            if (sender is AssetTile assetTile)
            {
                ui.ShowEntityDialog(assetTile.Item);
            }
            else if (sender is AssetCatalogTile catalogTile)
            {
                ui.ShowEntityDialog(catalogTile.Item);
            }
        }

        /// <summary>
        /// Event handler for <see cref="ITile.MarkingChanged"/>.
        /// </summary>
        private void HandleMarkingChanged(object sender, EventArgs e)
        {
            UpdateCommandStates();
        }

        /// <summary>
        /// Event handler for <see cref="Binding.Entity.ConfigChanged"/> of <see cref="IAssetFilter"/> instance.
        /// </summary>
        private void HandleFilterChanged(object sender, EventArgs e)
        {
            ApplyFilter();
        }
    }
}
