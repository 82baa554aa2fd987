using System;
using System.Xml.Serialization;
using Cyrotor;
using Cyrotor.Unity.Framework;

/// <summary>
/// Class that describes an item or hero category
/// </summary>
public class ItemHeroCategoryConfig : IDatatableElement
{
    #region Properties

    /// <summary>
    /// Name of a item hero category config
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
    /// Gets or sets the AvailableType's type value
    /// </summary>
    [XmlArray("AvailableTypes")]
    [XmlArrayItem(Type = typeof(ItemHeroType), ElementName = "AvailableType")]
    public ItemHeroType[] AvailableTypes { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets an item hero type by its name
    /// </summary>
    /// <param name="name">Type name</param>
    /// <returns>Item hero type</returns>
    public ItemHeroType GetItemHeroTypeByName(StaticString name)
    {
        // A category with no AvailableTypes element matches no name.
        if (this.AvailableTypes == null ||
            this.AvailableTypes.Length == 0)
        {
            return null;
        }

        for (int i = 0; i < this.AvailableTypes.Length; i++)
        {
            // Linear search; the first type with an equal name wins, so a duplicate name hides the
            // later entries.
            if (name == this.AvailableTypes[i].Name)
            {
                return this.AvailableTypes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Checks if the item hero type is valid
    /// </summary>
    /// <param name="type">Item hero type</param>
    /// <returns>True if the item hero type is valid, else otherwise</returns>
    public bool IsItemHeroTypeValid(ItemHeroType type)
    {
        // For primordial
        if (type == null)
        {
            // A null type is always accepted, even when the category lists no types.
            return true;
        }

        // No available types or invalid available types
        if (this.AvailableTypes == null ||
            this.AvailableTypes.Length == 0)
        {
            return false;
        }

        // Fast ref comparison
        for (int i = 0; i < this.AvailableTypes.Length; i++)
        {
            // Identity comparison: only an instance taken from this category's own array matches,
            // and a copy with the same name does not.
            if (type == this.AvailableTypes[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks if the item hero type (by its name) is valid
    /// </summary>
    /// <param name="name">Item hero type name</param>
    /// <returns>True if the item hero type is valid, else otherwise</returns>
    public bool IsItemHeroTypeValid(StaticString name)
    {
        // For primordial
        if (name == null)
        {
            // A null name is always accepted, matching the null-type overload.
            return true;
        }

        return this.GetItemHeroTypeByName(name) != null;
    }

    #endregion

    #region Sub types

    /// <summary>
    /// Item hero category type class
    /// </summary>
    [XmlType("AvailableType")]
    public class ItemHeroType
    {
        /// <summary>
        /// [Xml-serialized property, do NOT use]
        /// Gets or sets the name of the available type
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
                // Name is a StaticString, so the XML name goes through this string bridge both
                // when read and when written.
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }
    }

    #endregion
}
