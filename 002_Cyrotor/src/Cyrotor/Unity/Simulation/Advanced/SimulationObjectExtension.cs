using System;
using System.Collections.Generic;
using System.Linq;

using Cyrotor.Extensions;

namespace Cyrotor.Unity.Simulation.Advanced {
    /// <summary>
    /// Extension methods for the <see cref="SimulationObject"/> class.
    /// </summary>
    public static class SimulationObjectExtension {
        /// <summary>
        /// Copies the descriptors of the specified <paramref name="simulationObjectModel"/> to the target
        /// <paramref name="simulationObject"/>.
        /// </summary>
        /// <param name="simulationObject">
        /// The <see cref="SimulationObject"/> on which the method operates.
        /// </param>
        /// <param name="simulationObjectModel">
        /// The <see cref="SimulationObject"/> from which the descriptors are copied.
        /// </param>
        /// <param name="resetExistingDescriptors">
        /// set to true (default) to reset the existing descriptors; otherwise only the missing descriptors are copied.
        /// </param>
        public static void CopyDescriptors(this SimulationObject simulationObject, SimulationObject simulationObjectModel, bool resetExistingDescriptors = true) {
            if (simulationObjectModel == null) {
                throw new ArgumentNullException("simulationObjectModel");
            }

            Diagnostics.Assert(simulationObject != null);

            IEnumerable<SimulationDescriptorHolder> descriptorHolders = simulationObjectModel.DescriptorHolders;
            // Without reset, a model descriptor is skipped when the target already holds one that
            // compares equal with ==. The filter is a lazy sequence, so it is evaluated during the
            // loop below, while descriptors are being added. With reset, the target ends up
            // holding exactly the model's descriptors.
            if (resetExistingDescriptors) {
                // Remove the existing descriptors.
                simulationObject.RemoveAllDescriptors();
            }
            else {
                // Do only copy missing descriptors.
                descriptorHolders = simulationObjectModel.DescriptorHolders.Where(holder => !simulationObject.DescriptorHolders.Exists(originHolder => originHolder.Descriptor == holder.Descriptor));
            }

            foreach (SimulationDescriptorHolder descriptorHolder in descriptorHolders) {
                Diagnostics.Assert(descriptorHolder != null);

                simulationObject.AddDescriptor(descriptorHolder.Descriptor);
            }
        }

        /// <summary>
        /// Copy the descriptors, the properties, and the tags of the specified <paramref name="simulationObjectModel"/> to the
        /// target <paramref name="simulationObject"/>. If a descriptor is not present in the target's descriptor holders, a new
        /// descriptor holder is added.
        /// </summary>
        /// <param name="simulationObject">
        /// The <see cref="SimulationObject"/> on which the method operates.
        /// </param>
        /// <param name="simulationObjectModel">
        /// The <see cref="SimulationObject"/> from which we copy the data.
        /// </param>
        public static void CopyFlat(this SimulationObject simulationObject, SimulationObject simulationObjectModel) {
            if (simulationObjectModel == null) {
                throw new ArgumentNullException("simulationObjectModel");
            }

            Diagnostics.Assert(simulationObject != null);

            #region Copy descriptors.

            // Passes false, so descriptors already on the target are kept and only the missing
            // ones are added.
            simulationObject.CopyDescriptors(simulationObjectModel, false);
            #endregion

            #region Copy properties.

            // A model with null Properties skips both the value copy and the final check.
            // Descriptors and tags are still copied.
            if (simulationObjectModel.Properties != null) {
                // First, force refresh of target and origin simulation object in order to have mandatory properties.
                simulationObjectModel.Refresh();
                // Both objects are refreshed before reading, so mandatory properties exist and
                // computed values are current.
                simulationObject.Refresh();

                // Read once: it is both the loop bound and the maximum number of passes.
                int propertyCount = simulationObjectModel.Properties.Count;
                bool requireAnotherPass;
                int passCount = 0;
                // Modifiers can reference other properties, so changing one base value can move
                // another computed value. Passes repeat until no base value changes or the pass
                // count reaches propertyCount. With zero properties, one empty pass still
                // refreshes the target.
                do {
                    requireAnotherPass = false;
                    for (int indexProperty = 0; indexProperty < propertyCount; indexProperty++) {
                        SimulationProperty property = simulationObjectModel.Properties[indexProperty];
                        Diagnostics.Assert(property != null);

                        #region Check the target simulation object contains the property and add it if not.

                        // The property list must stay sorted by name for BinarySearch. A negative
                        // result is the complement of the insertion point, so inserting at
                        // ~propertyIndex keeps the order.
                        int propertyIndex = simulationObject.Properties.BinarySearch(match => match.Name.CompareTo(property.PropertyDescriptor.Name));
                        if (propertyIndex < 0) {
                            // Property not found: add it to the list.
                            simulationObject.AddProperty(~propertyIndex, new SimulationProperty(property.PropertyDescriptor));
                        }

                        #endregion

                        #region Get the properties value from the origin simulation object of the transfer.

                        // This is the model value as of its last refresh. The model is never
                        // changed here.
                        float originPropertyValue = property.Value;

                        #endregion

                        #region Get the computed current value and the base value of the target property, calculates the new base value, then update the target object.

                        float currentTargetPropertyValue = simulationObject.GetPropertyValue(property.Name);
                        float currentTargetPropertyBaseValue = simulationObject.GetPropertyBaseValue(property.Name);

                        // Shifts the base by the gap between the computed values. Example: model
                        // value 12, target value 10, target base 4 gives a new base of 4 + (12 -
                        // 10) = 6.
                        float newTargetPropertyBaseValue = (originPropertyValue - currentTargetPropertyValue) + currentTargetPropertyBaseValue;
                        // float.Epsilon is the smallest positive float, so any change in base
                        // value triggers another pass.
                        if (System.Math.Abs(currentTargetPropertyBaseValue - newTargetPropertyBaseValue) > float.Epsilon) {
                            simulationObject.SetPropertyBaseValue(property.Name, newTargetPropertyBaseValue);
                            requireAnotherPass = true;
                        }

                        #endregion
                    }

                    // Force the simulation object's refresh to evaluate expressions against new values.
                    simulationObject.Refresh();

                    // Increase the number of passes.
                    ++passCount;
                } while (requireAnotherPass && passCount < propertyCount);
            }

            #endregion Copy properties.

            #region Copy tags.

            // Tags are only added. Tags already on the target are never removed.
            Diagnostics.Assert(simulationObjectModel.Tags != null);
            for (int tagIndex = 0; tagIndex < simulationObjectModel.Tags.Length; tagIndex++) {
                StaticString tag = simulationObjectModel.Tags[tagIndex];
                if (!simulationObject.Tags.Contains(tag)) {
                    simulationObject.Tags.AddTag(tag);
                }
            }

            #endregion Copy tags.

            #region Diagnostics.

            // Only logs. A mismatch left after the last pass, for example from references that did
            // not settle within propertyCount passes, does not throw.
            if (simulationObjectModel.Properties != null) {
                for (int propertyIndex = 0; propertyIndex < simulationObjectModel.Properties.Count; propertyIndex++) {
                    Diagnostics.Assert(simulationObjectModel.Properties[propertyIndex] != null);
                    StaticString propertyName = simulationObjectModel.Properties[propertyIndex].Name;

                    float originPropertyValue = simulationObjectModel.GetPropertyValue(propertyName);
                    float copiedPropertyValue = simulationObject.GetPropertyValue(propertyName);
                    if (System.Math.Abs(originPropertyValue - copiedPropertyValue) > float.Epsilon) {
                        Diagnostics.LogError("Simulation object flat copy failed for property {0}: copied value={1} origin value={2}.", propertyName, copiedPropertyValue, originPropertyValue);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Creates a new <see cref="SimulationObject"/> with the specified <c>objectName</c> and copy all descriptors and
        /// properties from a specified <paramref name="simulationObject"/>.
        /// </summary>
        /// <param name="simulationObject">
        /// The <see cref="SimulationObject"/> on which the method operates.
        /// </param>
        /// <param name="objectName">
        /// The name of the data structure to build.
        /// </param>
        public static SimulationObject DuplicateFlat(this SimulationObject simulationObject, StaticString objectName) {
            // There is no null check here; a null source fails at the first member access.
            Diagnostics.Assert(simulationObject != null);

            // Refresh is required to mix descriptors and provide a cached list for DescriptorHolders property.
            simulationObject.Refresh();

            SimulationObject newSimulationObject = new SimulationObject(objectName);
            #region Copy descriptors.

            // The new object starts empty, so every descriptor is added without a duplicate check.
            if (simulationObject.DescriptorHolders != null) {
                for (int descriptorReferenceIndex = 0; descriptorReferenceIndex < simulationObject.DescriptorHolders.Count; descriptorReferenceIndex++) {
                    SimulationDescriptorHolder descriptorHolder = simulationObject.DescriptorHolders[descriptorReferenceIndex];
                    Diagnostics.Assert(descriptorHolder != null);

                    newSimulationObject.AddDescriptor(descriptorHolder.Descriptor);
                }

                // Refresh the simulation object so building new SimulationProperty instance for simulation properties.
                newSimulationObject.Refresh();
            }

            #endregion Copy descriptors.

            #region Copy properties values.

            // Same convergence passes as CopyFlat, with propertyCount as both loop bound and pass
            // limit.
            if (simulationObject.Properties != null) {
                int propertyCount = simulationObject.Properties.Count;
                bool requireAnotherPass;
                int passCount = 0;
                do {
                    requireAnotherPass = false;
                    for (int indexProperty = 0; indexProperty < propertyCount; indexProperty++) {
                        SimulationProperty property = simulationObject.Properties[indexProperty];
                        Diagnostics.Assert(property != null);

                        #region Check the target simulation object contains the property and add it if not.

                        // Inserting at the complement of the search result keeps the list sorted
                        // by name for later searches.
                        int propertyIndex = newSimulationObject.Properties.BinarySearch(match => match.Name.CompareTo(property.PropertyDescriptor.Name));
                        if (propertyIndex < 0) {
                            // Property not found: add it to the list.
                            newSimulationObject.AddProperty(~propertyIndex, new SimulationProperty(property.PropertyDescriptor));
                        }

                        #endregion

                        #region Get the properties value from the origin simulation object of the transfer.

                        float originPropertyValue = property.Value;

                        #endregion

                        #region Get the computed current value and the base value of the target property, calculates the new base value, then update the target object.

                        float currentTargetPropertyValue = newSimulationObject.GetPropertyValue(property.Name);
                        float currentTargetPropertyBaseValue = newSimulationObject.GetPropertyBaseValue(property.Name);

                        // Example: source value 12, new object value 10, base 4 gives a new base
                        // of 6.
                        float newTargetPropertyBaseValue = (originPropertyValue - currentTargetPropertyValue) + currentTargetPropertyBaseValue;
                        if (System.Math.Abs(currentTargetPropertyBaseValue - newTargetPropertyBaseValue) > float.Epsilon) {
                            newSimulationObject.SetPropertyBaseValue(property.Name, newTargetPropertyBaseValue);
                            requireAnotherPass = true;
                        }

                        #endregion
                    }

                    // Force the simulation object's refresh to evaluate expressions against new values.
                    newSimulationObject.Refresh();

                    // Increase the number of passes.
                    ++passCount;
                } while (requireAnotherPass && passCount < propertyCount);
            }

            #endregion Copy properties values.

            #region Copy tags.

            Diagnostics.Assert(simulationObject.Tags != null);
            for (int tagIndex = 0; tagIndex < simulationObject.Tags.Length; tagIndex++) {
                StaticString tag = simulationObject.Tags[tagIndex];
                if (!newSimulationObject.Tags.Contains(tag)) {
                    newSimulationObject.Tags.AddTag(tag);
                }
            }

            #endregion Copy tags.

            #region Diagnostics.

            if (simulationObject.Properties != null) {
                for (int propertyIndex = 0; propertyIndex < simulationObject.Properties.Count; propertyIndex++) {
                    Diagnostics.Assert(simulationObject.Properties[propertyIndex] != null);
                    StaticString propertyName = simulationObject.Properties[propertyIndex].Name;

                    float originPropertyValue = simulationObject.GetPropertyValue(propertyName);
                    float copiedPropertyValue = newSimulationObject.GetPropertyValue(propertyName);
                    if (System.Math.Abs(originPropertyValue - copiedPropertyValue) > float.Epsilon) {
                        Diagnostics.LogError("Simulation object flat duplication failed for property {0}: copied value={1} origin value={2}.", propertyName, copiedPropertyValue, originPropertyValue);
                    }
                }
            }

            #endregion
            // The object is returned even when the check above logged mismatches.
            return newSimulationObject;
        }
    }
}
