using System.Xml.Serialization;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Xml
{
	/// <summary>
	/// An element naming a database entry by its Name attribute; it converts to that name.
	/// </summary>
	public class XmlNamedReference
	{
		[XmlIgnore]
		public StaticString Name { get; private set; }

		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		public static implicit operator StaticString(XmlNamedReference reference)
		{
			return ReferenceEquals(reference, null) ? null : reference.Name;
		}

		/// <summary>
		/// Looks the references up in the database of T the first time, then answers the cached
		/// instances; a reference with no entry gives null.
		/// </summary>
		public static T[] GetInstancesFromXmlReferences<T>(XmlNamedReference[] references, ref T[] instances) where T : IDatatableElement
		{
			if (instances == null && references != null)
			{
				IDatabase<T> database = Databases.GetDatabase<T>();
				instances = new T[references.Length];
				for (int index = 0; index < references.Length; index++)
				{
					instances[index] = database.GetValue(references[index].Name);
				}
			}
			return instances;
		}
	}
}
