/*
 * Describes an agent group in XML: its name and references to the definitions of its agents.
 */
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Xml;

namespace Cyrotor.Unity.AI.Amas
{
    [XmlType("AgentGroup")]
    [XmlRoot("AgentGroup")]
    public class AgentGroupDefinition : IDatatableElement
    {
        private AgentDefinition[] agentDefinitions;

        // Names of all agents
        [XmlElement("AgentReference", typeof(XmlNamedReference))]
        public XmlNamedReference[] AgentReferences { get; set; }

        [XmlIgnore]
        public AgentDefinition[] Agents
        {
            get
            {
                return XmlNamedReference.GetInstancesFromXmlReferences<AgentDefinition>(this.AgentReferences, ref this.agentDefinitions);
            }
        }

        [XmlIgnore]
        public StaticString Name { get; protected set; }

        /// <summary>
        /// Maps the string Name attribute to and from the StaticString Name.
        /// </summary>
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
    }
}
