using System;
using System.Linq;
using System.Reflection;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;
using Ixbera.Main;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Tests.Interop;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class AnalysisTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The design modulus asks for the modulus calculation feature, which no licence session
		/// grants here, so it is not listed; the test runs its update, the path below that gate:
		/// the analysis discretization on a grid layout, the design thickness it needs first, then
		/// the modulus computation. The stand-in computations fill their output fields plainly,
		/// each cell with its index.
		/// </summary>
		[Fact]
		public void DesignModulusIsComputedAfterTheThicknessOnTheDiscretization()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				// A new project gets its default casting domain, as the archive manager makes it.
				project.Data.DefaultCastingDomain = application.ComputationModule.CreateDomain(project.Data);
				var menu = project.Solution;
				var modulus = menu.DesignModulus;
				Assert.False(modulus.Licensed);
				Assert.DoesNotContain(modulus, menu.Solutions.Cast<SolutionBase>());

				var layout = RegularGridLayout.Create(AlignedBox.FromLimits(Real3.Zero, new Real3(40, 30, 20)), 10);
				project.Data.Analysis.Initialize(layout);
				var cells = layout.CellCount;
				Assert.Equal(4ul * 4 * 2, cells);
				Assert.Equal(cells, modulus.Field.CellCount);
				Assert.Equal(layout.Resolution, modulus.Field.GridResolution);
				Assert.Equal(SolutionState.Outdated, modulus.State);

				var task = modulus.Update(false);
				task.Await();

				Assert.Equal(TaskResult.Success, task.Result);
				Assert.Equal(SolutionState.Ready, menu.DesignThickness.State);
				Assert.Equal(SolutionState.Ready, modulus.State);
				Assert.Equal(2.0 * (cells - 1), project.Data.Analysis.Thickness[cells - 1]);
				Assert.Equal(cells - 1.0, menu.DesignThickness.IsosurfaceThreshold);
				Assert.Equal((cells - 1) / 2.0, modulus.IsosurfaceThreshold);
				Assert.Equal(new Color(80, 176, 128, 255), modulus.Tint);
				Assert.Same(modulus, menu.CurrentSolution);
				Assert.Same(modulus.Field, screen.Interface.PrimaryView.Mapping.DataSource);
				Assert.Equal("Modulus Computation", Assert.IsType<DialogTask>(screen.Dialogs.Peek()).Name);
			});
		}
	}
}
