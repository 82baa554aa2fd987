using System;
using UnityEngine;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// Computes a property's value from its base value and its modifiers, in their order.
	/// </summary>
	public class SimulationPropertyRefreshContext
	{
		public float CurrentValue { get; private set; }

		/// <summary>
		/// A new context each time, since computing one value may refresh a property of another
		/// object.
		/// </summary>
		public static SimulationPropertyRefreshContext GetContext()
		{
			return new SimulationPropertyRefreshContext();
		}

		/// <summary>
		/// With baseValueOnly the modifiers are skipped; a filter keeps only the providers it accepts.
		/// </summary>
		public void Process(SimulationProperty property, SimulationObject context, bool baseValueOnly, Func<SimulationModifierProvider, bool> filter)
		{
			float value = property.BaseValue;
			for (int i = 0; !baseValueOnly && i < property.ModifierProviders.Count; i++)
			{
				SimulationModifierProvider provider = property.ModifierProviders[i];
				if (filter != null && !filter(provider))
				{
					continue;
				}
				float operand = provider.ModifierDescriptor.ComputeValue(context, provider.DescriptorHolder.Context);
				switch (provider.ModifierDescriptor.Operation)
				{
					case ModifierOperation.Addition:
						value += operand;
						break;
					case ModifierOperation.Subtraction:
						value -= operand;
						break;
					case ModifierOperation.Multiplication:
						value *= operand;
						break;
					case ModifierOperation.Division:
						value = (operand != 0f) ? value / operand : 0f;
						break;
					case ModifierOperation.Power:
						value = Mathf.Pow(value, operand);
						break;
					case ModifierOperation.Percent:
						value *= 1f + operand;
						break;
				}
			}
			this.CurrentValue = value;
		}
	}
}
