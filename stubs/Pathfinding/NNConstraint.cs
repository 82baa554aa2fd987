// Stand-in for the A* pathfinding library's NNConstraint: which nodes a nearest-node query may answer.
namespace Pathfinding
{
	public class NNConstraint
	{
		/// <summary>When set, only nodes whose walkability equals walkable are suitable.</summary>
		public bool constrainWalkability = true;
		public bool walkable = true;

		/// <summary>When set, nodes farther than AstarPath.maxNearestNodeDistance are not suitable.</summary>
		public bool constrainDistance = true;

		/// <summary>When set, only nodes in the given area are suitable.</summary>
		public bool constrainArea;
		public int area = -1;

		public virtual bool Suitable(Node node)
		{
			return (!this.constrainWalkability || node.walkable == this.walkable) && (!this.constrainArea || node.area == this.area);
		}
	}
}
