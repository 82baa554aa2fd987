using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes the configuration of an exit wave
/// </summary>
public class ExitWaveConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of an exit wave config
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
    /// Gets or sets the Delay value
    /// </summary>
    [XmlAttribute("Delay")]
    public float Delay { get; private set; }

    /// <summary>
    /// Gets or sets the WaveDifficulty value
    /// </summary>
    [XmlElement(Type = typeof(MinMaxValueConfig), ElementName = "WaveDifficulty")]
    public MinMaxValueConfig WaveDifficulty { get; private set; }

    /// <summary>
    /// Gets or sets the WaveCount value
    /// </summary>
    [XmlElement(Type = typeof(MinMaxValueConfig), ElementName = "WaveCount")]
    public MinMaxValueConfig WaveCount { get; private set; }

    /// <summary>
    /// Gets or sets the EligibleMobs value
    /// </summary>
    [XmlArray("EligibleMobs")]
    [XmlArrayItem("EligibleMob")]
    public string[] EligibleMobs { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Overridden ToString method
    /// </summary>
    /// <returns>String message</returns>
    public override string ToString()
    {
        // The placeholders are out of order on purpose, mapping to the argument positions.
        // string.Join is given EligibleMobs directly, so a wave with no EligibleMobs element can
        // fail here.
        return string.Format(
            "[CustomWaveConfig] Name='{4}' Delay={2} WaveDifficulty={0} WaveCount={1} EligibleMobs=({3})",
            this.WaveDifficulty,
            this.WaveCount,
            this.Delay,
            string.Join(",", this.EligibleMobs),
            this.Name);
    }

    #endregion

    #region Static

    /// <summary>
    /// Database key of the exit wave config used for crystal waves.
    /// </summary>
    public static readonly StaticString CrystalWaveConfig = "CrystalWaveConfig";

    #endregion
}
