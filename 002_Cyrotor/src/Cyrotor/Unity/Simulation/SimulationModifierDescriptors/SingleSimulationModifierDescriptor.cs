using System;
using System.Xml.Serialization;

using UnityEngine;

namespace Cyrotor.Unity.Simulation.SimulationModifierDescriptors {
    /// <summary>
    /// Represent a modifier that compute a constant value.
    /// </summary>
    [Serializable]
    public class SingleSimulationModifierDescriptor : SimulationModifierDescriptor {
        #region Constructors.
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleSimulationModifierDescriptor"/> class.
        /// </summary>
        public SingleSimulationModifierDescriptor() {
        }
        #endregion Constructors.

        #region XML Properties.

        /// <summary>
        /// Stays null until the Value attribute is assigned.
        /// </summary>
        private object precomputedValue;

        /// <summary>
        /// Gets the precomputed value.
        /// </summary>
        [XmlIgnore]
        public object PrecomputedValue {
            get {
                return precomputedValue;
            }
        }

        /// <summary>
        /// Gets the constant value.
        /// </summary>
        [XmlAttribute("Value")]
        public System.String Value {
            get {
                // A property reference is written back in $(name) form so it reads the same way it
                // was loaded.
                if (this.precomputedValue is StaticString) {
                    return "$(" + this.precomputedValue + ")";
                }

                return this.precomputedValue.ToString();
            }

            private set {
                // The text is evaluated once on assignment. ComputeValue reuses the stored result.
                this.precomputedValue = base.Evaluate(value);
            }
        }
        #endregion XML Properties

        #region Methods

        /// <summary>
        /// Computes the value of the current <see cref="SimulationModifierDescriptor"/> instance within the specified
        /// context and against the specified source.
        /// </summary>
        /// <param name="context">
        /// The context to evaluate the modifier.
        /// </param>
        /// <param name="source">
        /// The source to evaluate the modifier.
        /// </param>
        /// <returns>
        /// The evaluation of the modifier against the specified context and the specified source.
        /// </returns>
        public override Single ComputeValue(SimulationObject context, SimulationObject source) {
            // A property reference is resolved on every call, so the result follows the current
            // context and source.
            return GetValue(this.precomputedValue, context, source);
        }

        internal override bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback) {
            bool result = base.ForEachPropertyOperand(callback);
            // The reference is visited only when the base walk returned true, and the callback's
            // answer is returned directly.
            if (result && precomputedValue is StaticString) {
                return callback((StaticString)this.precomputedValue);
            }

            return result;
        }

        #endregion
    }
}
