/*
 * Neighbour count for grid nodes: four or eight.
 */
namespace Pathfinding
{
    public enum NumNeighbours
    {
        Four,
        Eight
    }
}
