/*
 * Checks how RegularBlockLayout splits a 10-cell first axis into blocks of 4: the two leftover
 * cells go either into one-cell marginal blocks at each end or into no block.
 */
using System.Linq;

using Ixbera.Base.Math;
using Ixbera.Main.Data;

using Xunit;

namespace Ixbera.Tests.Main
{
	public class RegularBlockLayoutTests
	{
		[Fact]
		public void MarginalBlocksHoldTheLeftoverCellsAtBothEnds()
		{
			// 10 cells in blocks of 4 leave 2 cells: one below, one above the two full blocks.
			var layout = new RegularBlockLayout(new Natural3(10, 4, 4), new Natural3(4, 4, 4), Real3.One, Real3.Zero, true);

			// Two full blocks plus two marginals give 4 blocks on the first axis; the other axes,
			// 4 cells each, hold one block.
			Assert.Equal(new Natural3(4, 1, 1), layout.GridBlockResolution);
			var starts = layout.Blocks.Select(b => b.Range.Min.N1).ToArray();
			var ends = layout.Blocks.Select(b => b.Range.Max.N1).ToArray();
			Assert.Equal(new ulong[] { 0, 1, 5, 9 }, starts);
			Assert.Equal(new ulong[] { 1, 5, 9, 10 }, ends);
			// The 10 unit cells span -5 to 5, so the lower marginal starts at -5 and the upper one
			// ends at 5.
			Assert.Equal(-5.0, layout.GetBlock(Natural3.Zero).Bounds.Min.X1, 9);
			Assert.Equal(5.0, layout.GetBlock(new Natural3(3, 0, 0)).Bounds.Max.X1, 9);
		}

		[Fact]
		public void WithoutMarginalBlocksTheLeftoverCellsLieInNoBlock()
		{
			var layout = new RegularBlockLayout(new Natural3(10, 4, 4), new Natural3(4, 4, 4), Real3.One, Real3.Zero, false);

			// The full blocks keep their offset of one cell, so cells 0 and 9 lie in no block.
			Assert.Equal(new ulong[] { 1, 5 }, layout.Blocks.Select(b => b.Range.Min.N1).ToArray());
			Assert.Equal(new ulong[] { 5, 9 }, layout.Blocks.Select(b => b.Range.Max.N1).ToArray());
		}
	}
}
