using System;
using System.Xml.Serialization;
using Cyrotor;
using UnityEngine;

/// <summary>
/// Class that describes an item's config
/// </summary>
public class ItemConfig : MaxedProbabilityConfig
{
    #region Properties

    /// <summary>
    /// Gets or sets the Type value
    /// </summary>
    [XmlIgnore]
    public ItemType Type { get; protected set; }

    /// <summary>
    /// [Serialization usage only]
    /// </summary>
    [XmlAttribute("ItemType")]
    public string XmlType
    {
        get
        {
            return this.Type.ToString();
        }
        set
        {
            try
            {
                // Enum.Parse is case-sensitive here, so the XML text must match an ItemType member
                // exactly.
                this.Type = (ItemType)System.Enum.Parse(typeof(ItemType), value);
            }
            catch
            {
                // An unknown type does not stop loading: the item falls back to FIDS and an error
                // is logged.
                this.Type = ItemType.FIDS;
                Diagnostics.LogError("[ItemConfig] Unknown type (" + value + ")");
            }
        }
    }

    #endregion

    #region Prefab container

    /// <summary>
    /// Class that describes the association between an item type and a prefab
    /// </summary>
    [Serializable]
    public class ItemConfigPrefab
    {
        /// <summary>
        /// Type
        /// </summary>
        public ItemType Type;

        /// <summary>
        /// Prefab
        /// </summary>
        public GameObject Prefab;
    }

    #endregion
}
