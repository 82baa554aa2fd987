/*
 * Holds an AI's configuration loaded from XML. It is a named datatable element with an array of
 * target interaction entries, and each entry pairs a target type and an interaction with a weight.
 * An entry builds its lookup key by passing that pair to AITarget.GetTargetKey.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using System;
using System.Xml;
using System.Xml.Serialization;

public class AIConfig : IDatatableElement
{
    #region IDatatableElement implementation

    [XmlIgnore]
    public StaticString Name { get; private set; }

    /// <summary>
    /// Name is ignored by the serializer, so it is read and written through this string property.
    /// This depends on StaticString converting to and from string.
    /// </summary>
    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get { return Name; }
        set { Name = value; }
    }

    #endregion

    [XmlArrayItem(Type = typeof(AITargetInteractionConfig), ElementName = "AITargetInteractionConfig")]
    [XmlArray("AITargetInteractionConfigs")]
    public AITargetInteractionConfig[] AITargetInteractionConfigs { get; set; }
}

public class AITargetInteractionConfig
{
    [XmlAttribute("TargetType")]
    public AITargetType TargetType { get; private set; }

    [XmlAttribute("Interaction")]
    public AIInteraction Interaction { get; private set; }

    [XmlAttribute("Weight")]
    public float Weight { get; private set; }

    public string GetTargetKey()
    {
        return AITarget.GetTargetKey(TargetType, Interaction);
    }
}
