// Stand-in for the A* pathfinding library's GraphUpdateObject: the region of the graphs to scan again.
using UnityEngine;

namespace Pathfinding
{
	public class GraphUpdateObject
	{
		public Bounds bounds;

		public GraphUpdateObject(Bounds bounds)
		{
			this.bounds = bounds;
		}
	}
}
