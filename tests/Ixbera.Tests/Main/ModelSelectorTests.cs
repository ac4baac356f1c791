using System.Linq;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Modeling.Operations;

using Xunit;

using Model = Ixbera.Main.Design.Model;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class ModelSelectorTests
	{
		/// <summary>
		/// The cube and the union come from the modeling menu's actions, below its licence gate;
		/// the union's operand list picks its operands through the model selector. A pick that is
		/// cancelled adds nothing, not even the model marked before Cancel; one confirmed adds it.
		/// </summary>
		[Fact]
		public void CancelledPickOfAnOperandAddsNothing()
		{
			Screen.Start((application, screen) =>
			{
				var project = screen.NewProject();
				project.ModelingMenu.Cube();
				project.ModelingMenu.Union();
				var cube = project.Data.Models.Cast<Model>().First();
				var union = project.Data.Models.OfType<Union>().Single();

				union.OperandsView.Menu.SelectCommand.Execute();
				var dialog = screen.Until<DialogSelectEntity>();
				dialog.Selection = new IEntity[] { cube };
				dialog.CancelCommand.Execute();
				var ticks = 0;
				screen.Step(() => ++ticks > 20);
				Assert.Empty(union.OperandsList);

				union.OperandsView.Menu.SelectCommand.Execute();
				dialog = screen.Until<DialogSelectEntity>();
				dialog.Selection = new IEntity[] { cube };
				dialog.OkCommand.Execute();
				screen.Step(() => union.OperandsList.Count > 0);
				Assert.Same(cube, Assert.Single(union.OperandsList));
			});
		}
	}
}
