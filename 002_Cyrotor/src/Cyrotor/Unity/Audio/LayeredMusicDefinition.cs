/*
 * Carries the same settings as LayeredEventDefinition, read from a LayeredMusic XML element.
 */
namespace Cyrotor.Unity.Audio
{
    using Cyrotor.Unity.Framework;
    using System.Xml.Serialization;

    [XmlRoot("LayeredMusic")]
    [XmlType("LayeredMusic")]
    public class LayeredMusicDefinition : LayeredEventDefinition
    {
    }
}
