using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Elements by name, in the order they were first added. Each file's elements are stamped with
	/// the revision being built; an element added again under the same name hides the earlier one
	/// until a rollback to a revision before it.
	/// </summary>
	internal class Database<T> : IDatabase<T>, IDatabaseControl where T : IDatatableElement
	{
		private readonly List<StaticString> keys = new List<StaticString>();
		private readonly Dictionary<StaticString, List<KeyValuePair<int, T>>> entries = new Dictionary<StaticString, List<KeyValuePair<int, T>>>();

		public bool ContainsKey(StaticString key)
		{
			return this.entries.ContainsKey(key);
		}

		public T GetValue(StaticString key)
		{
			return this.GetValue(key, default(T));
		}

		public T GetValue(StaticString key, T defaultValue)
		{
			T value;
			return this.TryGetValue(key, out value) ? value : defaultValue;
		}

		public T[] GetValues()
		{
			return this.keys.Select(key => this.entries[key][this.entries[key].Count - 1].Value).ToArray();
		}

		/// <summary>
		/// The elements in a random order drawn from UnityEngine.Random, so a seed repeats it.
		/// </summary>
		public IEnumerable<T> Shuffle()
		{
			T[] values = this.GetValues();
			for (int index = values.Length - 1; index > 0; index--)
			{
				int other = UnityEngine.Random.Range(0, index + 1);
				T value = values[index];
				values[index] = values[other];
				values[other] = value;
			}
			return values;
		}

		public bool TryGetValue(StaticString key, out T value)
		{
			List<KeyValuePair<int, T>> stack;
			if (!ReferenceEquals(key, null) && this.entries.TryGetValue(key, out stack))
			{
				value = stack[stack.Count - 1].Value;
				return true;
			}
			value = default(T);
			return false;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return ((IEnumerable<T>)this.GetValues()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Reads the entries under the file's root element. The first entry that fails is reported
		/// with its name and the file, and stops the load; entries read before it stay until a
		/// rollback.
		/// </summary>
		bool IDatabaseControl.LoadFile(string path, XmlAttributeOverride[] overrides, XmlExtraType[] extraTypes)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T), overrides, extraTypes);
			int revision = Databases.CurrentRevision + 1;
			string entry = null;
			try
			{
				System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.IgnoreWhitespace = true;
				using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(path, settings))
				{
					reader.MoveToContent();
					if (reader.IsEmptyElement)
					{
						return true;
					}
					reader.ReadStartElement();
					while (reader.MoveToContent() == System.Xml.XmlNodeType.Element)
					{
						entry = reader.GetAttribute("Name") ?? reader.LocalName;
						T element = (T)serializer.Deserialize(reader);
						if (StaticString.IsNullOrEmpty(element.Name))
						{
							throw new System.Xml.XmlException("The entry has no name.");
						}
						this.Add(element, revision);
						entry = null;
					}
				}
			}
			catch (Exception exception)
			{
				if (entry != null)
				{
					Diagnostics.LogError("The database of type '{0}' has failed to load the entry '{1}' of the file '{2}': {3}", typeof(T), entry, path, exception.Message);
				}
				else
				{
					Diagnostics.LogError("The database of type '{0}' has failed to load the file '{1}': {2}", typeof(T), path, exception.Message);
				}
				return false;
			}
			return true;
		}

		void IDatabaseControl.RollbackTo(int revision)
		{
			for (int index = this.keys.Count - 1; index >= 0; index--)
			{
				List<KeyValuePair<int, T>> stack = this.entries[this.keys[index]];
				stack.RemoveAll(pair => pair.Key > revision);
				if (stack.Count == 0)
				{
					this.entries.Remove(this.keys[index]);
					this.keys.RemoveAt(index);
				}
			}
		}

		private void Add(T element, int revision)
		{
			List<KeyValuePair<int, T>> stack;
			if (!this.entries.TryGetValue(element.Name, out stack))
			{
				stack = new List<KeyValuePair<int, T>>();
				this.entries.Add(element.Name, stack);
				this.keys.Add(element.Name);
			}
			stack.Add(new KeyValuePair<int, T>(revision, element));
		}
	}
}
