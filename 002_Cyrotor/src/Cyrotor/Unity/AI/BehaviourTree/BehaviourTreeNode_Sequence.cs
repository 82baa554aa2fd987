/*
 * Runs children in order from Index and advances past each success within one Execute. It stops at
 * the first Failure or Running, which it returns with Index left on that child. Only the first
 * child run receives the caller's parameters, and running off the end or having no children yields
 * Success. Index is serialized and writable by subclasses such as the loop node.
 */
using System;

using Cyrotor.Xml;


namespace Cyrotor.Unity.AI.BehaviourTree
{
	public class BehaviourTreeNode_Sequence : BehaviourTreeNodeController
	{
		public BehaviourTreeNode_Sequence()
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

		[System.Xml.Serialization.XmlAttribute("Index")]
		public int Index
		{
			get;
			protected set;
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

					if (state == State.Success)
					{
						Index++;
						parameters = null;
					}
				}
				while (Current != null && state == State.Success);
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
