/*
 * Maps each key to a collection of values by extending Dictionary with a container per key. The
 * mode given to the constructor picks the container type: a HashSet drops repeated values, while a
 * List keeps them. Add creates the container when a key is first used, and Remove drops the key
 * once its container is empty.
 */
using System.Collections.Generic;

namespace Tallerel.Collections
{
	public enum ValueDuplication
	{
		DuplicateValuesNotAllowed,
		DuplicateValuesAllowed
	}

	public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, ICollection<TValue>>
	{
		private ValueDuplication mode;

		/// <summary>
		/// Defaults to HashSet containers, so adding the same value twice under one key keeps a
		/// single copy.
		/// </summary>
		public MultiValueDictionary()
			: this(ValueDuplication.DuplicateValuesNotAllowed)
		{
		}

		public MultiValueDictionary(ValueDuplication mode)
			: base()
		{
			this.mode = mode;
		}

		public void Add(TKey key, TValue value)
		{
			ICollection<TValue> values;
			if (!base.TryGetValue(key, out values))
			{
				values = CreateNewValueContainer();
				base.Add(key, values);
			}

			values.Add(value);
		}

		public void Remove(TKey key, TValue value)
		{
			ICollection<TValue> values;
			if (base.TryGetValue(key, out values))
			{
				values.Remove(value);
				// Dropping the emptied key keeps ContainsKey and Count from counting keys that
				// have no values.
				if (values.Count == 0)
				{
					base.Remove(key);
				}
			}
		}

		public bool ContainsValue(TKey key, TValue value)
		{
			ICollection<TValue> values;
			if (base.TryGetValue(key, out values))
			{
				return values.Contains(value);
			}
			else
			{
				return false;
			}
		}

		private ICollection<TValue> CreateNewValueContainer()
		{
			if (mode == ValueDuplication.DuplicateValuesNotAllowed)
			{
				return new HashSet<TValue>();
			}
			else
			{
				return new List<TValue>();
			}
		}
	}
}
