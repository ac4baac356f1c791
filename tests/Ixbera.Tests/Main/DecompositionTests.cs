using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Main.Modeling.Operations;

using Xunit;

using Model = Ixbera.Main.Design.Model;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class DecompositionTests
	{
		/// <summary>
		/// The cube and the decomposition come from the modeling menu's actions, below its licence
		/// gate; the Models editor's Clone command (it asks for no feature) duplicates the marked
		/// decomposition, which keeps its compound and the index of the part it picks.
		/// </summary>
		[Fact]
		public void ClonedDecompositionKeepsItsIndex()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				project.ModelingMenu.Cube();
				project.ModelingMenu.Decomposition();
				var cube = project.Data.Models.Cast<Model>().First();
				var original = project.Data.Models.OfType<Decomposition>().Single();
				original.Compound = cube;
				original.Index = 2;
				original.Preview.Selected = true;

				project.Models.CloneCommand.Execute();
				screen.Step(() => project.Data.Models.OfType<Decomposition>().Count() == 2 && application.Tasks.CurrentTask == null);

				var clone = project.Data.Models.OfType<Decomposition>().Last();
				Assert.Equal(original.Name + " (Cloned)", clone.Name);
				Assert.Same(cube, clone.Compound);
				Assert.Equal(2UL, clone.Index);
			});
		}
	}
}
