using System;
using System.Linq;
using System.Text;

using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Interop.Geometry.Cascade;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Model = Ixbera.Main.Design.Model;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Operations;
using Ixbera.Main.Modeling.Primitives;
using Ixbera.Tests.Interop;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class ModelingOperationTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The modeling commands ask for the constructive solid geometry feature, which no licence
		/// session grants here, so the test runs their actions, the path below that gate; the
		/// union's Update action then builds its operands and itself on the screen's clock.
		/// </summary>
		[Fact]
		public void UnionOfTwoCubesIsBuiltByTheKernel()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				var menu = project.ModelingMenu;
				Assert.True(((Ixbera.Base.Binding.Command)menu.UnionCommand).Excluded);

				menu.Cube();
				menu.Cube();
				menu.Union();
				var models = project.Data.Models.Cast<Model>().ToArray();
				var first = Assert.IsType<Cube>(models[0]);
				var second = Assert.IsType<Cube>(models[1]);
				var union = Assert.IsType<Union>(models[2]);
				Assert.Equal("Union 1", union.Name);
				second.Diameter = 30.0;
				second.VerticalAlignment = AlignmentVertical.Bottom;
				union.OperandsList.Add(first);
				union.OperandsList.Add(second);

				union.Update();
				var dialog = Assert.IsType<DialogTask>(screen.Dialogs.Peek());
				screen.Step(() => { dialog.Update(); return !dialog.Active; });

				// The kernel wrote into the union's own shape: the operands' bounds joined, the
				// second cube standing on the origin after its bottom alignment.
				var shape = (DesignShape)union.Data.Shape;
				Assert.Same(shape, union.Builder.Shape);
				var bytes = new byte[shape.DataSize];
				shape.Serialize(bytes, shape.DataSize);
				Assert.Equal("UnionBuilder operands=2", Encoding.ASCII.GetString(bytes).TrimEnd('\0'));
				Assert.False(shape.Empty);
				Assert.Equal(new Real3(-15, -15, -10), shape.Bounds.Min);
				Assert.Equal(new Real3(15, 15, 30), shape.Bounds.Max);
				Assert.Equal(union.Name, union.Data.Name);
				Assert.Equal(2UL, union.Builder.OperandsList.Count);
				Assert.Same(second.Data, union.Builder.OperandsList[1]);
				Assert.Same(union.Data.Mesh, union.Preview.Mesh);
			});
		}
	}
}
