#region Using Directives

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

#endregion

namespace Cyrotor.Query
{
	/// <summary>
	/// Runs keyword paths. The first keyword picks a root enumerable, and each later keyword picks
	/// a parametized enumerable by the runtime type of each item. Filters and sorters are looked up
	/// by type.
	/// </summary>
	[Diagnostics.Tag("Query")]
	public class Engine
	{
		#region Delegate

		/// <summary>
		/// Represents a enumerable query delegate.
		/// </summary>
		/// <param name="keyword">The keyword that specify the path of the query.</param>
		/// <returns>An enumerable.</returns>
		public delegate IEnumerable Enumerable(StaticString keyword);

		/// <summary>
		/// Represents a parametized enumerable query delegate.
		/// </summary>
		/// <param name="source">The source of the query.</param>
		/// <returns>An enumerable.</returns>
		public delegate IEnumerable ParametizedEnumerable<T>(T source);

		/// <summary>
		/// Represents a parametized filter.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="source">The source of the query.</param>
		/// <returns>True if the input element matches.</returns>
		public delegate bool ParametizedFilter<F, T>(F filter, T source);

		/// <summary>
		/// Represents a parametized sorter.
		/// </summary>
		/// <param name="sorter">The sorter.</param>
		/// <param name="source">The source of the query.</param>
		/// <returns>A sorted enumerable.</returns>
		public delegate IEnumerable ParametizedSorter<S, T>(S sorter, IEnumerable<T> source);

		#endregion
		#region Fields

		private Dictionary<StaticString, Enumerable> enumerators = new Dictionary<StaticString, Enumerable>();
		/// <summary>
		/// Keyword, then exact source type, then enumerable. Lookup uses GetType(), so a source of
		/// a derived type does not match an entry registered for its base type.
		/// </summary>
		private Dictionary<StaticString, Dictionary<Type, ParametizedEnumerable<object>>> parametizedEnumerators = new Dictionary<StaticString, Dictionary<Type, ParametizedEnumerable<object>>>();
		/// <summary>
		/// Filter type, then input type, then predicate. A filter object is matched by its exact
		/// runtime type.
		/// </summary>
		private Dictionary<Type, Dictionary<Type, ParametizedFilter<object, object>>> parametizedFilters = new Dictionary<Type, Dictionary<Type, ParametizedFilter<object, object>>>();
		/// <summary>
		/// Keyed by element type only; the sorter's own type is not part of the key, so there is
		/// one sorter per element type.
		/// </summary>
		private Dictionary<Type, ParametizedSorter<object, object>> parametizedSorters = new Dictionary<Type, ParametizedSorter<object, object>>();
		/// <summary>
		/// Keywords added through RegisterTemporaryEnumerable, which FlushTemporaryEnumerables
		/// unregisters.
		/// </summary>
		private List<StaticString> temporaryEnumarableKeyword = new List<StaticString>();

		#endregion
		#region Constructors

		public Engine()
		{
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Keeps the elements for which every applicable predicate returns true. If nothing is
		/// registered for the filter's type, it returns an unfiltered copy.
		/// </summary>
		public List<object> Filter<F>(IEnumerable<object> input, F filter)
		{
			Dictionary<Type, ParametizedFilter<object, object>> filters = null;
			if (this.parametizedFilters.TryGetValue(filter.GetType(), out filters))
			{
				List<object> output = new List<object>();
				Type inputType = null;
				IEnumerator enfoward = input.GetEnumerator();
				while (enfoward.MoveNext())
				{
					// The applicable predicates are chosen from the first element's type only.
					// That choice is reused for every later element.
					if (inputType == null) inputType = enfoward.Current.GetType();
					bool skip = false;
					// Every registered input type assignable from that type applies, combined as
					// AND. An element with no applicable predicate is kept.
					foreach (KeyValuePair<Type, ParametizedFilter<object, object>> kvp in filters)
					{
						if (kvp.Key.IsAssignableFrom(inputType) == false)
						{
							continue;
						}

						ParametizedFilter<object, object> fn = kvp.Value;
						if (fn(filter, enfoward.Current) == false)
						{
							skip = true;
							break;
						}
					}
					if (skip == false)
					{
						output.Add(enfoward.Current);
					}
				}
				return output;

			}
			return new List<object>(input);
		}

		public List<object> Sort<S>(IEnumerable<object> input, S sorter)
		{
			// The sorter is chosen from the first non-null element's type. For an empty or
			// all-null input, or with no sorter registered, the input order is kept.
			object first = input.FirstOrDefault(match => match != null);
			if (first != null)
			{
				Type inputType = first.GetType();
				ParametizedSorter<object, object> delegateSorter;
				if (this.parametizedSorters.TryGetValue(inputType, out delegateSorter))
				{
					Diagnostics.Assert(delegateSorter != null);
					// The whole input, nulls included, is handed to the sorter.
					IEnumerable sortedEnumerable = delegateSorter(sorter, input);
					if (sortedEnumerable != null)
					{
						IEnumerable<object> cast = sortedEnumerable.Cast<object>();
						Diagnostics.Assert(cast != null);
						return cast.ToList();
					}
				}
			}
			return new List<object>(input);
		}

		public bool RegisterParametizedFilter<F, T>(ParametizedFilter<F, T> filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			Dictionary<Type, ParametizedFilter<object, object>> filters = null;
			if (!this.parametizedFilters.TryGetValue(typeof(F), out filters))
			{
				filters = new Dictionary<Type, ParametizedFilter<object, object>>();
				this.parametizedFilters.Add(typeof(F), filters);
			}

			if (filters.ContainsKey(typeof(T)))
			{
				Diagnostics.LogWarning("A parametized filter of type '{0}' was already registered for input type of '{1}'.", typeof(F), typeof(T));
				return false;
			}

			// Wrapped so it fits the object-typed table; the casts run on every call.
			filters.Add(typeof(T), (f, t) => filter((F)f, (T)t));
			return true;
		}

		public bool RegisterParametizedSorter<S, T>(ParametizedSorter<S, T> sorter)
		{
			if (sorter == null)
			{
				throw new ArgumentNullException("sorter");
			}

			if (this.parametizedSorters.ContainsKey(typeof(T)))
			{
				Diagnostics.LogWarning("A parametized sorter of type '{0}' was already registered for input type of '{1}'.", typeof(S), typeof(T));
				return false;
			}

			// Cast<T> converts lazily, element by element, as the sorter enumerates.
			this.parametizedSorters.Add(typeof(T), (s, t) => sorter((S)s, t.Cast<T>()));
			return true;
		}

		/// <summary>
		/// Queries the engine.  Queries SELECT all the specified path.
		/// </summary>
		/// <param name="query">The string to run.</param>
		public List<object> Query(StaticString[] query)
		{
			// A null or empty query returns null rather than an empty list, while an unknown first
			// keyword throws.
			if (query == null)
			{
				Diagnostics.LogError("Query is null.");
				return null;
			}
			if (query.Length == 0)
			{
				Diagnostics.LogWarning("Query is empty.");
				return null;
			}

			List<object> results = new List<object>();

			Enumerable enumerable;
			if (this.enumerators.TryGetValue(query[0], out enumerable))
			{
				IEnumerator it = enumerable(query[0]).GetEnumerator();

				while (it.MoveNext())
				{
					results.Add(it.Current);
				}
				// Each later keyword runs on every item separately and the outputs are
				// concatenated in order. If the root gives 2 items yielding 3 and 1, the result
				// holds 4.
				if (query.Length > 1)
				{
					List<object> final = new List<object>();
					for (int r = 0; r < results.Count; r++)
					{
						object result = results[r];
						it = Query(query, 1, result).GetEnumerator();

						while (it.MoveNext())
						{
							final.Add(it.Current);
						}
					}
					results = final;
				}
			}
			else
			{
				throw new InvalidQueryException("Error while processing the query; keyword '{0}' is unknown.", query[0]);
			}

			return results;
		}

		#region Enumerable registration and unregistration

		/// <summary>
		/// Registers an enumerable for the specified root keyword.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		/// <param name="enumerable">The enumerable.</param>
		/// <returns>True if the registration completed successfully.</returns>
		public bool RegisterEnumerable(StaticString keyword, Enumerable enumerable)
		{
			// validate the function
			if (enumerable == null)
				throw new ArgumentNullException("enumerator");

			// validate the keyword
			if (StaticString.IsNullOrEmpty(keyword))
			{
				Diagnostics.LogError("Cannot register an enumerator when the keyword is null or empty.");
				return false;
			}

			// check if an enumerator was already registered for this keyword
			if (this.enumerators.ContainsKey(keyword))
			{
				Diagnostics.LogWarning("An enumerator was already registered for keyword '{0}'.", keyword);
				return false;
			}

			// add the enumerator
			this.enumerators.Add(keyword, enumerable);
			return true;
		}

		/// <summary>
		/// Registers an parametized enumerable for the specified root keyword.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		/// <param name="enumerator">The enumerable.</param>
		/// <returns>True if the registration completed successfully.</returns>
		public bool RegisterParametizedEnumerable<T>(StaticString keyword, ParametizedEnumerable<T> enumerator)
		{
			// validate the function
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");

			// validate the keyword
			if (StaticString.IsNullOrEmpty(keyword))
			{
				Diagnostics.LogError("Cannot register an enumerator when the keyword is null or empty.");
				return false;
			}

			Dictionary<Type, ParametizedEnumerable<object>> entry;
			if (this.parametizedEnumerators.TryGetValue(keyword, out entry) == false)
			{
				entry = new Dictionary<Type, ParametizedEnumerable<object>>();
				this.parametizedEnumerators.Add(keyword, entry);
			}

			// check if an enumerator was already registered for this keyword
			if (entry.ContainsKey(typeof(T)))
			{
				Diagnostics.LogWarning("A parametized enumerator was already registered for keyword '{0}' and type of '{1}'.", keyword, typeof(T));
				return false;
			}

			// add the enumerator
			entry.Add(typeof(T), t => enumerator((T) t));
			return true;
		}

		/// <summary>
		/// Registers a temporary enumerable for the specified root keyword.  This type of enumerable should be used
		/// for instances that are very short lived for the keyword specified.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		/// <param name="enumerable">The enumerable.</param>
		/// <returns>True if the registration completed successfully.</returns>
		public bool RegisterTemporaryEnumerable(StaticString keyword, Enumerable enumerable)
		{
			// Goes through RegisterEnumerable, so the same checks apply and a keyword already in
			// use is refused.
			if (this.RegisterEnumerable(keyword, enumerable))
			{
				this.temporaryEnumarableKeyword.Add(keyword);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Flushes the registered temporary enumerables.
		/// </summary>
		/// <returns>True if the flush was a success.</returns>
		public bool FlushTemporaryEnumerables()
		{
			// Stops at the first keyword that fails to unregister, and returns false. Keywords
			// handled before it stay unregistered.
			for (int index = 0; index < this.temporaryEnumarableKeyword.Count; index++)
			{
				if (this.UnRegisterEnumerable(this.temporaryEnumarableKeyword[index]) == false)
				{
					return false;
				}
			}
			this.temporaryEnumarableKeyword.Clear();
			return true;
		}

		/// <summary>
		/// Unregisters an enumerable for the specified root keyword.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		/// <returns>True if the unregistration completed successfully.</returns>
		public bool UnRegisterEnumerable(StaticString keyword)
		{
			// validate the keyword
			if (StaticString.IsNullOrEmpty(keyword))
			{
				Diagnostics.LogError("Cannot unregister an enumerator when the keyword is null or empty.");
				return false;
			}

			// check if an enumerator was already registered for this keyword
			if (this.enumerators.ContainsKey(keyword) == false)
			{
				Diagnostics.LogWarning("There isn't any enumerator registered for keyword '{0}'.", keyword);
				return false;
			}

			this.enumerators.Remove(keyword);
			return true;
		}

		#endregion
		#endregion
		#region Private Methods

		/// <summary>
		/// Recursive step for position 1 onward. It throws for an unknown keyword or for a source
		/// whose exact type has no entry. An empty step makes the whole branch empty.
		/// </summary>
		private IEnumerable<object> Query(StaticString[] query, int position, object source)
		{
			Dictionary<Type, ParametizedEnumerable<object>> entry;
			if (this.parametizedEnumerators.TryGetValue(query[position], out entry))
			{
				Type type = source.GetType();
				ParametizedEnumerable<object> enfoward;
				if (entry.TryGetValue(type, out enfoward))
				{
					List<object> local = new List<object>();

					IEnumerator it = enfoward(source).GetEnumerator();
					while (it.MoveNext())
					{
						local.Add(it.Current);
					}

					if (position < query.Length - 1)
					{
						List<object> final = new List<object>();
						for (int i = 0; i < local.Count; i++)
						{
							it = this.Query(query, position + 1, local[i]).GetEnumerator();
							while (it.MoveNext())
							{
								final.Add(it.Current);
							}
						}

						local = final;
					}

					return local;
				}
				else
				{
					throw new InvalidQueryException("Error while processing the query; parametized keyword '{0}' matches no source type of '{1}'.", query[position], type.ToString());
				}
			}
			else
			{
				throw new InvalidQueryException("Error while processing the query; parametized keyword '{0}' is unknown.", query[position]);
			}
		}

		#endregion
	}
}

public class InvalidQueryException : Exception
{
	public InvalidQueryException(string format, params object[] parameters)
		: base(string.Format(format, parameters))
	{
	}
}
