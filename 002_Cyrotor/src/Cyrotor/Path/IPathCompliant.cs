/*
 * Lets a tree node expose its parent, children and tags, and which relatives modifiers are
 * forwarded to.
 */
namespace Cyrotor.Path
{
    using System.Collections.Generic;

    public interface IPathCompliant<T>
    {
        ModifierForwardType ModifierForward { get; }

        T Parent { get; }

        List<T> Children { get; }

        Tags Tags { get; }
    }
}
