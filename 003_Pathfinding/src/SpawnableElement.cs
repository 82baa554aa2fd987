using System.Xml.Serialization;
using UnityEngine;

using Cyrotor;
using Cyrotor.Unity.Framework;
/// <summary>
/// This class encapsulates wether a mob, an item or a room can
/// be spawned alongside with its corresponding probability.
/// </summary>
public class SpawnableElement : IDatatableElement
{
    /// <summary>
    /// Spawn weight and cap read from XML.
    /// </summary>
    public SpawnableElement()
    {

    }

    [XmlIgnore]
    public StaticString Name { get; private set; }

    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get { return Name; }
        set { Name = value; }
    }

    [XmlAttribute("SpawnProb")]
    public int SpawnProb { get; private set; }

    /// <summary>
    /// The picker treats a negative value as no cap.
    /// </summary>
    [XmlAttribute("MaxCount")]
    public int MaxCount { get; private set; }
}
