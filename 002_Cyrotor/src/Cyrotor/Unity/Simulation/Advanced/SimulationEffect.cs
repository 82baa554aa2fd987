/*
 * Adds or removes a set of simulation descriptors on an object, depending on whether its
 * prerequisites pass. The descriptors come from XML references and are resolved through the
 * Descriptors property, which passes the descriptors field by reference. Applying keeps any
 * descriptor whose type and name already match, so repeated calls with the same outcome leave the
 * object unchanged.
 */
using Cyrotor.Path;
using System;
using UnityEngine;
using System.Xml.Serialization;
namespace Cyrotor.Unity.Simulation.Advanced
{
	public class SimulationEffect
	{
		private SimulationDescriptor[] descriptors;
		[XmlIgnore]
		public SimulationDescriptor[] Descriptors {
			get {
				return SimulationDescriptorReference.GetSimulationDescriptorsFromXmlReferences (this.SimulationDescriptorReferences, ref this.descriptors);
			}
		}

		/// <summary>
		/// Each XML element name selects which Prerequisite subclass is created.
		/// </summary>
		[XmlElement(Type = typeof(PathPrerequisite), ElementName = "PathPrerequisite"), XmlElement(Type = typeof(InterpreterPrerequisite), ElementName = "InterpreterPrerequisite")]
		public Prerequisite[] Prerequisites {
			get;
			private set;
		}

		[XmlElement(Type = typeof(SimulationDescriptorReference), ElementName = "SimulationDescriptorReference")]
		public SimulationDescriptorReference[] SimulationDescriptorReferences {
			get;
			private set;
		}

		public SimulationEffect()
		{
			this.Prerequisites = null;
			this.SimulationDescriptorReferences = null;
		}

		public void Execute(SimulationObject simulationObject)
		{
			// A null prerequisite list counts as met. &= does not short-circuit, so every
			// prerequisite is checked even after one fails.
			bool prerequisitesMet = true;
			if (this.Prerequisites != null)
			{
				for (int i = 0; i < this.Prerequisites.Length; i++)
				{
					// The SimulationObject overload of Check is used, not the context overload.
					prerequisitesMet &= this.Prerequisites[i].Check(simulationObject);
				}
			}
			if (prerequisitesMet)
			{
				this.ApplyEffects(simulationObject);
			}
			else
			{
				this.RemoveEffects(simulationObject);
			}
		}

		/// <summary>
		/// For a descriptor whose type is already present under a different name, the old
		/// descriptors of that type are removed before the new one is added: "ColorRed" is replaced
		/// by "ColorBlue".
		/// </summary>
		private void ApplyEffects(SimulationObject simulationObject)
		{
			if (this.Descriptors == null)
			{
				return;
			}
			for (int i = 0; i < this.Descriptors.Length; i++)
			{
				SimulationDescriptor simulationDescriptor = this.Descriptors[i];
				if (simulationDescriptor != null)
				{
					SimulationDescriptor descriptorFromType = simulationObject.GetDescriptorFromType(simulationDescriptor.Type);
					if (descriptorFromType == null || !(descriptorFromType.Name == simulationDescriptor.Name))
					{
						if (descriptorFromType != null)
						{
							simulationObject.RemoveDescriptorsByType(simulationDescriptor.Type);
						}
						simulationObject.AddDescriptor(simulationDescriptor);
					}
				}
			}
		}

		/// <summary>
		/// Removal is by type, not by name, so a descriptor of the same type with a different name
		/// is removed as well.
		/// </summary>
		private void RemoveEffects(SimulationObject simulationObject)
		{
			if (this.Descriptors == null)
			{
				return;
			}
			for (int i = 0; i < this.Descriptors.Length; i++)
			{
				SimulationDescriptor simulationDescriptor = this.Descriptors[i];
				if (simulationDescriptor != null)
				{
					simulationObject.RemoveDescriptorsByType(simulationDescriptor.Type);
				}
			}
		}
	}
}
