/*
 * Manages the single current Project: it creates, opens, imports, saves, exports and closes it,
 * and it builds a browsable list of archive tiles from directories the user chooses. Each public
 * command method only queues a CoroutineTask on Application.Instance.Tasks. The queued routines
 * then run small step routines in order, and these steps share one OperationState: each reads what
 * an earlier step stored there (file path, manifest, password) and sets the execution Result. The
 * options live in a property feature, and whenever the options object is replaced,
 * HandleOptionsChanged moves the change handlers over to it, so edits to sorting, filter and
 * directories re-sort, rescan and re-save the options file. The tile list is rebuilt in two
 * stages: UpdateTileCacheRoutine probes files into TileCache, then UpdateThumbnailList sorts them
 * and flags their visibility into TileList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Scripting;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Engine;

using IO = System.IO;
using IOPath = System.IO.Path;

namespace Ixbera.Main
{
    public sealed class ArchiveManager : PresentableEntity
    {
        /// <summary>
        /// Manifest format names. TryCreateTile, ProbeArchiveRoutine and ReadArchiveRoutine compare
        /// Manifest.Format with the project and template values to decide whether an archive can be
        /// loaded, and the save routines pass one of them as the format of the archive they write.
        /// </summary>
        public const string FormatProject = "Ixbera Project File";
        public const string FormatTemplate = "Ixbera Template File";
        public const string FormatAsset = "Ixbera Asset File";

        /// <summary>
        /// Reads through OptionsProperty with an 'as' cast, so it yields null if the property holds
        /// a value that is not ArchiveManagerOptions. The private setter assigns through the
        /// property, so a replacement reaches the property's ValueChanged subscribers, including
        /// HandleOptionsChanged.
        /// </summary>
        public ArchiveManagerOptions Options
        {
            get { return OptionsProperty.Value as ArchiveManagerOptions; }
            private set { OptionsProperty.Value = value; }
        }

        /// <summary>
        /// The one open project, or null when none is open. The save and export routines return
        /// early on null, and CloseCurrentProjectRoutine clears it before it destroys the old
        /// project.
        /// </summary>
        public Project CurrentData { get; private set; }

        /// <summary>
        /// All tiles built by the last directory scan, before sorting and filtering. It is null
        /// until the first UpdateTileCacheRoutine finishes, and each later scan replaces it as a
        /// whole instead of editing it.
        /// </summary>
        private IEnumerable<ArchiveTile> TileCache { get; set; }

        public IPropertyEntity OptionsProperty { get; }

        /// <summary>
        /// The list shown to the user. UpdateThumbnailList clears it and refills it with TileCache
        /// in sorted order, hidden tiles included; only each tile's Visible flag marks the ones the
        /// filter rejected.
        /// </summary>
        public IEntityList TileList { get; }

        /// <summary>
        /// State handed to a batch plugin's script under the name "pluginState".
        /// BatchProcessingRoutine fills CurrentProject and ProjectFilename, and after the plugin
        /// has run it checks Task to decide whether to wait on a coroutine the script started.
        /// </summary>
        public class ScriptPluginVisitor
        {
            public CoroutineTask Task { get; set; }
            public Project CurrentProject { get; set; }
            public string ProjectFilename { get; set; }
        }

        /// <summary>
        /// One instance is shared by all step routines of a single New, Open, Import or Close
        /// operation. OpenFileDialogRoutine may fill Filepath, ProbeArchiveRoutine sets Manifest
        /// and QueryPasswordRoutine sets Password, while Interactive decides at every step between
        /// showing dialogs and writing log messages.
        /// </summary>
        public class OperationState
        {
            public string Filepath { get; set; }
            public string Password { get; set; }
            public bool Interactive { get; set; }
            public IArchiveManifest Manifest { get; set; }
        }

        /// <summary>
        /// Builds the options file path Ixbera/Common/ArchiveManager.dat under the user's Personal
        /// folder, and on every call creates the Common folder if it is missing. SaveOptionsRoutine
        /// and RestoreOptionsRoutine both use this path.
        /// </summary>
        public static string GetOptionsFilepath()
        {
            String appData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            String commonAppFolder = IOPath.Combine(appData, "Ixbera", "Common");
            if (IO.Directory.Exists(commonAppFolder) == false)
                IO.Directory.CreateDirectory(commonAppFolder);

            String projFile = IOPath.Combine(commonAppFolder, "ArchiveManager.dat");

            return projFile;
        }

        /// <summary>
        /// Returns the Ixbera/Projects folder under the Personal folder and creates it if it is
        /// absent. The open and save dialogs start in this folder.
        /// </summary>
        public static string GetProjectsPath()
        {
            String appData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            String commonAppFolder = IOPath.Combine(appData, "Ixbera", "Projects");
            if (IO.Directory.Exists(commonAppFolder) == false)
                IO.Directory.CreateDirectory(commonAppFolder);

            return commonAppFolder;
        }

        /// <summary>
        /// Unlike the other folders, this one sits under CommonApplicationData, the machine-wide
        /// data folder, rather than under the user's Personal folder. The folder is created if it
        /// is missing.
        /// </summary>
        public static string GetExamplesPath()
        {
            String commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            String vmFolder = IOPath.Combine(commonAppData, "Ixbera", "Examples");
            if (IO.Directory.Exists(vmFolder) == false)
                IO.Directory.CreateDirectory(vmFolder);

            return vmFolder;
        }

        /// <summary>
        /// Returns Ixbera/Assets under the Personal folder and creates it first if it does not
        /// exist.
        /// </summary>
        public static string GetAssetsPath()
        {
            String appData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            String commonAppFolder = IOPath.Combine(appData, "Ixbera", "Assets");
            if (IO.Directory.Exists(commonAppFolder) == false)
                IO.Directory.CreateDirectory(commonAppFolder);

            return commonAppFolder;
        }

        /// <summary>
        /// Gives the manager a fresh id from UniqueId.CreateFromPRNG.
        /// </summary>
        public ArchiveManager() : this(UniqueId.CreateFromPRNG())
        {
        }

        public ArchiveManager(UniqueId id) : base(id)
        {
            // Initialize members.
            CurrentData = null;

            // Initialize the options feature.
            var options = new PropertyEntity
            {
                Caption = Format.Caption("Options"),
                Type = typeof(ArchiveManagerOptions)
            };
            // The same object is held under two interfaces: it is added to this entity as a
            // feature, and it is kept as the property that stores the options.
            IFeature optionsFeature = options;

            OptionsProperty = options;
            AddFeature(optionsFeature);
            // The handler is attached before the first options object is assigned, so that this
            // assignment can reach HandleOptionsChanged and hook the sort, filter and directory
            // handlers onto the initial options.
            OptionsProperty.ValueChanged += HandleOptionsChanged;
            OptionsProperty.Value = new ArchiveManagerOptions();

            // Initialize the tile entity list.
            TileList = new EntityList();
        }

        /// <summary>
        /// Starts an interactive new project with no preset path or password, and discards the task
        /// handle.
        /// </summary>
        public void New()
        {
            BeginNew(null, null, true);
        }

        /// <summary>
        /// Packs the arguments into an OperationState and queues NewRoutine. The returned task lets
        /// a caller wait for it and read its Result. NewRoutine itself reads only Interactive, and
        /// only through CloseCurrentProjectRoutine; the path and password are stored but not used
        /// by that routine.
        /// </summary>
        public CoroutineTask BeginNew(String filepath, String password, Boolean interactive)
        {
            var operation = new OperationState { Filepath = filepath, Password = password, Interactive = interactive };

            var task = new CoroutineTask(execution => NewRoutine(execution, operation), nameof(NewRoutine));
            Application.Instance.Tasks.Enqueue(task);

            return task;
        }

        /// <summary>
        /// Starts an interactive open. Because the path is null, OpenFileDialogRoutine asks the
        /// user for the file.
        /// </summary>
        public void Open()
        {
            BeginOpen(null, null, true);
        }

        /// <summary>
        /// Queues OpenRoutine with the given path, password and mode. BatchProcessingRoutine calls
        /// this with interactive set to false and polls the returned task until it terminates.
        /// HandleTileInteracted calls it with a tile's path.
        /// </summary>
        public CoroutineTask BeginOpen(String filepath, String password, Boolean interactive)
        {
            var operation = new OperationState { Filepath = filepath, Password = password, Interactive = interactive };

            var task = new CoroutineTask(execution => OpenRoutine(execution, operation), nameof(OpenRoutine));
            Application.Instance.Tasks.Enqueue(task);

            return task;
        }

        public void Import()
        {
            BeginImport(null, null, true);
        }

        /// <summary>
        /// Has the same shape as BeginOpen but queues ImportRoutine. That routine runs the same
        /// steps and differs only in the extra argument to its read step and in not resetting the
        /// views.
        /// </summary>
        public CoroutineTask BeginImport(String filepath, String password, Boolean interactive)
        {
            var operation = new OperationState { Filepath = filepath, Password = password, Interactive = interactive };

            var task = new CoroutineTask(execution => ImportRoutine(execution, operation), nameof(ImportRoutine));
            Application.Instance.Tasks.Enqueue(task);

            return task;
        }

        /// <summary>
        /// Queues SaveProjectAsCopyRoutine. The path chosen for the copy becomes the project's
        /// stored path.
        /// </summary>
        public void SaveAsCopy()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(SaveProjectAsCopyRoutine, nameof(SaveProjectAsCopyRoutine)));
        }

        /// <summary>
        /// Queues the routine that writes the project in template format to a .vmt file.
        /// </summary>
        public void SaveAsTemplate()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(SaveProjectAsTemplateRoutine, nameof(SaveProjectAsTemplateRoutine)));
        }

        /// <summary>
        /// Queues the JSON export. It uses a dialog-chosen path and leaves the stored project path
        /// as it was.
        /// </summary>
        public void ExportToJson()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(ExportProjectToJsonRoutine, nameof(ExportProjectToJsonRoutine)));
        }

        /// <summary>
        /// Queues SaveProjectRoutine, which asks for a path only when the project has none.
        /// </summary>
        public void Save()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(SaveProjectRoutine, nameof(SaveProjectRoutine)));
        }

        public void Close()
        {
            BeginClose(true);
        }

        /// <summary>
        /// Queues CloseCurrentProjectRoutine on its own. With interactive set to false the project
        /// is dropped without asking. BatchProcessingRoutine yields the returned task after its
        /// last project.
        /// </summary>
        public CoroutineTask BeginClose(Boolean interactive)
        {
            var operation = new OperationState { Interactive = interactive };

            var task = new CoroutineTask(execution => CloseCurrentProjectRoutine(execution, operation), nameof(CloseCurrentProjectRoutine));
            Application.Instance.Tasks.Enqueue(task);

            return task;
        }

        /// <summary>
        /// Queues the dialog that edits Options.DirectoryList. Changes to that list reach
        /// HandleDirectoryListChanged.
        /// </summary>
        public void Browse()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(BrowseFolderRoutine, nameof(BrowseFolderRoutine)));
        }

        /// <summary>
        /// Queues a rescan of the directories followed by re-sorting and filtering. The directory
        /// handlers call this after any change to the directory entries.
        /// </summary>
        public void Refresh()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(RefreshTilesRoutine, nameof(RefreshTilesRoutine)));
        }

        /// <summary>
        /// Queues the batch flow: choose a folder, choose a plugin, then run the plugin over every
        /// project in the folder.
        /// </summary>
        public void Batch()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(StartBatchProcessingRoutine, nameof(StartBatchProcessingRoutine)));
        }

        /// <summary>
        /// Queues a write of the options. The sorting, filter and directory handlers call this
        /// after every change, so each edit writes the whole options archive again.
        /// </summary>
        public void SaveOptions()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(SaveOptionsRoutine, nameof(SaveOptionsRoutine)));
        }

        /// <summary>
        /// Queues loading of the options file. When the load succeeds, the loaded object replaces
        /// Options and the handlers move to it.
        /// </summary>
        public void RestoreOptions()
        {
            Application.Instance.Tasks.Enqueue(new CoroutineTask(RestoreOptionsRoutine, nameof(RestoreOptionsRoutine)));
        }

        /// <summary>
        /// Switches to the editor page and sets every workspace view to an oblique camera fitted to
        /// the project's MoldBounds, to design mode and to no clipping, then shows the view menu's
        /// layout. It reads CurrentData.Data directly, so it must run only after a project has been
        /// created or loaded, as NewRoutine and OpenRoutine do.
        /// </summary>
        private void ResetViews()
        {
            IUserInterface ui = Application.Instance.UserInterface;
            ui.ShowEditorPage();

            Project data = CurrentData;
            foreach (WorkspaceView view in ui.Views)
            {
                view.Camera.Adjust(CameraViewDirection.Oblique, data.Data.Globals.MoldBounds);
                view.Mode = ViewMode.Design;
                view.Clipping.OperationMode = ClippingOperationMode.None;
            }

            (data.ViewMenu as ViewMenu).ShowLayout();
        }

        /// <summary>
        /// Collects the files that match "*.vm?" in one configured directory, and recurses when the
        /// item's Recursive flag is set. The results are copied into a List inside the try, because
        /// Directory.EnumerateFiles is lazy and an access error during the walk would otherwise
        /// surface later, outside this catch. Any failure logs a warning and yields an empty
        /// sequence.
        /// </summary>
        private IEnumerable<String> EnumerateFiles(DirectoryItem directory)
        {
            try
            { return new List<String>(IO.Directory.EnumerateFiles(directory.Path, "*.vm?", directory.Recursive ? IO.SearchOption.AllDirectories : IO.SearchOption.TopDirectoryOnly)); }
            catch
            {
                Log.Warning("Unable to enumerate files in directory '" + directory.Path + "'.");
                return Enumerable.Empty<String>();
            }
        }

        /// <summary>
        /// Works like EnumerateFiles but takes a plain folder path, always recurses and matches
        /// only "*.vmp" project files. Batch processing uses it.
        /// </summary>
        private IEnumerable<String> EnumerateProjects(String directoryPath)
        {
            try
            { return new List<String>(IO.Directory.EnumerateFiles(directoryPath, "*.vmp", IO.SearchOption.AllDirectories)); }
            catch
            {
                Log.Warning("Unable to enumerate files in directory '" + directoryPath + "'.");
                return Enumerable.Empty<String>();
            }
        }

        /// <summary>
        /// Merges the files of all configured directories into one list of full paths and keeps
        /// only the .vma, .vmp and .vmt extensions. The extension test is case-sensitive, so the
        /// same names in upper case are dropped. A file reached through two directory entries, for
        /// example a folder listed on its own and again inside a recursive parent, appears only
        /// once, because its FullName is checked before it is added.
        /// </summary>
        private IEnumerable<String> FindArchives()
        {
            var filepaths = new List<String>();

            foreach (DirectoryItem directory in Options.DirectoryList)
            {
                foreach (String filepath in EnumerateFiles(directory))
                {
                    var info = new IO.FileInfo(filepath);

                    if (info.Extension == ".vma" || info.Extension == ".vmp" || info.Extension == ".vmt")
                    {
                        if (filepaths.Contains(info.FullName) == false)
                            filepaths.Add(info.FullName);
                    }
                }
            }

            return filepaths;
        }

        /// <summary>
        /// Reads only the archive's manifest through ProbeFile and builds a tile for project and
        /// template archives. The thumbnail texture starts as a black image of
        /// ProjectInfo.ThumbnailSize and is overwritten only when the manifest carries a thumbnail.
        /// The reader is a using declaration and is disposed when the try block ends, after the
        /// tile has been built. A file that fails probing, that has another format such as an
        /// asset, or that throws ends with tile set to null and a false result; exceptions are
        /// logged, not rethrown.
        /// </summary>
        private Boolean TryCreateTile(String filepath, out ArchiveTile tile)
        {
            try
            {
                var info = new IO.FileInfo(filepath);

                using IArchiveReader reader = Archive.Read();
                if (reader.ProbeFile(filepath))
                {
                    Boolean isProject = reader.Manifest.Format == FormatProject;
                    Boolean isTemplate = reader.Manifest.Format == FormatTemplate;

                    if (isProject || isTemplate)
                    {
                        ITexture2d texture = TextureHelper.CreateTexture(ProjectInfo.ThumbnailSize, Color.Black);
                        if (reader.Manifest.Thumbnail != null)
                            texture.CopyFrom(reader.Manifest.Thumbnail);

                        tile = new ArchiveTile(reader.Manifest.Author, reader.Manifest.Title, reader.Manifest.Description, filepath,
                                               info.Length, isTemplate, reader.Manifest.Compression, reader.Manifest.Encryption,
                                               reader.Manifest.Creation, reader.Manifest.Modification, reader.Manifest.Version, texture);

                        // Only allow if archive has a valid project format.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            { Log.Exception(ex); }

            tile = null;
            return false;
        }

        /// <summary>
        /// Returns a new list ordered by the chosen criterion and direction. For example,
        /// Descending with Modification puts the most recently modified archive first. Every branch
        /// materializes the result with ToList, so the later filter pass and the TileList fill walk
        /// a fixed sequence.
        /// </summary>
        private IEnumerable<ArchiveTile> ApplySorting(IEnumerable<ArchiveTile> tiles)
        {
            IEnumerable<ArchiveTile> sorted = null;

            if (Options.SortingOrder == ArchiveSortingOrder.Ascending)
            {
                if (Options.SortingCriterion == ArchiveSortingCriterion.Filepath)
                    sorted = tiles.OrderBy(x => x.Filepath).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Author)
                    sorted = tiles.OrderBy(x => x.Author).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Title)
                    sorted = tiles.OrderBy(x => x.Title).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Creation)
                    sorted = tiles.OrderBy(x => x.Creation).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Modification)
                    sorted = tiles.OrderBy(x => x.Modification).ToList();
            }
            else if (Options.SortingOrder == ArchiveSortingOrder.Descending)
            {
                if (Options.SortingCriterion == ArchiveSortingCriterion.Filepath)
                    sorted = tiles.OrderByDescending(x => x.Filepath).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Author)
                    sorted = tiles.OrderByDescending(x => x.Author).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Title)
                    sorted = tiles.OrderByDescending(x => x.Title).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Creation)
                    sorted = tiles.OrderByDescending(x => x.Creation).ToList();
                else if (Options.SortingCriterion == ArchiveSortingCriterion.Modification)
                    sorted = tiles.OrderByDescending(x => x.Modification).ToList();
            }

            return sorted;
        }

        /// <summary>
        /// Marks each tile Visible or not and returns the same sequence. Filtered tiles therefore
        /// stay in the list and are only hidden.
        /// </summary>
        private IEnumerable<ArchiveTile> ApplyFilter(IEnumerable<ArchiveTile> tiles)
        {
            foreach (ArchiveTile tile in tiles)
                tile.Visible = PassesFilter(tile);

            return tiles;
        }

        /// <summary>
        /// A tile passes when it matches the included-files setting and the text filter occurs in
        /// its author, title or description. For example, with IncludedFiles set to Projects, every
        /// template tile fails at once. With case sensitivity off, the filter "Gear" becomes "gear"
        /// and matches the title "Gearbox", which is lowered to "gearbox". An empty TextFilter is
        /// contained in every string, so it lets through all tiles of the included kind.
        /// </summary>
        private Boolean PassesFilter(ArchiveTile tile)
        {
            if ((Options.IncludedFiles == ArchiveFileFilter.Projects && tile.Template) ||
                (Options.IncludedFiles == ArchiveFileFilter.Templates && !tile.Template))
                return false;

            if (Options.CaseSensitive)
                return tile.Author.Contains(Options.TextFilter) || tile.Title.Contains(Options.TextFilter) || tile.Description.Contains(Options.TextFilter);
            else
            {
                var text = Options.TextFilter.ToLower();
                return tile.Author.ToLower().Contains(text) || tile.Title.ToLower().Contains(text) || tile.Description.ToLower().Contains(text);
            }
        }

        /// <summary>
        /// Does nothing until a scan has filled TileCache. Sorting comes first because the filter
        /// only sets flags; the result is then copied in order into TileList.
        /// </summary>
        private void UpdateThumbnailList()
        {
            if (TileCache != null)
            {
                IEnumerable<ArchiveTile> sorted = ApplySorting(TileCache);
                IEnumerable<ArchiveTile> filtered = ApplyFilter(sorted);

                TileList.Clear();
                foreach (ArchiveTile tile in filtered)
                    TileList.Add(tile);
            }
        }

        /// <summary>
        /// The path and the recursion flag of a directory entry both change what a scan finds, so
        /// either one triggers HandleDirectoryItemChanged. UnsubscribeDirectoryItem must remove
        /// exactly these two subscriptions.
        /// </summary>
        private void SubscribeDirectoryItem(DirectoryItem item)
        {
            item.RecursiveProperty.ValueChanged += HandleDirectoryItemChanged;
            item.PathProperty.ValueChanged += HandleDirectoryItemChanged;
        }

        private void UnsubscribeDirectoryItem(DirectoryItem item)
        {
            item.RecursiveProperty.ValueChanged -= HandleDirectoryItemChanged;
            item.PathProperty.ValueChanged -= HandleDirectoryItemChanged;
        }

        /// <summary>
        /// Wraps the current Options in an archive named after ArchiveManagerOptions, with empty
        /// author, title and description and no thumbnail, and writes it to the options file. The
        /// write runs synchronously, so the coroutine finishes in a single step without yielding a
        /// value.
        /// </summary>
        private IEnumerator SaveOptionsRoutine(ICoroutineExecution execution)
        {
            var entities = new List<IEntity>();
            entities.Add(Options);

            // Write archive to file.
            using (IArchiveWriter writer = Archive.Write(nameof(ArchiveManagerOptions), String.Empty, String.Empty, String.Empty, Timestamp.Now, null, entities))
                writer.WriteToFile(GetOptionsFilepath(), null, true);

            yield break;
        }

        /// <summary>
        /// A missing file only logs a warning and keeps the current options. The read is yielded as
        /// a task on the application's default clock. The reader stays open until its content has
        /// been searched for an ArchiveManagerOptions object, and assigning that object to Options
        /// moves all option handlers to it.
        /// </summary>
        private IEnumerator RestoreOptionsRoutine(ICoroutineExecution execution)
        {
            if (IO.File.Exists(GetOptionsFilepath()) == false)
            {
                Log.Warning("Archive Manager options file not found.");
                yield break;
            }

            using (IArchiveReader reader = Archive.Read())
            {
                yield return reader.ReadFromFile(Application.Instance.DefaultClock, GetOptionsFilepath(), null);

                if (reader.Content.TryFind(out ArchiveManagerOptions options))
                    Options = options;
                else
                    Log.Warning("Failed to read the project manager options file.");
            }
        }

        /// <summary>
        /// Closes the current project first, then creates and initializes a new Project and gives
        /// it two default domains built by the computation module. The casting domain gets
        /// discretization rank 100 and initial temperature 800; the mold domain gets rank 0 and 25.
        /// After Coroutine.Wait(500) the views are reset and the task reports success.
        /// </summary>
        private IEnumerator NewRoutine(ICoroutineExecution execution, OperationState operation)
        {
            // Close the current project and ask for confirmation.
            yield return Coroutine.Branch(execution, ex => CloseCurrentProjectRoutine(ex, operation), nameof(CloseCurrentProjectRoutine));

            // Create a new project.
            CurrentData = Project.CreateNew();
            CurrentData.Info.Initialize();

            // Create default casting domain.
            {
                IDomain defaultCasting = Application.Instance.ComputationModule.CreateDomain(CurrentData.Data);
                defaultCasting.Name = "Casting";
                defaultCasting.DisplayColor = Color.FromHSL(0.0, 0.75, 0.4);
                defaultCasting.DiscretizationRank = 100;
                defaultCasting.InitialTemperature = 800.0;

                // Assign the default casting domain.
                CurrentData.Data.DefaultCastingDomain = defaultCasting;
            }

            // Create default molding domain.
            {
                IDomain defaultMolding = Application.Instance.ComputationModule.CreateDomain(CurrentData.Data);
                defaultMolding.Name = "Mold";
                defaultMolding.DisplayColor = Color.FromHSL(0.55, 0.75, 0.4);
                defaultMolding.DiscretizationRank = 0;
                defaultMolding.InitialTemperature = 25.0;

                // Assign the default molding domain.
                CurrentData.Data.DefaultMoldingDomain = defaultMolding;
                // The mold domain is assigned twice, as the default molding domain and as the
                // bounding volume domain, so both references point at the same object.
                CurrentData.Data.BoundingVolumeDomain = defaultMolding;
            }

            // ResetViews reads the new project's MoldBounds, so it runs only after both domains
            // exist and this wait has passed.
            yield return Coroutine.Wait(500);

            // After creating and loading a new project, show layout and reset all views.
            ResetViews();

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Each step is a Coroutine.Branch on the same OperationState, in a fixed order: close,
        /// choose a path, check that it exists, probe the manifest, ask for a password, read. The
        /// order matters because QueryPasswordRoutine reads the Manifest that ProbeArchiveRoutine
        /// stored, and ReadArchiveRoutine uses the Filepath and Password that the earlier steps
        /// filled in.
        /// </summary>
        private IEnumerator OpenRoutine(ICoroutineExecution execution, OperationState operation)
        {
            // Close the current project and ask for confirmation.
            yield return Coroutine.Branch(execution, ex => CloseCurrentProjectRoutine(ex, operation), nameof(CloseCurrentProjectRoutine));

            // Open file dialog to select the file path.
            yield return Coroutine.Branch(execution, ex => OpenFileDialogRoutine(ex, operation), nameof(OpenFileDialogRoutine));

            // Assert that the specified file exists.
            yield return Coroutine.Branch(execution, ex => AssertFileExistsRoutine(ex, operation), nameof(AssertFileExistsRoutine));

            // Probe the archive to read the header and determine whether it requires a password to be opened.
            yield return Coroutine.Branch(execution, ex => ProbeArchiveRoutine(ex, operation), nameof(ProbeArchiveRoutine));

            // Query for a password and allow canceling the operation.
            yield return Coroutine.Branch(execution, ex => QueryPasswordRoutine(ex, operation), nameof(QueryPasswordRoutine));

            // Read the archive file and load the retrieved project data.
            yield return Coroutine.Branch(execution, ex => ReadArchiveRoutine(ex, operation), nameof(ReadArchiveRoutine), 1.0);

            // After loading a new project, show layout and reset all views.
            ResetViews();

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Runs the same chain of steps as OpenRoutine. The read step is branched with an extra
        /// true argument, and the views are not reset afterwards.
        /// </summary>
        private IEnumerator ImportRoutine(ICoroutineExecution execution, OperationState operation)
        {
            // Close the current project and ask for confirmation.
            yield return Coroutine.Branch(execution, ex => CloseCurrentProjectRoutine(ex, operation), nameof(CloseCurrentProjectRoutine));

            // Open file dialog to select the file path.
            yield return Coroutine.Branch(execution, ex => OpenFileDialogRoutine(ex, operation), nameof(OpenFileDialogRoutine));

            // Assert that the specified file exists.
            yield return Coroutine.Branch(execution, ex => AssertFileExistsRoutine(ex, operation), nameof(AssertFileExistsRoutine));

            // Probe the archive to read the header and determine whether it requires a password to be opened.
            yield return Coroutine.Branch(execution, ex => ProbeArchiveRoutine(ex, operation), nameof(ProbeArchiveRoutine));

            // Query for a password and allow canceling the operation.
            yield return Coroutine.Branch(execution, ex => QueryPasswordRoutine(ex, operation), nameof(QueryPasswordRoutine));

            // Read the archive file and load the retrieved project data.
            yield return Coroutine.Branch(execution, ex => ReadArchiveRoutine(ex, operation), nameof(ReadArchiveRoutine), 1.0, true);

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Refreshes the thumbnail, then writes the project archive in project format. When no path
        /// is stored, a save dialog that starts in the Projects folder asks for one. Cancelling
        /// writes nothing. A chosen name is kept in Info.Filepath, so later saves write there
        /// without asking.
        /// </summary>
        private IEnumerator SaveProjectRoutine(ICoroutineExecution execution)
        {
            if (CurrentData == null)
                yield break;

            // Update profile data and thumbnail image.
            CurrentData.Info.UpdateThumbnail();

            // Select path if it has not been specified.
            if (String.IsNullOrEmpty(CurrentData.Info.Filepath))
            {
                IUserInterface ui = Application.Instance.UserInterface;

                // Show save file dialog.
                String defaultPath = IOPath.Combine(GetProjectsPath(), "untitled.vmp");
                String fileName = ui.ShowSaveFileDialog("Save", "Ixbera Project Files|*.vmp", defaultPath);

                if (String.IsNullOrEmpty(fileName))
                    yield break;

                CurrentData.Info.Filepath = fileName;

                yield return Coroutine.Run(ex => WriteArchiveRoutine(ex, FormatProject), nameof(WriteArchiveRoutine));
            }
            else
            {
                yield return Coroutine.Run(ex => WriteArchiveRoutine(ex, FormatProject), nameof(WriteArchiveRoutine));
            }
        }

        /// <summary>
        /// Always asks for a path and stores it as the project's path before writing. After a copy
        /// is saved, later plain saves therefore go to the copy and not to the file the project
        /// came from.
        /// </summary>
        private IEnumerator SaveProjectAsCopyRoutine(ICoroutineExecution execution)
        {
            if (CurrentData == null)
                yield break;

            // Update profile data and thumbnail image.
            CurrentData.Info.UpdateThumbnail();

            IUserInterface ui = Application.Instance.UserInterface;

            // Show save file dialog.
            String defaultPath = IOPath.Combine(GetProjectsPath(), "untitled.vmp");
            String fileName = ui.ShowSaveFileDialog("Save As Copy", "Ixbera Project Files|*.vmp", defaultPath);

            if (String.IsNullOrEmpty(fileName))
                yield break;

            CurrentData.Info.Filepath = fileName;

            // Write project data to archive.
            yield return Coroutine.Run(ex => WriteArchiveRoutine(ex, FormatProject), nameof(WriteArchiveRoutine));
        }

        /// <summary>
        /// Refreshes the thumbnail and writes the project in template format to a .vmt file chosen
        /// in a dialog. Cancelling the dialog writes nothing.
        /// </summary>
        private IEnumerator SaveProjectAsTemplateRoutine(ICoroutineExecution execution)
        {
            if (CurrentData == null)
                yield break;

            // Update profile data and thumbnail image.
            CurrentData.Info.UpdateThumbnail();

            IUserInterface ui = Application.Instance.UserInterface;

            // Show save file dialog.
            String defaultPath = IOPath.Combine(GetProjectsPath(), "untitled.vmt");
            String fileName = ui.ShowSaveFileDialog("Save As Template", "Ixbera Template Files|*.vmt", defaultPath);

            if (String.IsNullOrEmpty(fileName))
                yield break;

            // The template path stands in for the project path while the template is written
            // only, so later plain saves still write the project file and leave the template.
            String projectPath = CurrentData.Info.Filepath;
            CurrentData.Info.Filepath = fileName;

            // Write project template to archive.
            yield return Coroutine.Run(ex => WriteArchiveRoutine(ex, FormatTemplate), nameof(WriteArchiveRoutine));

            CurrentData.Info.Filepath = projectPath;
        }

        /// <summary>
        /// Asks for a .json path and runs ExportArchiveToJsonRoutine, which takes its target from
        /// Info.Filepath. That is why the path is swapped in for the length of the export.
        /// </summary>
        private IEnumerator ExportProjectToJsonRoutine(ICoroutineExecution execution)
        {
            if (CurrentData == null)
                yield break;

            // Update profile data and thumbnail image.
            CurrentData.Info.UpdateThumbnail();

            IUserInterface ui = Application.Instance.UserInterface;

            // Show save file dialog.
            String defaultPath = IOPath.Combine(GetProjectsPath(), "untitled.json");
            String fileName = ui.ShowSaveFileDialog("Export to JSON", "JSON Files|*.json", defaultPath);

            if (String.IsNullOrEmpty(fileName))
                yield break;

            // The JSON path stands in for the stored path during the export only, so a later plain
            // save still writes the project archive to its own file.
            String projectPath = CurrentData.Info.Filepath;
            CurrentData.Info.Filepath = fileName;

            // Write project data to JSON.
            yield return Coroutine.Run(ExportArchiveToJsonRoutine, nameof(ExportArchiveToJsonRoutine));

            CurrentData.Info.Filepath = projectPath;
        }

        /// <summary>
        /// Opens a DirectoryListDialog on the Options.DirectoryList object itself and waits until
        /// the dialog has finished. Changes to that list reach HandleDirectoryListChanged, which
        /// rescans and saves the options.
        /// </summary>
        private IEnumerator BrowseFolderRoutine(ICoroutineExecution execution)
        {
            var dialog = new DirectoryListDialog(Options.DirectoryList);
            dialog.Name = "Browse Directories";
            yield return dialog.Begin(null);
        }

        /// <summary>
        /// Rescans first and re-sorts second. UpdateThumbnailList must wait for the scan, because
        /// TileCache is only replaced when the scan ends.
        /// </summary>
        private IEnumerator RefreshTilesRoutine(ICoroutineExecution execution)
        {
            yield return Coroutine.Run(UpdateTileCacheRoutine, nameof(UpdateTileCacheRoutine));

            UpdateThumbnailList();
        }

        /// <summary>
        /// Asks for a folder, gathers .py plugins from the common and user plugin folders, lets the
        /// user pick one, then starts BatchProcessingRoutine inside a DialogTask. If the folder
        /// dialog returns no path or no plugin is chosen, the routine ends with a failure dialog.
        /// The batch dialog is opened and not awaited, so this routine finishes while the batch is
        /// still running.
        /// </summary>
        private IEnumerator StartBatchProcessingRoutine(ICoroutineExecution execution)
        {
            String[] paths = Application.Instance.UserInterface.FolderBrowserDialog("Batch Processing Directory", String.Empty, false);
            String path = String.Empty;
            if (paths != null && paths.Length > 0)
                path = paths[0];
            else
            {
                var directoryFailure = new DialogFailure("A valid directory is required for batch processing.");
                yield return directoryFailure.Begin(null);
                yield break;
            }

            // Create and load list of available plugins.
            var plugins = new List<ScriptPlugin>();
            // Extensions are compared case-sensitively, so only files ending exactly in ".py"
            // become plugins. Common plugins are listed before user plugins.
            foreach (String pluginCommon in IO.Directory.EnumerateFiles(ScriptPlugin.GetCommonPluginsPath()))
                if (IOPath.GetExtension(pluginCommon) == ".py")
                {
                    var plugin = new ScriptPlugin(pluginCommon);
                    plugins.Add(plugin);
                }

            foreach (String pluginUser in IO.Directory.EnumerateFiles(ScriptPlugin.GetUserPluginsPath()))
                if (IOPath.GetExtension(pluginUser) == ".py")
                {
                    var plugin = new ScriptPlugin(pluginUser);
                    plugins.Add(plugin);
                }

            // Present dialog to select plugin to be executed for all files in the directory.
            var dialogPlugins = new DialogSelectEntity(plugins, false);
            yield return dialogPlugins.Begin(null);

            ScriptPlugin selectedPlugin = null;
            // Only the first selected entity is used. A cancelled dialog, an empty selection, or a
            // selection that is not a ScriptPlugin leaves selectedPlugin null.
            if (dialogPlugins.Canceled == false && dialogPlugins.Selection != null && dialogPlugins.Selection.Count() > 0)
                selectedPlugin = dialogPlugins.Selection.First() as ScriptPlugin;

            if (selectedPlugin == null)
            {
                var pluginFailure = new DialogFailure("No plugin was selected to be executed.");
                yield return pluginFailure.Begin(null);
                yield break;
            }

            var dialog = new DialogTask(Coroutine.Run(ex => BatchProcessingRoutine(ex, path, selectedPlugin), nameof(BatchProcessingRoutine)));
            dialog.Open();
        }

        /// <summary>
        /// Opens each .vmp file under the folder in quiet mode, runs the plugin against it, and
        /// reports progress as the fraction of projects done. A quiet open closes the previous
        /// project without asking, and an encrypted project fails at the password step, so such
        /// files are skipped. A file that fails to open still advances projectIndex but adds no
        /// progress.
        /// </summary>
        private IEnumerator BatchProcessingRoutine(ICoroutineExecution execution, String directoryPath, ScriptPlugin plugin)
        {
            Application app = Application.Instance;
            IConsoleBackend console = app.ConsoleManager.Backend;

            // Present and load each project file found in the given folder, including subdirectories.
            IEnumerable<String> files = EnumerateProjects(directoryPath);
            // projectCount is the divisor for progress. With no files the loop never runs, so the
            // division is never reached.
            int projectCount = files.Count();
            int projectIndex = 0;
            double progressBase = 0.0;
            foreach (String file in files)
            {
                CoroutineTask taskOpen = BeginOpen(file, null, false);
                // The loop waits for the task to terminate; the result is checked below.
                while (taskOpen.Status != TaskStatus.Terminated)
                    yield return null;

                yield return Coroutine.Wait(500);

                if (taskOpen.Result == TaskResult.Success)
                {
                    // Prepare and load visitor object into scripting runtime.
                    var visitor = new ScriptPluginVisitor()
                    {
                        CurrentProject = CurrentData,
                        ProjectFilename = IOPath.GetFileNameWithoutExtension(file)
                    };
                    // The visitor is bound in the script runtime as "pluginState" before the
                    // plugin runs. The script can then read the current project and file name, and
                    // it can store a task in visitor.Task.
                    console.LoadObject(visitor, "pluginState");

                    // Execute plugin entry point.
                    plugin.Execute();

                    // If last operation is a Task, track its progress.
                    if (visitor.Task is CoroutineTask pluginTask)
                    {
                        // The loop ends when the plugin's task terminates. Progress is reported
                        // once per frame while the loop runs.
                        while (pluginTask.Status != TaskStatus.Terminated)
                        {
                            // Progress counts finished projects plus the fraction done of the
                            // current one. For example, with 4 projects, index 2 and plugin
                            // progress 0.5, progressBase is 2.5 and execution.Progress is 2.5 / 4
                            // = 0.625.
                            progressBase = (projectIndex * 1.0) + pluginTask.Progress;
                            execution.Progress = progressBase / projectCount;
                            yield return null;
                        }
                    }
                    else // Instead, assume the task has been completed after a 1 second wait.
                    {
                        yield return Coroutine.Wait(1000);

                        // Without a task the current project counts as fully done: index 2 of 4
                        // gives (2 + 1) / 4 = 0.75.
                        progressBase = (projectIndex * 1.0) + 1.0;
                        execution.Progress = progressBase / projectCount;
                    }
                }

                ++projectIndex;

                yield return null;
            }

            // Close the last project.
            yield return BeginClose(false);
        }

        /// <summary>
        /// Detaches HandleTileInteracted from the old tiles so they no longer open projects, probes
        /// every archive found, and attaches the handler to each new tile. It yields once per
        /// accepted tile, which spreads the probing over several steps. TileCache is assigned only
        /// at the end, so UpdateThumbnailList still sees the previous cache while the scan runs.
        /// </summary>
        private IEnumerator UpdateTileCacheRoutine(ICoroutineExecution execution)
        {
            if (TileCache != null)
            {
                foreach (ArchiveTile tile in TileCache)
                    tile.Interacted -= HandleTileInteracted;
            }

            IEnumerable<String> paths = FindArchives();

            var tiles = new List<ArchiveTile>();
            foreach (String filepath in paths)
            {
                if (TryCreateTile(filepath, out ArchiveTile tile))
                {
                    tiles.Add(tile);
                    tile.Interacted += HandleTileInteracted;
                    yield return null;
                }
            }

            TileCache = tiles;
        }

        /// <summary>
        /// Reads the archive at operation.Filepath with operation.Password into a fresh
        /// ProjectWorkspace. Only project and template archives are then turned into a Project that
        /// replaces CurrentData; ProbeArchiveRoutine applies the same format test earlier in the
        /// open and import chains. Interactive mode shows a status dialog and a task dialog, while
        /// quiet mode waits on the read task and logs its errors. A failed read, or an archive
        /// without ProjectData, sets Failure and leaves CurrentData unchanged.
        /// </summary>
        private IEnumerator ReadArchiveRoutine(ICoroutineExecution execution, OperationState operation)
        {
            // Reserve space for the dialog.
            var status = new DialogStatus();

            if (operation.Interactive)
            {
                status.Message = "Reading archive data...";
                status.Open();
                yield return Coroutine.Wait(1000);
            }

            // Storing project data into a temporary context.
            var workspace = new ProjectWorkspace();

            // Create archive reader.
            var objects = new IEntity[] { workspace };
            // The read task runs on the user interface's HighSpeedClock, unlike
            // RestoreOptionsRoutine, which reads on the application's default clock.
            var container = Application.Instance.UserInterface.HighSpeedClock;

            using (IArchiveReader archive = Archive.Read(objects))
            {
                CoroutineTask task = archive.ReadFromFile(container, operation.Filepath, operation.Password);

                // In interactive mode the task is started with Execute and handed to a DialogTask,
                // which the routine waits on. In quiet mode the task itself is yielded.
                if (operation.Interactive)
                {
                    task.Execute();

                    var dialog = new DialogTask(task);
                    yield return dialog.Begin(null);

                    yield return Coroutine.Wait(1000);
                }
                else
                    yield return task;

                if (task.Result != TaskResult.Success)
                {
                    const String error = "Reading operation was unsuccessful.";
                    if (operation.Interactive)
                    {
                        var failure = new DialogFailure(error);
                        yield return failure.Begin(null);
                    }
                    else
                        Log.Failure(error);

                    if (operation.Interactive)
                    {
                        status.Message = "Please wait for the operation to complete...";
                        yield return Coroutine.Wait(1000);
                        status.Close();
                    }

                    execution.Result = TaskResult.Failure;
                    yield break;
                }

                // Verify whether the project has valid format and if it contains the required entities.
                if (archive.Manifest.Format == FormatProject || archive.Manifest.Format == FormatTemplate)
                {
                    if (!archive.Content.TryFind(out ProjectData projectData))
                    {
                        const String error = "Unable to find project data in the specified archive.";
                        if (operation.Interactive)
                        {
                            var failure = new DialogFailure(error);
                            yield return failure.Begin(null);
                        }
                        else
                            Log.Failure(error);

                        if (operation.Interactive)
                        {
                            status.Message = "Please wait for the operation to complete...";
                            yield return Coroutine.Wait(1000);
                            status.Close();
                        }

                        execution.Result = TaskResult.Failure;
                        yield break;
                    }

                    // Move project from temporary context.
                    var project = new Project(projectData, workspace);
                    // The Project combines the ProjectData found in the archive with the workspace
                    // that received the read, and is then initialized with an empty entity list.
                    project.Initialize(new EntityList());

                    // Link the current project data object with its archive.
                    project.Info.Initialize(archive.Manifest, operation.Filepath, operation.Password, archive.Manifest.Format == FormatTemplate);
                    project.Sculpting.InitializeFromSavedProject();

                    // Before this point Info has been given the manifest, path and password the
                    // file was read with, and WriteArchiveRoutine later takes its target and
                    // password from Info. CurrentData is set before ImportLegacyArchives runs, and
                    // that import receives the new project and the manifest.
                    CurrentData = project;

                    // Import legacy archives from the metadata.
                    projectData.ImportLegacyArchives(project, archive.Manifest);

                    if (operation.Interactive)
                    {
                        status.Message = "Please wait for the operation to complete...";
                        yield return Coroutine.Wait(1000);
                        status.Close();
                    }

                    if (operation.Interactive)
                    {
                        status.Message = "Please wait for the operation to complete...";
                        yield return Coroutine.Wait(1000);
                        status.Close();
                    }
                }
            }

            if (operation.Interactive)
            {
                status.Message = "Please wait for the operation to complete...";
                yield return Coroutine.Wait(1000);
                status.Close();
            }

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Writes the current project data and workspace as JSON to Info.Filepath under the format
        /// name "JSON", without a thumbnail. Any exception from the writer is caught and shown in a
        /// failure dialog. The status dialog is closed in both cases.
        /// </summary>
        private IEnumerator ExportArchiveToJsonRoutine(ICoroutineExecution execution)
        {
            // Reserve space for the dialog.
            var status = new DialogStatus();
            status.Message = "Please wait for the operation to complete...";
            status.Open();

            yield return Coroutine.Wait(500);

            var projectData = new IEntity[] { CurrentData.Data };
            var projectWorkspace = new IEntity[] { CurrentData.Workspace };

            // Write archive to file.
            Boolean success;
            try
            {
                using (IArchiveWriter writer = Archive.Write("JSON", CurrentData.Info.Author, CurrentData.Info.Title, CurrentData.Info.Description, CurrentData.Info.Creation, null, projectData, projectWorkspace))
                    writer.WriteToFileJson(CurrentData.Info.Filepath);

                success = true;
            }
            catch
            { success = false; }

            if (!success)
            {
                var dialog = new DialogFailure("Failed to write the archive to the given filepath.");
                yield return dialog.Begin(null);
            }

            yield return Coroutine.Wait(500);

            status.Close();
        }

        /// <summary>
        /// Writes the project data, the workspace and the thumbnail to Info.Filepath in the given
        /// format, using the project's password and compression settings. The thumbnail texture is
        /// first copied into a Color array of texture.Size entries, because Archive.Write takes an
        /// array of pixel colours and not the texture. An exception from the writer becomes a
        /// failure dialog, and the status dialog is closed after the final wait in either case.
        /// </summary>
        private IEnumerator WriteArchiveRoutine(ICoroutineExecution execution, String format)
        {
            // Reserve space for the dialog.
            var status = new DialogStatus();
            status.Message = "Please wait for the operation to complete...";
            status.Open();

            yield return Coroutine.Wait(500);

            var projectData = new IEntity[] { CurrentData.Data };
            var projectWorkspace = new IEntity[] { CurrentData.Workspace };

            // Get thumbnail image from specified texture.
            ITexture2d texture = CurrentData.Info.Thumbnail;
            var colors = new Color[texture.Size];
            texture.CopyTo(colors);

            // Write archive to file.
            Boolean success;
            try
            {
                using (IArchiveWriter writer = Archive.Write(format, CurrentData.Info.Author, CurrentData.Info.Title, CurrentData.Info.Description, CurrentData.Info.Creation, colors, projectData, projectWorkspace))
                    writer.WriteToFile(CurrentData.Info.Filepath, CurrentData.Info.Password, CurrentData.Info.Compression);

                success = true;
            }
            catch
            { success = false; }

            if (!success)
            {
                var dialog = new DialogFailure("Failed to write the archive to the given filepath.");
                yield return dialog.Begin(null);
            }

            yield return Coroutine.Wait(500);

            status.Close();
        }

        /// <summary>
        /// Shows the open dialog only when no path was given; the dialog lists .vmp and .vmt files
        /// and starts in the Projects folder. The routine always reports success and stores
        /// whatever the dialog returns. AssertFileExistsRoutine then decides whether that path is
        /// usable.
        /// </summary>
        private IEnumerator OpenFileDialogRoutine(ICoroutineExecution execution, OperationState operation)
        {
            // Show open file dialog if the specified path is empty.
            if (String.IsNullOrEmpty(operation.Filepath))
            {
                String filepath = Application.Instance.UserInterface.ShowOpenFileDialog("Open", "Ixbera Project Files|*.vmp|Ixbera Template Files|*.vmt", GetProjectsPath());
                operation.Filepath = filepath;
            }

            execution.Result = TaskResult.Success;
            yield break;
        }

        /// <summary>
        /// With no open project the routine simply succeeds. Otherwise an interactive close asks a
        /// yes/no question, and a No answer returns Failure and leaves the project open. A Yes
        /// answer, or any quiet close, clears CurrentData, closes the open dialogs, shows the main
        /// menu and destroys the old project. The field is cleared through a local reference before
        /// Destroy runs, so CurrentData never points at a destroyed project.
        /// </summary>
        private IEnumerator CloseCurrentProjectRoutine(ICoroutineExecution execution, OperationState operation)
        {
            if (CurrentData != null)
            {
                if (operation.Interactive)
                {
                    // Show confirmation dialog.
                    var dialog = new DialogQuestion("Do you want to close the current project?\nUnsaved changes will be lost.", QuestionPhrasingType.YesNo);
                    yield return dialog.Begin(null);

                    // Dispose of current data if the user agrees to discard it.
                    if (dialog.Choice == true)
                    {
                        Project oldProject = CurrentData;
                        CurrentData = null;

                        // Close all dialogs currently open.
                        IUserInterface ui = Application.Instance.UserInterface;
                        ui.CloseDialogs();
                        ui.ShowMainMenu();

                        oldProject.Destroy();
                    }
                    // Otherwise, stop the process and return.
                    else
                    {
                        execution.Result = TaskResult.Failure;
                        yield break;
                    }
                }
                else
                {
                    Project oldProject = CurrentData;
                    CurrentData = null;

                    IUserInterface ui = Application.Instance.UserInterface;
                    ui.CloseDialogs();
                    ui.ShowMainMenu();

                    oldProject.Destroy();
                }
            }

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Succeeds when a project is open. Otherwise it reports, by dialog or by log, that there
        /// is no project to merge into, and returns Failure.
        /// </summary>
        private IEnumerator AssertCurrentProjectRoutine(ICoroutineExecution execution, OperationState operation)
        {
            if (CurrentData == null)
            {
                const String error = "There is no open project to merge into.";
                if (operation.Interactive)
                {
                    var dialog = new DialogFailure(error);
                    yield return dialog.Begin(null);
                }
                else
                    Log.Failure(error);

                execution.Result = TaskResult.Failure;
                yield break;
            }

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Fails on a null or empty path and on a path that names no existing file. The message is
        /// shown in a dialog when interactive and logged otherwise.
        /// </summary>
        private IEnumerator AssertFileExistsRoutine(ICoroutineExecution execution, OperationState operation)
        {
            if (String.IsNullOrEmpty(operation.Filepath) || IO.File.Exists(operation.Filepath) == false)
            {
                const String error = "A valid filepath must be provided for merging.";
                if (operation.Interactive)
                {
                    var dialog = new DialogFailure(error);
                    yield return dialog.Begin(null);
                }
                else
                    Log.Failure(error);

                execution.Result = TaskResult.Failure;
                yield break;
            }

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Probes only the manifest and keeps it in operation.Manifest after the reader has been
        /// disposed. The probe's return value is not checked; a null manifest is taken as the sign
        /// that the file could not be read.
        /// </summary>
        private IEnumerator ProbeArchiveRoutine(ICoroutineExecution execution, OperationState operation)
        {
            // Read metadata from the archive.
            using (IArchiveReader archive = Archive.Read())
            {
                archive.ProbeFile(operation.Filepath);
                operation.Manifest = archive.Manifest;
            }

            // Verify if the archive metadata has been loaded.
            if (operation.Manifest == null)
            {
                const String error = "The specified file appears to be invalid.";
                if (operation.Interactive)
                {
                    var dialog = new DialogFailure(error);
                    yield return dialog.Begin(null);
                }
                else
                    Log.Failure(error);

                execution.Result = TaskResult.Failure;
                yield break;
            }

            // Test whether the archive contains a Ixbera project.
            Boolean isProject = operation.Manifest.Format == FormatProject;
            Boolean isTemplate = operation.Manifest.Format == FormatTemplate;
            // Assets are refused like any other format: they are opened through the assets panel,
            // and the read here loads only projects and templates.
            if (isProject || isTemplate)
            {
                execution.Result = TaskResult.Success;
                yield break;
            }

            // Signal that the archive doesn't contain the correct project format.
            {
                const String error = "The format of the specified archive is invalid for this operation.";
                if (operation.Interactive)
                {
                    var dialog = new DialogFailure(error);
                    yield return dialog.Begin(null);
                }
                else
                    Log.Failure(error);

                execution.Result = TaskResult.Failure;
                yield break;
            }
        }

        /// <summary>
        /// Requires operation.Manifest, which ProbeArchiveRoutine sets. Unencrypted archives pass
        /// straight through. For an encrypted archive, an interactive call asks for a password and
        /// fails on an empty one, while a quiet call fails at once because it cannot ask.
        /// </summary>
        private IEnumerator QueryPasswordRoutine(ICoroutineExecution execution, OperationState operation)
        {
            if (operation.Manifest.Encryption)
            {
                if (operation.Interactive)
                {
                    // Present password dialog.
                    var passwordDialog = new DialogPassword("Encryption Password", "This file has been encrypted. Please enter the password.");
                    yield return passwordDialog.Begin(null);

                    // Assert that a password has been entered.
                    operation.Password = passwordDialog.Password;
                    if (String.IsNullOrEmpty(operation.Password))
                    {
                        execution.Result = TaskResult.Failure;
                        yield break;
                    }
                }
                else
                {
                    Log.Failure("Can't open encrypted project in quiet mode.");
                    execution.Result = TaskResult.Failure;
                    yield break;
                }
            }

            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Moves every options subscription from the previous options object to the current one:
        /// the sorting and filter properties, the directory list itself, and each DirectoryItem
        /// already in that list. Detaching first keeps a replaced options object from re-sorting
        /// the tiles or saving the options. Either value may be null or of another type, and then
        /// that half is skipped.
        /// </summary>
        private void HandleOptionsChanged(Object sender, ValueChangedArgs<IEntity> e)
        {
            if (e.PreviousValue is ArchiveManagerOptions before)
            {
                before.SortingCriterionProperty.ValueChanged -= HandleSortingOptionChanged;
                before.SortingOrderProperty.ValueChanged -= HandleSortingOptionChanged;
                before.IncludedFilesProperty.ValueChanged -= HandleFilterOptionChanged;
                before.TextFilterProperty.ValueChanged -= HandleFilterOptionChanged;
                before.CaseSensitiveProperty.ValueChanged -= HandleFilterOptionChanged;

                before.DirectoryList.ItemsChanged -= HandleDirectoryListChanged;
                foreach (IEntity entity in before.DirectoryList)
                {
                    if (entity is DirectoryItem item)
                        UnsubscribeDirectoryItem(item);
                }
            }

            if (e.CurrentValue is ArchiveManagerOptions after)
            {
                after.SortingCriterionProperty.ValueChanged += HandleSortingOptionChanged;
                after.SortingOrderProperty.ValueChanged += HandleSortingOptionChanged;
                after.IncludedFilesProperty.ValueChanged += HandleFilterOptionChanged;
                after.TextFilterProperty.ValueChanged += HandleFilterOptionChanged;
                after.CaseSensitiveProperty.ValueChanged += HandleFilterOptionChanged;

                after.DirectoryList.ItemsChanged += HandleDirectoryListChanged;
                foreach (IEntity entity in after.DirectoryList)
                {
                    if (entity is DirectoryItem item)
                        SubscribeDirectoryItem(item);
                }
            }
        }

        /// <summary>
        /// Re-sorts and refilters the cached tiles without a rescan, since a sort change only
        /// reorders tiles that are already cached.
        /// </summary>
        private void HandleSortingOptionChanged(Object sender, EventArgs e)
        {
            UpdateThumbnailList();

            // Write options to file.
            SaveOptions();
        }

        /// <summary>
        /// A filter change only toggles tile visibility, so the cache is reused and no directory is
        /// scanned again.
        /// </summary>
        private void HandleFilterOptionChanged(Object sender, EventArgs e)
        {
            UpdateThumbnailList();

            // Write options to file.
            SaveOptions();
        }

        /// <summary>
        /// Keeps the directory-item subscriptions in step with the list: inserted items are
        /// subscribed and removed items unsubscribed, and then the folders are rescanned and the
        /// options saved. Any other action only triggers the rescan and the save.
        /// </summary>
        private void HandleDirectoryListChanged(Object sender, ListItemsChangedArgs e)
        {
            if (e.Action == ListItemsChangedAction.Insert)
            {
                if (e.Item is DirectoryItem item)
                    SubscribeDirectoryItem(item);
            }
            else if (e.Action == ListItemsChangedAction.Remove)
            {
                if (e.Item is DirectoryItem item)
                    UnsubscribeDirectoryItem(item);
            }

            Refresh();

            // Write options to file.
            SaveOptions();
        }

        /// <summary>
        /// A change of path or recursion alters which files a scan finds, so a full rescan is
        /// queued instead of a plain re-sort.
        /// </summary>
        private void HandleDirectoryItemChanged(Object sender, EventArgs e)
        {
            Refresh();

            // Write options to file.
            SaveOptions();
        }

        /// <summary>
        /// Opening a tile uses the interactive open, which first asks whether to close any current
        /// project. The tile supplies its path, so no file dialog is shown.
        /// </summary>
        private void HandleTileInteracted(Object sender, EventArgs e)
        {
            if (sender is ArchiveTile tile)
                BeginOpen(tile.Filepath, null, true);
        }
    }
}
