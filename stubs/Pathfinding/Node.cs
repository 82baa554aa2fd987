// Stand-in for the A* pathfinding library's Node: one point of a graph, walkable or not; nodes joined by
// walkable neighbours share the same area number (0 for unwalkable nodes).
namespace Pathfinding
{
	public class Node
	{
		public Int3 position;
		public bool walkable;
		public int area;

		internal NavGraph graph;
		internal int index;
	}
}
