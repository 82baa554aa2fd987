/*
 * Graph contract for building a funnel corridor from a node path. Both methods write points into
 * the caller's left and right lists.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public interface IFunnelGraph
{
    /// <summary>
    /// sIndex and eIndex select the stretch of the path to use.
    /// </summary>
    void BuildFunnelCorridor(List<Node> path, int sIndex, int eIndex, List<Vector3> left, List<Vector3> right);

    void AddPortal(Node n1, Node n2, List<Vector3> left, List<Vector3> right);
}
