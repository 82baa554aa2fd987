/*
 * Handles Transform nodes by multiplying the current object's local scale by UniformScale. Nested
 * Transform nodes compound, so 2 and then 0.5 gives 1.
 */
namespace Cyrotor.Unity.View.Mapping.AddIns
{
    using Cyrotor.Unity.View.Mapping.Xml.Advanced;

    using UnityEngine;

    public class GameObjectTransformAddIn : SimulationObjectTraversal.AddIn
    {
        public override void OnEnter(Xml.XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
        {
            if (node is XmlGameObjectTransformNode)
            {
                XmlGameObjectTransformNode transformNode = node as XmlGameObjectTransformNode;
                gameObject.transform.localScale *= transformNode.UniformScale;
            }
        }
    }
}
