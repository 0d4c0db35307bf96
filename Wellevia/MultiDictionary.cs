using System.Collections.Generic;

namespace Wellevia
{
	/// <summary>
	/// This multi dictionary allows you to store the same key and keep
	/// all the values with it. The intent is allow the easy storage of
	/// 1..* instances of the same key.
	/// </summary>
	public class MultiDictionary<T, K> : Dictionary<T, List<K>>
	{
		public MultiDictionary() : base() { }

		/// <summary>
		/// Also replaces a null list stored through the base indexer.
		/// </summary>
		private void EnsureKeyExists(T key)
		{
			if (!this.ContainsKey(key)) {
				this[key] = new List<K>(1);
			} else if (this[key] == null) {
				this[key] = new List<K>(1);
			}
		}

		public void Add(T key, K newItem)
		{
			EnsureKeyExists(key);
			this[key].Add(newItem);
		}

		public void AddRange(T key, IEnumerable<K> newItems)
		{
			EnsureKeyExists(key);
			this[key].AddRange(newItems);
		}

		public bool Remove(T key, K value)
		{
			if (!this.ContainsKey(key)) {
				return false;
			}

			if (!this[key].Contains(value)) {
				return false;
			}

			this[key].Remove(value);

			// An emptied key is dropped, so ContainsKey then returns false.
			if (this[key].Count == 0) {
				this.Remove(key);
			}
			return true;
		}

		public bool RemoveAll(T key, System.Predicate<K> match)
		{
			if (!this.ContainsKey(key)) {
				return false;
			}

			// Returns true whenever the key exists, even if no item matched.
			this[key].RemoveAll(match);

			if (this[key].Count == 0) {
				this.Remove(key);
			}
			return true;
		}
	}
}
