/*
 * Delegate that takes a path and a current position and returns the next target positions.
 */
using Pathfinding;
using UnityEngine;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
