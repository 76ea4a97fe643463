using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreTor.Helpers
{
	/// <summary>
	/// Make and unmake instances of the same object to selectively apply logic on certain ones.
	/// </summary>
	/// <typeparam name="T">Helper class or case class, object.</typeparam>
	public class ObjectMarker<T>
	{
		/// <summary>
		/// There is one entry per distinct item under T's equality. Duplicates in the collection
		/// collapse to one, and a null item throws.
		/// </summary>
		private readonly Dictionary<T, bool> marker = new Dictionary<T, bool>();
		public int UnmarkedCount => marker.Values.Count(x => x == false);
		public int MarkedCount => marker.Values.Count(x => x);

		public ObjectMarker(ICollection<T> originalCollection)
		{
			foreach (var o in originalCollection) marker[o] = false;
		}

		/// <summary>
		/// Sets the object as marked.
		/// </summary>
		/// <param name="item">Helper class or object to be marked</param>
		public void Mark(T item)
		{
			// An item that was not in the original collection is added here as marked.
			marker[item] = true;
		}

		/// <summary>
		/// Sets all objects to be unmarked.
		/// </summary>
		public void Reset()
		{
			// The keys are copied first, because writing through the indexer while enumerating
			// Keys throws.
			foreach (var key in this.marker.Keys.ToList())
			{
				marker[key] = false;
			}
		}

		/// <summary>
		/// Get the objects that have not been marked
		/// </summary>
		/// <returns>IEnumerable typeof(T)</returns>
		public IEnumerable<T> GetUnmarkedItems()
		{
			// The result is lazy and is read at enumeration time. Marking during enumeration
			// throws.
			return this.marker.Keys.Where(res => marker[res] == false);
		}

		/// <summary>
		/// Get the objects that have been marked
		/// </summary>
		/// <returns>IEnumerable typeof(T)</returns>
		public IEnumerable<T> GetMarkedItems()
		{
			return this.marker.Keys.Where(res => marker[res] == true);
		}
	}
}
