/*
 * Room event drawn by weight through ProbabilityConfig, with an XML IsExclusive flag.
 */
using System.Xml.Serialization;

using Cyrotor;
using Cyrotor.Unity.Framework;

public class RoomEventConfig : ProbabilityConfig
{
    public RoomEventConfig()
    {
    }

    [XmlAttribute("IsExclusive")]
    public bool IsExclusive { get; private set; }
}
