// Stand-in for the A* pathfinding library's Seeker: the component through which an object asks for paths.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	/// <summary>Asks AstarPath.active for a path; the callback gets it once computed, in AstarPath's next Update.</summary>
	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
	{
		Path p = new Path(start, end, callback);
		AstarPath.StartPath(p);
		return p;
	}
}
