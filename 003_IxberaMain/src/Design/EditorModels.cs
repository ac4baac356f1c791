/*
 * An editor panel that lists a project's models and offers commands to import STEP, IGES and STL
 * files, export, clone, bake, instantiate, remove, clear, show, hide, mark, sort and rebuild them.
 * Each command is stored in a property and also registered with AddFeature. Longer actions run as
 * coroutines queued on Application.Instance.Tasks, and they read and change the shared
 * Project.Data.Models collection when they run. Methods that take an optional model list fall back
 * to the models whose previews are selected at call time. Mouse handlers hover, push and toggle
 * model previews only while the hovered view is in Sample mode, which OnEnter sets on every view.
 */
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Design.Instances;
using Ixbera.Main.Input;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Operations;
using Ixbera.Main.Modeling.Primitives;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixbera.Main.Design
{
	public class EditorModels : EditorBase, IMenuContext
	{
		public string Description => "Listing of imported and generated model data.";

		/// <summary>
		/// Lower-case only, so callers must lower-case an extension before comparing; each access
		/// builds a new array.
		/// </summary>
		private string[] ExtensionsSTEP => new string[] { ".stp", ".step" };

		private string[] ExtensionsIGES => new string[] { ".igs", ".iges" };

		private string[] ExtensionsSTL => new string[] { ".stl" };

		public ICommandToggle MenuToggle { get; }

		public ICommand ImportCommand { get; }

		public ICommand ExportCommand { get; }

		public ICommand CloneCommand { get; }

		public ICommand BakeCommand { get; }

		public ICommand InstantiateCommand { get; }

		public ICommand RemoveCommand { get; }

		public ICommand ClearCommand { get; }

		public ICommand ShowAllCommand { get; }

		public ICommand ShowNoneCommand { get; }

		public ICommand MarkAllCommand { get; }

		public ICommand MarkNoneCommand { get; }

		public ICommand SortAscendingCommand { get; }

		public ICommand SortDescendingCommand { get; }

		public ICommand UpdateModelsCommand { get; }

		public EditorModels(Project project) : base(project)
		{
			// Opens this editor as a menu dialog; it shares Caption and Description with the
			// editor itself.
			CommandToggle cm01 = new CommandToggle { Caption = this.Caption, Description = this.Description, Glyph = GlyphType.EntityModel, Action = () => Application.Instance.UserInterface.ShowMenuDialog(this) };
			this.MenuToggle = cm01;
			this.AddFeature(cm01);

			Command c01 = new Command { Caption = Format.Caption("Import"), Description = "Imports an new CAD model into the project.", Glyph = GlyphType.EditorImport, Action = this.Import };
			this.ImportCommand = c01;
			this.AddFeature(c01);

			Command c02 = new Command { Caption = Format.Caption("Export"), Description = "Exports the selected models into a CAD file.", Glyph = GlyphType.DesignEditorExport, Action = this.Export };
			this.ExportCommand = c02;
			this.AddFeature(c02);

			// Clone, Bake, Instantiate and Remove are wrapped in lambdas because a method with an
			// optional parameter cannot convert to a parameterless action; each call passes null
			// and so uses the current selection.
			Command c03 = new Command { Caption = Format.Caption("Clone"), Description = "Duplicates the selected models.", Glyph = GlyphType.ItemDuplicate, Action = () => this.Clone() };
			this.CloneCommand = c03;
			this.AddFeature(c03);

			Command c04 = new Command { Caption = Format.Caption("Bake"), Description = "Creates import models with the same shape and mesh as the selected originals.", Glyph = GlyphType.ModelConverter, Action = () => this.Bake() };
			this.BakeCommand = c04;
			this.AddFeature(c04);

			Command c05 = new Command { Caption = Format.Caption("Instantiate"), Description = "Instantiates the selected models.", Glyph = GlyphType.DesignCreateOrigin, Action = () => this.Instantiate() };
			this.InstantiateCommand = c05;
			this.AddFeature(c05);

			Command c06 = new Command { Caption = Format.Caption("Remove"), Description = "Removes the selected models from the project.", Glyph = GlyphType.ItemRemove, Action = () => this.Remove() };
			this.RemoveCommand = c06;
			this.AddFeature(c06);

			Command c07 = new Command { Caption = Format.Caption("Clear"), Description = "Clears the project of all models.", Glyph = GlyphType.ItemClear, Action = this.Clear };
			this.ClearCommand = c07;
			this.AddFeature(c07);

			Command c08 = new Command { Caption = Format.Caption("ShowAll"), Description = "Makes all models visible.", Glyph = GlyphType.ItemShowAll, Action = this.ShowAll };
			this.ShowAllCommand = c08;
			this.AddFeature(c08);

			Command c09 = new Command { Caption = Format.Caption("ShowNone"), Description = "Makes all models invisible.", Glyph = GlyphType.ItemShowNone, Action = this.ShowNone };
			this.ShowNoneCommand = c09;
			this.AddFeature(c09);

			Command c10 = new Command { Caption = Format.Caption("MarkAll"), Description = "Selects all models in the project.", Glyph = GlyphType.ItemMarkAll, Action = this.MarkAll };
			this.MarkAllCommand = c10;
			this.AddFeature(c10);

			Command c11 = new Command { Caption = Format.Caption("MarkNone"), Description = "Deselects all models in the project.", Glyph = GlyphType.ItemMarkNone, Action = this.MarkNone };
			this.MarkNoneCommand = c11;
			this.AddFeature(c11);

			Command c12 = new Command { Caption = Format.Caption("SortAscending"), Description = "Sorts all models by their name in ascending order.", Glyph = GlyphType.ItemSortAscending, Action = this.SortAscending };
			this.SortAscendingCommand = c12;
			this.AddFeature(c12);

			Command c13 = new Command { Caption = Format.Caption("SortDescending"), Description = "Sorts all models by their name in descending order.", Glyph = GlyphType.ItemSortDescending, Action = this.SortDescending };
			this.SortDescendingCommand = c13;
			this.AddFeature(c13);

			Command c14 = new Command { Caption = Format.Caption("UpdateModels"), Description = "Builds all primitives and operations.", Glyph = GlyphType.GeometryBuild, Action = this.UpdateModels };
			this.UpdateModelsCommand = c14;
			this.AddFeature(c14);
		}

		public void Import()
		{

			// A null or empty result means the dialog was cancelled, so nothing is reported.
			string[] paths = Application.Instance.UserInterface.OpenAnyFileDialog();

			if (paths == null || paths.Length == 0)
			{
				return;
			}
			else if (paths.Any(string.IsNullOrEmpty) ||
				!paths.All(File.Exists) ||
				!paths.Select(x => new FileInfo(x).Extension.ToLower()).All(x => ExtensionsIGES.Contains(x) || ExtensionsSTEP.Contains(x) || ExtensionsSTL.Contains(x)))
			{
				DialogFailure d = new DialogFailure("The specified selection contains invalid entries.");
				d.Open();
				return;
			}

			Application.Instance.Tasks.Enqueue(Coroutine.Run(x => ImportRoutine(x, paths), "Import", false));
		}

		public void Export()
		{
			Application.Instance.Tasks.Enqueue(new CoroutineTask(ExportRoutine, "Export"));
		}

		public void Clone(IEnumerable<Model> models = null)
		{
			// GetCurrentSelection returns a new list, so the selection is fixed now, when the
			// command runs, not later when the queued task starts.
			models ??= GetCurrentSelection();
			Application.Instance.Tasks.Enqueue(new CoroutineTask(ex => CloneRoutine(ex, models), "Clone", false));
		}

		public void Bake(IEnumerable<Model> models = null)
		{
			models ??= GetCurrentSelection();
			Application.Instance.Tasks.Enqueue(new CoroutineTask(ex => BakeRoutine(ex, models), "Bake", false));
		}

		public void Instantiate(IEnumerable<Model> models = null)
		{
			models ??= GetCurrentSelection();
			Application.Instance.Tasks.Enqueue(new CoroutineTask(ex => InstantiateRoutine(ex, models), "Instantiate"));
		}

		public void Remove(IEnumerable<Model> models = null)
		{
			models ??= GetCurrentSelection();
			Application.Instance.Tasks.Enqueue(new CoroutineTask(ex => RemoveRoutine(ex, models), "Remove"));
		}

		public void Clear()
		{
			Application.Instance.Tasks.Enqueue(new CoroutineTask(ClearRoutine, "Clear"));
		}

		public void ShowAll()
		{
			// The foreach casts each entry of Models to Model, so the loop relies on the
			// collection holding only Model instances.
			foreach (Model model in Project.Data.Models)
			{
				model.Preview.Visible = true;
			}
		}

		public void ShowNone()
		{
			foreach (Model model in Project.Data.Models)
			{
				model.Preview.Visible = false;
			}
		}

		public void MarkAll()
		{
			foreach (Model model in Project.Data.Models)
			{
				model.Preview.Selected = true;
			}
		}

		public void MarkNone()
		{
			foreach (Model model in Project.Data.Models)
			{
				model.Preview.Selected = false;
			}
		}

		public void SortAscending()
		{
			// ToList runs the sort before Clear empties the source; a lazy OrderBy read after
			// Clear would yield nothing. OrderBy is stable, so models with equal names keep their
			// previous relative order.
			List<IEntity> list = Project.Data.Models.OrderBy(x => x.Name).ToList();
			Project.Data.Models.Clear();
			foreach (var item in list)
			{
				Project.Data.Models.Add(item);
			}
		}

		public void SortDescending()
		{
			List<IEntity> list = Project.Data.Models.OrderByDescending(x => x.Name).ToList();
			Project.Data.Models.Clear();
			foreach (var item in list)
			{
				Project.Data.Models.Add(item);
			}
		}

		public void UpdateModels()
		{
			// With no models there is nothing to build, so no progress dialog is opened.
			if (Project.Data.Models.Count == 0)
			{
				return;
			}

			// Unlike the other commands, this one runs in a progress dialog instead of being
			// queued on the task list.
			DialogTask d = new DialogTask(Coroutine.Run(UpdateModelsRoutine, "UpdateModels"));
			d.Open();
		}

		protected override string GetCaption()
		{
			return "Models";
		}

		private bool IsValidModel(Model model)
		{
			// Drops null entries and models that have already left the project, for example ones
			// removed between selection and the start of a queued task.
			return model != null && Project.Data.Models.Contains(model);
		}

		private void AdjustCameras()
		{
			foreach (WorkspaceView view in Application.Instance.UserInterface.Views)
			{
				// Fits every view to the combined bounds of all models, keeping the current view
				// direction.
				view.Camera.Adjust(CameraViewDirection.Current, FindBounds());
			}
		}

		private AlignedBox FindBounds()
		{
			// Starts empty and unions the world-space bounds of each mesh; models without a mesh
			// add nothing, so with no meshes the result stays Empty.
			AlignedBox result = AlignedBox.Empty;

			foreach (Model model in Project.Data.Models)
			{
				if (model.Preview.Mesh != null)
				{
					result |= AlignedBox.Transformation(model.Preview.Mesh.Bounds, model.Preview.Transform.Matrix);
				}
			}

			return result;
		}

		private void HoverPreviews(MouseCursorEventArgs e, ref bool hoverable)
		{
			// Picking relies on screen fragment ids, so hover is handled only when a view is under
			// the cursor and that view is in Sample mode.
			if (e.HoveredView == null)
			{
				return;
			}
			else if (e.HoveredView.Mode != ViewMode.Sample)
			{
				return;
			}

			foreach (Model model in Project.Data.Models)
			{
				// Only the first preview whose id matches the fragment under the cursor enters
				// hover; clearing the flag stops later matches and tells the caller the hover was
				// used. Any other preview still marked hovered exits.
				if (model.Preview.Id == e.ScreenFragment.Id && hoverable)
				{
					model.Preview.Enter();
					hoverable = false;
				}
				else if (model.Preview.Hovered)
				{
					model.Preview.Exit();
				}
			}
		}

		private void PushPreviews(MouseButtonEventArgs e, ref bool pushable)
		{
			if (e.HoveredView == null)
			{
				return;
			}
			else if (e.HoveredView.Mode != ViewMode.Sample)
			{
				return;
			}

			// Only the right button picks previews here.
			if (e.Button == MouseButton.Right)
			{
				foreach (Model model in Project.Data.Models)
				{
					if (model.Preview.Id == e.ScreenFragment.Id && pushable)
					{
						// With Control held the click toggles the preview's selection; otherwise
						// it pushes the preview. In both cases the flag is cleared, so at most one
						// preview reacts to a press.
						if (e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Down)
						{
							model.Preview.Selected = !model.Preview.Selected;
							pushable = false;
						}
						else
						{
							model.Preview.Push();
							pushable = false;
						}
					}
				}
			}
		}

		private void ReleasePreviews(MouseButtonEventArgs e)
		{
			// Release is sent to every preview, in any view mode, so a preview pushed earlier is
			// released even if the cursor has since moved away.
			if (e.Button == MouseButton.Right)
			{
				foreach (Model model in Project.Data.Models)
				{
					model.Preview.Release(false);
				}
			}
		}

		private IList<Model> GetCurrentSelection()
		{
			List<Model> result = new List<Model>();

			foreach (Model model in Project.Data.Models)
			{
				if (model.Preview.Selected)
				{
					result.Add(model);
				}
			}

			return result;
		}

		private void RemoveFromOperations(Model model)
		{
			// Detaches the model from every operation that may use it as an operand, so no
			// remaining operation points at a model that is about to be destroyed.
			foreach (IEntity item in Project.Data.Models)
			{
				if (item is Modeling.Operation op)
				{
					op.RemoveOperand(model);
				}
			}
		}

		private Model DuplicateModel(Model original)
		{
			Model result = null;
			// Builds a new model of the same concrete type and copies the original into it. A type
			// not listed here gives null, which callers skip.
			switch (original)
			{
				case ImportModel model:
					result = ImportModel.Create(Project.Data, Project.Workspace, null, model.Name);
					(result as ImportModel).CopyFrom(model);
					break;
				case Cone primitive:
					result = Cone.Create(Project.Data, Project.Workspace);
					(result as Cone).CopyFrom(primitive);
					break;
				case Cube primitive:
					result = Cube.Create(Project.Data, Project.Workspace);
					(result as Cube).CopyFrom(primitive);
					break;
				case Cuboid primitive:
					result = Cuboid.Create(Project.Data, Project.Workspace);
					(result as Cuboid).CopyFrom(primitive);
					break;
				case Cylinder primitive:
					result = Cylinder.Create(Project.Data, Project.Workspace);
					(result as Cylinder).CopyFrom(primitive);
					break;
				case Ellipsoid primitive:
					result = Ellipsoid.Create(Project.Data, Project.Workspace);
					(result as Ellipsoid).CopyFrom(primitive);
					break;
				case Frustum primitive:
					result = Frustum.Create(Project.Data, Project.Workspace);
					(result as Frustum).CopyFrom(primitive);
					break;
				case Prism primitive:
					result = Prism.Create(Project.Data, Project.Workspace);
					(result as Prism).CopyFrom(primitive);
					break;
				case Pyramid primitive:
					result = Pyramid.Create(Project.Data, Project.Workspace);
					(result as Pyramid).CopyFrom(primitive);
					break;
				case Sphere primitive:
					result = Sphere.Create(Project.Data, Project.Workspace);
					(result as Sphere).CopyFrom(primitive);
					break;
				case Torus primitive:
					result = Torus.Create(Project.Data, Project.Workspace);
					(result as Torus).CopyFrom(primitive);
					break;
				case Decomposition operation:
					result = Decomposition.Create(Project.Data, Project.Workspace);
					(result as Decomposition).CopyFrom(operation);
					break;
				case Difference operation:
					result = Difference.Create(Project.Data, Project.Workspace);
					(result as Difference).CopyFrom(operation);
					break;
				case Intersection operation:
					result = Intersection.Create(Project.Data, Project.Workspace);
					(result as Intersection).CopyFrom(operation);
					break;
				case Subtraction operation:
					result = Subtraction.Create(Project.Data, Project.Workspace);
					(result as Subtraction).CopyFrom(operation);
					break;
				case Union operation:
					result = Union.Create(Project.Data, Project.Workspace);
					(result as Union).CopyFrom(operation);
					break;
			}

			if (result != null)
			{
				// For example, "Bolt" becomes "Bolt (Cloned)"; the copy also gets a tint derived
				// from the project.
				result.Name += " (Cloned)";
				result.CreateTintFromProject(Project);
			}

			return result;
		}

		private IEnumerable<string> FilterByExtension(string[] paths, string[] extensions)
		{
			// Lazy filter; the extension is lower-cased to match the lower-case lists.
			return paths.Where(x => extensions.Contains(new FileInfo(x).Extension.ToLower()));
		}

		private IEnumerator ImportRoutine(ICoroutineExecution execution, string[] filepaths)
		{
			List<ImportModel> modelsShape = new List<ImportModel>();
			List<ImportModel> modelsMesh = new List<ImportModel>();

			// Rollback: if the import does not end in success, every model created so far is
			// detached from operations, removed from the project and destroyed.
			execution.FinalAction = delegate
			{
				if (execution.Result != TaskResult.Success)
				{
					foreach (ImportModel model in modelsShape)
					{
						RemoveFromOperations(model);
						Project.Data.Models.Remove(model);
						model.Destroy();
					}

					foreach (ImportModel model in modelsMesh)
					{
						RemoveFromOperations(model);
						Project.Data.Models.Remove(model);
						model.Destroy();
					}
				}
			};

			// Reading the files takes the first half of the progress, split evenly per path; with
			// 4 paths each branch gets 0.125.
			double shareImport = 0.5 / filepaths.Length;

			List<IModelData> shapeModelData = new List<IModelData>();
			// Branches only collect model data into these lists; the models are created after all
			// files have been read.
			foreach (string path in FilterByExtension(filepaths, ExtensionsSTEP))
			{
				yield return Coroutine.Branch(execution, x => ImportShapeRoutine(x, ShapeSourceType.STEP, path, shapeModelData), "ImportShapeRoutine", shareImport, false);
			}

			foreach (string path in FilterByExtension(filepaths, ExtensionsIGES))
			{
				yield return Coroutine.Branch(execution, x => ImportShapeRoutine(x, ShapeSourceType.IGES, path, shapeModelData), "ImportShapeRoutine", shareImport, false);
			}

			List<IModelData> meshModelData = new List<IModelData>();
			foreach (string path in FilterByExtension(filepaths, ExtensionsSTL))
			{
				yield return Coroutine.Branch(execution, x => ImportMeshRoutine(x, path, meshModelData), "ImportMeshRoutine", shareImport, false);
			}

			foreach (IModelData data in shapeModelData)
			{
				modelsShape.Add(ImportModel.Create(Project.Data, Workspace, data, data.Name));
			}

			foreach (IModelData data in meshModelData)
			{
				modelsMesh.Add(ImportModel.Create(Project.Data, Workspace, data, data.Name));
			}

			// Nothing was imported, for example files that held no models, which still counts as
			// success.
			int count = modelsShape.Count + modelsMesh.Count;
			if (count == 0)
			{
				execution.Progress = 1.0;
				execution.Result = TaskResult.Success;
				yield break;
			}

			// The second half is split over all new models, but only shape models get a conversion
			// branch. For example, 2 shape models and 2 mesh models give 0.125 per branch, 0.25 in
			// total; progress is then set to 1.0 below.
			double sharePostProcess = 0.5 / count;
			foreach (ImportModel model in modelsShape)
			{
				yield return Coroutine.Branch(execution, x => ConvertShapeRoutine(x, model), "ConvertShapeRoutine", sharePostProcess, false);
			}

			AdjustCameras();

			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
			yield break;
		}

		private IEnumerator ImportShapeRoutine(ICoroutineExecution execution, ShapeSourceType type, string path, List<IModelData> modelData)
		{
			// A new importer is made for each file, and its Filepath must be set before the import
			// task is created.
			IModelImporter importer = Application.Instance.ModelingKernel.CreateModelImporter();
			importer.Filepath = path;
			ITask task;
			switch (type)
			{
				case ShapeSourceType.STEP:
					task = importer.ImportFromSTEP();
					break;
				case ShapeSourceType.IGES:
					task = importer.ImportFromIGES();
					break;
				default:
					throw new ArgumentException("Unsupported CAD type.");
			}

			// Cancels the kernel task if this branch ends while the import is still running.
			execution.FinalAction = delegate
			{
				if (task.Status == TaskStatus.Executing)
				{
					task.Cancel();
				}
			};

			task.Execute();

			// Mirrors the task's progress on each step until the task stops executing.
			while (task.Status == TaskStatus.Executing)
			{
				execution.Progress = task.Progress;
				yield return null;
			}

			if (task.Result != TaskResult.Success)
			{
				execution.Result = task.Result;
				yield break;
			}

			// Counts only unnamed entries: two unnamed models in "part.step" become "part 0" and
			// "part 1".
			ulong i = 0;

			foreach (IModelData current in importer.Models)
			{
				if (string.IsNullOrEmpty(current.Name))
				{
					current.Name = string.Format("{0} {1}", Path.GetFileNameWithoutExtension(path), i++);
				}

				modelData.Add(current);
			}

			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
			yield break;
		}

		private IEnumerator ImportMeshRoutine(ICoroutineExecution execution, string path, List<IModelData> modelData)
		{
			// Each STL file gives exactly one model data, named after the file without its
			// extension.
			IModelData data = Application.Instance.ModelingKernel.CreateModelData();
			LegacyModelImporter importer = new LegacyModelImporter();

			ITask task = importer.ImportSTLFile(path, data);

			execution.FinalAction = delegate
			{
				if (task.Status == TaskStatus.Executing)
				{
					task.Cancel();
				}
			};

			task.Execute();

			while (task.Status == TaskStatus.Executing)
			{
				execution.Progress = task.Progress;
				yield return null;
			}

			if (task.Result != TaskResult.Success)
			{
				execution.Result = task.Result;
				yield break;
			}

			data.Name = Path.GetFileNameWithoutExtension(path);
			modelData.Add(data);

			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
			yield break;
		}

		private IEnumerator ExportRoutine(ICoroutineExecution execution)
		{
			// Yields once first, so the export dialog opens on a later step rather than inside the
			// Export call.
			yield return null;

			string path = Application.Instance.UserInterface.OpenExportDialog();
			if (string.IsNullOrEmpty(path))
			{
				yield break;
			}

			IModelExporter exporter = Application.Instance.ModelingKernel.CreateModelExporter();
			exporter.Fusion = false;
			exporter.Filepath = path;
			// Only all-lower-case or all-upper-case suffixes are matched; a path ending in ".Step"
			// matches none, and the exporter keeps whatever format it already had.
			if (path.EndsWith(".stp") || path.EndsWith(".STP") || path.EndsWith(".step") || path.EndsWith(".STEP"))
			{
				exporter.Format = Cascade.ModelFileFormat.STEP;
			}
			else if (path.EndsWith(".igs") || path.EndsWith(".IGS") || path.EndsWith(".iges") || path.EndsWith(".IGES"))
			{
				exporter.Format = Cascade.ModelFileFormat.IGES;
			}
			else if (path.EndsWith(".stl") || path.EndsWith(".STL"))
			{
				exporter.Format = Cascade.ModelFileFormat.STL;
			}

			// Only selected models are added, each with identity scale, position and rotation and
			// its own name.
			foreach (Model model in Project.Data.Models)
			{
				if (model.Preview.Selected)
				{
					IModelExporterItem item = Application.Instance.ModelingKernel.CreateModelExporterItem();
					item.Data = model.Data;
					item.ScaleOrigin = Real3.One;
					item.PositionOrigin = Real3.Zero;
					item.RotationOrigin = Quaternion.Identity;
					item.Name = model.Name;
					exporter.Models.Add(item);
				}
			}

			Application.Instance.UserInterface.ShowEntityDialog(exporter);
		}

		private IEnumerator CloneRoutine(ICoroutineExecution execution, IEnumerable<Model> models)
		{
			// The count is held as a double so progress is a fraction; with 4 models it advances
			// 0.25, 0.5, 0.75, 1.0. With none the loop never runs, so there is no division by
			// zero.
			double modelCount = models.Count();
			double modelIndex = 0;

			foreach (Model current in models)
			{
				Model model = DuplicateModel(current);

				// A null duplicate matches no case and only advances progress. Branches get a
				// share of 0.0 because progress is set by hand after each model.
				switch (model)
				{
					case ImportModel importModel:
						// Import models with an empty shape are not converted to a mesh.
						if (!importModel.Data.Shape.Empty)
						{
							yield return importModel.Converter.ShapeToMesh();
						}
						break;
					case Primitive primitive:
						yield return Coroutine.Branch(execution, primitive.BuildCoroutine, "BuildCoroutine",0.0, false);
						break;
					case Modeling.Operation operation:
						yield return Coroutine.Branch(execution, operation.UpdateCoroutine, "UpdateCoroutine", 0.0, false);
						break;
				}

				execution.Progress = ++modelIndex / modelCount;

				yield return null;
			}

			execution.Result = TaskResult.Success;
		}

		private IEnumerator BakeRoutine(ICoroutineExecution execution, IEnumerable<Model> models)
		{
			double modelCount = models.Count();
			double modelIndex = 0;

			foreach (Model current in models)
			{
				// Primitives and operations are rebuilt first so their data is current before it
				// is copied; other models are baked as they stand.
				switch (current)
				{
					case Primitive primitive:
						yield return Coroutine.Branch(execution, primitive.BuildCoroutine, "BuildCoroutine", 0.0, false);
						break;
					case Modeling.Operation operation:
						yield return Coroutine.Branch(execution, operation.UpdateCoroutine, "UpdateCoroutine", 0.0, false);
						break;
				}

				// Half a step marks the rebuild; with 2 models progress goes 0.25, 0.5, 0.75, 1.0.
				execution.Progress = (modelIndex + 0.5) / modelCount;

				// Mesh, shape and transform are copied into new model data, so the baked import
				// model does not share data with the original.
				IModelData data = Application.Instance.ModelingKernel.CreateModelData();
				data.Mesh.CopyFrom(current.Data.Mesh);
				data.Shape.CopyFrom(current.Data.Shape);
				data.Translation = current.Data.Translation;
				data.Rotation = current.Data.Rotation;
				data.Scale = current.Data.Scale;
				ImportModel model = ImportModel.Create(Project.Data, Project.Workspace, data, current.Name + " (Baked)");
				yield return model.Converter.ShapeToMesh();

				execution.Progress = ++modelIndex / modelCount;

				yield return null;
			}
		}

		private IEnumerator InstantiateRoutine(ICoroutineExecution execution, IEnumerable<Model> models)
		{
			// Clears existing layout marks so that afterwards only the new origins are selected.
			Project.Layout.MarkNone();

			foreach (Model model in models)
			{
				Origin origin = Origin.Create(Project);
				origin.Gizmo.Selected = true;
				// Each model gets its own new origin, whose instance refers to the model's data.
				UnknownObject.Create(Project.Workspace, Project.Data, origin, model.Data);
				yield return null;
			}

			Application.Instance.UserInterface.ShowMenuDialog(Project.Layout);
		}

		private IEnumerator RemoveRoutine(ICoroutineExecution execution, IEnumerable<Model> models)
		{
			// The filtered list is built once and reused for both the origin search and the
			// removal.
			List<Model> validModels = models.Where(IsValidModel).ToList();
			if (validModels.Count == 0)
			{
				yield break;
			}

			List<Origin> affectedOrigins = new List<Origin>();
			// An origin is affected when its instance uses the same data object as a model being
			// removed.
			foreach (Origin origin in Project.Data.LayoutRoot.Filter<Origin>())
			{
				foreach (Model model in validModels)
				{
					if (model.Data == origin.Instance?.Data)
					{
						affectedOrigins.Add(origin);
					}
				}
			}

			if (affectedOrigins.Count > 0)
			{
				DialogQuestion dialog = new DialogQuestion("At least one of the selected models is still used in the mold design.\nIf you proceed, all remaining instances will be removed.", QuestionPhrasingType.OkCancel);
				yield return dialog.Begin();
				bool? choice = dialog.Choice;
				// Only an explicit false cancels; a null choice lets the removal go on.
				if (choice != null && choice == false)
				{
					yield break;
				}
			}

			// Instances are destroyed and detached from their origins before the models themselves
			// are destroyed.
			foreach (Origin origin in affectedOrigins)
			{
				origin.Instance?.Destroy();
				origin.Instance = null;
			}

			foreach (Model model in validModels)
			{
				RemoveFromOperations(model);
				Project.Data.Models.Remove(model);
				model.Destroy();
			}
		}

		private IEnumerator ClearRoutine(ICoroutineExecution execution)
		{
			// Takes every Model in the project; OfType skips entries of other types.
			List<Model> selectedModels = Project.Data.Models.OfType<Model>().ToList();
			if (selectedModels.Count == 0)
			{
				yield break;
			}

			List<Origin> affectedOrigins = new List<Origin>();
			foreach (Origin origin in Project.Data.LayoutRoot.Filter<Origin>())
			{
				foreach (Model model in selectedModels)
				{
					// Without this check a model with no data would match every origin that has no
					// instance, since null equals null.
					if (model.Data != null)
					{
						if (model.Data == origin?.Instance?.Data)
						{
							affectedOrigins.Add(origin);
						}
					}
				}
			}

			if (affectedOrigins.Count > 0)
			{
				DialogQuestion dialog = new DialogQuestion("At least one of the selected models is still used in the mold design.\nIf you proceed, all remaining instances will be removed.", QuestionPhrasingType.OkCancel);
				yield return dialog.Begin();
				bool? choice = dialog.Choice;
				if (choice != null && choice == false)
				{
					yield break;
				}
			}

			foreach (Origin origin in affectedOrigins)
			{
				origin.Instance?.Destroy();
				origin.Instance = null;
			}

			foreach (Model model in selectedModels)
			{
				RemoveFromOperations(model);
				Project.Data.Models.Remove(model);
				model.Destroy();
			}
		}

		/// <summary>
		/// Converts an imported shape to a mesh as one branch of ImportRoutine; the final action
		/// cancels the task if the branch ends early.
		/// </summary>
		private IEnumerator ConvertShapeRoutine(ICoroutineExecution execution, ImportModel model)
		{
			ITask task = model.Converter.ShapeToMesh();

			execution.FinalAction = delegate
			{
				if (task.Status == TaskStatus.Executing)
				{
					task.Cancel();
				}
			};

			task.Execute();

			// Unlike the import routines, this waits until the task reaches Terminated, not just
			// until it stops executing.
			while (task.Status != TaskStatus.Terminated)
			{
				execution.Progress = task.Progress;
				yield return null;
			}

			if (task.Result != TaskResult.Success)
			{
				execution.Result = task.Result;
				yield break;
			}

			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
			yield break;
		}

		private IEnumerator FilterMeshRoutine(ICoroutineExecution execution, ImportModel model)
		{
			// Completes at once with full progress and success, without touching the model.
			execution.Progress = 1.0;
			execution.Result = TaskResult.Success;
			yield break;
		}

		private IEnumerator UpdateModelsRoutine(ICoroutineExecution execution)
		{
			// Both sequences are lazy and are evaluated again by Count and by each loop.
			IEnumerable<Primitive> primitives = Project.Data.Models.OfType<Primitive>();
			IEnumerable<Modeling.Operation> operations = Project.Data.Models.OfType<Modeling.Operation>();
			int count = primitives.Count() + operations.Count();

			// Every primitive is built before any operation updates. Each branch gets an equal
			// share: 3 primitives and 1 operation give 0.25 each. The share is only computed
			// inside the loops, which run only when count is above zero.
			foreach (Primitive item in primitives)
			{
				yield return Coroutine.Branch(execution, item.BuildCoroutine, "BuildCoroutine", 1.0 / count, false);
			}

			foreach (Modeling.Operation item in operations)
			{
				yield return Coroutine.Branch(execution, item.UpdateCoroutine, "UpdateCoroutine", 1.0 / count, false);
			}
		}

		protected override void OnEnter()
		{
			base.OnEnter();

			foreach (WorkspaceView view in Application.Instance.UserInterface.Views)
			{
				// Sample mode is what HoverPreviews and PushPreviews require before they react.
				view.Mode = ViewMode.Sample;
			}

			if (Project.ViewMenu is ViewMenu menu)
			{
				menu.ShowModels();
			}
		}

		protected override void OnExit()
		{
			base.OnExit();
		}

		protected override void OnShow()
		{
			base.OnShow();
		}

		protected override void OnHide()
		{
			base.OnHide();
		}

		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
			base.OnMouseButtonPressed(e);

			// Each press starts with one pick available, which PushPreviews uses up on the first
			// matching preview.
			bool pushable = true;
			this.PushPreviews(e, ref pushable);
		}

		protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
			base.OnMouseCursorMoved(e);

			// Each cursor move starts with one hover available, so at most one preview enters
			// hover per move.
			bool hoverable = true;
			this.HoverPreviews(e, ref hoverable);
		}

		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
			base.OnMouseButtonReleased(e);

			this.ReleasePreviews(e);
		}

		/// <summary>
		/// Chooses which kernel import method ImportShapeRoutine calls; any other value throws
		/// there.
		/// </summary>
		private enum ShapeSourceType
		{
			STEP,
			IGES
		}
	}
}
