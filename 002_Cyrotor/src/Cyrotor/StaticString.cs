#region Using Directives

using System;
using System.Text;

using System.Collections.Generic;

using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

#endregion

namespace Cyrotor
{
	/// <summary>
	/// Interned string. Equal text always shares one integer handle from a process-wide table, so
	/// equality and hashing compare ints. Handle 0 is the empty string, and entries are never
	/// removed.
	/// </summary>
	[Serializable]
	public class StaticString : IXmlSerializable, IComparable<StaticString>
	{
		#region Static Fields

		/// <summary>
		/// handles maps text to index and strings maps index to text. Both always grow together, so
		/// a handle is the text's position in strings.
		/// </summary>
		private static Dictionary<string, int> handles;
		private static List<string> strings;

		#endregion
		#region Fields

		private int handle;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticString"/> class.
		/// </summary>
		public StaticString()
		{
			// Handle 0, so a default instance equals Empty and "".
			this.handle = 0;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticString"/> class.
		/// </summary>
		/// <param name="x">The x.</param>
		public StaticString(string x)
		{
			// Null text maps to handle 0, the same as "".
			if (ReferenceEquals(x, null))
			{
				this.handle = 0;
			}
			else
			{
				// The lock keeps two threads from giving the same text different handles.
				lock (StaticString.handles)
				{
					int handle;
					if (StaticString.handles.TryGetValue(x, out handle))
					{
						this.handle = handle;
					}
					else
					{
						// A new handle is the next index, so the first text added after "" gets 1.
						this.handle = StaticString.strings.Count;
						StaticString.strings.Add(x);
						StaticString.handles.Add(x, this.handle);
					}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticString"/> class.
		/// </summary>
		/// <param name="x">The x.</param>
		public StaticString(StaticString x)
		{
			if (ReferenceEquals(x, null))
			{
				this.handle = 0;
			}
			else
			{
				this.handle = x.handle;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StaticString"/> class.
		/// </summary>
		static StaticString()
		{
			StaticString.handles = new Dictionary<string, int>();
			// Reserves handle 0 for "" before Empty is built, so "" always interns to 0.
			StaticString.handles.Add(string.Empty, 0);
			StaticString.strings = new List<string>();
			StaticString.strings.Add(string.Empty);

			StaticString.Empty = new StaticString();
		}

		#endregion
		#region Method

		/// <summary>
		/// Gets the empty <see cref="StaticString"/>.
		/// </summary>
		public static StaticString Empty { get; private set; }

		/// <summary>
		/// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>A signed integer indicating the relative values of this <see cref="StaticString"/> and value.</returns>
		public static int Compare(StaticString x, StaticString y)
		{
			// Fast path for the same handle; otherwise both sides convert to string, with null
			// becoming "".
			if (x == y)
			{
				return 0;
			}
			return string.CompareOrdinal(x, y);
		}

		/// <summary>
		/// Identifies if the <see cref="StaticString"/> x is null or contains data.
		/// </summary>
		/// <param name="x">The X.</param>
		/// <returns>True if the <see cref="StaticString"/> is null or if it is <see cref="StaticString.Empty"/>.</returns>
		public static bool IsNullOrEmpty(StaticString x)
		{
			if (ReferenceEquals(x, null))
			{
				return true;
			}
			// Only "" holds handle 0, so an empty text counts as empty too.
			if (x.handle == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Concatenates the members of a constructed IEnumerable<T> collection of type string, using the specified separator between each member.
		/// </summary>
		/// <param name="separator">The string to use as a seperator. separator is included in the returned string only if values has more than one element.</param>
		/// <param name="collection">A collection that contains the objects to concatenate.</param>
		/// <returns>A string that consists of the values in values delimited by the separator string.</returns>
		public static string Join(string separator, StaticString[] collection)
		{
			if (collection == null)
			{
				throw new ArgumentNullException("collection");
			}
			if (collection.Length == 0)
			{
				return String.Empty;
			}
			if (collection.Length == 1)
			{
				// A single element goes through the implicit conversion, with no separator.
				return collection[0];
			}
			var builder = new StringBuilder();
			for (int i = 0; i < collection.Length; i++)
			{
				if (i > 0)
				{
					builder.Append(separator);
				}
				builder.Append(collection[i]);
			}
			return builder.ToString();
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
		/// </summary>
		/// <param name="x">The <see cref="System.Object"/> to compare with this instance.</param>
		/// <returns><c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.</returns>
		public override bool Equals(object x)
		{
			if (ReferenceEquals(x, null))
			{
				return false;
			}
			// A plain string with the same text also counts as equal.
			if (x.GetType() == typeof(StaticString))
			{
				return ((x as StaticString).handle == this.handle);
			}
			else if (x.GetType() == typeof(string))
			{
				return (x as string).Equals((string)this);
			}

			return false;
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance.</returns>
		public override int GetHashCode()
		{
			// Each text has exactly one handle, so the handle can serve directly as the hash.
			return this.handle;
		}

		/// <summary>
		/// Compares the current instance with another string/StaticString and returns an integer that indicates whether the current instance precedes, follows, or appears in the same position in the sort order as the specified string/StaticString.
		/// </summary>
		/// <param name="obj">A string/StaticString to compare.</param>
		/// <returns>A 32-bit signed integer that indicates whether this instance precedes, follows, or appears in the same position in the sort order as the value parameter.</returns>
		public int CompareTo(StaticString obj)
		{
			// Compares the texts ordinally, not the handles, since handles follow insertion order.
			return string.CompareOrdinal(StaticString.strings[this.handle], StaticString.strings[obj.handle]);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString()
		{
			return StaticString.strings[this.handle];
		}

		#endregion 
		#region IXmlSerializable Members

		/// <summary>
		/// Gets the schema of the object. Should return <value>null</value> for this implementation.
		/// </summary>
		/// <returns><value>null</value></returns>
		public XmlSchema GetSchema() { return null; }

		/// <summary>
		/// Read the serialized content of the object.
		/// </summary>
		/// <param name="reader">An <see cref="T:System.XmlReader"/>.</param>
		public void ReadXml(XmlReader reader)
		{
			// Interns the read text the same way the string constructor does.
			string value = reader.ReadElementContentAsString();
			lock (StaticString.handles)
			{
				int handle;
				if (StaticString.handles.TryGetValue(value, out handle))
				{
					this.handle = handle;
				}
				else
				{
					this.handle = StaticString.strings.Count;
					StaticString.strings.Add(value);
					StaticString.handles.Add(value, this.handle);
				}
			}
		}

		/// <summary>
		/// Write the content to serialize.
		/// </summary>
		/// <param name="writer">An <see cref="T:System.XmlWriter"/>.</param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteString(this.ToString());
		}

		#endregion
		#region Operator

		/// <summary>
		/// Performs an implicit conversion from <see cref="Cyrotor.StaticString"/> to <see cref="System.string"/>.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator string(StaticString x)
		{
			// Null converts to "" rather than to null.
			if (ReferenceEquals(x, null))
			{
				return string.Empty;
			}
			return StaticString.strings[x.handle];
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="System.string"/> to <see cref="Cyrotor.StaticString"/>.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator StaticString(string x)
		{
			return new StaticString(x);
		}

		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator ==(StaticString x, StaticString y)
		{
			if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
			{
				return true;
			}

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
			{
				return false;
			}

			// Same handle means same text, since each text is given exactly one handle.
			return (x.handle == y.handle);
		}

		/// <summary>
		/// Implements the operator !=.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator !=(StaticString x, StaticString y)
		{
			if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
			{
				return false;
			}

			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
			{
				return true;
			}

			return !(x.handle == y.handle);
		}

		#endregion
	}
}
