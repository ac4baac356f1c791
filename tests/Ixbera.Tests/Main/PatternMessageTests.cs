using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Patterns;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class PatternMessageTests
	{
		/// <summary>
		/// The pattern command asks for the gating design feature, which no licence session grants
		/// here, so the test runs its action, the path below that gate. The feeder keeps its part
		/// modulus at 0.05 or more, so the zero is set on its builder after the first build; the
		/// layout's updater then builds a feeder that can't be sized, and the builder's failure
		/// message shows on the vertex's label in red; a sized feeder's build clears the label.
		/// </summary>
		[Fact]
		public void BuildMessageOfAFeederReachesItsLabel()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				var vertex = Vertex.Create(project);
				vertex.Gizmo.Selected = true;
				project.PatternTools.SetFeederCone();
				var feeder = Assert.IsType<FeederCone>(vertex.Link);
				project.Updater.BuildModels();

				feeder.Builder.PartModulus = 0;
				project.Updater.BuildModels();
				Assert.True(feeder.Builder.Model.Shape.Empty);
				Assert.Equal("The feeder can't be sized: its part modulus is not positive.", vertex.Label.Text);
				Assert.Equal(Color.Red, vertex.Label.Foreground);

				feeder.PartModulus = 0.8;
				project.Updater.BuildModels();
				Assert.False(feeder.Builder.Model.Shape.Empty);
				Assert.Equal(string.Empty, vertex.Label.Text);
			});
		}
	}
}
