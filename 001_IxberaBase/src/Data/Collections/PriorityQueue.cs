/*
 * A binary heap kept in a list, where the children of index i sit at 2i+1 and 2i+2. The root holds
 * the smallest element, or the largest when Descending is set. Enqueue sifts up and Dequeue sifts
 * down, both by moving elements into a hole and writing the carried element once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixbera.Base.Data.Collections
{
	public sealed class PriorityQueue<T> where T : IComparable<T>
	{
		private List<T> List
		{
			get;
		}

		public int Count
		{
			get
			{
				return List.Count;
			}
		}

		public bool Descending
		{
			get;
		}

		public void Enqueue(T element)
		{
			List.Add(element);

			int child = Count - 1;
			int parent;

			for (; child > 0; child = parent)
			{
				parent = (child - 1) / 2;

				// Descending multiplies CompareTo by -1, so the same test builds a max-heap. For
				// example, parent 5 and element 8 give -1 * (-1) = 1, which is not <= 0, so 5
				// moves down.
				if ((Descending ? -1 : 1) * List[parent].CompareTo(element) <= 0)
				{
					break;
				}

				List[child] = List[parent];
			}

			if (Count > 0)
			{
				List[child] = element;
			}
		}

		public T Dequeue()
		{
			T first = Peek();
			T last = List[Count - 1];

			List.RemoveAt(Count - 1);

			int parent = 0;
			int child1st, child2nd, child;

			for (; 2 * parent + 1 < Count; parent = child)
			{
				child1st = 2 * parent + 1;
				child2nd = 2 * parent + 2;

				// Picks the child that should rise, preferring the first child on ties or when
				// there is no second child.
				child = (child2nd >= Count || (Descending ? -1 : 1) * List[child2nd].CompareTo(List[child1st]) >= 0) ? child1st : child2nd;

				if ((Descending ? -1 : 1) * List[child].CompareTo(last) >= 0)
				{
					break;
				}

				List[parent] = List[child];
			}

			// Skipped when the removed element was the only one, since the list is then empty and
			// index 0 does not exist.
			if (Count > 0)
			{
				List[parent] = last;
			}

			return first;
		}

		public T Peek()
		{
			if (Count == 0)
			{
				throw new InvalidOperationException("Queue is empty.");
			}

			return List[0];
		}

		public void Clear()
		{
			List.Clear();
		}

		public PriorityQueue() : this(false)
		{
		}

		public PriorityQueue(bool descending)
		{
			Descending = descending;

			List = new List<T>();
		}

		public PriorityQueue(int capacity) : this(capacity, false)
		{
		}

		public PriorityQueue(int capacity, bool descending)
		{
			Descending = descending;

			List = new List<T>(capacity);
		}

		public PriorityQueue(IEnumerable<T> collection) : this(collection, false)
		{
		}

		public PriorityQueue(IEnumerable<T> collection, bool descending) : this(collection.Count(), descending)
		{
			foreach (T item in collection)
			{
				Enqueue(item);
			}
		}
	}
}
