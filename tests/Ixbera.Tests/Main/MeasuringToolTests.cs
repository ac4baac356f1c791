/*
 * Checks the measuring tool's running length as points are picked through simulated mouse events
 * on a new workspace, with right clicks taking points back and a disabled tool ignoring clicks. It
 * also checks the tessellation of closed outlines, on an L-shaped ring and on rings that enclose
 * no area.
 */
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Main;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

using Xunit;

namespace Ixbera.Tests.Main
{
	[Collection(nameof(ApplicationTests))]
	public class MeasuringToolTests
	{
		[Fact]
		public void LengthBetweenTwoPickedPoints()
		{
			// The gizmos' render meshes come from the modeling kernel; stand-ins serve, since the
			// length is measured in Main.
			StandIn.Run(() =>
			{
				var workspace = new ProjectWorkspace();
				var tool = workspace.MeasuringTool;
				tool.Enable = true;

				Pick(workspace, MouseButton.Left, new Real3(1, 1, 0));
				Pick(workspace, MouseButton.Left, new Real3(4, 5, 0));
				// (1,1,0) to (4,5,0) differs by 3 and 4, so the segment is 5 long.
				Assert.Equal(5.0, tool.TotalLength, 9);

				Pick(workspace, MouseButton.Left, new Real3(4, 5, 12));
				// The third point lies 12 straight above the second, which makes 17.
				Assert.Equal(17.0, tool.TotalLength, 9);

				// A right click takes the newest point back.
				Pick(workspace, MouseButton.Right, Real3.Zero);
				Assert.Equal(5.0, tool.TotalLength, 9);

				// While disabled, clicks add nothing.
				tool.Enable = false;
				Pick(workspace, MouseButton.Left, new Real3(100, 100, 100));
				Assert.Equal(5.0, tool.TotalLength, 9);
			});
		}

		/// <summary>
		/// Simulates a click: a fragment hit at the given position, facing +X with a random id,
		/// rides on a button-down event sent to the workspace root. The tool takes its point from
		/// that fragment, as the lengths show.
		/// </summary>
		private static void Pick(ProjectWorkspace workspace, MouseButton button, Real3 position)
		{
			var fragment = new FragmentData(Color.White, position, Real3.PositiveX3, UniqueId.CreateFromPRNG());
			workspace.Root.ForwardMouseButtonPressedEvent(new MouseButtonEventArgs(null, MouseButtonState.Down, button, Real2.Zero, fragment, default(WorldRay)));
		}

		[Fact]
		public void TessellatesConcaveClosedOutlineIntoItsArea()
		{
			// An L of six points, closed by repeating the first as the measuring tool does.
			var ring = new double[] { 0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2, 0, 0 };

			List<int> triangles = MeasuringTesselation.Tessellate(ring, null);

			// Six distinct corners give 6 − 2 = 4 triangles of three indices each. The repeated
			// closing point adds no vertex, so every index stays within 0 to 5.
			Assert.Equal(4 * 3, triangles.Count);
			var area = 0.0;
			for (int n = 0; n < triangles.Count; n += 3)
			{
				int a = triangles[n], b = triangles[n + 1], c = triangles[n + 2];
				Assert.All(new[] { a, b, c }, i => Assert.InRange(i, 0, 5));
				// Each triangle's area is half the absolute cross product of two of its edges. The
				// L is a 2 by 2 square less a unit square, so the areas sum to 3.
				area += 0.5 * System.Math.Abs((ring[2 * b] - ring[2 * a]) * (ring[2 * c + 1] - ring[2 * a + 1]) - (ring[2 * b + 1] - ring[2 * a + 1]) * (ring[2 * c] - ring[2 * a]));
			}
			Assert.Equal(3.0, area, 9);
		}

		[Fact]
		public void TessellatesNothingForTooFewOrCollinearPoints()
		{
			// The first ring closes on only two distinct points and the second on three collinear
			// ones. Neither encloses any area, so no triangle comes out.
			Assert.Empty(MeasuringTesselation.Tessellate(new double[] { 0, 0, 1, 0, 0, 0 }, null));
			Assert.Empty(MeasuringTesselation.Tessellate(new double[] { 0, 0, 1, 1, 2, 2, 0, 0 }, null));
		}
	}
}
