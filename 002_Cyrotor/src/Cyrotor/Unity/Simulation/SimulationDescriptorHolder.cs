using System;

using UnityEngine;

namespace Cyrotor.Unity.Simulation {
    /// <summary>
    /// Maintains the link between a <see cref="SimulationObject"/> and a <see cref="SimulationDescriptor"/>.
    /// </summary>
    [Serializable]
    public class SimulationDescriptorHolder : IDisposable {
        #region Fields.

        /// <summary>
        /// Lets Unity serialize the private field.
        /// </summary>
        [SerializeField]
        private SimulationDescriptor descriptor;

        #endregion Fields.

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationDescriptorHolder"/> class.
        /// </summary>
        /// <param name="context">
        /// The simulation object.
        /// </param>
        /// <param name="descriptor">
        /// The descriptor.
        /// </param>
        public SimulationDescriptorHolder(SimulationObject context, SimulationDescriptor descriptor) {
            // Both references are stored as given; null is accepted for either.
            this.Context = context;
            this.Descriptor = descriptor;
        }

        #endregion Constructors.

        #region Properties.

        public SimulationObject Context { get; set; }

        public SimulationDescriptor Descriptor {
            get {
                return descriptor;
            }

            set {
                descriptor = value;
            }
        }

        #endregion Properties.

        #region Methods.

        #region Implementation of IDisposable.

        /// <summary>
        /// Dispose only drops the two references and leaves the descriptor itself untouched.
        /// Afterwards both Context and Descriptor are null.
        /// </summary>
        public void Dispose() {
            this.Context = null;
            this.Descriptor = null;
        }

        #endregion

        #endregion Methods.
    }
}
