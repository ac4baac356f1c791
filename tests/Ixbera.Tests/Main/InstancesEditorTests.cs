using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Extension;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class InstancesEditorTests
	{
		/// <summary>
		/// The Instances editor's commands ask for no feature; the two cubes come from the modeling
		/// menu's actions, below its licence gate. Each instance is created from the model picked in
		/// the selection dialog, then duplicated, shown, marked, sorted and removed by the editor. A
		/// model that the View menu shows takes the cursor while selected.
		/// </summary>
		[Fact]
		public void InstancesEditorCreatesDuplicatesShowsMarksSortsAndRemovesInstances()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				var editor = project.Instances;
				Assert.Contains(editor.MenuToggle, project.MainMenu.Commands);
				project.ModelingMenu.Cube();
				project.ModelingMenu.Cube();
				var cubes = project.Data.Models.Cast<Model>().ToArray();
				Instance[] Instances() => project.Data.Subdomains.Filter<Instance>().ToArray();

				foreach (var cube in cubes.Reverse())
				{
					editor.CreateCommand.Execute();
					var dialog = screen.Until<DialogSelectEntity>();
					dialog.Selection = new IEntity[] { cube.Data };
					dialog.OkCommand.Execute();
					screen.Step(() => Instances().Any(instance => instance.Data == cube.Data));
				}
				Assert.Equal(new[] { "Cube 2", "Cube 1" }, Instances().Select(instance => instance.Name));

				editor.SortAscendingCommand.Execute();
				Assert.Equal(new[] { "Cube 1", "Cube 2" }, Instances().Select(instance => instance.Name));
				editor.SortDescendingCommand.Execute();
				Assert.Equal(new[] { "Cube 2", "Cube 1" }, Instances().Select(instance => instance.Name));
				editor.ShowNoneCommand.Execute();
				Assert.All(Instances(), instance => Assert.False(instance.Model.Visible || instance.Sketch.Visible));
				editor.ShowAllCommand.Execute();
				Assert.All(Instances(), instance => Assert.True(instance.Model.Visible && instance.Sketch.Visible));
				editor.MarkAllCommand.Execute();
				Assert.All(Instances(), instance => Assert.True(instance.Sketch.Selected));
				editor.MarkNoneCommand.Execute();
				Assert.All(Instances(), instance => Assert.False(instance.Sketch.Selected));

				var first = Instances().Single(instance => instance.Data == cubes[0].Data);
				first.Origin.Position = new Ixbera.Base.Math.Real3(1, 2, 3);
				first.Sketch.Selected = true;
				editor.DuplicateCommand.Execute();
				var copy = Instances().Last();
				Assert.Equal(3, Instances().Length);
				Assert.Same(cubes[0].Data, copy.Data);
				Assert.NotSame(first.Origin, copy.Origin);
				Assert.Same(copy, copy.Origin.Instance);
				Assert.Equal(first.Origin.Position, copy.Origin.Position);

				var origin = first.Origin;
				editor.RemoveCommand.Execute();
				screen.Step(() => Instances().Length == 2);
				Assert.DoesNotContain(first, Instances());
				Assert.Null(origin.Instance);

				((ViewMenu)project.ViewMenu).ShowModels();
				var model = Instances().First().Model;
				model.Selected = true;
				model.Enter();
				Assert.Equal(BasicVisualState.SelectedHovered, model.VisualState);
			});
		}

		/// <summary>
		/// A user component takes its model from an instance picked in the selection dialog; an
		/// instance placed without a domain leaves the component without a material.
		/// </summary>
		[Fact]
		public void UserComponentFromAnInstanceWithoutDomainHasNoMaterial()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				project.ModelingMenu.Cube();
				var cube = project.Data.Models.Cast<Model>().Single();
				project.Instances.CreateCommand.Execute();
				var dialog = screen.Until<DialogSelectEntity>();
				dialog.Selection = new IEntity[] { cube.Data };
				dialog.OkCommand.Execute();
				screen.Step(() => project.Data.Subdomains.Filter<Instance>().Any());
				var instance = project.Data.Subdomains.Filter<Instance>().Single();
				var component = new UserComponent();
				component.Initialize(new EntityList());
				component.Material = application.ComputationModule.CreateCastingMaterial();
				instance.Domain = null;

				component.SelectComponent();
				dialog = screen.Until<DialogSelectEntity>();
				dialog.Selection = new IEntity[] { instance };
				dialog.OkCommand.Execute();
				screen.Step(() => component.Model != null);
				Assert.Null(component.Material);
			});
		}
	}
}
