/*
 * Settings for one event layer, read from XML attributes: a name, the FMOD parameter name, the
 * value bounds and a fade duration. The two string properties carry the XML text and convert it to
 * and from StaticString.
 */
namespace Cyrotor.Unity.Audio
{
    using Cyrotor.Unity.Framework;
    using System;
    using System.Xml.Serialization;

    [XmlRoot("EventLayer")]
    [XmlType("EventLayer")]
    public class EventLayerDefinition : IDatatableElement
    {
        [XmlAttribute]
        public float FadeDuration { get; private set; }

        [XmlAttribute]
        public float MaximumValue { get; private set; }

        [XmlAttribute]
        public float MininumValue { get; private set; }

        [XmlIgnore]
        public StaticString Name { get; private set; }

        /// <summary>
        /// XML side of Name. The setter turns the string into a StaticString.
        /// </summary>
        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                return (string)Name;
            }

            private set
            {
                Name = value;
            }
        }

        [XmlIgnore]
        public StaticString ParameterName { get; private set; }

        [XmlAttribute("ParameterName")]
        public string XmlSerializableParameterName
        {
            get
            {
                return (string)ParameterName;
            }

            private set
            {
                ParameterName = value;
            }
        }

        /// <summary>
        /// Absolute, so swapped bounds still give a positive span: minimum 2 and maximum -3 give 5.
        /// </summary>
        [XmlIgnore]
        public float Range
        {
            get
            {
                return Math.Abs(this.MaximumValue - this.MininumValue);
            }
        }
    }
}
