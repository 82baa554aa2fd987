/*
 * A prerequisite that holds when its simulation path validates the object, with the result negated
 * when Inverted is set. The path is read from the XML element text and written back out through
 * the same property, which ToString also returns.
 */
using System;
using System.Xml.Serialization;
namespace Cyrotor.Unity.Simulation.Advanced
{
	public class PathPrerequisite : Prerequisite
	{
		private SimulationPath simulationPath;

		/// <summary>
		/// Each assignment builds a new path from the text; the getter yields an empty string while
		/// no path is set.
		/// </summary>
		[XmlText]
		public string XmlSerializablePath
		{
			get
			{
				if (this.simulationPath == null)
				{
					return string.Empty;
				}
				return this.simulationPath.ToString();
			}
			set
			{
				this.simulationPath = new SimulationPath(value);
			}
		}

		/// <summary>
		/// A null object throws, and a missing path fails the assertion before the path is used.
		/// </summary>
		public override bool Check(SimulationObject simulationObject)
		{
			if (simulationObject == null)
			{
				throw new System.ArgumentNullException("simulationObject");
			}
			Diagnostics.Assert(this.simulationPath != null, "The simulationPath is null.", new object[0]);
			bool isValid = this.simulationPath.IsSimulationObjectValid(simulationObject);
			if (base.Inverted)
			{
				return !isValid;
			}
			return isValid;
		}

		/// <summary>
		/// Only the context's simulation object is checked; its registers are not used.
		/// </summary>
		public override bool Check(InterpreterContext context)
		{
			if (context == null)
			{
				throw new System.ArgumentNullException("context");
			}
			return this.Check(context.SimulationObject);
		}

		public override string ToString()
		{
			return this.XmlSerializablePath;
		}
	}
}
