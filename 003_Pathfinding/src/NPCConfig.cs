using System;
using System.Xml.Serialization;
using Cyrotor;
using UnityEngine;

/// <summary>
/// Class that describes an NPC's config
/// </summary>
public class NPCConfig : MaxedProbabilityConfig
{
    #region Static

    /// <summary>
    /// Dialog names looked up through GetDialogByName when an interaction starts and ends.
    /// </summary>
    public static StaticString NPCDialog_BeginInteraction = "BeginInteraction";
    public static StaticString NPCDialog_EndInteraction = "EndInteraction";

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the Type value
    /// </summary>
    [XmlIgnore]
    public NPCTypeEnum NPCType { get; protected set; }

    /// <summary>
    /// Gets or sets the Dialog value
    /// </summary>
    [XmlArray("Dialogs")]
    [XmlArrayItem(Type = typeof(DialogConfig), ElementName = "Dialog")]
    public DialogConfig[] Dialogs { get; set; }

    public DialogConfig GetDialogByName(StaticString dialogName)
    {
        // Returns the first dialog with the given name, or null when there is none.
        for (int i = 0; i < this.Dialogs.Length; i++)
        {
            if (Dialogs[i].Name == dialogName)
            {
                return Dialogs[i];
            }
        }

        return null;
    }


    #endregion

    #region NPC type enumeration

    /// <summary>
    /// NPC types enumeration
    /// </summary>
    public enum NPCTypeEnum
    {
        /// <summary>
        /// Default type
        /// </summary>
        Default,

        /// <summary>
        /// Merchant type
        /// </summary>
        Merchant,
    }

    #endregion

    #region Prefab container

    /// <summary>
    /// Class that describes the association between an NPC type and a prefab
    /// </summary>
    public class NPCConfigPrefab
    {
        /// <summary>
        /// Type
        /// </summary>
        public NPCConfig.NPCTypeEnum Type;

        /// <summary>
        /// Prefab
        /// </summary>
        public GameObject Prefab;
    }

    #endregion
}
