// Stand-in for the A* pathfinding library's GraphHitInfo: where a graph linecast hit; only named in IRaycastableGraph.
namespace Pathfinding
{
	public struct GraphHitInfo
	{
	}
}
