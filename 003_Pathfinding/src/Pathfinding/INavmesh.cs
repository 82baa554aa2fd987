/*
 * Navmesh graph data: Int3 vertices and a BBTree, both settable.
 */
namespace Pathfinding
{
    public interface INavmesh
    {
        Int3[] vertices { get; set; }

        BBTree bbTree { get; set; }
    }
}
