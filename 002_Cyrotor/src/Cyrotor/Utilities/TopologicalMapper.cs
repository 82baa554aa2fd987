using System.Collections.Generic;

namespace Cyrotor.Utilities
{
	/// <summary>
	/// Tells a TopologicalSortedList the key of each element and the keys it depends on.
	/// </summary>
	public abstract class TopologicalMapper<TElement, TKey>
	{
		public abstract IEnumerable<TKey> GetDependencies(TElement element);

		public abstract TKey GetIndex(TElement element);
	}
}
