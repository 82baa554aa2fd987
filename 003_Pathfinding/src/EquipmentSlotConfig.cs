using System;
using System.Xml.Serialization;
using Cyrotor;

/// <summary>
/// Class that describes equipment slot configuration
/// </summary>
public class EquipmentSlotConfig : ItemHeroConfig.ItemHeroCategoryParameters
{
    #region Properties

    /// <summary>
    /// Gets or sets the DefaultEquippedItem value
    /// </summary>
    [XmlElement(Type = typeof(InventoryConfig.ItemDatatableReference), ElementName = "DefaultEquippedItem")]
    public InventoryConfig.ItemDatatableReference DefaultEquippedItem { get; private set; }

    #endregion
}
