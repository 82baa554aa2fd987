/*
 * XML-bound feature description: a prefab resource path plus every unmatched child element,
 * gathered into Data.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Gui
{
	public class GuiPanelFeatureDescription
	{
		[XmlAttribute]
		public string Prefab { get; set; }

		[XmlAnyElement]
		public XmlElement[] Data { get; set; }
	}
}
