/*
 * Path modifier contract. Priority is settable, and input and output are ModifierData flags naming
 * the path data consumed and produced. ApplyOriginal, Apply with a source and PreProcess each act
 * on a path.
 */
namespace Pathfinding
{
    public interface IPathModifier
    {
        int Priority { get; set; }

        ModifierData input { get; }

        ModifierData output { get; }

        void ApplyOriginal(Path p);

        void Apply(Path p, ModifierData source);

        void PreProcess(Path p);
    }
}
