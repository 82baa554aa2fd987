// Stand-in for the A* pathfinding library's AstarSerializer; only named in the graph serialization interfaces.
namespace Pathfinding
{
	public class AstarSerializer
	{
	}
}
