using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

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
			var application = Application.Instance;
			var fields = new[] { "_computationModule", "_dataProvider", "_userInterface" }.Select(name => typeof(Application).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)).ToArray();
			var previous = fields.Select(field => field.GetValue(application)).ToArray();
			var screen = new Screen();
			fields[0].SetValue(application, new ComputationModule());
			fields[1].SetValue(application, new DataProvider());
			fields[2].SetValue(application, screen.GetTransparentProxy());
			try
			{
				StandIn.Run(() =>
				{
					screen.View = new WorkspaceView(null, null);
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
					Assert.Same(modulus.Field, screen.View.Mapping.DataSource);
					Assert.Equal("Modulus Computation", Assert.IsType<DialogTask>(screen.Dialogs.Peek()).Name);
				});
			}
			finally
			{
				for (int i = 0; i < fields.Length; i++)
					fields[i].SetValue(application, previous[i]);
			}
		}

		/// <summary>
		/// Stands in for the View: one workspace view and a dialog stack; everything else as the
		/// StandIn answers (a clock that never ticks, so the test takes the steps).
		/// </summary>
		private sealed class Screen : RealProxy
		{
			public WorkspaceView View { get; set; }
			public DialogStack Dialogs { get; } = new DialogStack();

			public Screen() : base(typeof(IUserInterface)) { }

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				var type = ((MethodInfo)call.MethodBase).ReturnType;
				object result = type == typeof(WorkspaceView) ? View : type == typeof(DialogStack) ? Dialogs
					: type.IsInterface ? StandIn.Create(type) : (type.IsValueType && type != typeof(void)) ? Activator.CreateInstance(type) : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}
	}
}
