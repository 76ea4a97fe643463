using System;
using System.Linq;
using System.Collections.Generic;

namespace Tallerel.Collections
{
	/// <summary>
	/// Insertion-ordered list that rejects duplicates under the given comparer. It raises Changed
	/// with the items that were added and removed.
	/// </summary>
	public class UpdateCollection<T> : CollectionBase<T>
	{
		public event EventHandler<CollectionChangedEventArgs<T>> Changed;

		public UpdateCollection() : this(EqualityComparer<T>.Default) { }
		public UpdateCollection(IEnumerable<T> items) : this(items, EqualityComparer<T>.Default) { }
		public UpdateCollection(IEqualityComparer<T> comparer) : this(Enumerable.Empty<T>(), comparer) { }

		private readonly List<T> _items = new List<T>();
		private readonly IEqualityComparer<T> _comparer;

		/// <summary>
		/// Both arguments must be non-null. Initial items pass through AddItem, so duplicates are
		/// dropped. Changed is not raised, because no handler can be attached yet.
		/// </summary>
		public UpdateCollection(IEnumerable<T> items, IEqualityComparer<T> comparer)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			if (comparer == null)
			{
				throw new ArgumentNullException("comparer");
			}

			_comparer = comparer;

			foreach (var item in items)
			{
				AddItem(item);
			}
		}


		///<summary>
		///Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1" />.
		///</summary>
		///<param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
		///<exception cref="T:System.NotSupportedException">
		///The <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.</exception>
		public override void Add(T item)
		{
			// Changed fires only when the item was new. Adding a duplicate changes nothing and
			// raises nothing.
			if (AddItem(item))
			{
				// Copying the delegate to a local keeps an unsubscribe between the null check and
				// the call from making it null.
				var handler = Changed;
				if (handler != null)
				{
					handler(this, new CollectionChangedEventArgs<T>
					{
						AddedItems = new[]{item},
						RemovedItems = new T[]{}
					});
				}
			}
		}

		///<summary>
		///Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1" />.
		///</summary>
		///<exception cref="T:System.NotSupportedException">
		///The <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only. </exception>
		public override void Clear()
		{
			var removed = _items.ToList();
			_items.Clear();
			var handler = Changed;
			if (removed.Count > 0 && handler != null)
			{
				handler(this, new CollectionChangedEventArgs<T>
				{
					AddedItems = new T[] { },
					RemovedItems = removed
				});
			}
		}

		///<summary>
		///Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1" />.
		///</summary>
		///<returns>
		///true if <paramref name="item" /> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1" />; otherwise, false. This method also returns false if <paramref name="item" /> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1" />.
		///</returns>
		///<param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1" />.</param>
		///<exception cref="T:System.NotSupportedException">
		///The <see cref="T:System.Collections.Generic.ICollection`1" /> is read-only.</exception>
		public override bool Remove(T item)
		{
			// The event reports the argument passed in, which can be a different instance from the
			// stored element that was removed.
			var result = RemoveItem(item);
			if (result)
			{
				var handler = Changed;
				if (handler != null)
				{
					handler(this, new CollectionChangedEventArgs<T>
					{
						AddedItems = new T[] { },
						RemovedItems = new[] { item }
					});
				}
			}
			return result;
		}

		///<summary>
		///Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
		///</summary>
		///<returns>
		///The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1" />.
		///</returns>
		public override int Count
		{
			get { return _items.Count; }
		}

		///<summary>
		///Returns an enumerator that iterates through a collection.
		///</summary>
		///<returns>
		///An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
		///</returns>
		///<filterpriority>2</filterpriority>
		public override IEnumerator<T> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		/// <summary>
		/// Replaces the contents with items and raises Changed at most once. Example: holding {a,
		/// b} and updating with [b, c] removes a, appends c, and raises one event.
		/// </summary>
		public void Update(IEnumerable<T> items)
		{
			var added = new List<T>();
			var removed = new List<T>();
			var updateItems = items.ToList();
			// Iterates over a copy because RemoveItem modifies _items during the loop.
			foreach (var item in new List<T>(_items))
			{
				if (!updateItems.Contains(item, _comparer))
				{
					removed.Add(item);
					RemoveItem(item);
				}
			}

			// Removals run first, so new items are appended after the survivors and keep their
			// order from items.
			foreach (var item in updateItems)
			{
				if (AddItem(item))
				{
					added.Add(item);
				}
			}

			// No event is raised when the contents are unchanged.
			if (removed.Count > 0 || added.Count > 0)
			{
				var handler = Changed;
				if (handler != null)
				{ 
					handler(this, new CollectionChangedEventArgs<T>
					{
						AddedItems = added,
						RemovedItems = removed
					});
				}
			}
		}

		private bool AddItem(T item)
		{
			if (!_items.Contains(item, _comparer))
			{
				_items.Add(item);
				return true;
			}
			return false;
		}

		private bool RemoveItem(T item)
		{
			// Looks up the stored element that is equal under _comparer, so List.Remove receives
			// that element rather than the argument.
			var removeItem = item;
			var i = IndexOf(_items, item, _comparer.Equals);
			if (i >= 0)
			{
				removeItem = _items[i];
			}
			return _items.Remove(removeItem);
		}

		private static int IndexOf(IEnumerable<T> items, T item, Func<T, T, bool> predicate)
		{
			var i = 0;
			foreach (var current in items)
			{
				if(predicate(item, current))
				{
					return i;
				}
				i++;
			}
			return -1;
		}
	}
}
