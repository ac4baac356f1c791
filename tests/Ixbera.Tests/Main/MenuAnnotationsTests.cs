/*
 * Drives the annotations menu of a new project through adding, duplicating, removing and clearing,
 * and checks names, copied fields and selection after each step.
 */
using System.Linq;

using Ixbera.Base.Math;
using Ixbera.Main;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class MenuAnnotationsTests
	{
		[Fact]
		public void AnnotationsAreAddedDuplicatedAndRemoved()
		{
			StandIn.Run(() =>
			{
				var project = Project.CreateNew();
				var menu = project.Annotations;

				menu.Add();
				menu.Add();
				var annotations = project.Data.Annotations.Cast<Annotation>().ToList();
				Assert.Equal(2, annotations.Count);
				Assert.Equal(new[] { "Annotation 1", "Annotation 2" }, annotations.Select(a => a.Name));

				annotations[0].Comment = "Gate";
				annotations[0].Position = new Real3(1, 2, 3);
				annotations[0].Gizmo.Selected = true;
				// Duplicate copies the selected annotation's comment and position under the next
				// free number, and moves the selection to the copy.
				menu.Duplicate();

				var copy = project.Data.Annotations.Cast<Annotation>().Last();
				Assert.Equal(3, project.Data.Annotations.Count());
				Assert.Equal("Annotation 3", copy.Name);
				Assert.Equal("Gate", copy.Comment);
				Assert.Equal(new Real3(1, 2, 3), copy.Position);
				Assert.True(copy.Gizmo.Selected);
				Assert.False(annotations[0].Gizmo.Selected);

				// Only the copy is selected now, so Remove takes it out and destroys it, leaving
				// the first two in their order.
				menu.Remove();
				Assert.Equal(annotations, project.Data.Annotations.Cast<Annotation>());
				Assert.True(copy.Destroyed);

				menu.Clear();
				Assert.Empty(project.Data.Annotations);
			});
		}
	}
}
