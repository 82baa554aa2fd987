using System.Xml.Serialization;

namespace Cyrotor.Unity.AI.Amas
{
    /// <summary>
    /// The definition of the root agent group of an Amas.
    /// </summary>
    [XmlType("Amas")]
    [XmlRoot("Amas")]
    public class AmasDefinition : AgentGroupDefinition
    {
    }
}
