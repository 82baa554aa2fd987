// Stand-in for the A* pathfinding library's Path: a request from a start to an end point and, once computed,
// its nodes (path) and points (vectorPath: the start point, the nodes between, the end point), or an error.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class Path
	{
		public OnPathDelegate callback;
		public Vector3 startPoint;
		public Vector3 endPoint;
		public List<Node> path = new List<Node>();
		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
		public string errorLog = string.Empty;
		public PathCompleteState CompleteState;

		public Path(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			this.startPoint = start;
			this.endPoint = end;
			this.callback = callback;
		}

		/// <summary>Runs A* from the walkable node nearest to the start point to the walkable node nearest to the end
		/// point in the start node's area, with straight-line costs. When the end point's nearest node lies in another
		/// area, the path ends on its end node.</summary>
		internal void Calculate(AstarPath astar)
		{
			Node start = astar.GetNearest(this.startPoint, new NNConstraint()).node;
			Node nearest = astar.GetNearest(this.endPoint, new NNConstraint()).node;
			Node end = start == null ? null : astar.GetNearest(this.endPoint, new NNConstraint { constrainArea = true, area = start.area }).node;
			if (start == null || end == null)
			{
				this.Fail("Couldn't find a walkable node close to the " + (start == null ? "start" : "end") + " point");
				return;
			}
			Vector3 target = (Vector3)end.position;
			Dictionary<Node, float> costs = new Dictionary<Node, float> { { start, 0f } };
			Dictionary<Node, Node> parents = new Dictionary<Node, Node>();
			HashSet<Node> closed = new HashSet<Node>();
			PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();
			List<Node> connections = new List<Node>();
			open.Enqueue(start, Vector3.Distance((Vector3)start.position, target));
			while (open.Count > 0)
			{
				Node current = open.Dequeue();
				if (current == end)
				{
					break;
				}
				if (!closed.Add(current))
				{
					continue;
				}
				connections.Clear();
				current.graph.GetConnections(current, connections);
				foreach (Node next in connections)
				{
					float cost = costs[current] + Vector3.Distance((Vector3)current.position, (Vector3)next.position);
					float known;
					if (!closed.Contains(next) && (!costs.TryGetValue(next, out known) || cost < known))
					{
						costs[next] = cost;
						parents[next] = current;
						open.Enqueue(next, cost + Vector3.Distance((Vector3)next.position, target));
					}
				}
			}
			for (Node node = end; node != null; node = parents.TryGetValue(node, out Node parent) ? parent : null)
			{
				this.path.Insert(0, node);
				this.vectorPath.Insert(0, (Vector3)node.position);
			}
			this.vectorPath[0] = this.startPoint;
			this.vectorPath[this.vectorPath.Count - 1] = end == nearest ? this.endPoint : (Vector3)end.position;
			this.CompleteState = PathCompleteState.Complete;
		}

		private void Fail(string message)
		{
			this.error = true;
			this.errorLog = message;
			this.CompleteState = PathCompleteState.Error;
		}
	}
}
