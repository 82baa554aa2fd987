using Cyrotor.Xml.Serialization;

namespace Cyrotor.Xml
{
	/// <summary>
	/// Wraps a System.Xml reader and converts the text it reads to the asked type.
	/// </summary>
	public class XmlReader
	{
		private readonly System.Xml.XmlReader reader;

		public XmlReader(System.Xml.XmlReader reader)
		{
			this.reader = reader;
		}

		public string GetAttribute(string name)
		{
			this.reader.MoveToContent();
			return this.reader.GetAttribute(name);
		}

		public T GetAttribute<T>(string name)
		{
			return (T)XmlSerializer.ConvertFromString(this.GetAttribute(name), typeof(T));
		}

		public bool IsStartElement()
		{
			return this.reader.IsStartElement();
		}

		public bool IsStartElement(string name)
		{
			return this.reader.IsStartElement(name);
		}

		/// <summary>
		/// Lets the element read itself from its start tag, then reads its end tag. A null element
		/// is first made from its type.
		/// </summary>
		public void ReadElementSerializable<T>(ref T element) where T : IXmlSerializable
		{
			if (element == null)
			{
				element = (T)System.Activator.CreateInstance(typeof(T), true);
			}
			this.reader.MoveToContent();
			bool isEmptyElement = this.reader.IsEmptyElement;
			element.ReadXml(this);
			if (!isEmptyElement)
			{
				this.reader.ReadEndElement();
			}
		}

		public string ReadElementString(string name)
		{
			return this.reader.ReadElementString(name);
		}

		public T ReadElementString<T>(string name)
		{
			return (T)XmlSerializer.ConvertFromString(this.reader.ReadElementString(name), typeof(T));
		}

		public void ReadEndElement()
		{
			this.reader.ReadEndElement();
		}

		/// <summary>
		/// Reads the end tag, which must close the named element.
		/// </summary>
		public void ReadEndElement(string name)
		{
			if (this.reader.MoveToContent() != System.Xml.XmlNodeType.EndElement || this.reader.LocalName != name)
			{
				throw new System.Xml.XmlException("The end of element '" + name + "' was expected, not '" + this.reader.LocalName + "'.");
			}
			this.reader.ReadEndElement();
		}

		public void ReadStartElement()
		{
			this.reader.ReadStartElement();
		}

		public void ReadStartElement(string name)
		{
			this.reader.ReadStartElement(name);
		}

		public T ReadString<T>()
		{
			return (T)XmlSerializer.ConvertFromString(this.reader.ReadString(), typeof(T));
		}

		public void Skip()
		{
			this.reader.Skip();
		}
	}
}
