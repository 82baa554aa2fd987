/*
 * Flags naming path data kinds, used by IPathModifier for its input and output.
 */
using System;

namespace Pathfinding
{
    [Flags]
    public enum ModifierData
    {
        All = -1,
        None = 0,
        StrictNodePath = 1,
        /// <summary>
        /// Nodes (3) combines StrictNodePath (1) and NodePath (2). Vector (12) combines 4 and 8.
        /// All (-1) sets every bit.
        /// </summary>
        Nodes = 3,
        NodePath = 2,
        Vector = 12,
        StrictVectorPath = 4,
        VectorPath = 8,
        Original = 16
    }
}
