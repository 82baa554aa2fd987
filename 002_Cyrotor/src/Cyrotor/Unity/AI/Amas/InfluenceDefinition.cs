using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// An influence an agent receives: the origin agent, found along Path from the receiving
    /// agent's group, and its signed strength.
    /// </summary>
    public class InfluenceDefinition
    {
        [XmlIgnore]
        public StaticString OriginAgentReference { get; set; }

        [XmlAttribute("OriginAgentReference")]
        public string SerializableOriginAgentReference
        {
            get
            {
                return this.OriginAgentReference;
            }

            set
            {
                this.OriginAgentReference = value;
            }
        }

        [XmlAttribute("Path")]
        public string Path { get; set; }

        [XmlAttribute("Value")]
        public float Value { get; set; }
    }
}
