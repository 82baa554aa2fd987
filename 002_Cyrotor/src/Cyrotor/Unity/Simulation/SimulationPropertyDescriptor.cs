using System;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// Declares a property of the objects that hold the descriptor, with its starting base value.
	/// </summary>
	[Serializable]
	public class SimulationPropertyDescriptor
	{
		public SimulationPropertyDescriptor()
		{
			this.IsSerializable = true;
		}

		[XmlIgnore]
		public StaticString Name { get; private set; }

		[XmlAttribute("Name")]
		public string XmlSerializableName
		{
			get
			{
				return this.Name.ToString();
			}
			private set
			{
				this.Name = new StaticString(value);
			}
		}

		[XmlAttribute]
		public float BaseValue { get; private set; }

		/// <summary>
		/// A sealed property takes no modifiers.
		/// </summary>
		[XmlAttribute]
		public bool IsSealed { get; private set; }

		[XmlAttribute]
		public bool IsSerializable { get; private set; }
	}
}
