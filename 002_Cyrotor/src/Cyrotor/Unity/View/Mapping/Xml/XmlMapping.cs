/*
 * Root of one mapping definition: a named list of top-level Variation, GameObject, Node and
 * Fallback nodes, held as a datatable element and identified by Name. OnPostDeserialize passes the
 * post-load call to each top-level node, which forwards it to its children.
 */
namespace Cyrotor.Unity.View.Mapping.Xml
{
    using System;
    using System.Xml.Serialization;

    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.View.Mapping.Xml.Advanced;

    public class XmlMapping : IDatatableElement
    {

        public XmlMapping()
        {
        }

        [XmlIgnore]
        public StaticString Name { get; private set; }

        [XmlElement(Type = typeof(XmlVariationNode), ElementName = "Variation")]
        [XmlElement(Type = typeof(XmlGameObjectNode), ElementName = "GameObject")]
        [XmlElement(Type = typeof(XmlNode), ElementName = "Node")]
        [XmlElement(Type = typeof(XmlFallbackNode), ElementName = "Fallback")]
        public XmlNode[] Nodes { get; set; }

        [XmlAttribute("Name")]
        public string SerializableName
        {
            get { return (string)this.Name; }
            // Name is set only through the XML attribute, converted to a StaticString.
            private set { this.Name = (StaticString)value; }
        }

        internal void OnPostDeserialize()
        {
            if (this.Nodes != null)
            {
                foreach (XmlNode node in this.Nodes)
                {
                    node.OnPostDeserialize();
                }
            }
        }
    }
}
