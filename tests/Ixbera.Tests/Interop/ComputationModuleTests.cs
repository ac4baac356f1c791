using System.Linq;

using Ixbera.Interop.Analysis;

using Xunit;

namespace Ixbera.Tests.Interop
{
	public class ComputationModuleTests : IClassFixture<NativeStandIns>
	{
		[Fact]
		public void MaterialDatabaseHoldsMaterials()
		{
			var module = new ComputationModule();
			var root = module.CreateMaterialDatabaseRoot();
			var material = module.CreateCastingMaterial();

			material.Name = "A356";
			material.LinkParent(root.CastingMaterials);
			material.LiquidusTemperature = 616.0;
			// The two knots are at 25 and 555.
			material.ThermalConductivity.Append(25.0, 182.0);
			material.ThermalConductivity.Append(555.0, 169.0);

			Assert.Same(root, root.CastingMaterials.Parent);
			Assert.Equal("A356", root.CastingMaterials.Children.Single().Name);
			Assert.Equal(616.0, material.LiquidusTemperature);
			// 290 lies midway between the knots, so the interpolated value is (182 + 169) / 2 =
			// 175.5.
			Assert.Equal(175.5, material.ThermalConductivity.Evaluate(290.0));
		}
	}
}
