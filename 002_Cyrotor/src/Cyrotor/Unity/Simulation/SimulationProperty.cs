using System;
using System.Collections.Generic;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// A property of one simulation object: its base value, the modifiers that reach it, and the
	/// value computed at the last refresh.
	/// </summary>
	[Serializable]
	public class SimulationProperty : IDisposable
	{
		public SimulationProperty(SimulationPropertyDescriptor propertyDescriptor)
		{
			this.PropertyDescriptor = propertyDescriptor;
			this.BaseValue = propertyDescriptor.BaseValue;
			this.Value = this.BaseValue;
			this.ModifierProviders = new List<SimulationModifierProvider>();
		}

		public SimulationPropertyDescriptor PropertyDescriptor { get; private set; }

		public StaticString Name
		{
			get
			{
				return this.PropertyDescriptor.Name;
			}
		}

		public bool IsSerializable
		{
			get
			{
				return this.PropertyDescriptor.IsSerializable;
			}
		}

		public float BaseValue { get; set; }

		public float Value { get; internal set; }

		/// <summary>
		/// Sorted by priority, operation and source name; they apply in this order.
		/// </summary>
		public List<SimulationModifierProvider> ModifierProviders { get; private set; }

		public void Dispose()
		{
			this.ModifierProviders.Clear();
		}

		/// <summary>
		/// True when a property that one of the modifiers reads is dirty: on the context, or on the
		/// source object for a bind-on-source modifier.
		/// </summary>
		public bool NeedRefresh(SimulationObject context)
		{
			bool dirty = false;
			for (int i = 0; i < this.ModifierProviders.Count && !dirty; i++)
			{
				SimulationModifierProvider provider = this.ModifierProviders[i];
				SimulationObject owner = provider.ModifierDescriptor.IsBindOnSource ? provider.DescriptorHolder.Context : context;
				provider.ModifierDescriptor.ForEachPropertyOperand(operand => !(dirty = owner.IsPropertyDirty(operand)));
			}
			return dirty;
		}
	}
}
