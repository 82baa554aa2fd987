// Stand-in for the A* pathfinding library's GraphHitInfo: where a graph linecast hit; only named in IRaycastableGraph.
using UnityEngine;

namespace Pathfinding
{
	public struct GraphHitInfo
	{
		public Vector3 point;
		public Node node;
	}
}
