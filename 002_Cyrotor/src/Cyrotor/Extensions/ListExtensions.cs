using System;
using System.Collections.Generic;

namespace Cyrotor.Extensions
{
	/// <summary>
	/// Binary searches over sorted lists. The result is the index found, or the bitwise complement of
	/// the index where the searched element would be inserted.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// compare(element) is negative when the element comes before the one searched.
		/// </summary>
		public static int BinarySearch<T>(this List<T> list, Func<T, int> compare)
		{
			int low = 0;
			int high = list.Count - 1;
			while (low <= high)
			{
				int middle = low + ((high - low) >> 1);
				int order = compare(list[middle]);
				if (order == 0)
				{
					return middle;
				}

				if (order < 0)
				{
					low = middle + 1;
				}
				else
				{
					high = middle - 1;
				}
			}

			return ~low;
		}

		public static int BinarySearch<T, TKey>(this List<T> list, TKey key, Func<T, TKey, int> compare)
		{
			return list.BinarySearch(element => compare(element, key));
		}
	}
}
