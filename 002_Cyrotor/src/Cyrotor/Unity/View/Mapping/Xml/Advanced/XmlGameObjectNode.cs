/*
 * XML shape for GameObject nodes. Prefab is a resource-path expression, and when it is null or
 * empty the add-in creates no object.
 */
namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("GameObject")]
    [XmlType("GameObject")]
    public class XmlGameObjectNode : XmlNode
    {
        public XmlGameObjectNode()
            : base()
        {
            this.Type = "GameObject";
            this.Prefab = null;
        }

        [XmlAttribute("Prefab")]
        public string Prefab { get; internal set; }
    }
}
