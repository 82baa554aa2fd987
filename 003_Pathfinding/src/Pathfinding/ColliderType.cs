/*
 * Collider shapes for pathfinding checks: sphere, capsule or ray.
 */
namespace Pathfinding
{
    public enum ColliderType
    {
        Sphere,
        Capsule,
        Ray
    }
}
