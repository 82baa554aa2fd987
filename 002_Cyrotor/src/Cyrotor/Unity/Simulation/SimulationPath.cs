using Cyrotor.Path;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// A path over simulation objects; '#' tokens are looked up in the global tags.
	/// </summary>
	public class SimulationPath : Path<SimulationObject>
	{
		public SimulationPath(string path)
			: base(path)
		{
		}

		protected override bool GlobalTagsContains(StaticString tag)
		{
			return SimulationObject.GlobalTags.Contains(tag);
		}
	}
}
