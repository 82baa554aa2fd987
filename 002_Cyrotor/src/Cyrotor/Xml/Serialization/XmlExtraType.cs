using System;
using System.Xml.Serialization;

namespace Cyrotor.Xml.Serialization
{
	/// <summary>
	/// A type a database file may hold besides the database's own type; its entries are read as
	/// that type when their element has its name.
	/// </summary>
	public class XmlExtraType
	{
		[XmlIgnore]
		public Type Type { get; private set; }

		/// <summary>
		/// The type's full or assembly-qualified name, looked up in every loaded assembly.
		/// </summary>
		[XmlAttribute("DataType")]
		public string XmlSerializableDataType
		{
			get { return this.Type == null ? string.Empty : this.Type.ToString(); }
			set { this.Type = XmlSerializer.FindType(value); }
		}
	}
}
