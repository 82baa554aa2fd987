namespace Cyrotor.Xml.Serialization
{
	/// <summary>
	/// An object that reads and writes its own element through the Cyrotor XML reader and writer.
	/// ReadXml starts on the element's start tag and leaves its end tag to the caller.
	/// </summary>
	public interface IXmlSerializable
	{
		void ReadXml(XmlReader reader);

		void WriteXml(XmlWriter writer);
	}
}
