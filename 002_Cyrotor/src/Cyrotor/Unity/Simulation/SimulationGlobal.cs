using System.Collections.Generic;
using Cyrotor.Xml;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// The objects without a parent, and the global tags that are saved with the game and reach
	/// every object through its root.
	/// </summary>
	public static class SimulationGlobal
	{
		private static HashSet<SimulationObject> roots = new HashSet<SimulationObject>();

		public static void AddRoot(SimulationObject simulationObject)
		{
			SimulationGlobal.roots.Add(simulationObject);
		}

		public static void RemoveRoot(SimulationObject simulationObject)
		{
			SimulationGlobal.roots.Remove(simulationObject);
		}

		public static void ReadXml(XmlReader reader)
		{
			Tags tags = new Tags();
			tags.ParseTags(reader.ReadElementString("GlobalTags"));
			for (int i = 0; i < tags.Length; i++)
			{
				if (SimulationObject.GlobalTags.Contains(tags[i]))
				{
					continue;
				}
				SimulationObject.GlobalTags.AddTag(tags[i]);
				foreach (SimulationObject root in SimulationGlobal.roots)
				{
					root.AddGlobalTag(tags[i]);
				}
			}
		}

		public static void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString("GlobalTags", SimulationObject.GlobalTags.ToString());
		}
	}
}
