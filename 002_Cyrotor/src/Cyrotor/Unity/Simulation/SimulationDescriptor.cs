using System;
using System.Xml.Serialization;

using UnityEngine;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Simulation {
    /// <summary>
    /// Represents a descriptor that can modify an <see cref="T:Cyrotor.Unity.Simulation.SimulationObject"/> instance.
    /// </summary>
    [Serializable]
    public class SimulationDescriptor : IDatatableElement {
        #region Fields.

        /// <summary>
        /// Backing store for the <see cref="Name"/> property.
        /// </summary>
        private StaticString name;

        #endregion

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationDescriptor"/> class.
        /// </summary>
        public SimulationDescriptor() {
            // IsSerializable stays true unless something assigns it later.
            this.IsSerializable = true;
        }

        #endregion Constructors.

        #region XML properties.

        /// <summary>
        /// Gets a value indicating whether the current <see cref="SimulationDescriptor"/> can be serialized.
        /// </summary>
        [XmlAttribute]
        public Boolean IsSerializable { get; private set; }

        /// <summary>
        /// Gets an array that contains all the modifier descriptors of the current.
        /// <see cref="SimulationDescriptor"/>.
        /// </summary>
        [XmlArray("SimulationModifierDescriptors")]
        [XmlArrayItem(typeof(SimulationModifierDescriptors.SingleSimulationModifierDescriptor), ElementName = "SimulationModifierDescriptor")]
        [XmlArrayItem(typeof(SimulationModifierDescriptors.BinarySimulationModifierDescriptor), ElementName = "BinarySimulationModifierDescriptor")]
        public SimulationModifierDescriptor[] SimulationModifierDescriptors { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        [XmlIgnore]
        public StaticString Name {
            get {
                return this.name;
            }

            private set {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets an array containing all the property descriptors for the current <see cref="SimulationDescriptor"/>.
        /// </summary>
        public SimulationPropertyDescriptor[] SimulationPropertyDescriptors { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        [XmlIgnore]
        public StaticString Type { get; private set; }

        /// <summary>
        /// Gets the name of the current <see cref="SimulationDescriptor"/>.
        /// </summary>
        /// <remarks>
        /// This property is useful to avoid using a slower implementation of the XML deserialization of the <see cref="StaticString"/>
        /// structure.
        /// </remarks>
        [XmlAttribute("Name")]
        public System.String XmlSerializableName {
            get {
                return this.Name.ToString();
            }

            private set {
                // Name is written only through this setter and the Name property, so the XML
                // string and the StaticString always describe the same value.
                this.Name = new StaticString(value);
            }
        }

        /// <summary>
        /// Gets the type of the current <see cref="SimulationDescriptor"/>.
        /// </summary>
        /// <remarks>
        /// This property is useful to avoid using a slower implementation of the XML deserialization of the <see cref="StaticString"/>
        /// structure.
        /// </remarks>
        [XmlAttribute("Type")]
        public System.String XmlSerializableType {
            get {
                return this.Type.ToString();
            }

            private set {
                // Type is rebuilt from the XML string on every assignment. Reading
                // XmlSerializableType converts back with ToString.
                this.Type = new StaticString(value);
            }
        }

        #endregion XML properties.
    }
}
