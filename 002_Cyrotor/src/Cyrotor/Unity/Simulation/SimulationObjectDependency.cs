namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// An object to recheck when the owner's properties change, with how many modifiers bind it.
	/// The count lives in a shared cell because List.Find hands out copies.
	/// </summary>
	public struct SimulationObjectDependency
	{
		private readonly int[] referenceCount;

		public SimulationObjectDependency(SimulationObject dependency, int referenceCount)
		{
			this.Dependency = dependency;
			this.referenceCount = new int[] { referenceCount };
		}

		public SimulationObject Dependency { get; private set; }

		public int ReferenceCount
		{
			get
			{
				return this.referenceCount[0];
			}
			set
			{
				this.referenceCount[0] = value;
			}
		}
	}
}
