using Ixbera.Interop.Geometry;

using Xunit;

namespace Ixbera.Tests.Interop
{
	public class ModelingKernelTests : IClassFixture<NativeStandIns>
	{
		[Fact]
		public void CubeBuilderGivesShape()
		{
			var builder = new ModelingKernel().CreatePrimitiveCubeBuilder();

			builder.Diameter = 40.0;
			// Shape is read only after UpdateShape has followed the Diameter change.
			builder.UpdateShape();

			Assert.Equal(40.0, builder.Diameter);
			Assert.NotNull(builder.Shape);
		}
	}
}
