using System;
using System.Xml.Serialization;
using Cyrotor;

/// <summary>
/// Class that describes dust loot
/// </summary>
public class DustLootConfig : MaxTotalValueDepthRangesConfig<ChancesMinMaxValueDepthRangeConfig>
{
    #region Static properties

    /// <summary>
    /// Name of the default VFX prefab
    /// </summary>
    public static string DefaultVfxPrefabName = "VFX/DustLoot/Dust01";

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the "FeedbackSteps" property
    /// </summary>
    [XmlArray("FeedbackSteps")]
    [XmlArrayItem(Type = typeof(DustLootFeedbackStep), ElementName = "FeedbackStep")]
    public DustLootFeedbackStep[] FeedbackSteps { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets valid feedback step
    /// </summary>
    /// <param name="dustValue">Value of the dust loot</param>
    /// <returns>Feedback step</returns>
    public DustLootFeedbackStep GetValidFeedbackStep(float dustValue)
    {
        // Steps are tested in array order and the first one whose range holds wins, so overlapping
        // steps resolve to the earliest listed one.
        for (int i = 0; i < this.FeedbackSteps.Length; i++)
        {
            DustLootFeedbackStep step = this.FeedbackSteps[i];
            if (step.IsStepValid(dustValue))
            {
                return step;
            }
        }
        // Null when no step covers the value; callers then need their own fallback, such as
        // DefaultVfxPrefabName.
        return null;
    }

    #endregion

    #region Sub types

    /// <summary>
    /// Xml-serializable class for one dust loot range step
    /// </summary>
    [XmlType("FeedbackStep")]
    public class DustLootFeedbackStep
    {
        #region Default constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DustLootFeedbackStep"/> class.
        /// </summary>
        public DustLootFeedbackStep()
        {
            // Default properties values
            this.StepMinValue = -1;
            // A negative bound means "no bound" in IsStepValid, so a step left at the defaults
            // matches every value.
            this.StepMaxValue = -1;
            this.VfxPrefabName = "VFX/DustLoot/Dust01";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the StepMinValue value
        /// </summary>
        [XmlAttribute("MinValue")]
        public float StepMinValue { get; private set; }

        /// <summary>
        /// Gets or sets the StepMaxValue value
        /// </summary>
        [XmlAttribute("MaxValue")]
        public float StepMaxValue { get; private set; }

        /// <summary>
        /// Gets or sets the VfxPrefabName value
        /// </summary>
        [XmlAttribute("PrefabVfx")]
        public string VfxPrefabName { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Checks if the given value is valid for the range condition
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>True if the value is valid, else otherwise</returns>
        public bool IsStepValid(float value)
        {
            // Bounds are inclusive: with MinValue 10 and MaxValue 20, both 10 and 20 pass, while
            // 9.9 fails.
            if (this.StepMinValue >= 0 && this.StepMinValue > value)
            {
                return false;
            }
            if (this.StepMaxValue >= 0 && value > this.StepMaxValue)
            {
                return false;
            }
            return true;
        }

        #endregion
    }

    #endregion
}
