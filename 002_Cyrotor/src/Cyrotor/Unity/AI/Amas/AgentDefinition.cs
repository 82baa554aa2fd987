/*
 * Describes one agent in XML: the runtime type to create, its name, value range, constraint curve
 * reference, tracker switch and the influences it receives.
 */
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Xml;

namespace Cyrotor.Unity.AI.Amas
{
    [XmlRoot("Agent")]
    [XmlType("Agent")]
    public class AgentDefinition : IDatatableElement
    {
        [XmlIgnore]
        public virtual StaticString Name { get; protected set; }

        /// <summary>
        /// AgentGroup.Initialize resolves this with Type.GetType, and an empty value makes it skip
        /// the agent.
        /// </summary>
        [XmlAttribute]
        public string AssemblyQualifiedName { get; set; }

        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                return this.Name;
            }

            set
            {
                this.Name = value;
            }
        }

        [XmlAttribute("DisableAdjustValueTracker")]
        public bool DisableAdjustValueTracker { get; set; }

        [XmlElement("CurveReference")]
        public XmlNamedReference AnimationCurveReference { get; protected set; }

        /// <summary>
        /// Agent.Initialize asserts that both bounds are finite and that ValueMax is greater than
        /// ValueMin.
        /// </summary>
        [XmlElement("ValueMin")]
        public float ValueMin { get; set; }

        [XmlElement("ValueMax")]
        public float ValueMax { get; set; }

        [XmlElement("InfluencesReceived")]
        public InfluencesReceivedDefinition InfluencesReceived { get; set; }

        /// <summary>
        /// AgentGroup.Load skips any agent whose InfluenceDefinitions array is null.
        /// </summary>
        public struct InfluencesReceivedDefinition
        {
            [XmlElement("Influence", typeof(InfluenceDefinition))]
            public InfluenceDefinition[] InfluenceDefinitions { get; set; }
        }
    }
}
