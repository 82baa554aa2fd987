using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes a hero's config
/// </summary>
public class HeroConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a hero config
    /// </summary>
    [XmlIgnore]
    public StaticString Name { get; private set; }

    /// <summary>
    /// [Serialization usage only]
    /// </summary>
    [XmlAttribute("Name")]
    public string XmlSerializableName
    {
        get
        {
            // Name is a StaticString, so the XML name goes through this string bridge both when
            // read and when written.
            return this.Name;
        }
        set
        {
            this.Name = value;
        }
    }

    /// <summary>
    /// Gets or sets the SpriteAnimationsPath value
    /// </summary>
    [XmlAttribute]
    public string SpriteAnimationsPath { get; private set; }

    /// <summary>
    /// Gets or sets the RecruitmentFoodCost value
    /// </summary>
    [XmlAttribute("RecruitmentFoodCost")]
    public float RecruitmentFoodCost { get; private set; }

    /// <summary>
    /// Hero introduction dialogs
    /// </summary>
    [XmlArray("IntroDialogs")]
    [XmlArrayItem(Type = typeof(DialogConfig), ElementName = "Dialog")]
    public DialogConfig[] IntroDialogs { get; set; }

    /// <summary>
    /// Gets or sets the EquipmentSlots value
    /// </summary>
    [XmlArray("EquipmentSlots")]
    [XmlArrayItem(Type = typeof(EquipmentSlotConfig), ElementName = "EquipmentSlot")]
    public EquipmentSlotConfig[] EquipmentSlots { get; set; }

    #endregion
}
