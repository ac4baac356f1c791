using System;
using System.IO;
using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Instances;
using Ixbera.Tests.Interop;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// Jobs of the sculpting menu, run below the licence gate (its tools ask for the sculpting
	/// toolkit feature, which no licence session grants here) on the Interop services over the
	/// native stand-ins, with a stand-in for the user interface only.
	/// </summary>
	[Collection(nameof(ApplicationTests))]
	public class SculptingJobTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// Offset before the sculpt is discretized tells so in a failure dialog.
		/// </summary>
		[Fact]
		public void OffsetBeforeDiscretizingOpensTheFailureDialog()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				Assert.False(project.Data.Sculpt.Initialized);
				project.Sculpting.Tools.Offset();

				var dialog = screen.Until<DialogFailure>();
				Assert.Equal("This operation can only be performed on an initialized sculpt.", dialog.MessageProperty.Value);
			});
		}

		/// <summary>
		/// Export To File, on a discretized sculpt that was never exported to a model, writes the
		/// sculpt's surface to the chosen file as binary STL and creates no model.
		/// </summary>
		[Fact]
		public void ExportToFileWritesAnStlWithoutExportToModel()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".stl");
			try
			{
				Screen.Start((application, screen) =>
				{
					var project = Project.CreateNew();
					// A new project gets its default casting domain, as the archive manager makes it.
					project.Data.DefaultCastingDomain = application.ComputationModule.CreateDomain(project.Data);
					var sculpting = project.Sculpting;
					project.Data.Sculpt.Initialize(AlignedBox.FromLimits(Real3.Zero, new Real3(8, 8, 4)), 1.0);
					sculpting.InitializeFromSavedProject();
					try
					{
						Assert.True(sculpting.Surface.Mesh.BlockCount > 0);
						screen.Step(() => project.Data.Sculpt.SculptLayout.Blocks.All(block => !block.UpdateSculptSurface));

						screen.Answers[nameof(IUserInterface.OpenExportFileDialog)] = path;
						sculpting.ExportToFile();
						var dialog = screen.Until<DialogTask>();
						// The View updates the task dialog from its timer.
						screen.Step(() => { dialog.Update(); return dialog.Status == TaskStatus.Terminated; });

						Assert.Equal(1.0, dialog.Progress);
						Assert.Null(project.Data.Sculpt.ExportedModel);
						var triangles = sculpting.Surface.Mesh.Blocks.Aggregate(0ul, (sum, block) => sum + block.SurfaceTriangleCount);
						var bytes = File.ReadAllBytes(path);
						Assert.Equal(84 + 50 * (long)triangles, bytes.LongLength);
						Assert.Equal((uint)triangles, BitConverter.ToUInt32(bytes, 80));
					}
					finally
					{
						sculpting.UpdateSurfaceTask.Cancel();
					}
				});
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// A 10 mm block read from a text STL through the Models editor's Import, instantiated and made
		/// a cast part, is discretized for sculpting in ±10 mm mold bounds at 1 mm; Export To File
		/// writes the sculpt's surface around it with triangles.
		/// </summary>
		[Fact]
		public void SculptAroundAnStlCastPartExportsTriangles()
		{
			var stl = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".stl");
			var path = Path.ChangeExtension(stl, ".out.stl");
			// Six faces of two triangles each, over the block's eight corners.
			var corners = new[] { "-5 -5 -5", "5 -5 -5", "-5 5 -5", "5 5 -5", "-5 -5 5", "5 -5 5", "-5 5 5", "5 5 5" };
			var quads = new[] { 0, 2, 3, 1, 4, 5, 7, 6, 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5 };
			File.WriteAllText(stl, "solid block\n" + string.Concat(Enumerable.Range(0, 12).Select(t => "facet normal 0 0 0\nouter loop\n"
				+ string.Concat(new[] { 0, t % 2 + 1, t % 2 + 2 }.Select(k => "vertex " + corners[quads[t / 2 * 4 + k]] + "\n")) + "endloop\nendfacet\n")) + "endsolid block\n");
			try
			{
				Screen.Start((application, screen) =>
				{
					screen.Answers[nameof(IUserInterface.OpenAnyFileDialog)] = new[] { stl };
					var project = screen.NewProject();
					project.Models.ImportCommand.Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);
					project.Models.Instantiate(project.Data.Models.Cast<Model>());
					screen.Step(() => application.Tasks.CurrentTask == null);
					project.InstanceTools.CreateCastPartCommand.Execute();
					screen.Step(() => project.Data.Subdomains.Filter<CastPart>().Any());
					project.Data.DefaultCastingDomain.Material = application.ComputationModule.CreateCastingMaterial();
					project.Data.DefaultMoldingDomain.Material = application.ComputationModule.CreateMoldingMaterial();
					project.Data.Globals.MoldBounds = AlignedBox.FromLimits(-10 * Real3.One, 10 * Real3.One);
					project.Discretization.CellSpacing = 1.0;

					project.Discretization.SculptingUpdate(false);
					var sculpting = project.Sculpting;
					try
					{
						// The View updates the task dialogs from its timer.
						var update = screen.Until<DialogTask>();
						screen.Step(() => { update.Update(); return update.Status == TaskStatus.Terminated; });
						screen.Answers[nameof(IUserInterface.OpenExportFileDialog)] = path;
						sculpting.ExportToFile();
						var export = screen.Until<DialogTask>();
						screen.Step(() => { export.Update(); return export.Status == TaskStatus.Terminated; });

						var bytes = File.ReadAllBytes(path);
						Assert.NotEqual(0u, BitConverter.ToUInt32(bytes, 80));
						Assert.Equal(84 + 50L * BitConverter.ToUInt32(bytes, 80), bytes.LongLength);
					}
					finally
					{
						sculpting.UpdateSurfaceTask?.Cancel();
					}
				});
			}
			finally
			{
				File.Delete(stl);
				File.Delete(path);
			}
		}

		/// <summary>
		/// A discretized sculpt, switched to be saved with its project, is initialized again after
		/// the project is saved and opened through the archive manager, and the sculpting takes it
		/// up.
		/// </summary>
		[Fact]
		public void SculptSavedWithItsProjectIsInitializedAfterReopening()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vmp");
			try
			{
				Screen.Start((application, screen) =>
				{
					var manager = application.ProjectManager;
					var project = screen.NewProject();
					var sculpt = project.Data.Sculpt;
					sculpt.Initialize(AlignedBox.FromLimits(Real3.Zero, new Real3(8, 8, 4)), 1.0);
					sculpt.SaveWithProjectProperty.Boolean = true;
					sculpt.DistanceField[5] = 2.5;

					screen.Answers[nameof(IUserInterface.ShowSaveFileDialog)] = path;
					project.FileMenu.SaveCommand.Execute();
					screen.Step(() => application.Tasks.CurrentTask == null);

					var opened = manager.BeginOpen(path, null, false);
					screen.Step(() => opened.Status == TaskStatus.Terminated);
					Assert.Equal(TaskResult.Success, opened.Result);

					var reopened = manager.CurrentData;
					Assert.NotSame(project, reopened);
					try
					{
						Assert.True(reopened.Data.Sculpt.Initialized);
						Assert.Equal(8ul * 8 * 4, reopened.Data.Sculpt.DistanceField.CellCount);
						Assert.Equal(2.5, reopened.Data.Sculpt.DistanceField[5]);
						Assert.NotNull(reopened.Sculpting.UpdateSurfaceTask);
					}
					finally
					{
						reopened.Sculpting.UpdateSurfaceTask?.Cancel();
					}
				});
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
