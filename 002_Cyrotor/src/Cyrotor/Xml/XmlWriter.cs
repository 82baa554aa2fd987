using Cyrotor.Xml.Serialization;

namespace Cyrotor.Xml
{
	/// <summary>
	/// Wraps a System.Xml writer and writes values as invariant text. End tags are always written
	/// in full, so an element without content still has the end tag its reader expects.
	/// </summary>
	public class XmlWriter
	{
		private readonly System.Xml.XmlWriter writer;

		public XmlWriter(System.Xml.XmlWriter writer)
		{
			this.writer = writer;
		}

		public void WriteAttributeString(string name, string value)
		{
			this.writer.WriteAttributeString(name, value);
		}

		public void WriteAttributeString<T>(string name, T value)
		{
			this.writer.WriteAttributeString(name, XmlSerializer.ConvertToString(value));
		}

		/// <summary>
		/// Writes the element under the name of its type, without generic arity.
		/// </summary>
		public void WriteElementSerializable<T>(ref T element) where T : IXmlSerializable
		{
			string name = element.GetType().Name;
			int arity = name.IndexOf('`');
			this.writer.WriteStartElement(arity < 0 ? name : name.Substring(0, arity));
			element.WriteXml(this);
			this.writer.WriteFullEndElement();
		}

		public void WriteElementString(string name, string value)
		{
			this.writer.WriteElementString(name, value);
		}

		public void WriteElementString<T>(string name, T value)
		{
			this.writer.WriteElementString(name, XmlSerializer.ConvertToString(value));
		}

		public void WriteEndElement()
		{
			this.writer.WriteFullEndElement();
		}

		public void WriteStartElement(string name)
		{
			this.writer.WriteStartElement(name);
		}

		public void WriteString<T>(T value)
		{
			this.writer.WriteString(XmlSerializer.ConvertToString(value));
		}
	}
}
