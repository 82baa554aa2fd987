// Stand-in for the A* pathfinding library's Pathfinding.Util.Guid: a random unique id.
namespace Pathfinding.Util
{
	public struct Guid
	{
		private System.Guid value;

		public static Guid NewGuid()
		{
			return new Guid { value = System.Guid.NewGuid() };
		}

		public override string ToString()
		{
			return this.value.ToString("N");
		}
	}
}
