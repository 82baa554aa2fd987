// Stand-in for the A* pathfinding library's BBTree (a navmesh's bounding-box tree); only named in INavmesh.
namespace Pathfinding
{
	public class BBTree
	{
	}
}
