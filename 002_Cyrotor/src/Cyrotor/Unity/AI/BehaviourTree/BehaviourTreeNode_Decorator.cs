/*
 * Base for nodes that adjust a child's result: Inverse swaps Success and Failure and passes every
 * other state, such as Running, through unchanged.
 */
namespace Cyrotor.Unity.AI.BehaviourTree
{
	public abstract class BehaviourTreeNode_Decorator : BehaviourTreeNode
	{
		public BehaviourTreeNode_Decorator()
		{
			this.Inversed = false;
		}

		[System.Xml.Serialization.XmlAttribute("Inversed")]
		public bool Inversed
		{
			get;
			set;
		}

		public State Inverse(State state)
		{
			if (state == State.Success)
			{
				return State.Failure;
			}

			if (state == State.Failure)
			{
				return State.Success;
			}

			return state;
		}
	}
}
