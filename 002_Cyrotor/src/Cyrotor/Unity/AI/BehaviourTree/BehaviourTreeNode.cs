namespace Cyrotor.Unity.AI.BehaviourTree
{
	/// <summary>
	/// A node of a behaviour tree; leaves derive from it and give their result in Execute.
	/// </summary>
	public abstract class BehaviourTreeNode
	{
		public abstract State Execute(BehaviourTree behaviourTree, params object[] parameters);

		public virtual bool Initialize(BehaviourTree behaviourTree)
		{
			return true;
		}

		/// <summary>
		/// A node without state has nothing to reset.
		/// </summary>
		public virtual void Reset()
		{
		}
	}
}
