using Ixbera.Base.Math;
using Ixbera.Interop.Common.Binding;

using Xunit;

namespace Ixbera.Tests.Interop
{
	/// <summary>
	/// A vector or matrix property and the components its wrapper takes once, in its constructor, stay
	/// in step both ways, as the inspector's text box per component needs.
	/// </summary>
	public class PropertyVectorTests : IClassFixture<NativeStandIns>
	{
		[Fact]
		public void ComponentInputSetsTheVector()
		{
			var vector = new PropertyReal3();
			Real3 expired = default, changed = default;
			vector.ValueExpired += (s, e) => expired = e.FutureValue;
			vector.ValueChanged += (s, e) => changed = e.CurrentValue;

			vector.Component2.Input = "2.5";

			Assert.Equal(new Real3(0, 2.5, 0), vector.Value);
			Assert.Equal(new Real3(0, 2.5, 0), expired);
			Assert.Equal(new Real3(0, 2.5, 0), changed);
		}

		[Fact]
		public void VectorValueSetsItsComponents()
		{
			var vector = new PropertyReal3();
			double changed = 0;
			vector.Component3.ValueChanged += (s, e) => changed = e.CurrentValue;

			vector.Value = new Real3(1, 2, 3);

			Assert.Equal(1.0, vector.Component1.Value);
			Assert.Equal("3", vector.Component3.Input);
			Assert.Equal(3.0, changed);
		}

		[Fact]
		public void IntegerMatrixAndItsComponentsStayInStep()
		{
			var matrix = new PropertyInteger3x3();
			long changed = 0;
			matrix.Component11.ValueChanged += (s, e) => changed = e.CurrentValue;

			matrix.Component23.Input = "-7";
			Assert.Equal(-7, matrix.Value.N23);

			matrix.Value = new Integer3x3(4, 0, 0, 0, 0, 8, 0, 0, 0);
			Assert.Equal(4, changed);
			Assert.Equal(8, matrix.Component23.Value);
		}
	}
}
