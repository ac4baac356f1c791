/*
 * Opens and saves asset catalog archives as coroutine tasks queued on the application's task list,
 * returning each task to the caller. Every Begin method packs its inputs into one OperationData,
 * which all steps of that operation read and update: file path, password, catalog and file info,
 * plus a Failed flag that failing steps set and that each routine turns into its reported result.
 * Opening chains a file dialog, an existence check, a manifest probe, a password prompt and the
 * full read, which adds the catalog to the current project's assets; saving writes the catalog
 * with its file info, asking for a path when needed. The Interactive flag picks dialogs or log
 * output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Binding;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Design.Extension
{
    /// <summary>
    /// Provides methods for handling asset catalog archive files.
    /// </summary>

    public static class AssetFileHelper
    {
        /// <summary>
        /// Shared state for one open or save task; the lambdas passed to each step capture the same
        /// instance, so a value set by one step, such as Filepath from the dialog or Metadata from
        /// the probe, is what the next step sees.
        /// </summary>
        private sealed class OperationData
        {
            /// <summary>
            /// Set by FailureRoutine, by QueryPasswordRoutine or by a write exception; routines end
            /// by turning it into TaskResult.Failure or Success.
            /// </summary>
            public Boolean Failed
            {
                get;
                set;
            }

            public Boolean Interactive
            {
                get;
                set;
            }

            public String Filepath
            {
                get;
                set;
            }

            public String Password
            {
                get;
                set;
            }

            /// <summary>
            /// Holds an AssetCatalog for saves; it is typed as Object, so readers cast with as and
            /// get null for anything else.
            /// </summary>
            public Object Content
            {
                get;
                set;
            }

            /// <summary>
            /// Holds the ArchiveFileInfo: given by the caller for saves, built by
            /// ProbeArchiveRoutine when opening.
            /// </summary>
            public Object Metadata
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Represents the predefined format specifier for asset archives.
        /// </summary>

        public const String FormatSpecifier = "Ixbera Asset File";

        /// <summary>
        /// Opens a file dialog to load an asset file.
        /// </summary>

        /// <returns>None.</returns>
        public static void Open()
        {
            // Null path and password make the open routine ask for a file and, for encrypted
            // archives, a password.
            BeginOpen(null, null, true);
        }

        /// <summary>
        /// Begins an asynchronous <see href="CoroutineTask">task</see> to open an archive.
        /// </summary>

        public static CoroutineTask BeginOpen(String filepath, String password, Boolean interactive)
        {
            // A null filepath makes OpenFileDialogRoutine ask for one; the given password is
            // replaced by QueryPasswordRoutine when the archive is encrypted and the task is
            // interactive.
            OperationData operation = new OperationData
            {
                Interactive = interactive,
                Filepath = filepath,
                Password = password,
            };

            // The task is only enqueued here; its steps run when the application's task list
            // executes it.
            CoroutineTask task = new CoroutineTask(ex => OpenRoutine(ex, operation), nameof(OpenRoutine));

            Application.Instance.Tasks.Enqueue(task);
            return task;
        }

        /// <summary>
        /// Saves an asset file based on the current <see cref="AssetCatalog"/>. If the filepath
        /// within metadata is <see href="null"/> or empty, it opens a save file dialog.
        /// </summary>

        public static void Save(AssetCatalog catalog, ArchiveFileInfo info)
        {
            // Writes to info.Filepath when it is set; otherwise SaveRoutine asks for a path and
            // stores it on info, so later saves skip the dialog.
            BeginSave(catalog, info, true);
        }

        /// <summary>
        /// Begins an asynchronous <see href="CoroutineTask">task</see> to save an archive.
        /// </summary>

        public static CoroutineTask BeginSave(AssetCatalog catalog, ArchiveFileInfo metadata, Boolean interactive)
        {
            // The catalog and info are used as given, so a path chosen in SaveRoutine is kept on
            // the caller's file info.
            OperationData operation = new OperationData
            {
                Interactive = interactive,
                Content = catalog,
                Metadata = metadata,
            };

            CoroutineTask task = new CoroutineTask(ex => SaveRoutine(ex, operation), nameof(SaveRoutine));

            Application.Instance.Tasks.Enqueue(task);
            return task;
        }

        /// <summary>
        /// Forcibly saves an asset file based on the current <see cref="AssetCatalog"/>. It opens a
        /// save file dialog.
        /// </summary>

        public static void SaveAs(AssetCatalog catalog, ArchiveFileInfo info)
        {
            BeginSaveAs(catalog, info, true);
        }

        /// <summary>
        /// Begins an asynchronous <see href="CoroutineTask">task</see> to save an archive as a new file.
        /// </summary>

        public static CoroutineTask BeginSaveAs(AssetCatalog catalog, ArchiveFileInfo metadata, Boolean interactive)
        {
            // Works on a cloned catalog and a copied file info so the source catalog and its file
            // info stay as they are; the copy is initialized with an empty entity list and its
            // Filepath is cleared, and SaveAsRoutine fills the path from its save dialog.
            AssetCatalog cloneCatalog = catalog.Clone();

            ArchiveFileInfo cloneInfo = new ArchiveFileInfo(null, null, null);
            cloneInfo.CopyFrom(metadata);
            cloneInfo.Initialize(new EntityList());
            cloneInfo.Filepath = null;

            OperationData operation = new OperationData
            {
                Interactive = interactive,
                Content = cloneCatalog,
                Metadata = cloneInfo,
            };

            CoroutineTask task = new CoroutineTask(ex => SaveAsRoutine(ex, operation), nameof(SaveAsRoutine));

            Application.Instance.Tasks.Enqueue(task);
            return task;
        }

        private static String GetAssetsPath()
        {
            // Resolves to the Personal folder plus Ixbera and Assets, and creates that folder when
            // missing so the dialogs that start there open on an existing folder.
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Ixbera", "Assets");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        private static String GetExamplesPath()
        {
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixbera", "Examples");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        private static ITexture2d GetDefaultThumbnail()
        {
            // Used by WriteArchiveRoutine when the file info has no thumbnail, so every written
            // archive carries one.
            return TextureHelper.ReadFromResource("Ixbera.Main.Resources\\ThumbnailAssetDefault.png");
        }

        private static IEnumerator OpenRoutine(ICoroutineExecution execution, OperationData operation)
        {
            // Runs the five steps in order: the path must be set and checked before probing, and
            // the probe must fill Metadata before QueryPasswordRoutine can tell whether the
            // archive is encrypted. The task result comes from operation.Failed after all of them.
            yield return Coroutine.Branch(execution, ex => OpenFileDialogRoutine(ex, operation), nameof(OpenFileDialogRoutine), 0, false);
            yield return Coroutine.Branch(execution, ex => AssertFileExistsRoutine(ex, operation), nameof(AssertFileExistsRoutine), 0, false);

            yield return Coroutine.Branch(execution, ex => ProbeArchiveRoutine(ex, operation), nameof(ProbeArchiveRoutine), 0, false);
            yield return Coroutine.Branch(execution, ex => QueryPasswordRoutine(ex, operation), nameof(QueryPasswordRoutine), 0, false);
            yield return Coroutine.Branch(execution, ex => ReadArchiveRoutine(ex, operation), nameof(ReadArchiveRoutine), 1, false);

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator SaveRoutine(ICoroutineExecution execution, OperationData operation)
        {
            // When the file info has no path the user picks one, starting from untitled.vma in the
            // assets folder; an empty answer from the dialog ends the routine without writing.
            ArchiveFileInfo info = (operation.Metadata as ArchiveFileInfo);

            if (String.IsNullOrEmpty(info.Filepath))
            {
                IUserInterface ui = Application.Instance.UserInterface;
                String filepath = Path.Combine(GetAssetsPath(), "untitled.vma");
                String path = ui.ShowSaveFileDialog("Save", "Ixbera Asset Catalogs|*.vma", filepath);
                if (String.IsNullOrEmpty(path))
                {
                    yield break;
                }

                // Stored on the caller's file info, so the next Save goes straight to writing.
                info.Filepath = path;
            }

            yield return Coroutine.Branch(execution, ex => WriteArchiveRoutine(ex, operation), nameof(WriteArchiveRoutine), 0, false);
            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator SaveAsRoutine(ICoroutineExecution execution, OperationData operation)
        {
            ArchiveFileInfo info = (operation.Metadata as ArchiveFileInfo);
            AssetCatalog catalog = (operation.Content as AssetCatalog);

            Application application = Application.Instance;
            // The project is read before the dialog, and the catalog is added to that project
            // after writing.
            Project project = application.ProjectManager.CurrentData;
            IUserInterface ui = application.UserInterface;
            String path = Path.Combine(GetAssetsPath(), "untitled.vma");
            // Always asks for a path, starting from untitled.vma in the assets folder; an empty
            // answer ends the routine before anything is written or added.
            String filepath = ui.ShowSaveFileDialog("Save As", "Ixbera Asset Catalogs|*.vma", path);

            if (String.IsNullOrEmpty(filepath))
            {
                yield break;
            }

            info.Filepath = filepath;
            yield return Coroutine.Branch(execution, ex => WriteArchiveRoutine(ex, operation), nameof(WriteArchiveRoutine), 0, false);
            // Registers the cloned catalog and info as a new tile and makes it the project's
            // current catalog tile.
            AssetCatalogTile tile = project.Assets.AddCatalog(catalog, info);
            project.Assets.CurrentCatalogTile = tile;

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator ReadArchiveRoutine(ICoroutineExecution execution, OperationData operation)
        {
            Application app = Application.Instance;
            Project project = app.ProjectManager.CurrentData;
            // The status dialog is created in every mode but opened and closed only when
            // interactive.
            DialogStatus status = new DialogStatus();

            if (operation.Interactive)
            {
                status.Message = "Reading archive data...";
                status.Open();
                yield return Coroutine.Wait(500);
            }

            // The reader is given the current project's data and workspace entities.
            IEntity[] domain =
            {
                project.Data,
                project.Workspace
            };

            using (IArchiveReader archive = Archive.Read(domain))
            {
                CoroutineTask task = archive.ReadFromFile(app.UserInterface.HighSpeedClock, operation.Filepath, operation.Password);

                // Interactive reads start the task and show it through DialogTask; otherwise the
                // routine waits on the task by yielding it.
                if (operation.Interactive)
                {
                    task.Execute();
                    DialogTask dt = new DialogTask(task);
                    yield return dt.Begin(null);
                    yield return Coroutine.Wait(1000);
                }
                else
                {
                    yield return task;
                }

                // The format and catalog checks below run only while Failed is still false, so at
                // most one of these three failure messages comes from this block.
                if (task.Result != TaskResult.Success)
                {
                    String message = "Reading operation was unsuccessful.";
                    yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
                }

                if (!operation.Failed && archive.Manifest.Format != FormatSpecifier)
                {
                    String message = "The specified archive has the wrong format.";
                    yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
                }

                if (!operation.Failed)
                {
                    // On success a new file info is built from the read manifest with the
                    // operation's path and password, initialized, and added with the catalog to
                    // the project's assets.
                    if (!archive.Content.TryFind(out AssetCatalog c))
                    {
                        String message = "Unable to find an asset catalog in the specified archive.";
                        yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
                    }
                    else
                    {
                        ArchiveFileInfo info = new ArchiveFileInfo(archive.Manifest, operation.Filepath, operation.Password);
                        info.Initialize(new EntityList());
                        project.Assets.AddCatalog(c, info);
                    }
                }
            }

            // The status dialog shows an updated message through a final pause before it closes.
            if (operation.Interactive)
            {
                status.Message = "Please wait for the operation to complete...";
                yield return Coroutine.Wait(1000);
                status.Close();
            }

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator WriteArchiveRoutine(ICoroutineExecution execution, OperationData operation)
        {
            DialogStatus status = new DialogStatus();

            if (operation.Interactive)
            {
                status.Message = "Writing archive data...";
                status.Open();
                yield return Coroutine.Wait(500);
            }

            // Content and Metadata must both have the expected types; otherwise the failure is
            // reported and the write below is skipped.
            if (operation.Content as AssetCatalog == null || operation.Metadata as ArchiveFileInfo == null)
            {
                String message = "Existing asset catalog and file info is required for this operation.";
                yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
            }

            if (!operation.Failed)
            {
                AssetCatalog catalog = (operation.Content as AssetCatalog);
                ArchiveFileInfo info = (operation.Metadata as ArchiveFileInfo);

                // Only the catalog is written; the linked list passed alongside it is empty.
                IEntity[] written =
                {
                    catalog
                };

                IEntity[] linked =
                {
                };

                // Falls back to the default thumbnail and copies its pixels into a Color array
                // whose length is tex.Size.
                ITexture2d tex = (info.Thumbnail ?? GetDefaultThumbnail());
                Color[] thumbnail = new Color[tex.Size];
                tex.CopyTo(thumbnail);

                try
                {
                    // The manifest fields (author, title, description, creation) come from the
                    // file info, and the file is written with its path, password and compression;
                    // any exception from creating or writing marks the operation failed.
                    using (IArchiveWriter stream = Archive.Write(FormatSpecifier, info.Author, info.Title, info.Description, info.Creation, thumbnail, written, linked))
                    {
                        stream.WriteToFile(info.Filepath, info.Password, info.Compression);
                    }
                }
                catch
                {
                    operation.Failed = true;
                }
            }

            if (operation.Failed)
            {
                String message = "Failed to write an archive to the given filepath.";
                yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
            }

            if (operation.Interactive)
            {
                status.Close();
            }

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator OpenFileDialogRoutine(ICoroutineExecution execution, OperationData operation)
        {
            // The dialog opens only when no path was given, starting in the assets folder; a
            // cancelled dialog leaves the path empty, which AssertFileExistsRoutine then rejects.
            // This step itself always reports success.
            if (String.IsNullOrEmpty(operation.Filepath))
            {
                String path = Application.Instance.UserInterface.ShowOpenFileDialog("Open", "Ixbera Asset Catalogs|*.vma", GetAssetsPath());
                operation.Filepath = path;
                yield return null;
            }

            execution.Result = TaskResult.Success;
        }

        private static IEnumerator AssertFileExistsRoutine(ICoroutineExecution execution, OperationData operation)
        {
            // Rejects both an empty path and one that does not name an existing file.
            if (String.IsNullOrEmpty(operation.Filepath) || !File.Exists(operation.Filepath))
            {
                String message = "A valid filepath must be provided for this operation.";
                yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
            }

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator ProbeArchiveRoutine(ICoroutineExecution execution, OperationData operation)
        {
            using (IArchiveReader archive = Archive.Read())
            {
                // Only probes the file to read its manifest, then wraps that manifest with the
                // path and password in a new, initialized file info stored as Metadata.
                archive.ProbeFile(operation.Filepath);
                IArchiveManifest probed = archive.Manifest;
                ArchiveFileInfo info = new ArchiveFileInfo(archive.Manifest, operation.Filepath, operation.Password);
                info.Initialize(new EntityList());
                operation.Metadata = info;
            }

            if (operation.Metadata is ArchiveFileInfo m)
            {
                // The probed format must equal FormatSpecifier exactly.
                if (m.Format != FormatSpecifier)
                {
                    String message = "The format of the specified archive is invalid for this operation.";
                    yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
                }
            }
            else
            {
                String message = "The specified file appears to be invalid.";
                yield return Coroutine.Run(ex => FailureRoutine(ex, operation, message), nameof(FailureRoutine));
            }

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        private static IEnumerator QueryPasswordRoutine(ICoroutineExecution execution, OperationData operation)
        {

            // Only encrypted archives need a password; for others this step leaves the operation
            // unchanged.
            if (operation.Metadata is ArchiveFileInfo a && a.Encryption)
            {
                if (operation.Interactive)
                {
                    DialogPassword passwordDialog = new DialogPassword("Encryption Password", "This file has been encrypted. Please enter the password.");
                    yield return passwordDialog.Begin(null);
                    operation.Password = passwordDialog.Password;
                    // An empty password from the dialog marks the operation failed without showing
                    // a failure dialog.
                    if (String.IsNullOrEmpty(operation.Password))
                    {
                        operation.Failed = true;
                    }
                }
                else
                {
                    // In non-interactive mode an encrypted archive always fails here, whatever
                    // Password holds.
                    Log.Failure("Can't open encrypted archives in non-interactive mode.");
                    operation.Failed = true;
                }
            }

            execution.Result = operation.Failed ? TaskResult.Failure : TaskResult.Success;
        }

        /// <summary>
        /// Shows the message in a failure dialog when interactive and logs it otherwise, then sets
        /// Failed. Its own result is Success: the failure travels through operation.Failed, which
        /// the calling routine turns into its result.
        /// </summary>
        private static IEnumerator FailureRoutine(ICoroutineExecution execution, OperationData operation, String message)
        {
            if (operation.Interactive)
            {
                DialogFailure df = new DialogFailure(message);
                yield return df.Begin(null);
            }
            else
            {
                Log.Failure(message);
            }

            operation.Failed = true;
            execution.Result = TaskResult.Success;
        }
    }
}
