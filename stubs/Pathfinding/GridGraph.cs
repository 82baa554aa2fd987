// Stand-in for the A* pathfinding library's GridGraph. Scan lays a grid of
// nodeSize cells (x and z) over the bounds of the enabled colliders on walkableLayers: a cell whose centre lies
// inside such a collider is walkable, at the collider's floor height, unless a collider on obstacleLayers covers it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
	[Serializable]
	public class GridGraph : NavGraph, IUpdatableGraph
	{
		public float nodeSize = 1f;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public int walkableLayers = ~0;
		public int obstacleLayers;

		/// <summary>Cells along x and z, and the grid's corner of least x and z.</summary>
		public int width;
		public int depth;
		public Vector3 origin;

		public override void Scan()
		{
			List<Collider> colliders = FindColliders();
			List<Bounds> floors = colliders.Where(this.IsWalkable).Select(c => c.bounds).ToList();
			this.width = this.depth = 0;
			this.nodes = new Node[0];
			if (floors.Count == 0)
				return;
			this.origin = new Vector3(floors.Min(b => b.min.x), 0f, floors.Min(b => b.min.z));
			this.width = Math.Max(1, Mathf.CeilToInt((floors.Max(b => b.max.x) - this.origin.x) / this.nodeSize));
			this.depth = Math.Max(1, Mathf.CeilToInt((floors.Max(b => b.max.z) - this.origin.z) / this.nodeSize));
			this.nodes = new Node[this.width * this.depth];
			for (int i = 0; i < this.nodes.Length; i++)
				this.nodes[i] = new Node { graph = this, index = i };
			this.Evaluate(0, 0, this.width - 1, this.depth - 1, colliders);
		}

		/// <summary>Evaluates again the cells whose centre lies in the bounds.</summary>
		public void UpdateArea(GraphUpdateObject o)
		{
			if (this.nodes.Length > 0)
				this.Evaluate(Math.Max(0, this.Cell(o.bounds.min.x, true, true)), Math.Max(0, this.Cell(o.bounds.min.z, false, true)),
					Math.Min(this.width - 1, this.Cell(o.bounds.max.x, true, false)), Math.Min(this.depth - 1, this.Cell(o.bounds.max.z, false, false)), FindColliders());
		}

		public override void GetConnections(Node node, List<Node> connections)
		{
			int x = node.index % this.width;
			int z = node.index / this.width;
			bool right = this.Add(x + 1, z, connections);
			bool left = this.Add(x - 1, z, connections);
			bool up = this.Add(x, z + 1, connections);
			bool down = this.Add(x, z - 1, connections);
			if (this.neighbours != NumNeighbours.Eight)
				return;
			// A diagonal step is only taken when both cells beside it are walkable, so no corner is cut.
			if (right && up) this.Add(x + 1, z + 1, connections);
			if (right && down) this.Add(x + 1, z - 1, connections);
			if (left && up) this.Add(x - 1, z + 1, connections);
			if (left && down) this.Add(x - 1, z - 1, connections);
		}

		private static List<Collider> FindColliders()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToList();
		}

		private bool IsWalkable(Collider collider)
		{
			int layer = 1 << collider.gameObject.layer;
			return (this.walkableLayers & layer) != 0 && (this.obstacleLayers & layer) == 0;
		}

		private bool Add(int x, int z, List<Node> connections)
		{
			if (x < 0 || z < 0 || x >= this.width || z >= this.depth || !this.nodes[(z * this.width) + x].walkable)
				return false;
			connections.Add(this.nodes[(z * this.width) + x]);
			return true;
		}

		private void Evaluate(int x0, int z0, int x1, int z1, List<Collider> colliders)
		{
			for (int z = z0; z <= z1; z++)
			{
				for (int x = x0; x <= x1; x++)
				{
					this.nodes[(z * this.width) + x].walkable = false;
					this.nodes[(z * this.width) + x].position = (Int3)this.CellCentre(x, z, 0f);
				}
			}
			foreach (Collider collider in colliders.Where(this.IsWalkable))
				this.Mark(collider.bounds, x0, z0, x1, z1, true);
			foreach (Collider collider in colliders.Where(c => (this.obstacleLayers & (1 << c.gameObject.layer)) != 0))
				this.Mark(collider.bounds, x0, z0, x1, z1, false);
		}

		private void Mark(Bounds bounds, int x0, int z0, int x1, int z1, bool walkable)
		{
			int bx1 = Math.Min(x1, this.Cell(bounds.max.x, true, false));
			int bz1 = Math.Min(z1, this.Cell(bounds.max.z, false, false));
			for (int z = Math.Max(z0, this.Cell(bounds.min.z, false, true)); z <= bz1; z++)
			{
				for (int x = Math.Max(x0, this.Cell(bounds.min.x, true, true)); x <= bx1; x++)
				{
					Node node = this.nodes[(z * this.width) + x];
					// Where floors overlap, the highest one is kept.
					if (walkable)
						node.position = (Int3)this.CellCentre(x, z, node.walkable ? Math.Max(((Vector3)node.position).y, bounds.min.y) : bounds.min.y);
					node.walkable = walkable;
				}
			}
		}

		private Vector3 CellCentre(int x, int z, float height)
		{
			return new Vector3(this.origin.x + ((x + 0.5f) * this.nodeSize), height, this.origin.z + ((z + 0.5f) * this.nodeSize));
		}

		/// <summary>The first (or last) cell along x (or z) whose centre lies at or beyond (or before) the coordinate.</summary>
		private int Cell(float coordinate, bool alongX, bool first)
		{
			float cells = ((coordinate - (alongX ? this.origin.x : this.origin.z)) / this.nodeSize) - 0.5f;
			return first ? Mathf.CeilToInt(cells) : Mathf.FloorToInt(cells);
		}
	}
}
