/*
 * Graph that can update an area described by a GraphUpdateObject.
 */
namespace Pathfinding
{
    public interface IUpdatableGraph
    {
        void UpdateArea(GraphUpdateObject o);
    }
}
