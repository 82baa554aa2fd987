using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// A modifier of a descriptor: it changes the target property of the objects its path reaches.
	/// An operand written "$(Name)" reads property Name of the target, or of the object holding the
	/// descriptor when IsBindOnSource is set.
	/// </summary>
	[Serializable]
	public abstract class SimulationModifierDescriptor
	{
		/// <summary>
		/// Returning false stops the walk over the operands.
		/// </summary>
		public delegate bool ForEachPropertyOperandFunction(StaticString propertyName);

		protected SimulationModifierDescriptor()
		{
			this.Path = new SimulationPath(string.Empty);
		}

		[XmlIgnore]
		public StaticString TargetPropertyName { get; private set; }

		[XmlAttribute("TargetProperty")]
		public string XmlSerializableTargetPropertyName
		{
			get
			{
				return this.TargetPropertyName.ToString();
			}
			private set
			{
				this.TargetPropertyName = new StaticString(value);
			}
		}

		[XmlAttribute]
		public ModifierOperation Operation { get; private set; }

		/// <summary>
		/// Empty by default: the modifier applies to the object holding the descriptor.
		/// </summary>
		[XmlIgnore]
		public SimulationPath Path { get; private set; }

		[XmlAttribute("Path")]
		public string XmlSerializablePath
		{
			get
			{
				return this.Path.ToString();
			}
			private set
			{
				this.Path = new SimulationPath(value);
			}
		}

		[XmlAttribute]
		public int Priority { get; private set; }

		[XmlAttribute]
		public bool IsBindOnSource { get; private set; }

		public abstract float ComputeValue(SimulationObject context, SimulationObject source);

		internal virtual bool ForEachPropertyOperand(ForEachPropertyOperandFunction callback)
		{
			return true;
		}

		/// <summary>
		/// "$(Name)" gives the property name as a StaticString; anything else is parsed as a float.
		/// </summary>
		protected object Evaluate(string value)
		{
			if (value.StartsWith("$(") && value.EndsWith(")"))
			{
				return new StaticString(value.Substring(2, value.Length - 3));
			}
			return float.Parse(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A property read from another object is refreshed first if it is dirty.
		/// </summary>
		protected float GetValue(object value, SimulationObject context, SimulationObject source)
		{
			StaticString propertyName = value as StaticString;
			if (propertyName == null)
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			SimulationObject owner = this.IsBindOnSource ? source : context;
			if (owner != context)
			{
				owner.PropertyRefresh(propertyName);
			}
			return owner.GetPropertyValue(propertyName);
		}
	}
}
