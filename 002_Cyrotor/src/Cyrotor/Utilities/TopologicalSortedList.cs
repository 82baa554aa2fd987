using System;
using System.Collections.Generic;

namespace Cyrotor.Utilities
{
	/// <summary>
	/// A list that Sort orders so that each element comes after the elements it depends on. Among
	/// elements free to go, the earlier one in the list goes first; a dependency on a key not in the
	/// list is ignored.
	/// </summary>
	public class TopologicalSortedList<TElement, TKey> : List<TElement>
	{
		public void Sort<TMapper>() where TMapper : TopologicalMapper<TElement, TKey>, new()
		{
			TMapper mapper = new TMapper();
			HashSet<TKey> keys = new HashSet<TKey>();
			foreach (TElement element in this)
			{
				keys.Add(mapper.GetIndex(element));
			}
			List<TElement> pending = new List<TElement>(this);
			List<TElement> sorted = new List<TElement>(this.Count);
			HashSet<TKey> placed = new HashSet<TKey>();
			while (pending.Count > 0)
			{
				int index = pending.FindIndex(element => this.IsFree(mapper, element, keys, placed));
				if (index < 0)
				{
					throw new InvalidOperationException("The dependencies of the list form a cycle.");
				}
				placed.Add(mapper.GetIndex(pending[index]));
				sorted.Add(pending[index]);
				pending.RemoveAt(index);
			}
			this.Clear();
			this.AddRange(sorted);
		}

		private bool IsFree(TopologicalMapper<TElement, TKey> mapper, TElement element, HashSet<TKey> keys, HashSet<TKey> placed)
		{
			foreach (TKey dependency in mapper.GetDependencies(element))
			{
				if (keys.Contains(dependency) && !placed.Contains(dependency))
				{
					return false;
				}
			}
			return true;
		}
	}
}
