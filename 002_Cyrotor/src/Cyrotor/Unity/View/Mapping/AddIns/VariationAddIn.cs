/*
 * Handles Variation nodes by drawing a weighted random index and registering its label under
 * "Variation" in the interpreter context, where later evaluations in the same traversal can use
 * it.
 */
namespace Cyrotor.Unity.View.Mapping.AddIns
{
    using Cyrotor.Unity.View.Mapping.Xml.Advanced;

    using UnityEngine;

    public class VariationAddIn : SimulationObjectTraversal.AddIn
    {
        public override void OnEnter(Xml.XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
        {
            if (node is XmlVariationNode)
            {
                XmlVariationNode variationNode = node as XmlVariationNode;

                if (variationNode.Weights == null)
                {
                    return;
                }

                if (variationNode.Weights.Length != 0)
                {
                    // The integer Random.Range leaves out its upper bound. With weights 3 and 1
                    // (Weight 4), a value of 0 to 2 picks index 0 and a value of 3 picks index 1.
                    int value = UnityEngine.Random.Range(0, variationNode.Weight);
                    for (int i = 0; i < variationNode.Weights.Length; i++)
                    {
                        if (value < variationNode.Weights[i])
                        {
                            string variation = null;
                            // When Values is missing or too short, the label comes from
                            // ToVariation instead.
                            if (variationNode.Values != null && i < variationNode.Values.Length)
                            {
                                variation = variationNode.Values[i];
                            }
                            if (variation == null)
                            {
                                variation = ToVariation(i);
                            }
                            traversal.InterpreterContext.Register("Variation", variation);
                            return;
                        }
                        value -= variationNode.Weights[i];
                    }
                }

                // Reached when no weight wins, for example when all weights are zero; the key is
                // still overwritten with an empty string.
                traversal.InterpreterContext.Register("Variation", string.Empty);
            }
        }

        /// <summary>
        /// Gives letters by base 26: 0 gives "A" and 25 gives "Z". For 26, 26 % 26 = 0 gives 'A',
        /// and ToVariation(1) = "B" is put in front, so the result is "BA"; 27 gives "BB".
        /// </summary>
        public static string ToVariation(int value)
        {
            string variation = string.Empty + (char)((value % 26) + 65);
            if (26 <= value)
            {
                variation = variation.Insert(0, VariationAddIn.ToVariation(value / 26));
            }
            return variation;
        }
    }
}
