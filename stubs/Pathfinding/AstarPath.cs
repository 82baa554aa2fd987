// Stand-in for the A* pathfinding library's AstarPath: the scene's pathfinding object. It scans its graphs,
// answers nearest-node queries, and in its Update applies queued graph updates, then computes queued paths and
// calls their callbacks.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	/// <summary>Called at the very end of Scan.</summary>
	public static OnScanDelegate OnLatePostScan;

	/// <summary>Called after queued graph updates have been applied.</summary>
	public static OnScanDelegate OnGraphsUpdated;

	/// <summary>Serialised with the object, as the library keeps its graphs' settings, so that an instantiated copy scans alike.</summary>
	public GridGraph[] graphs = new GridGraph[] { new GridGraph() };

	public float maxNearestNodeDistance = 100f;

	private readonly Queue<GraphUpdateObject> graphUpdates = new Queue<GraphUpdateObject>();
	private readonly Queue<Path> pathQueue = new Queue<Path>();

	public bool IsAnyGraphUpdatesQueued
	{
		get { return this.graphUpdates.Count > 0; }
	}

	/// <summary>Queues a path; it is computed and returned to its callback in the next Update.</summary>
	public static void StartPath(Path p)
	{
		AstarPath.active.pathQueue.Enqueue(p);
	}

	public void Scan()
	{
		foreach (NavGraph graph in this.graphs)
			graph.Scan();
		this.FloodFill();
		if (AstarPath.OnLatePostScan != null)
			AstarPath.OnLatePostScan(this);
	}

	/// <summary>Queues the region for a new scan, applied in the next Update.</summary>
	public void UpdateGraphs(Bounds bounds)
	{
		this.graphUpdates.Enqueue(new GraphUpdateObject(bounds));
	}

	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		Node best = null;
		float bestDistance = constraint.constrainDistance ? this.maxNearestNodeDistance * this.maxNearestNodeDistance : float.PositiveInfinity;
		foreach (NavGraph graph in this.graphs)
		{
			foreach (Node node in graph.nodes)
			{
				float distance = (((Vector3)node.position) - position).sqrMagnitude;
				if (distance <= bestDistance && constraint.Suitable(node))
				{
					best = node;
					bestDistance = distance;
				}
			}
		}
		return new NNInfo(best);
	}

	private void Awake()
	{
		AstarPath.active = this;
	}

	private void OnDestroy()
	{
		if (AstarPath.active == this)
			AstarPath.active = null;
		// The callbacks are the scene's: they go with it.
		AstarPath.OnLatePostScan = null;
		AstarPath.OnGraphsUpdated = null;
	}

	private void Update()
	{
		if (this.graphUpdates.Count > 0)
		{
			while (this.graphUpdates.Count > 0)
			{
				GraphUpdateObject update = this.graphUpdates.Dequeue();
				foreach (NavGraph graph in this.graphs)
					(graph as IUpdatableGraph)?.UpdateArea(update);
			}
			this.FloodFill();
			if (AstarPath.OnGraphsUpdated != null)
				AstarPath.OnGraphsUpdated(this);
		}
		for (int count = this.pathQueue.Count; count > 0; count--)
		{
			Path p = this.pathQueue.Dequeue();
			p.Calculate(this);
			if (p.callback != null)
				p.callback(p);
		}
	}

	/// <summary>Numbers the connected sets of walkable nodes from 1; unwalkable nodes get area 0.</summary>
	private void FloodFill()
	{
		List<Node> connections = new List<Node>();
		Stack<Node> open = new Stack<Node>();
		int area = 0;
		foreach (NavGraph graph in this.graphs)
			foreach (Node node in graph.nodes)
				node.area = 0;
		foreach (NavGraph graph in this.graphs)
		{
			foreach (Node seed in graph.nodes)
			{
				if (!seed.walkable || seed.area != 0)
					continue;
				seed.area = ++area;
				open.Push(seed);
				while (open.Count > 0)
				{
					connections.Clear();
					graph.GetConnections(open.Pop(), connections);
					foreach (Node next in connections)
					{
						if (next.area == 0)
						{
							next.area = area;
							open.Push(next);
						}
					}
				}
			}
		}
	}
}
