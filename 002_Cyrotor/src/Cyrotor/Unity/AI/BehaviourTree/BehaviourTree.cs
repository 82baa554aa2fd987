namespace Cyrotor.Unity.AI.BehaviourTree
{
	/// <summary>
	/// Holds the root node and runs it once per update.
	/// </summary>
	public class BehaviourTree
	{
		public BehaviourTree(BehaviourTreeNode root)
		{
			this.Root = root;
		}

		public BehaviourTreeNode Root
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes the nodes, then resets them so that every controller starts from its first child.
		/// </summary>
		public bool Initialize()
		{
			if (!this.Root.Initialize(this))
			{
				return false;
			}

			this.Root.Reset();
			return true;
		}

		public State Execute(params object[] parameters)
		{
			return this.Root.Execute(this, parameters);
		}

		public void Reset()
		{
			this.Root.Reset();
		}
	}
}
