/*
 * Holds imported models and the child groups Parts, Feeders, Primitives and Runners, and offers
 * Import, Export, Remove and Clear commands. Import picks a reader by file extension. STL is read
 * by a legacy importer and then filtered on a background task. STEP and IGES go through the
 * modeling kernel importer, whose task is polled by a coroutine on the user interface clock; that
 * coroutine then creates one model entity per imported model and converts each shape to a mesh.
 * After loading, every view's camera is fitted to the bounds that FindBounds computes, and Export
 * writes the selected meshes, with their transforms baked in, to one STL file. CurrentTask and
 * Importer are shared between the STEP/IGES starters and WaitRoutine, so each new import replaces
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;

namespace Ixbera.Main
{
    public sealed class EntityGroupModels : EntityGroup
    {
        public String Caption => "Models";

        public EntityGroupParts Parts { get; }
        public EntityGroupFeeders Feeders { get; }
        public EntityGroupPrimitives Primitives { get; }
        public EntityGroupRunners Runners { get; }

        #region Private properties

        /// <summary>
        /// The kernel import task most recently started; WaitRoutine polls its status and progress.
        /// </summary>
        private ITask CurrentTask
        {
            get;
            set;
        }

        /// <summary>
        /// The kernel importer from the latest STEP or IGES import; WaitRoutine reads its Models
        /// once the task has terminated.
        /// </summary>
        private IModelImporter Importer
        {
            get;
            set;
        }

        #endregion

        #region Public properties

        public ICommandToggle MenuToggle { get; }
        public Command ImportCommand { get; }
        public Command ExportCommand { get; }
        public Command RemoveCommand { get; }
        public Command ClearCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Unions the world-space boxes of every ModelEntity with a mesh among the enumerated
        /// entities, transforming each mesh's local Bounds by the entity's matrix first. Entities
        /// that are not ModelEntity are skipped by the cast. With no qualifying model the result
        /// stays AlignedBox.Empty.
        /// </summary>
        public AlignedBox FindBounds()
        {
            AlignedBox result = AlignedBox.Empty;
            foreach (var model in this)
            {
                var entity = model as ModelEntity;
                if (entity != null && entity.Mesh != null)
                {
                    result |= AlignedBox.Transformation(entity.Mesh.Bounds, entity.Transform.Matrix);
                }
            }
            return result;
        }

        public void Import()
        {
            // An empty result from the dialog, or a path that no longer exists, ends the import
            // with no change.
            string filePath = Application.Instance.UserInterface.OpenModelFileDialog();

            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return;

            // Extension includes the dot, and the comparisons below are case-exact. Only all-lower
            // or all-upper spellings match, so .Stl or any other extension falls through every
            // branch and nothing is imported.
            FileInfo filePathInfo = new FileInfo(filePath);

            //import stl
            if (filePathInfo.Extension == ".stl" || filePathInfo.Extension == ".STL")
            {
                // The file name, extension included, becomes the model's Name.
                ImportFromSTL(filePath, filePathInfo.Name);
            }
            //import step
            else if ((filePathInfo.Extension == ".stp") || (filePathInfo.Extension == ".STP") ||
                (filePathInfo.Extension == ".step") || (filePathInfo.Extension == ".STEP"))
            {
                // STEP files take the kernel path, and the model names come from the file content
                // rather than the file name.
                ImportFromSTEP(filePath);
            }
            //import iges
            else if (filePathInfo.Extension == ".igs" || filePathInfo.Extension == ".IGS" ||
                (filePathInfo.Extension == ".iges") || (filePathInfo.Extension == ".IGES"))
            {
                ImportFromIGES(filePath, filePathInfo.Name);
            }
        }

        /// <summary>
        /// Only selected ModelEntity items with a mesh are exported. Each one's mesh is baked with
        /// its transform matrix into a new render mesh, so the file holds world-space geometry.
        /// </summary>
        public void Export()
        {
            var exportMeshes = new List<IRenderMesh>();

            foreach (var item in this)
            {
                var entity = item as ModelEntity;
                if (entity != null && entity.Selected && entity.Mesh != null)
                {
                    var mesh = Application.Instance.DataProvider.CreateRenderMesh();
                    MeshHelper.BakeTransform(entity.Mesh, mesh, entity.Transform.Matrix);
                    exportMeshes.Add(mesh);
                }
            }

            //no selection
            if(exportMeshes.Count < 1) { return; }

            //ask for a file
            string fileName = Application.Instance.UserInterface.OpenExportFileDialog();
            // A null or empty name from the dialog drops the baked meshes without writing
            // anything.
            if (string.IsNullOrEmpty(fileName)) return;

            LegacyModelExporter exporter = new LegacyModelExporter();
            // All baked meshes go into the single file named by the dialog.
            var exportTask = exporter.WriteToSTL(fileName, exportMeshes);
            // The write task starts before its dialog opens, and the dialog shows that running
            // task.
            exportTask.Execute();
            DialogTask exportTaskDialog = new DialogTask(exportTask);
            exportTaskDialog.Open();
        }

        /// <summary>
        /// Selected models are collected first and detached afterwards, because setting Parent to
        /// null while walking the subtree could change the sequence being enumerated. Each model is
        /// unhooked from the mesh change handler before it is detached, so later changes to its
        /// mesh no longer refit the cameras for this group.
        /// </summary>
        public void Remove()
        {
            List<ModelEntity> removeModels = new List<ModelEntity>();
            foreach (var item in this)
            {
                var entity = item as ModelEntity;
                if (entity != null && entity.Selected)
                {
                    removeModels.Add(entity);
                }
            }

            foreach (var item in removeModels)
            {
                if (item.Mesh != null)
                {
                    item.Mesh.OnDataChanged -= this.HandleModelMeshDataChanged;
                }
                item.Parent = null;
            }
        }

        /// <summary>
        /// Detaches every ModelEntity found by enumeration, selected or not, using the same
        /// two-pass pattern as Remove.
        /// </summary>
        public void Clear()
        {
            var removeItems = new List<WorkspaceEntity>();
            foreach (var item in this)
            {
                var entity = item as ModelEntity;
                if (entity != null)
                {
                    removeItems.Add(entity);
                }
            }

            foreach (var item in removeItems)
            {
                item.Parent = null;
            }
        }

        /// <summary>
        /// The model is attached and hooked to HandleModelMeshDataChanged before loading, so a
        /// change to its mesh refits every view's camera to the group's bounds. The importer and
        /// the filter both work on model.Mesh, and the filter reads from and writes to that same
        /// mesh.
        /// </summary>
        private void ImportFromSTL(string filepath, string name)
        {
            ModelEntity model = new ModelEntity();
            model.Parent = this;
            model.Name = name;
            model.Mesh.OnDataChanged += this.HandleModelMeshDataChanged;

            LegacyModelImporter importer = new LegacyModelImporter();
            ITask taskImporter = importer.ImportSTLFile(filepath, model.Mesh);

            IMeshFilter filter = Application.Instance.DataProvider.CreateMeshFilter();
            filter.Precision = 0.001;
            filter.SurfaceFeatureAngle = 60.0;
            filter.WireframeFeatureAngle = 5.0;
            filter.SurfaceExtraction = true;
            filter.WireframeExtraction = false;
            filter.SourceMesh = model.Mesh;
            filter.TargetMesh = model.Mesh;
            ITask taskFilter = filter.Apply();

            // The filter must not start until the import has filled the mesh. Both tasks therefore
            // run one after the other with Await inside a single task: import, then progress 0.5,
            // then filter, then 1.0 and Success.
            ParallelTask task = new ParallelTask("Import from STL", (info) =>
            {
                taskImporter.Execute();
                taskImporter.Await();
                info.Progress = 0.5;
                taskFilter.Execute();
                taskFilter.Await();
                info.Progress = 1.0;
                info.Result = TaskResult.Success;
            });
            // The task starts before its progress dialog opens.
            task.Execute();
            DialogTask taskDialog = new DialogTask(task);
            taskDialog.Open();
        }

        /// <summary>
        /// Starts the kernel STEP import task, then a coroutine task on the user interface clock
        /// that runs WaitRoutine. Only the coroutine task is shown in the dialog, so its progress
        /// covers both reading the file and building the meshes. The importer and task are kept in
        /// properties because WaitRoutine reads them.
        /// </summary>
        private void ImportFromSTEP(string filepath)
        {
            String notepadConvertedString = Encoding.UTF8.GetString(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, Encoding.Unicode.GetBytes(filepath)));

            Importer = Application.Instance.ModelingKernel.CreateModelImporter();
            Importer.Filepath = notepadConvertedString;
            CurrentTask = Importer.ImportFromSTEP();
            CurrentTask.Execute();

            ICoroutineClock clock = Application.Instance.UserInterface.DefaultClock;
            CoroutineTask importAddTask = new CoroutineTask(this.WaitRoutine, "WaitRoutine", clock);
            importAddTask.Execute();

            DialogTask importAddTaskDialog = new DialogTask(importAddTask);
            importAddTaskDialog.Open();
        }

        /// <summary>
        /// Follows the same flow as ImportFromSTEP but starts the IGES import instead.
        /// </summary>
        private void ImportFromIGES(string filepath, string name)
        {
            String notepadConvertedString = Encoding.UTF8.GetString(Encoding.Convert(Encoding.Unicode, Encoding.UTF8, Encoding.Unicode.GetBytes(filepath)));

            Importer = Application.Instance.ModelingKernel.CreateModelImporter();
            Importer.Filepath = notepadConvertedString;
            CurrentTask = Importer.ImportFromIGES();
            CurrentTask.Execute();

            ICoroutineClock clock = Application.Instance.UserInterface.DefaultClock;
            CoroutineTask importAddTask = new CoroutineTask(this.WaitRoutine, "WaitRoutine", clock);
            importAddTask.Execute();

            DialogTask importAddTaskDialog = new DialogTask(importAddTask);
            importAddTaskDialog.Open();
        }

        /// <summary>
        /// First half of progress: while the import task runs, its progress p is reported as p
        /// times 0.5, and the routine yields once per clock tick until the task is Terminated.
        /// </summary>
        private IEnumerator WaitRoutine(ICoroutineExecution execution)
        {
            // The loop ends when the import task terminates.
            while (CurrentTask == null || CurrentTask.Status != TaskStatus.Terminated)
            {
                execution.Progress = CurrentTask.Progress * 0.5;
                yield return null;
            }

            // Importer.Models is enumerated twice, once for the count used in the progress formula
            // and once to build the entities.
            int modelCount = Importer.Models.Count();
            int modelIndex = 0;
            // For each imported model, a ModelEntity is attached to this group and given the model
            // data plus global scale, rotation and position. Its mesh is then filled by a kernel
            // converter task that this coroutine waits on before moving to the next model.
            foreach (var currentModel in Importer.Models)
            {
                ModelEntity model = new ModelEntity();
                model.Parent = this;
                model.Name = currentModel.Name;
                model.Data = currentModel;
                model.Transform.GlobalScale = currentModel.Scale;
                model.Transform.GlobalRotation = currentModel.Rotation;
                model.Transform.GlobalPosition = currentModel.Translation;
                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = currentModel.Shape;
                converter.Mesh = model.Mesh;
                ITask task = converter.ShapeToMesh();
                task.Execute();
                while (task == null || task.Status != TaskStatus.Terminated)
                {
                    // Second half of progress. With 4 models, the second model (index 1) at
                    // converter progress 0.5 gives 0.5 + 0.5 * 2/4 * 0.5 = 0.625, and the last
                    // model finishing gives 1.0.
                    execution.Progress = 0.5 + 0.5 * (modelIndex + 1.0) / (double)modelCount * task.Progress;
                    yield return null;
                }
                ++modelIndex;

                // The extra yield gives the clock one tick between finishing one conversion and
                // starting the next.
                yield return null;
            }

            // Once every model exists, each view's camera is adjusted with
            // CameraViewDirection.Current to the bounds of the whole group.
            foreach (var view in Application.Instance.UserInterface.Views)
            {
                view.Camera.Adjust(CameraViewDirection.Current, FindBounds());
            }
        }

        /// <summary>
        /// Showing this group's menu switches the primary view to ViewMode.Model; hiding it changes
        /// nothing.
        /// </summary>
        public void OnShowMenu()
        {
            Application.Instance.UserInterface.PrimaryView.Mode = ViewMode.Model;
        }

        public void OnHideMenu()
        {

        }

        /// <summary>
        /// Runs when a hooked mesh's data changes and refits every view's camera to the group
        /// bounds. If the sender is an IRenderMesh, the handler unhooks itself from that mesh, so
        /// later changes to it trigger no further refit.
        /// </summary>
        private void HandleModelMeshDataChanged(Object sender)
        {
            foreach (var view in Application.Instance.UserInterface.Views)
            {
                view.Camera.Adjust(CameraViewDirection.Current, FindBounds());
            }

            var mesh = sender as IRenderMesh;
            if (mesh != null)
            {
                mesh.OnDataChanged -= this.HandleModelMeshDataChanged;
            }
        }

        #endregion

        #region Object model

        /// <summary>
        /// The four child groups are created and parented to this group. The commands are
        /// registered through AddFeature in the order Import, Export, Remove, Clear, each bound to
        /// the matching method.
        /// </summary>
        public EntityGroupModels()
        {
            this.Name = "Models";

            this.Parts = new EntityGroupParts();
            this.Parts.Parent = this;

            this.Feeders = new EntityGroupFeeders();
            this.Feeders.Parent = this;

            this.Primitives = new EntityGroupPrimitives();
            this.Primitives.Parent = this;

            this.Runners = new EntityGroupRunners();
            this.Runners.Parent = this;

            var importCommand = new Command
            {
                Caption = "Import",
                Action = this.Import,
                Glyph = GlyphType.EditorImport
            };
            ImportCommand = importCommand;
            this.AddFeature(importCommand);

            var exportCommand = new Command
            {
                Caption = "Export",
                Glyph = GlyphType.DesignEditorExport,
                Action = this.Export
            };
            ExportCommand = exportCommand;
            this.AddFeature(exportCommand);

            var removeCommand = new Command
            {
                Caption = "Remove",
                Glyph = GlyphType.ItemRemove,
                Action = this.Remove
            };
            RemoveCommand = removeCommand;
            this.AddFeature(removeCommand);

            var clearCommand = new Command
            {
                Caption = "Clear",
                Glyph = GlyphType.ItemClear,
                Action = this.Clear
            };
            ClearCommand = clearCommand;
            this.AddFeature(clearCommand);
        }

        #endregion
    }
}
