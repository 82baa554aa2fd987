/*
 * XML shape for Transform nodes. UniformScale defaults to 1, so leaving out the attribute keeps
 * the scale as it is when GameObjectTransformAddIn multiplies by it.
 */
namespace Cyrotor.Unity.View.Mapping.Xml.Advanced
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Transform")]
    [XmlType("Transform")]
    public class XmlGameObjectTransformNode : XmlNode
    {
        public XmlGameObjectTransformNode()
        {
            this.Type = "Transform";
            this.UniformScale = 1f;
        }

        [XmlAttribute("UniformScale")]
        public float UniformScale { get; internal set; }
    }
}
