using System;
using System.Xml.Serialization;

using UnityEngine;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Simulation
{
    /// <summary>
    /// Represents a <see cref="SimulationDescriptor"/> reference for Xml serialization.
    /// </summary>
    [Serializable]
    public struct SimulationDescriptorReference
    {
        #region Constructors and Destructors

        /// <summary>
        /// Chaining to this() is required so the struct's fields are assigned before the Name
        /// property setter runs.
        /// </summary>
        public SimulationDescriptorReference(string reference)
            : this()
        {
            this.Name = (StaticString)reference;
        }

        #endregion

        #region XmlProperties

        /// <summary>
        /// Gets the name.
        /// </summary>
        [XmlIgnore]
        public StaticString Name { get; private set; }

        /// <summary>
        /// Gets the name of the current <see cref="SimulationDescriptorReference"/>.
        /// </summary>
        /// <remarks>
        /// This property is useful to avoid using a slower implementation of the XML deserialization of the
        /// <see cref="StaticString"/> structure.
        /// </remarks>
        [XmlAttribute("Name")]
        public string XmlSerializableName
        {
            get
            {
                return (string)this.Name;
            }
            set
            {
                this.Name = (StaticString)value;
            }
        }

        #endregion XmlProperties

        #region Methods

        /// <summary>
        /// A non-null cache is returned as-is whatever references are passed, so each reference
        /// array needs its own cache. A null reference array caches an empty array. The result
        /// always has one slot per reference.
        /// </summary>
        public static SimulationDescriptor[] GetSimulationDescriptorsFromXmlReferences(SimulationDescriptorReference[] simulationDescriptorReferences, ref SimulationDescriptor[] cache)
        {
            if (cache != null)
            {
                return cache;
            }

            if (simulationDescriptorReferences == null)
            {
                cache = new SimulationDescriptor[0];
                return cache;
            }

            cache = new SimulationDescriptor[simulationDescriptorReferences.Length];
            IDatabase<SimulationDescriptor> descriptorDatabase = Databases.GetDatabase<SimulationDescriptor>(false);
            // The cache is already assigned here. A missing database therefore leaves an array of
            // nulls that later calls return without retrying.
            if (descriptorDatabase == null)
            {
                Diagnostics.LogError("Can't retrieve SimulationDescriptor database.");
                return cache;
            }

            for (int simulationDescriptorIndex = 0; simulationDescriptorIndex < simulationDescriptorReferences.Length; simulationDescriptorIndex++)
            {
                SimulationDescriptor simulationDescriptor;
                // Looks up by Name through the implicit StaticString conversion.
                if (descriptorDatabase.TryGetValue((StaticString)simulationDescriptorReferences[simulationDescriptorIndex], out simulationDescriptor))
                {
                    cache[simulationDescriptorIndex] = simulationDescriptor;
                }
                else
                {
                    // A missing entry leaves a null slot. Callers must skip nulls.
                    cache[simulationDescriptorIndex] = null;
                    Diagnostics.LogWarning("Can't find the element '{0}' in database of simulation object.", simulationDescriptorReferences[simulationDescriptorIndex]);
                }
            }

            return cache;
        }

        /// <summary>
        /// Unlike the array version, a missing database or missing entry leaves the cache null.
        /// Each later call then repeats the lookup and logs again.
        /// </summary>
        public static SimulationDescriptor GetSimulationDescriptorFromXmlReference(SimulationDescriptorReference simulationDescriptorReference, ref SimulationDescriptor cache)
        {
            if (cache != null)
            {
                return cache;
            }

            IDatabase<SimulationDescriptor> descriptorDatabase = Databases.GetDatabase<SimulationDescriptor>(false);
            if (descriptorDatabase == null)
            {
                Diagnostics.LogError("Can't retrieve SimulationDescriptor database.");
                return null;
            }

            SimulationDescriptor simulationDescriptor;
            if (descriptorDatabase.TryGetValue((StaticString)simulationDescriptorReference, out simulationDescriptor))
            {
                cache = simulationDescriptor;
            }
            else
            {
                cache = null;
                Diagnostics.LogWarning("Can't find the element '{0}' in database of simulation descriptors.", simulationDescriptorReference);
            }

            return cache;
        }

        #endregion

        public override string ToString()
        {
            // A null or empty Name yields an empty string instead of calling ToString on it.
            if (StaticString.IsNullOrEmpty(this.Name))
            {
                return string.Empty;
            }

            return this.Name.ToString();
        }

        #region Operators, Conversions and Casts

        /// <summary>
        /// Converts a <see cref="SimulationDescriptorReference"/> to a string.
        /// </summary>
        /// <param name="reference">
        /// The <see cref="SimulationDescriptorReference"/> to convert.
        /// </param>
        /// <returns>
        /// The name of the <see cref="SimulationDescriptor"/> referenced if applicable, an empty string otherwise.
        /// </returns>
        public static implicit operator string(SimulationDescriptorReference reference)
        {
            // Same rule as ToString: a null or empty name converts to an empty string.
            if (StaticString.IsNullOrEmpty(reference.Name))
            {
                return string.Empty;
            }

            return reference.Name.ToString();
        }

        /// <summary>
        /// Converts a <see cref="SimulationDescriptorReference"/> to a <see cref="StaticString"/>.
        /// </summary>
        /// <param name="reference">
        /// The <see cref="SimulationDescriptorReference"/> to convert.
        /// </param>
        /// <returns>
        /// The name of the <see cref="SimulationDescriptor"/> referenced.
        /// </returns>
        public static implicit operator StaticString(SimulationDescriptorReference reference)
        {
            // Returns Name unchanged, which may be null or empty, unlike the string conversion.
            return reference.Name;
        }

        #endregion
    }
}
