using Ixbera.Base.Data.Collections;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class PriorityQueueTests
	{
		[Fact]
		public void DequeuesInPriorityOrderBothWays()
		{
			var ascending = new PriorityQueue<int>(new[] { 5, 1, 4, 2, 3 });
			// Passing true makes the queue give the largest value first.
			var descending = new PriorityQueue<int>(new[] { 5, 1, 4, 2, 3 }, true);

			for (int i = 1; i <= 5; i++)
			{
				Assert.Equal(i, ascending.Dequeue());
				Assert.Equal(6 - i, descending.Dequeue());
			}

			Assert.Throws<System.InvalidOperationException>(() => ascending.Peek());
		}
	}
}
