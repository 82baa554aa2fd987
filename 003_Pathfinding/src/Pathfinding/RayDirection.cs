/*
 * Ray direction for pathfinding checks: up, down or both.
 */
namespace Pathfinding
{
    public enum RayDirection
    {
        Up,
        Down,
        Both
    }
}
