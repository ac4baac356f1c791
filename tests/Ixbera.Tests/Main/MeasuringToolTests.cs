using System.Collections.Generic;

using Ixbera.Main;

using Xunit;

namespace Ixbera.Tests.Main
{
	public class MeasuringToolTests
	{
		[Fact]
		public void TessellatesConcaveClosedOutlineIntoItsArea()
		{
			// An L of six points, closed by repeating the first as the measuring tool does.
			var ring = new double[] { 0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2, 0, 0 };

			List<int> triangles = MeasuringTesselation.Tessellate(ring, null);

			Assert.Equal(4 * 3, triangles.Count);
			var area = 0.0;
			for (int n = 0; n < triangles.Count; n += 3)
			{
				int a = triangles[n], b = triangles[n + 1], c = triangles[n + 2];
				Assert.All(new[] { a, b, c }, i => Assert.InRange(i, 0, 5));
				area += 0.5 * System.Math.Abs((ring[2 * b] - ring[2 * a]) * (ring[2 * c + 1] - ring[2 * a + 1]) - (ring[2 * b + 1] - ring[2 * a + 1]) * (ring[2 * c] - ring[2 * a]));
			}
			Assert.Equal(3.0, area, 9);
		}

		[Fact]
		public void TessellatesNothingForTooFewOrCollinearPoints()
		{
			Assert.Empty(MeasuringTesselation.Tessellate(new double[] { 0, 0, 1, 0, 0, 0 }, null));
			Assert.Empty(MeasuringTesselation.Tessellate(new double[] { 0, 0, 1, 1, 2, 2, 0, 0 }, null));
		}
	}
}
