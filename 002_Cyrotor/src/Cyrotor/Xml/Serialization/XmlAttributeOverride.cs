using System;
using System.Xml.Serialization;

namespace Cyrotor.Xml.Serialization
{
	/// <summary>
	/// Gives a member of a type another XML name, or has it ignored, for one database's files.
	/// </summary>
	public class XmlAttributeOverride
	{
		[XmlIgnore]
		public Type Type { get; private set; }

		[XmlAttribute("DataType")]
		public string XmlSerializableDataType
		{
			get { return this.Type == null ? string.Empty : this.Type.ToString(); }
			set { this.Type = XmlSerializer.FindType(value); }
		}

		[XmlAttribute("Member")]
		public string MemberName { get; set; }

		/// <summary>
		/// The name of the attribute or element the member is read from; empty keeps its own.
		/// </summary>
		[XmlAttribute("XmlName")]
		public string XmlName { get; set; }

		[XmlAttribute("Ignore")]
		public bool Ignore { get; set; }
	}
}
