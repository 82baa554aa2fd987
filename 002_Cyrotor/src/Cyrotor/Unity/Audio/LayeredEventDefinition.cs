/*
 * XML-bound description of a layered event: its name, the event names to choose from, its layers,
 * whether the list repeats, and the pause range between events. The pause range is stored as one
 * 'Min,Max' attribute and split into two floats. The event names and the name pass through string
 * properties that convert to and from StaticString.
 */
namespace Cyrotor.Unity.Audio
{
    using Cyrotor.Unity.Framework;
    using System;
    using System.Globalization;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("LayeredEvent")]
    [XmlType("LayeredEvent")]
    public class LayeredEventDefinition : IDatatableElement
    {
        [XmlAttribute("EventIntervalDuration")]
        public string EventIntervalDuration
        {
            // {Min},{Max}
            get
            {
                // Formats with the invariant culture, so the text reads back through the setter:
                // minimum 2.5 and maximum 8 give "2.5,8".
                return string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.MinimumEventIntervalDuration, this.MaximumEventIntervalDuration);
            }

            private set
            {
                // Both bounds are reset to 0 first, so empty or malformed text leaves 0 and 0.
                this.MinimumEventIntervalDuration = 0f;
                this.MaximumEventIntervalDuration = 0f;

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Example: "2.5,8" gives a minimum of 2.5 and a maximum of 8. The parse uses the
                // invariant culture.
                var separated = value.Split(',');
                // A value with no comma or with several, such as "1,2,3", is rejected with both
                // bounds left at 0.
                if (separated.Length != 2)
                {
                    Diagnostics.LogError("Incorrect event interval duration. Format expected is '{Min},{Max}'.");
                    return;
                }

                var parsedValue = 0f;
                // Each half parses on its own, so "3,abc" gives a minimum of 3 and a maximum of 0.
                if (float.TryParse(separated[0], NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                {
                    this.MinimumEventIntervalDuration = parsedValue;
                }

                if (float.TryParse(separated[1], NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
                {
                    this.MaximumEventIntervalDuration = parsedValue;
                }
            }
        }

        [XmlElement("EventLayer")]
        public EventLayerDefinition[] EventLayers { get; private set; }

        [XmlIgnore]
        public StaticString[] Events { get; private set; }

        [XmlAttribute("IsRepeat")]
        public bool IsRepeat { get; private set; }

        [XmlIgnore]
        public float MaximumEventIntervalDuration { get; private set; }

        [XmlIgnore]
        public float MinimumEventIntervalDuration { get; private set; }

        [XmlIgnore]
        public StaticString Name { get; private set; }

        /// <summary>
        /// Shared converters used by XmlSerializableEvents in both directions.
        /// </summary>
        static readonly Converter<StaticString, string> sscf = (element) => { return element.ToString(); };
        static readonly Converter<string, StaticString> scsf = (element) => { return new StaticString(element); };
        [XmlElement("Event")]
        public string[] XmlSerializableEvents
        {
            get
            {
                if (Events == null)
                    return null;
                return Array.ConvertAll(Events, sscf);
            }

            private set
            {
                // A null array stays null rather than becoming empty.
                if (value == null)
                    Events = null;
                else
                    Events = Array.ConvertAll(value, scsf);
            }
        }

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
    }
}
