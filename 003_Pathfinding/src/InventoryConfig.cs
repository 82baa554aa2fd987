/*
 * Describes a named inventory read from XML: its name and a list of default items, each naming an
 * item and a rarity. Name fields are kept as StaticString and reach the XML serializer through
 * string proxy properties that convert both ways.
 */
using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

public class InventoryConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of an inventory config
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
            return this.Name;
        }
        set
        {
            // The XML string is turned into a StaticString by implicit conversion.
            this.Name = value;
        }
    }

    /// <summary>
    /// Mapped from the Items element, with one Item child per default item.
    /// </summary>
    [XmlArray("Items")]
    [XmlArrayItem(Type = typeof(ItemDatatableReference), ElementName = "Item")]
    public ItemDatatableReference[] DefaultItems { get; private set; }

    #endregion

    #region Sub class

    /// <summary>
    /// Also used by EquipmentSlotConfig for its default equipped item.
    /// </summary>
    public class ItemDatatableReference
    {
        #region Properties

        /// <summary>
        /// Name of the referenced item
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
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        /// <summary>
        /// Name of the rarity
        /// </summary>
        [XmlIgnore]
        public StaticString RarityName { get; private set; }


        /// <summary>
        /// String proxy for RarityName, read from and written to the Rarity attribute.
        /// </summary>
        [XmlAttribute("Rarity")]
        public string XmlSerializableRarityName
        {
            get
            {
                return this.RarityName;
            }
            set
            {
                this.RarityName = value;
            }
        }

        #endregion
    }

    #endregion
}
