/*
 * Base for conditions that are checked against a simulation object or an interpreter context. It
 * carries a flag list and an Inverted switch, both read from XML attributes, and each subclass
 * decides how Check evaluates.
 */
using System;
using System.Text;
using System.Xml.Serialization;
namespace Cyrotor.Unity.Simulation.Advanced
{
	public abstract class Prerequisite
	{
		[XmlIgnore]
		public string[] Flags
		{
			get;
			set;
		}

		/// <summary>
		/// Flags are joined with the first entry of String.Separators and split on any of its
		/// entries when read; a missing or empty attribute gives an empty array.
		/// </summary>
		[XmlAttribute("Flags")]
		public string XmlSerializableFlags
		{
			get
			{
				if (this.Flags == null || this.Flags.Length == 0)
				{
					return string.Empty;
				}
				if (this.Flags.Length == 1)
				{
					return this.Flags[0];
				}
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < this.Flags.Length; i++)
				{
					stringBuilder.Append(this.Flags[i]);
					if (i < this.Flags.Length - 1)
					{
						stringBuilder.Append(String.Separators[0]);
					}
				}
				return stringBuilder.ToString();
			}
			set
			{
				this.Flags = (string.IsNullOrEmpty(value) ? new string[0] : value.Split(String.Separators));
			}
		}

		/// <summary>
		/// Subclasses read this to negate their result; the constructor sets it to false.
		/// </summary>
		[XmlAttribute]
		public bool Inverted
		{
			get;
			private set;
		}

		public Prerequisite()
		{
			this.Inverted = false;
		}

		public abstract bool Check(SimulationObject simulationObject);

		public abstract bool Check(InterpreterContext context);
	}
}
