/*
 * Fixes the generic PathNavigator to SimulationObject and passes every callback and flag straight
 * to the base class.
 */
using System;
using Cyrotor.Path;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// Walks simulation objects along a SimulationPath.
	/// </summary>
	public class SimulationPathNavigator : PathNavigator<SimulationObject>
	{
		/// <summary>
		/// Takes only the callback whose Result return value steers the walk at each object
		/// reached.
		/// </summary>
		public SimulationPathNavigator(Func<SimulationObject, PathNavigator<SimulationObject>.Result> foundFunction, bool respectModifierForward)
			: base(foundFunction, respectModifierForward)
		{
		}

		/// <summary>
		/// Also takes callbacks run before moving to children and before moving to the parent, each
		/// given the object and an int.
		/// </summary>
		public SimulationPathNavigator(Func<SimulationObject, PathNavigator<SimulationObject>.Result> foundFunction, Action<SimulationObject, int> beforeMoveToChildrenFunction, Action<SimulationObject, int> beforeMoveToParentFunction, bool respectModifierForward)
			: base(foundFunction, beforeMoveToChildrenFunction, beforeMoveToParentFunction, respectModifierForward)
		{
		}
	}
}
