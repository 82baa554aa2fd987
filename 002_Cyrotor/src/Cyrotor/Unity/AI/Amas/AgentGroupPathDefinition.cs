/*
 * Pairs an agent name attribute with a group path given as element text, in XML.
 */
using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
    public class AgentGroupPathDefinition
    {
        private string initialPath;

        [XmlIgnore]
        public StaticString AgentReference { get; private set; }

        [XmlIgnore]
        public AgentGroupPath Path { get; private set; }

        [XmlAttribute("AgentReference")]
        public string SerializableAgentReference
        {
            get
            {
                return this.AgentReference;
            }
            private set
            {
                this.AgentReference = value;
            }
        }

        /// <summary>
        /// Setting the text also builds Path, using an empty path for null or empty text, while the
        /// getter returns the text exactly as given.
        /// </summary>
        [XmlText]
        public string SerializablePath
        {
            get
            {
                return this.initialPath;
            }

            private set
            {
                this.initialPath = value;
                if (string.IsNullOrEmpty(value))
                {
                    this.Path = new AgentGroupPath(string.Empty);
                }
                else
                {
                    this.Path = new AgentGroupPath(value);
                }
            }
        }
    }
}
