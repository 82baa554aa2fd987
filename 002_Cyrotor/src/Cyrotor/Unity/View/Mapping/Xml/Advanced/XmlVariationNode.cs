/*
 * XML shape for Variation nodes. The Values and Weights attributes arrive as delimited strings,
 * and their private setters split them into arrays when the serializer assigns them. Weights
 * parses each entry as an int and sums them into Weight, which VariationAddIn uses as the range of
 * its random draw. Values starts as null and Weights as an empty array, so VariationAddIn falls
 * back to letter labels when Values was never set.
 */
namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
    using System.Xml.Serialization;

    /// <summary>
    /// Provides a mechanism to determine which random variation will be applied.
    /// </summary>
    [System.Serializable]
    [XmlType("Variation")]
    [XmlRoot("Variation")]
    public class XmlVariationNode : XmlNode
    {
        private string xmlSerializableValues;

        private string xmlSerializableWeights;

        public XmlVariationNode()
            : base()
        {
            this.Type = "Variation";
            this.Weight = 0;
            this.Weights = new int[] { };
            this.Values = null;
        }

        [XmlIgnore]
        public string[] Values { get; private set; }

        [XmlIgnore]
        public int[] Weights { get; private set; }

        [XmlIgnore]
        public int Weight { get; private set; }

        [XmlAttribute("Values")]
        public string XmlSerializableValues
        {
            get { return this.xmlSerializableValues; }
            private set
            {
                this.xmlSerializableValues = value;
                if (!string.IsNullOrEmpty(this.xmlSerializableValues))
                {
                    // Empty entries are kept, so each position stays lined up with the matching
                    // entry of Weights.
                    this.Values = this.xmlSerializableValues.Split(String.Separators, System.StringSplitOptions.None);
                }
                else
                {
                    this.Values = new string[] { };
                }
            }
        }

        [XmlAttribute("Weights")]
        public string XmlSerializableWeights
        {
            get
            {
                return this.xmlSerializableWeights;
            }
            private set
            {
                this.xmlSerializableWeights = value;
                if (!string.IsNullOrEmpty(this.xmlSerializableWeights))
                {
                    string[] array = this.xmlSerializableWeights.Split(String.Separators, System.StringSplitOptions.None);
                    this.Weight = 0;
                    this.Weights = new int[array.Length];
                    for (int i = 0; i < array.Length; i++)
                    {
                        int intValue = 0;
                        // An entry that cannot be parsed counts as weight 0: it still takes a
                        // position but can never be drawn. For example "3", "x", "1" gives Weights
                        // [3,0,1] and Weight 4.
                        int.TryParse(array[i], out intValue);
                        this.Weight += intValue;
                        this.Weights[i] = intValue;
                    }
                }
                else
                {
                    this.Weight = 0;
                    this.Weights = new int[] { };
                }
            }
        }
    }
}
