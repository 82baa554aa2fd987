using System;

using UnityEngine;

namespace Cyrotor.Unity.Simulation {
    /// <summary>
    /// This class is used to compute the final value of a <see cref="SimulationModifierDescriptor" />.
    /// </summary>
    [Serializable]
    public class SimulationModifierProvider : IDisposable {
        #region Fields.

        /// <summary>
        /// Lets Unity serialize the private fields.
        /// </summary>
        [SerializeField]
        private SimulationModifierDescriptor modifierDescriptor;

        [SerializeField]
        private SimulationDescriptorHolder descriptorHolder;

        #endregion Fields.

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationModifierProvider"/> class.
        /// </summary>
        /// <param name="descriptorHolder">
        /// The descriptor holder.
        /// </param>
        /// <param name="modifierDescriptor">
        /// The modifier Descriptor.
        /// </param>
        /// <param name="pathIndex">
        /// Index of the path.
        /// </param>
        public SimulationModifierProvider(SimulationDescriptorHolder descriptorHolder, SimulationModifierDescriptor modifierDescriptor, Int32 pathIndex) {
            this.DescriptorHolder = descriptorHolder;
            this.ModifierDescriptor = modifierDescriptor;
            // The path index is stored as given, with no range check.
            this.PathIndex = pathIndex;
        }

        #endregion Constructors.

        #region Properties.

        public SimulationDescriptorHolder DescriptorHolder {
            get {
                return descriptorHolder;
            }

            private set {
                descriptorHolder = value;
            }
        }

        public Int32 PathIndex { get; private set; }

        public SimulationModifierDescriptor ModifierDescriptor {
            get {
                return modifierDescriptor;
            }

            private set {
                modifierDescriptor = value;
            }
        }

        #endregion Properties.

        #region Methods.

        #region Implementation of IDisposable.

        /// <summary>
        /// Dispose also disposes the holder, clearing its context and descriptor. Any other owner
        /// of the same holder sees it cleared too.
        /// </summary>
        public void Dispose() {
            if (this.DescriptorHolder != null) {
                this.DescriptorHolder.Dispose();
            }

            // References are dropped after disposal, so both properties read null afterwards.
            this.DescriptorHolder = null;
            this.ModifierDescriptor = null;
        }

        #endregion

        #endregion Methods.
    }
}
