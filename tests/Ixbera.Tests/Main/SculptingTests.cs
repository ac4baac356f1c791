using System;
using System.Linq;
using System.Reflection;

using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Interop.Geometry;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Sculpting;
using Ixbera.Tests.Interop;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class SculptingTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The sculpting tools ask for the sculpting toolkit feature, which no licence session
		/// grants here, so the test runs their actions, the path below that gate: a discretized
		/// sculpt taken up as from a saved project, the cuboid stencil sized and merged into it,
		/// then undone and redone, an offset after an undo, a merge that fails, and the background
		/// surface update. The stand-in boolean operation and fast marching fill the distance field
		/// plainly, each cell with its index.
		/// </summary>
		[Fact]
		public void CuboidStencilIsMergedIntoTheSculptAndUndone()
		{
			var application = Application.Instance;
			var fields = new[] { "_computationModule", "_dataProvider", "_modelingKernel", "_userInterface" }.Select(name => typeof(Application).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)).ToArray();
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			var screen = new Screen();
			fields[0].SetValue(application, new ComputationModule());
			fields[1].SetValue(application, new DataProvider());
			fields[2].SetValue(application, new ModelingKernel());
			fields[3].SetValue(application, screen.GetTransparentProxy());
			try
			{
				StandIn.Run(() =>
				{
					var project = Project.CreateNew();
					project.Data.DefaultCastingDomain = application.ComputationModule.CreateDomain(project.Data);
					project.Data.DefaultMoldingDomain = application.ComputationModule.CreateDomain(project.Data);
					var sculpting = project.Sculpting;
					Assert.True(((Ixbera.Base.Binding.Command)sculpting.Tools.CuboidCommand).Excluded);

					var sculpt = project.Data.Sculpt;
					sculpt.Initialize(AlignedBox.FromLimits(Real3.Zero, new Real3(8, 8, 4)), 1.0);
					sculpting.InitializeFromSavedProject();
					try
					{
						var cells = sculpt.DistanceField.CellCount;
						Assert.Equal(8ul * 8 * 4, cells);
						Assert.Equal(5.0, sculpt.DistanceField[cells - 1]);
						Assert.Equal(10.0, sculpting.MaxToolRadius);

						sculpting.Tools.Cuboid();
						var stencil = Assert.IsType<StencilCuboid>(sculpting.Stencil);
						Assert.Same(project.Workspace.Gizmos, stencil.Parent);
						stencil.Width = 4;
						stencil.Depth = 2;
						stencil.Height = 6;
						Assert.Equal(new Real3(-2, -1, -3), stencil.Mesh.Bounds.Min);
						Assert.Equal(new Real3(2, 1, 3), stencil.Mesh.Bounds.Max);

						var modified = 0;
						sculpting.Modified += (sender, e) => modified++;
						stencil.Merge();
						var dialog = Assert.IsType<DialogTask>(screen.Dialogs.Peek());
						Assert.Equal("Merge Stencil Procedure", dialog.Name);
						var end = DateTime.Now.AddSeconds(30);
						for (dialog.Update(); dialog.Status != TaskStatus.Terminated; dialog.Update())
						{
							Assert.True(DateTime.Now < end, "timed out");
							System.Threading.Thread.Sleep(5);
						}
						Assert.Equal(1.0, dialog.Progress);
						Assert.Null(sculpting.MainTask);
						Assert.True(sculpting.AutoUpdateSurface);
						Assert.Equal(0.0, sculpt.DistanceField[0]);
						Assert.Equal(cells - 1.0, sculpt.DistanceField[cells - 1]);

						// The stencil's delta holds the cells before and after the merge.
						sculpting.Tools.Undo();
						Assert.Equal(5.0, sculpt.DistanceField[0]);
						Assert.Equal(5.0, sculpt.DistanceField[cells - 1]);
						sculpting.Tools.Redo();
						Assert.Equal(cells - 1.0, sculpt.DistanceField[cells - 1]);

						// An offset applied after an undo leaves nothing to redo, so the last cell, above the
						// offset, stays molding.
						sculpting.Tools.Undo();
						sculpting.Tools.Offset();
						var offset = screen.Until<DialogOffset>();
						offset.OffsetProperty.Value = 1;
						offset.ButtonBar.LeftButtonCommand.Execute();
						var applying = screen.Until<DialogTask>();
						screen.Step(() => { applying.Update(); return applying.Status == TaskStatus.Terminated; });
						sculpting.Tools.Redo();
						Assert.Equal(project.Data.DefaultMoldingDomain.Id, sculpt.Domains[cells - 1]);

						// A merge that fails (no room for its delta on an undo stack 0 deep) turns the
						// surface updates back on.
						sculpting.UndoStackDepth = 0;
						stencil.Merge();
						var failing = screen.Until<DialogTask>();
						screen.Step(() => { failing.Update(); return failing.Status == TaskStatus.Terminated; });
						Assert.True(sculpting.AutoUpdateSurface && sculpting.AutoUpdateModulus);

						// The background surface update takes the dirty range into its blocks and tells of
						// the change.
						while (!sculpting.DirtyRange.IsEmpty)
						{
							Assert.True(DateTime.Now < end, "timed out");
							System.Threading.Thread.Sleep(5);
						}
						Assert.Equal(TaskStatus.Executing, sculpting.UpdateSurfaceTask.Status);
						Assert.True(modified > 0);
					}
					finally
					{
						sculpting.UpdateSurfaceTask.Cancel();
					}
				});
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, previous[i]);
			}
		}
	}
}
