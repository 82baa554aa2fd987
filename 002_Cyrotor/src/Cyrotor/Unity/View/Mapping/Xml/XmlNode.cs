/*
 * Base mapping node: a Type that picks the add-in or reflected handler, an optional Condition
 * expression, and child nodes of the recognised element types. The condition is compiled into an
 * infix-transformed token array the first time InfixTransformedCondition is read, and then cached.
 * A failed compile is swallowed and leaves an empty array, so it is not retried on every read.
 */
namespace Cyrotor.Unity.View.Mapping.Xml
{
    using System;
    using System.Xml.Serialization;

    using Cyrotor.Unity.Simulation.Advanced;
    using Cyrotor.Unity.View.Mapping.Xml.Advanced;

    [Serializable]
    [XmlType("Node")]
    [XmlRoot("Node")]
    public class XmlNode
    {
        private object[] infixTransformedCondition;

        public XmlNode()
        {
        }

        [XmlAttribute("Name")]
        public string Name { get; internal set; }

        [XmlAttribute("Type")]
        public string Type { get; internal set; }

        [XmlIgnore]
        public object[] InfixTransformedCondition
        {
            get
            {
                // With no Condition the value stays null; otherwise it is compiled once.
                if (this.infixTransformedCondition == null && !string.IsNullOrEmpty(this.Condition))
                {
                    this.Compile();
                }
                return this.infixTransformedCondition;
            }
            internal set
            {
                this.infixTransformedCondition = value;
            }
        }

        [XmlAttribute("Condition")]
        public string Condition { get; internal set; }

        /// <summary>
        /// The element name decides which concrete node type is created. XmlMapping's top-level
        /// list accepts fewer types, with no Material or Transform.
        /// </summary>
        [XmlElement(Type = typeof(XmlGameObjectNode), ElementName = "GameObject")]
        [XmlElement(Type = typeof(XmlGameObjectMaterialNode), ElementName = "Material")]
        [XmlElement(Type = typeof(XmlGameObjectTransformNode), ElementName = "Transform")]
        [XmlElement(Type = typeof(XmlNode), ElementName = "Node")]
        [XmlElement(Type = typeof(XmlVariationNode), ElementName = "Variation")]
        [XmlElement(Type = typeof(XmlFallbackNode), ElementName = "Fallback")]
        public XmlNode[] Nodes { get; set; }

        internal virtual void OnPostDeserialize()
        {
            if (this.Nodes != null)
            {
                foreach (XmlNode node in this.Nodes)
                {
                    node.OnPostDeserialize();
                }
            }
        }

        private void Compile()
        {
            try
            {
                this.infixTransformedCondition = Interpreter.InfixTransform(this.Condition);
            }
            catch
            { }
            finally
            {
                // The empty array marks the condition as already compiled, so the null check in
                // the getter stops retrying.
                if (this.infixTransformedCondition == null)
                {
                    this.infixTransformedCondition = new object[] { };
                }
            }
        }
    }
}
