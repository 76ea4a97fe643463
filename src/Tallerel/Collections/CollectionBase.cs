/*
 * A writable ICollection base that subclasses complete with the storage members. Contains walks
 * the enumerator using the default equality comparer, and CopyTo writes the enumerated items
 * starting at arrayIndex. CollectionChangedEventArgs carries added and removed items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tallerel.Collections
{
	/// <summary>
	/// Base of a collection whose subclass supplies Add, Clear, Remove, Count and GetEnumerator.
	/// </summary>
	public abstract class CollectionBase<T> : ICollection<T>
	{
		public abstract void Add(T item);

		public abstract void Clear();

		public abstract bool Remove(T item);

		public abstract int Count { get; }

		public abstract IEnumerator<T> GetEnumerator();

		public virtual bool Contains(T item)
		{
			return this.Any(x => EqualityComparer<T>.Default.Equals(x, item));
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (var item in this)
			{
				// Room is not checked first, so an array that is too short throws
				// IndexOutOfRangeException after the earlier items have been written.
				array[arrayIndex++] = item;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class CollectionChangedEventArgs<T> : EventArgs
	{
		public IEnumerable<T> AddedItems { get; set; }

		public IEnumerable<T> RemovedItems { get; set; }
	}
}
