/*
 * Handles GameObject nodes during a SimulationObjectTraversal. On enter it evaluates the node's
 * prefab path through the interpreter context and gets an instance, first from registered hooks
 * and otherwise from Resources.Load. It parents the instance under the current object with an
 * identity local transform and makes it the traversal's current object. On leave it hands the
 * previous object back.
 */
namespace Cyrotor.Unity.View.Mapping.AddIns
{
    using Cyrotor.Unity.View.Mapping.Xml.Advanced;
    using UnityEngine;

    public class GameObjectAddIn : SimulationObjectTraversal.AddIn
    {
        /// <summary>
        /// A hook returns true to claim the path and writes the instance it produced through the
        /// ref parameter.
        /// </summary>
        public delegate bool HookDelegate(string path, ref GameObject gameObject);

        public static event HookDelegate Hook;

        private GameObject root;

        private GameObject gameObject;

        public override void OnEnter(Xml.XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
        {
            // Kept so that OnLeave can give the parent back to the traversal.
            this.root = gameObject;

            // An unnamed node uses "GameObject" only for the warning text; the instance is renamed
            // only when the node has a Name.
            string name = string.IsNullOrEmpty(node.Name) ? "GameObject" : traversal.InterpreterContext.Evaluate(node.Name).ToString();

            // Cleared so that a node without a Prefab makes the current object null, and the
            // traversal then skips that node's children.
            this.gameObject = null;

            if (node is XmlGameObjectNode)
            {
                XmlGameObjectNode xmlGameObjectNode = (node as XmlGameObjectNode);
                if (!string.IsNullOrEmpty(xmlGameObjectNode.Prefab))
                {
                    string path = traversal.InterpreterContext.Evaluate(xmlGameObjectNode.Prefab).ToString();

                    //< Custom gameobject evaluation
                    if (Hook != null)
                    {
                        // Handlers run in subscription order, and the first one that returns true
                        // ends the loop. A handler that sets the instance but returns false still
                        // leaves it set, which stops the Resources.Load fallback.
                        foreach (HookDelegate hookInvocation in Hook.GetInvocationList())
                        {
                            if (hookInvocation(path, ref this.gameObject))
                            {
                                break;
                            }
                        }
                    }
                    if(this.gameObject == null)
                    {
                        //< Default gameobject evaluation from Prefab in ressources
                        Object @object = UnityEngine.Resources.Load(path);
                        if (null != @object)
                        {
                            // When the loaded asset is not a GameObject, the 'as' cast gives null,
                            // and the code falls through to the warning.
                            this.gameObject = Object.Instantiate(@object) as GameObject;
                        }
                    }

                    if (this.gameObject != null)
                    {
                        if (!string.IsNullOrEmpty(node.Name))
                        {
                            this.gameObject.name = name;
                        }
                    }
                    else
                    {
                        Diagnostics.Logger.LogWarning(
                            "Unable to load gameobject prefab ({0}). Node {1}{2}", 
                            path,
                            name,
                            (!string.IsNullOrEmpty(node.Name) ? " {" + node.Name + "}" : string.Empty));
                    }
                }
            }
            
            // Resetting the local position, rotation and scale puts the instance exactly on its
            // parent. With no parent, the instance keeps the transform it got from Instantiate.
            if (this.gameObject != null && root != null)
            {
                this.gameObject.transform.parent = root.transform;
                this.gameObject.transform.localPosition = Vector3.zero;
                this.gameObject.transform.localRotation = Quaternion.identity;
                this.gameObject.transform.localScale = Vector3.one;
            }

            // Writing through the ref parameter replaces the traversal's current object.
            gameObject = this.gameObject;
        }

        public override void OnLeave(Xml.XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
        {
            // Restores the parent. With no parent, the created instance stays current, so after
            // the walk the traversal's GameObject property returns it.
            gameObject = root;
            if (gameObject == null)
            {
                gameObject = this.gameObject;
            }
        }
    }
}
