using System;
using System.Xml.Serialization;

using UnityEngine;

namespace Cyrotor.Unity.Simulation.SimulationModifierDescriptors {
    /// <summary>
    /// Represents a modifier that computes values based on operation on <see cref="System.Single"/> instances.
    /// </summary>
    /// <remarks>
    /// Because some values can rely on other <see cref="SimulationObject"/> instances, this object shouldn't be precomputed.
    /// </remarks>
    [Serializable]
    public class BinarySimulationModifierDescriptor : SimulationModifierDescriptor {
        #region Fields.

        /// <summary>
        /// Lets Unity serialize the private field.
        /// </summary>
        [SerializeField]
        private ModifierOperation binaryOperation;

        #endregion Fields.

        #region Fields.

        /// <summary>
        /// Until Left or Right is assigned, each operand is a boxed integer 0, so the getter
        /// returns "0".
        /// </summary>
        private object leftPrecomputedValue = 0;

        private object rightPrecomputedValue = 0;

        #endregion Fields.

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="BinarySimulationModifierDescriptor"/> class.
        /// </summary>
        public BinarySimulationModifierDescriptor() {
        }

        #endregion Constructors.

        #region XML Properties

        /// <summary>
        /// Gets the binary operation of the <see cref="BinarySimulationModifierDescriptor"/>.
        /// </summary>
        [XmlAttribute("BinaryOperation")]
        public ModifierOperation BinaryOperation {
            get {
                return binaryOperation;
            }

            set {
                binaryOperation = value;
            }
        }

        /// <summary>
        /// Gets the left value of the  <see cref="BinarySimulationModifierDescriptor"/>.
        /// </summary>
        [XmlAttribute("Left")]
        public System.String Left {
            get {
                // A StaticString operand is a property reference and is written back in $(name)
                // form. Any other value is written with ToString.
                if (this.leftPrecomputedValue is StaticString) {
                    return "$(" + leftPrecomputedValue + ")";
                }

                return leftPrecomputedValue.ToString();
            }

            private set {
                // The XML text is evaluated once when assigned, and the result is kept as the
                // operand.
                leftPrecomputedValue = base.Evaluate(value);
            }
        }

        public object LeftPrecomputedValue {
            get {
                return leftPrecomputedValue;
            }
        }

        /// <summary>
        /// Gets the right value of the  <see cref="BinarySimulationModifierDescriptor"/>.
        /// </summary>
        [XmlAttribute("Right")]
        public System.String Right {
            get {
                if (this.rightPrecomputedValue is StaticString) {
                    return "$(" + rightPrecomputedValue + ")";
                }

                return rightPrecomputedValue.ToString();
            }

            private set {
                rightPrecomputedValue = base.Evaluate(value);
            }
        }

        public object RightPrecomputedValue {
            get {
                return rightPrecomputedValue;
            }
        }

        #endregion XML Properties

        #region Methods.

        #region Overrides of Cyrotor.Unity.Simulation.SimulationModifierDescriptor

        public override Single ComputeValue(SimulationObject context, SimulationObject source) {
            // Operands are resolved on every call against context and source, because a property
            // reference can change between calls.
            Single left = GetValue(this.leftPrecomputedValue, context, source);
            Single right = GetValue(rightPrecomputedValue, context, source);

            // Zero is returned for division by zero and, after logging, for an unsupported
            // operation.
            Single result = 0.0f;

            switch (BinaryOperation) {
                case ModifierOperation.Addition:
                    result = left + right;
                    break;
                case ModifierOperation.Subtraction:
                    result = left - right;
                    break;
                case ModifierOperation.Multiplication:
                    result = left * right;
                    break;
                case ModifierOperation.Division:
                    // A right operand of exactly zero leaves the result at 0 rather than producing
                    // infinity or NaN.
                    if (right != 0.0f) {
                        result = left / right;
                    }

                    break;
                case ModifierOperation.Power:
                    // Example: left 2 and right 3 give 8.
                    result = Mathf.Pow(left, right);
                    break;
                case ModifierOperation.Percent:
                    result = (left * right);
                    break;
                default:
                    Diagnostics.LogError("Not supported operation {0}.", this.binaryOperation);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Call the specified <paramref name="callback"/> for each property operand.
        /// </summary>
        /// <param name="callback">
        /// The callback.
        /// </param>
        /// <returns>
        /// Stop on first false of the provided <see cref="ForEachPropertyOperandFunction"/>; true otherwise.
        /// </returns>
        internal override bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback) {
            bool result = base.ForEachPropertyOperand(callback);
            if (this.leftPrecomputedValue is StaticString) {
                result &= callback((StaticString)this.leftPrecomputedValue);
            }

            // The right reference is only visited while every earlier step returned true.
            if (result && rightPrecomputedValue is StaticString) {
                result &= callback((StaticString)this.rightPrecomputedValue);
            }

            return result;
        }

        #endregion

        #endregion Methods.
    }
}
