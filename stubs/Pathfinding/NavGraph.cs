// Stand-in for the A* pathfinding library's NavGraph: the base of the graphs AstarPath scans and searches.
using System.Collections.Generic;

namespace Pathfinding
{
	public abstract class NavGraph
	{
		public Node[] nodes = new Node[0];

		/// <summary>Builds the nodes from the scene.</summary>
		public abstract void Scan();

		/// <summary>Adds the walkable nodes reachable in one step from the node.</summary>
		public abstract void GetConnections(Node node, List<Node> connections);
	}
}
