/*
 * Walks a tree of XmlNode mapping data to build a Unity GameObject for a simulation object.
 * Add-ins keyed by node Type get OnEnter and OnLeave with the current game object by reference, so
 * they can replace it; a type with no add-in falls back to reflected methods on this class. Node
 * conditions are compiled expressions run against an InterpreterContext. Reset builds that context
 * from SimulationObject unless a context is passed in. After a Traverse call, the GameObject
 * property holds the result.
 */
namespace Cyrotor.Unity.View.Mapping
{
    using System;
    using System.Collections.Generic;

    using Cyrotor.Unity.Simulation;
    using Cyrotor.Unity.Simulation.Advanced;
    using Cyrotor.Unity.View.Mapping.AddIns;
    using Cyrotor.Unity.View.Mapping.Xml;
    using Cyrotor.Unity.View.Mapping.Xml.Advanced;

    using UnityEngine;

    public class SimulationObjectTraversal : XmlNodeTraversal, ISimulationObjectTraversal
    {
        /// <summary>
        /// One instance of each add-in is shared by every node and every traversal, so fields set
        /// in OnEnter persist until the next call.
        /// </summary>
        public abstract class AddIn
        {
            protected AddIn()
            { }

            public virtual void OnEnter(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
            { }

            public virtual void OnLeave(XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
            { }
        }

        private GameObject gameObject;

        private InterpreterContext context;

        /// <summary>
        /// Keys must equal XmlNode.Type exactly, because the default comparer is case-sensitive,
        /// whereas the reflection fallback ignores case.
        /// </summary>
        private Dictionary<string, AddIn> addins = new Dictionary<string,AddIn>();

        public SimulationObjectTraversal()
            : base()
        {
            addins.Add("GameObject", new GameObjectAddIn());
            addins.Add("Material", new GameObjectMaterialAddIn());
            addins.Add("Transform", new GameObjectTransformAddIn());
            addins.Add("Variation", new VariationAddIn());
        }

        public SimulationObject SimulationObject { get; set; }

        public InterpreterContext InterpreterContext { get { return this.context; } }

        public GameObject GameObject { get { return this.gameObject; } }

        public override void Reset()
        {
            base.Reset();
            
            this.gameObject = null;
            // A new context per reset drops values registered earlier, such as "Variation";
            // SimulationObject should be set before this runs.
            this.context = new InterpreterContext(this.SimulationObject);
        }

        public void Reset(InterpreterContext context)
        {
            this.Reset();

            // A null context keeps the one just built from SimulationObject.
            if (context != null)
            {
                this.context = context;
            }
        }

        public void Traverse(XmlNode[] nodes, InterpreterContext context)
        {
            this.Reset(context);

            if (nodes == null)
            {
                return;
            }

            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i] != null)
                {
                    this.Traverse(ref nodes[i]);
                }
            }
        }

        protected override bool Evaluate(Xml.XmlNode node)
        {
            object[] xformCondition = node.InfixTransformedCondition;
            // Null when the node has no Condition; Traverse calls Evaluate only for nodes with a
            // non-empty Condition.
            if (xformCondition != null)
            {
                object result = Interpreter.Execute(xformCondition, this.context);
                // A result that cannot convert to bool throws instead of counting as false.
                return (bool)Convert.ChangeType(result, typeof(bool));
            }
            return false;
        }

        protected override void Traverse(ref XmlNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException();
            }

            // A Fallback runs only while nothing has produced a game object yet. For siblings
            // GameObject then Fallback, the Fallback is skipped when the GameObject node created
            // its instance.
            if (node is XmlFallbackNode && this.gameObject != null)
            {
                return;
            }

            // A failed condition skips the node and its whole subtree, OnLeave included.
            if (!string.IsNullOrEmpty(node.Condition) && !this.Evaluate(node))
            {
                return;
            }

            if (!string.IsNullOrEmpty(node.Type))
            {
                AddIn addIn;
                this.addins.TryGetValue(node.Type, out addIn);
                if (addIn != null)
                {
                    addIn.OnEnter(node, ref this.gameObject, this);
                }
                else
                {
                    Reflect("OnEnter" + node.Type, node);
                }

                // Children run only while a game object exists, so a GameObject node whose prefab
                // failed skips its children. At the top level, before any object exists, the
                // children of Variation or Material nodes are skipped as well; Fallback nodes go
                // down regardless.
                if (this.gameObject != null || node is XmlFallbackNode)
                {
                    if (node.Nodes != null)
                    {
                        for (int i = 0; i < node.Nodes.Length; i++)
                        {
                            this.Traverse(ref node.Nodes[i]);
                        }
                    }
                }

                if (addIn != null)
                {
                    // Runs even when the children were skipped, so GameObjectAddIn can still give
                    // the parent back.
                    addIn.OnLeave(node, ref this.gameObject, this);
                }
                else
                {
                    Reflect("OnLeave" + node.Type, node);
                }
            }
            else if (node.Nodes != null)
            {
                for (int i = 0; i < node.Nodes.Length; i++)
                {
                    this.Traverse(ref node.Nodes[i]);
                }
            }
        }
    }
}
