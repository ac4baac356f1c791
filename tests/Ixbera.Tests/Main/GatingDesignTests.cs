using System.Linq;
using System.Reflection;
using System.Text;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Interop.Geometry;
using Ixbera.Interop.Geometry.Cascade;
using Ixbera.Main;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Patterns;
using Ixbera.Tests.Interop;

using Xunit;

using Application = Ixbera.Main.Application;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class GatingDesignTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The pattern command asks for the gating design feature, which no licence session grants
		/// here, so the test runs its action, the path below that gate.
		/// </summary>
		[Fact]
		public void FeederConeOnSelectedVertexIsBuiltByTheKernel()
		{
			var application = Application.Instance;
			var kernel = typeof(Application).GetField("_modelingKernel", BindingFlags.NonPublic | BindingFlags.Instance);
			var manager = typeof(Application).GetProperty(nameof(Application.ProjectManager));
			var previous = new[] { kernel.GetValue(application), manager.GetValue(application) };
			kernel.SetValue(application, new ModelingKernel());
			manager.SetValue(application, new ArchiveManager());
			try
			{
				StandIn.Run(() =>
				{
					var project = Project.CreateNew();
					typeof(ArchiveManager).GetProperty(nameof(ArchiveManager.CurrentData)).SetValue(application.ProjectManager, project);
					Assert.True(((Ixbera.Base.Binding.Command)project.PatternTools.SetFeederConeCommand).Excluded);

					var vertex = Vertex.Create(project);
					vertex.Position = new Real3(10, 20, 30);
					vertex.Gizmo.Selected = true;
					project.PatternTools.SetFeederCone();

					var feeder = Assert.IsType<FeederCone>(vertex.Link);
					feeder.PartModulus = 0.8;
					feeder.HeadModulusFactor = 1.5;
					project.Updater.BuildModels();

					var shape = (DesignShape)feeder.Builder.Model.Shape;
					var bytes = new byte[shape.DataSize];
					shape.Serialize(bytes, shape.DataSize);
					Assert.False(shape.Empty);
					Assert.StartsWith("FeederConeBuilder PartModulus=0.8 HeadModulusFactor=1.5 ", Encoding.ASCII.GetString(bytes));
					Assert.Equal(0.8 * 1.5, feeder.ActualModulus, 9);
					Assert.Equal(new Real3(10, 20, 30), feeder.Builder.Position);
					Assert.Equal(Real3.PositiveX3, feeder.Builder.Normal);
					Assert.Equal(30 * 0.8 * 1.5, feeder.GetOffset(null), 9);
					Assert.Equal(feeder.Name + " on " + vertex.Name, feeder.Builder.Model.Name);
				});
			}
			finally
			{
				kernel.SetValue(application, previous[0]);
				manager.SetValue(application, previous[1]);
			}
		}

		/// <summary>
		/// Two edges drawn from the locator with the layout tools (below their licence gate) meet in a
		/// vertex; the project's updater gives that vertex a joint, whose offset reads the new profiles'
		/// diameters, and runs its passes without an exception.
		/// </summary>
		[Fact]
		public void JointBetweenTwoEdgesUpdates()
		{
			Screen.Start((application, screen) =>
			{
				var exceptions = new AnalysisPanelTests.Records();
				Log.RegisterWriter(exceptions);
				try
				{
					var project = screen.NewProject();
					Assert.True(((Ixbera.Base.Binding.Command)project.LayoutTools.ExtendGraphCommand).Excluded);
					project.Layout.CreateVertex();
					var middle = project.Workspace.Locator.Position = new Real3(50, 0, 0);
					project.Layout.ExtendGraph();
					project.Workspace.Locator.Position = new Real3(50, 50, 0);
					project.Layout.ExtendGraph();

					var vertex = project.Data.LayoutRoot.Filter<Vertex>().Single(v => v.Position == middle);
					var ticks = 0;
					screen.Step(() => vertex.Link is Joint && ++ticks > 10);
					Assert.Equal(0, exceptions.Count);
					Assert.True(vertex.Link.GetOffset(null) > 0);
				}
				finally
				{
					Log.UnregisterWriter(exceptions);
				}
			});
		}

		/// <summary>
		/// An edge moved into a compound and then split leaves the compound; only the two new edges
		/// remain in the layout.
		/// </summary>
		[Fact]
		public void SplitEdgeInsideACompoundLeavesNoDestroyedEdge()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				project.Layout.CreateVertex();
				project.Workspace.Locator.Position = new Real3(50, 0, 0);
				project.Layout.ExtendGraph();
				var edge = project.Data.LayoutRoot.Filter<Edge>().Single();
				edge.Gizmo.Selected = true;
				project.Layout.Compound();
				var compound = edge.Parent;
				Assert.NotSame(project.Data.LayoutRoot, compound);

				edge.Gizmo.Selected = true;
				project.Layout.SplitEdge();

				Assert.DoesNotContain(edge, compound.Children);
				Assert.Equal(2, project.Data.LayoutRoot.Filter<Edge>().Count());
			});
		}

		/// <summary>
		/// An edge duplicated with its profiles carries the offset factor set on the original's
		/// head profile to the copy's.
		/// </summary>
		[Fact]
		public void DuplicatedEdgeKeepsItsProfileOffsetFactor()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				project.Layout.CreateVertex();
				project.Workspace.Locator.Position = new Real3(50, 0, 0);
				project.Layout.ExtendGraph();
				var edge = project.Data.LayoutRoot.Filter<Edge>().Single();
				edge.HeadProfileData.OffsetFactorProperty.Value = 0.5;
				edge.Head.Gizmo.Selected = true;
				edge.Tail.Gizmo.Selected = true;

				project.Duplicate.Apply();

				var copy = project.Data.LayoutRoot.Filter<Edge>().Single(x => x != edge);
				Assert.Equal(0.5, copy.HeadProfileData.OffsetFactor);
			});
		}
	}
}
