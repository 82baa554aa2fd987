/*
 * Tries children in order from Index and moves past each one that fails within the same Execute.
 * It stops at the first Success or Running, and Running keeps Index so the next tick resumes at
 * that child. Only the first child tried gets the caller's parameters. If every child fails the
 * node returns Failure, and with no children it returns Success.
 */
using System;

using Cyrotor.Xml;


namespace Cyrotor.Unity.AI.BehaviourTree
{
	public class BehaviourTreeNode_Selector : BehaviourTreeNodeController
	{
		public BehaviourTreeNode_Selector()
		{
			Index = 0;
		}

		public BehaviourTreeNode Current
		{
			get
			{
				if (base.Children == null)
				{
					return null;
				}

				if (Index < 0 || Index >= base.Children.Length)
				{
					return null;
				}

				return base.Children[this.Index];
			}
		}

		public int Index
		{
			get;
			private set;
		}

		public override void Reset()
		{
			this.Index = 0;
			for (int i = 0; i < base.Children.Length; i++)
			{
				base.Children[i].Reset();
			}
		}

		public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
		{
			State state = State.Success;

			if (Current != null)
			{
				do
				{
					state = Current.Execute(behaviourTree, parameters);

					if (state == State.Failure)
					{
						Index++;
						parameters = null;
					}
				}
				while (Current != null && state == State.Failure);
			}

			if (ShouldResetOnExecutionResult(state))
			{
				Reset();
				return State.Running;
			}

			return state;
		}
	}
}
