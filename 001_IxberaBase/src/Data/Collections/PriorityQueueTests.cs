/*
 * Unit tests for PriorityQueue<int>, picked up through the UnitTest attribute. Each method
 * receives a UnitTestEvaluation and reports a Result and a Comment instead of asserting. They
 * cover min and max ordering, Peek, Clear, building from a collection, and the empty and
 * single-element cases.
 */
using System;

using Ixbera.Base.Quality;

namespace Ixbera.Base.Data.Collections
{
	public static class PriorityQueueTests
	{
		[UnitTest(Description = "Test enqueue and dequeue for min-heap with integers.", Tags = "data-structure,priority-queue,min-heap")]
		private static void PriorityQueue001(UnitTestEvaluation evaluation)
		{
            PriorityQueue<int> queue = new PriorityQueue<int>();
            foreach (int value in new[] { 5, 2, 8, 1, 9 })
			{
				queue.Enqueue(value);
			}

			// Using int?[] makes value != expected[index] a lifted comparison. Five values go in
			// and at most five come out, so index never passes the end of the array.
			int?[] expected = new int?[] { 1, 2, 5, 8, 9 };

			bool success = true;

			string comment = "";

			int index = 0;

			// Drains the queue and stops at the first out-of-order value, so the comment names its
			// index.
			while (queue.Count > 0)
			{
				int value = queue.Dequeue();

				if (value != expected[index])
				{
					success = false;
					comment = $"Expected {expected[index]}, Got: {value} at index {index}";
					break;
				}

				index++;
			}

			// The result is Passed only if every dequeued value matched. On success the comment
			// stays empty, which selects the default message below.
			evaluation.Result = success ? UnitTestResult.Passed : UnitTestResult.Failed;

			evaluation.Comment = comment.Length > 0 ? comment : "Min-heap dequeue order correct.";
		}

		[UnitTest(Description = "Test enqueue and dequeue for max-heap with integers.", Tags = "data-structure,priority-queue,max-heap")]
		private static void PriorityQueue002(UnitTestEvaluation evaluation)
		{
            // Passing true selects Descending, so the same input must come out largest first.
            PriorityQueue<int> queue = new PriorityQueue<int>(true);
            foreach (int value in new[] { 5, 2, 8, 1, 9 })
			{
				queue.Enqueue(value);
			}

			int?[] expected = new int?[] { 9, 8, 5, 2, 1 };

			bool success = true;

			string comment = "";

			int index = 0;

			while (queue.Count > 0)
			{
				int value = queue.Dequeue();

				if (value != expected[index])
				{
					success = false;
					comment = $"Expected {expected[index]}, Got: {value} at index {index}";
					break;
				}

				index++;
			}

			evaluation.Result = success ? UnitTestResult.Passed : UnitTestResult.Failed;

			evaluation.Comment = comment.Length > 0 ? comment : "Max-heap dequeue order correct.";
		}

		[UnitTest(Description = "Test peek functionality on min-heap.", Tags = "data-structure,priority-queue,min-heap,peek")]
		private static void PriorityQueue003(UnitTestEvaluation evaluation)
		{
            PriorityQueue<int> queue = new PriorityQueue<int>();
            // Trace: 3 becomes the root, then 1 sifts above it giving [1,3], then 4 stops under 1,
            // so the root is 1.
            queue.Enqueue(3);
			queue.Enqueue(1);
			queue.Enqueue(4);

			int peek = queue.Peek();
            int expected = 1;

			bool success = peek == expected;
			evaluation.Result = success ? UnitTestResult.Passed : UnitTestResult.Failed;

			evaluation.Comment = $"Expected Peek: {expected}, Got: {peek}";
		}

		[UnitTest(Description = "Test dequeue on empty queue throws exception.", Tags = "data-structure,priority-queue,edgecase")]
		private static void PriorityQueue004(UnitTestEvaluation evaluation)
		{
            PriorityQueue<int> queue = new PriorityQueue<int>();

			bool exceptionThrown = false;

			try
			{
				// Dequeue calls Peek before touching the list, so an empty queue throws
				// InvalidOperationException rather than an index error.
				queue.Dequeue();
			}
			catch (InvalidOperationException)
			{
				exceptionThrown = true;
			}

			evaluation.Result = exceptionThrown ? UnitTestResult.Passed : UnitTestResult.Failed;

			evaluation.Comment = exceptionThrown ? "Correctly threw InvalidOperationException." : "Failed to throw InvalidOperationException.";
		}

		[UnitTest(Description = "Test constructor with collection for min-heap.", Tags = "data-structure,priority-queue,min-heap,constructor")]
		private static void PriorityQueue005(UnitTestEvaluation evaluation)
		{
            // Goes through the collection constructor, which counts the array to set the capacity
            // and then enqueues each item in order.
            PriorityQueue<int> queue = new PriorityQueue<int>(new[] { 5, 2, 8, 1, 9 });

			int?[] expected = new int?[] { 1, 2, 5, 8, 9 };

			bool success = true;

			string comment = "";

			int index = 0;

			while (queue.Count > 0)
			{
				int value = queue.Dequeue();

				if (value != expected[index])
				{
					success = false;
					comment = $"Expected {expected[index]}, Got: {value} at index {index}";
					break;
				}

				index++;
			}

			evaluation.Result = success ? UnitTestResult.Passed : UnitTestResult.Failed;

			evaluation.Comment = comment.Length > 0 ? comment : "Min-heap constructed from collection correctly.";
		}

		[UnitTest(Description = "Test clear functionality.", Tags = "data-structure,priority-queue,clear")]
		private static void PriorityQueue006(UnitTestEvaluation evaluation)
		{
            PriorityQueue<int> queue = new PriorityQueue<int>();
            queue.Enqueue(1);
			queue.Enqueue(2);
			queue.Enqueue(3);

			queue.Clear();

			// Count is checked first. The Peek below overwrites success and comment only if it
			// fails to throw.
			bool success = queue.Count == 0;
            string comment = success ? "Queue cleared successfully." : $"Expected Count: 0, Got: {queue.Count}";

            try
			{
				queue.Peek();
                success = false;
				comment = "Peek after clear did not throw exception.";
			}
			catch (InvalidOperationException)
			{
			}

			evaluation.Result = success ? UnitTestResult.Passed : UnitTestResult.Failed;
			evaluation.Comment = comment;
		}

		[UnitTest(Description = "Test single element enqueue and dequeue.", Tags = "data-structure,priority-queue,edgecase")]
		private static void PriorityQueue007(UnitTestEvaluation evaluation)
		{
            PriorityQueue<int> queue = new PriorityQueue<int>();
            queue.Enqueue(42);
			// With one element the sift-down loop never runs and the final write is skipped, which
			// leaves Count at 0.
			int result = queue.Dequeue();

            int expected = 42;

			// Both conditions are required: the value returned and a queue left empty.
			bool success = result == expected && queue.Count == 0;
			evaluation.Result = success ? UnitTestResult.Passed : UnitTestResult.Failed;

			evaluation.Comment = success ? "Single element handled correctly." : $"Expected: {expected}, Got: {result}, Count: {queue.Count}";
		}
	}
}
