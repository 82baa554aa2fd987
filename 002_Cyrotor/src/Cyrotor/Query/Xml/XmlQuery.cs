/*
 * Declares XML-serializable query objects that run against a query Engine. XmlQuery splits its
 * Source attribute into keywords and asks the engine for matching objects. It then passes them
 * through each Where prerequisite in turn and finally through an optional OrderBy sorter.
 * XmlQueryAny, XmlQueryFirst, XmlQueryLast and XmlQueryLimit each wrap one XmlQuery under a From
 * element and cut its result list down to one random item, the first, the last, or an index
 * window.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Cyrotor.Query.Xml
{
	#region XmlQuery

	public class XmlQuery : IQuery
	{
		/// <summary>
		/// Any of these characters splits the Source text into path keywords, e.g. "a.b/c" gives a,
		/// b and c.
		/// </summary>
		public static char[] Separators = new char[] { '.', ',', ';', '/', '\\', ' ', '\t' };
		private string source;

		#region Constructor

		public XmlQuery()
		{
		}

		#endregion

		#region XmlElementAttribute

		[System.Xml.Serialization.XmlElementAttribute("Where")]
		public XmlQueryPrerequisites Prerequisites { get; set; }

		[System.Xml.Serialization.XmlElementAttribute("OrderBy")]
		public XmlQuerySorter SorterContainer { get; set; }

		#endregion
		#region XmlAttribute

		[System.Xml.Serialization.XmlIgnoreAttribute]
		public StaticString[] Source { get; private set; }

		[System.Xml.Serialization.XmlAttribute("Source")]
		public string XmlSerializableSource
		{
			get { return this.source; }
			set
			{
				this.source = value;
				// StringSplitOptions.None keeps empty entries, so adjacent separators produce an
				// extra keyword.
				string[] values = value.Split(Separators, StringSplitOptions.None);
				this.Source = new StaticString[values.Length];
				for (int index = 0; index < values.Length; index++)
				{
					this.Source[index] = new StaticString(values[index]);
				}
			}
		}

		#endregion
		#region Methods

		public virtual List<object> Execute(Engine engine)
		{
			// With no keywords the engine is not called and an empty list is returned.
			if (this.Source != null && this.Source.Length > 0)
			{
				IEnumerable<object> intermediary = engine.Query(this.Source);

				if (this.Prerequisites != null && this.Prerequisites.Length > 0)
				{
					for (int index = 0; index < this.Prerequisites.Length; index++)
					{
						// Each prerequisite filters the output of the previous one. The engine
						// picks filters by the prerequisite's runtime type, so a prerequisite type
						// with no registered filters passes every item through.
						intermediary = engine.Filter(intermediary, this.Prerequisites[index]);
					}
				}

				if (this.SorterContainer != null && this.SorterContainer.Sorter != null)
				{
					// Sorting runs last, on the already filtered list.
					intermediary = engine.Sort(intermediary, this.SorterContainer.Sorter);
				}

				return new List<object>(intermediary);
			}
			return new List<object>();
		}

		public override string ToString()
		{
			StringBuilder format = new StringBuilder();
			// Uses the raw Source text rather than the parsed keywords, lists prerequisites by
			// type name joined with AND, and leaves the sorter out of the text.
			format.AppendFormat("SELECT * FROM {0}", source);
			if (this.Prerequisites != null && this.Prerequisites.Length > 0)
			{
				format.Append(" WHERE ");
				for (int i = 0; i < this.Prerequisites.Length; i++)
				{
					if (i > 0)
					{
						format.Append(" AND ");
					}
					format.AppendFormat("{0}({1}) ", this.Prerequisites[i].GetType().Name, this.Prerequisites[i].ToString());
				}
			}
			return format.ToString();
		}

		#endregion
	}

	#endregion
	#region XmlQueryAny

	public class XmlQueryAny : IQuery
	{
		/// <summary>
		/// One generator shared by every instance.
		/// </summary>
		static System.Random random = new System.Random();

		#region Constructors

		public XmlQueryAny()
		{
		}

		#endregion
		#region XmlElementAttribute

		[System.Xml.Serialization.XmlElementAttribute("From", typeof(XmlQuery))]
		public XmlQuery Query { get; set; }

		#endregion
		#region Method

		public virtual List<object> Execute(Engine engine)
		{
			if (this.Query != null)
			{
				List<object> results = this.Query.Execute(engine);
				if (results.Count > 1)
				{
					// The chosen item is kept by trimming both sides. With 5 items and index 2,
					// RemoveRange(3, 2) drops the tail, then RemoveRange(0, 2) drops the head,
					// leaving the former item 2.
					int index = random.Next(results.Count);
					if (index < results.Count - 1)
					{
						results.RemoveRange(index + 1, results.Count - 1 - index);
					}

					if (index > 0)
					{
						results.RemoveRange(0, index);
					}

					results.TrimExcess();
				}
				return results;
			}
			return new List<object>();
		}

		public override string ToString()
		{
			return base.ToString().Replace("SELECT *", "SELECT any");
		}

		#endregion
	}

	#endregion
	#region XmlQueryFirst

	public class XmlQueryFirst : IQuery
	{
		#region Constructor

		public XmlQueryFirst()
		{
		}

		#endregion
		#region XmlElementAttribute

		[System.Xml.Serialization.XmlElementAttribute("From", typeof(XmlQuery))]
		public XmlQuery Query { get; set; }

		#endregion
		#region Method

		public virtual List<object> Execute(Engine engine)
		{
			if (this.Query != null)
			{
				List<object> results = this.Query.Execute(engine);
				if (results.Count > 1)
				{
					// Everything after index 0 is removed; lists of zero or one item come back
					// unchanged.
					results.RemoveRange(1, results.Count - 1);
					results.TrimExcess();
				}
				return results;
			}
			return new List<object>();
		}

		public override string ToString()
		{
			return base.ToString().Replace("SELECT *", "SELECT first");
		}

		#endregion
	}

	#endregion
	#region XmlQueryLast

	public class XmlQueryLast : IQuery
	{
		#region Constructor

		public XmlQueryLast()
		{
		}

		#endregion
		#region XmlElementAttribute

		[System.Xml.Serialization.XmlElementAttribute("From", typeof(XmlQuery))]
		public XmlQuery Query { get; set; }

		#endregion
		#region Method

		public virtual List<object> Execute(Engine engine)
		{
			if (this.Query != null)
			{
				List<object> results = this.Query.Execute(engine);
				if (results.Count > 1)
				{
					// Reversing brings the last item to index 0, so the same trim as XmlQueryFirst
					// applies.
					results.Reverse();
					results.RemoveRange(1, results.Count - 1);
					results.TrimExcess();
				}
				return results;
			}
			return new List<object>();
		}

		public override string ToString()
		{
			return base.ToString().Replace("SELECT *", "SELECT last");
		}

		#endregion
	}

	#endregion
	#region XmlQueryLimit

	public class XmlQueryLimit : IQuery
	{
		#region Enumeration

		/// <summary>
		/// Says which end of the result list LimitMin and LimitMax count from.
		/// </summary>
		public enum Extremities
		{
			First,
			Last
		}

		#endregion

		#region Constructor

		public XmlQueryLimit()
		{
			this.StartBy = Extremities.First;
			// -1 leaves a bound open: no lower limit for LimitMin, no upper limit for LimitMax.
			this.LimitMin = -1;
			this.LimitMax = -1;
		}

		#endregion
		#region XmlAttribute

		[System.Xml.Serialization.XmlElementAttribute("From", typeof(XmlQuery))]
		public XmlQuery Query { get; set; }

		[System.Xml.Serialization.XmlAttribute("StartBy")]
		public Extremities StartBy { get; set; }

		[System.Xml.Serialization.XmlAttribute("LimitMin")]
		public int LimitMin { get; set; }

		[System.Xml.Serialization.XmlAttribute("LimitMax")]
		public int LimitMax { get; set; }

		#endregion
		#region Method

		public virtual List<object> Execute(Engine engine)
		{
			if (this.Query != null)
			{
				List<object> results = this.Query.Execute(engine);
				if (results.Count > 0)
				{
					int min = this.LimitMin;
					int max = this.LimitMax;
					if (this.StartBy == Extremities.First)
					{
						if (min < 0) min = 0;
						if (max < 0) max = results.Count - 1;
					}
					else if (this.StartBy == Extremities.Last)
					{
						// Counting from the end turns the limits into index bounds. With 10
						// results, LimitMin 0 and LimitMax 2, min = 10 - 2 - 1 = 7 and max = 10 -
						// 0 - 1 = 9, which keeps the last three items.
						min = (this.LimitMax < 0) ? 0 : results.Count - this.LimitMax - 1;
						max = (this.LimitMin < 0) ? results.Count - 1 : results.Count - this.LimitMin - 1;
					}

					// Both bounds are clamped into 0..Count-1. For instance, LimitMin 20 with
					// StartBy First on 10 results keeps only the item at index 9.
					min = Math.Max(min, 0);
					min = Math.Min(min, results.Count - 1);
					max = Math.Max(max, 0);
					max = Math.Min(max, results.Count - 1);
					if (max < results.Count - 1)
					{
						// The tail is cut first so that min still indexes the original positions
						// when the head is removed.
						results.RemoveRange(max + 1, results.Count - max - 1);
					}

					if (min > 0)
					{
						results.RemoveRange(0, min);
					}

					results.TrimExcess();
				}
				return results;
			}
			return new List<object>();
		}

		#endregion
	}

	#endregion
	#region XmlQueryPrerequisites

	public class XmlQueryPrerequisites
	{
		#region Constructor

		public XmlQueryPrerequisites()
		{
			Prerequisites = new object[0];
		}

		#endregion
		#region XmlElementAttribute

		/// <summary>
		/// Only these two prerequisite types are accepted as children of the Where element.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute(typeof(Cyrotor.Unity.Simulation.Advanced.PathPrerequisite))]
		[System.Xml.Serialization.XmlElementAttribute(typeof(Cyrotor.Unity.Simulation.Advanced.InterpreterPrerequisite))]
		public object[] Prerequisites { get; set; }

		#endregion
		#region Properties

		public int Length
		{
			get { return this.Prerequisites.Length; }
		}

		public object this[int index]
		{
			get { return this.Prerequisites[index]; }
		}
		#endregion
		#region Operator

		/// <summary>
		/// Lets a prerequisites container be passed where an object array is expected.
		/// </summary>
		public static implicit operator object[](XmlQueryPrerequisites queryPrerequisites)
		{
			return queryPrerequisites.Prerequisites;
		}

		#endregion
	}

	#endregion

	#region XmlQuerySorter

	public class XmlQuerySorter
	{
		public XmlQuerySorter()
		{
			this.Sorter = null;
		}

		public object Sorter { get; set; }
	}

	#endregion
}
