using System;
using System.Linq;
using System.Text;

using Ixbera.Base.Math;
using Ixbera.Interop.Geometry.Cascade;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Model = Ixbera.Main.Design.Model;
using Ixbera.Main.Modeling.Operations;
using Ixbera.Main.Modeling.Primitives;
using Ixbera.Tests.Interop;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class ModelingKernelJobsTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// Below the constructive solid geometry gate, as the union's test: a new cylinder starts
		/// unscaled and unrotated, and a subtraction of a cube from it builds both operands and
		/// itself through the kernel: the cylinder's shape measures what the cylinder computes,
		/// the subtraction keeps the cylinder's bounds.
		/// </summary>
		[Fact]
		public void CylinderMinusCubeIsBuiltByTheKernel()
		{
			Screen.Start((application, screen) =>
			{
				var project = Project.CreateNew();
				project.ModelingMenu.Cylinder();
				project.ModelingMenu.Cube();
				project.ModelingMenu.Subtraction();
				var models = project.Data.Models.Cast<Model>().ToArray();
				var cylinder = Assert.IsType<Cylinder>(models[0]);
				var subtraction = Assert.IsType<Subtraction>(models[2]);
				Assert.Equal(Real3.One, cylinder.Data.Scale);
				Assert.Equal(Quaternion.Identity, cylinder.Data.Rotation);
				subtraction.Minuend = cylinder;
				subtraction.Subtrahend = models[1];

				subtraction.Update();
				var dialog = Assert.IsType<DialogTask>(screen.Dialogs.Peek());
				screen.Step(() => { dialog.Update(); return !dialog.Active; });

				var shape = (DesignShape)cylinder.Data.Shape;
				Assert.StartsWith("CylinderBuilder ", Text(shape));
				Assert.Equal(cylinder.SolidVolume, shape.SolidVolume, 6);
				Assert.Equal(cylinder.SurfaceArea, shape.SurfaceArea, 6);
				var result = (DesignShape)subtraction.Data.Shape;
				Assert.Equal("SubtractionBuilder operands=2", Text(result));
				Assert.False(result.Empty);
				Assert.Equal(new Real3(-10, -10, -15), result.Bounds.Min);
				Assert.Equal(new Real3(10, 10, 15), result.Bounds.Max);
			});
		}

		private static string Text(DesignShape shape)
		{
			var bytes = new byte[shape.DataSize];
			shape.Serialize(bytes, shape.DataSize);
			return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
		}
	}
}
