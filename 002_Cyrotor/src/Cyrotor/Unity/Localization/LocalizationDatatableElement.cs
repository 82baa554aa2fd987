/*
 * Holds one key and its translated text for the localization database and maps them to XML as a
 * LocalizationPair element, with the key in a Name attribute and the text as the element content.
 * The serializer skips the StaticString properties and goes through the string properties, which
 * convert in both directions.
 */
using System.Xml.Serialization;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Localization
{
    [XmlRoot("LocalizationPair"), XmlType("LocalizationPair")]
    public class LocalizationDatatableElement : IDatatableElement
    {
        public LocalizationDatatableElement()
        {
            // Nothing here.
        }

        public LocalizationDatatableElement(StaticString name, StaticString value)
        {
            this.Name = name;
            this.Value = value;
        }

        [XmlIgnore]
        public StaticString Name { get; set; }

        [XmlIgnore]
        public StaticString Value { get; set; }

        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                // A null Name or Value is written as an empty string rather than left out.
                if (this.Name != null)
                {
                    return this.Name.ToString();
                }

                return string.Empty;
            }

            set
            {
                this.Name = new StaticString(value);
            }
        }

        [XmlText]
        public string XmlSerializableValue
        {
            get
            {
                if (this.Value != null)
                {
                    return this.Value.ToString();
                }

                return string.Empty;
            }

            set
            {
                this.Value = new StaticString(value);
            }
        }
    }
}
