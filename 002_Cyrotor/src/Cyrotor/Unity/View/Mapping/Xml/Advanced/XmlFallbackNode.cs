/*
 * Node of type "Fallback". SimulationObjectTraversal visits it only while no game object exists,
 * and then goes into its children.
 */
namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlType("Fallback")]
    [XmlRoot("Fallback")]
    public class XmlFallbackNode : XmlNode
    {
        public XmlFallbackNode()
            : base()
        {
            this.Type = "Fallback";
        }
    }
}
