/*
 * Runs every child still flagged in RunningNodes on each Execute, clears a child's flag once it
 * succeeds, and lets CompletionPolicy decide when the node as a whole ends. When no flags remain
 * the node reports Success, so with policy All and two children that both succeed on one tick,
 * that tick returns Running and the next returns Success. Reset readies a full rerun by resetting
 * each child and flagging it as running.
 */
using System;
using System.Linq;

namespace Cyrotor.Unity.AI.BehaviourTree
{
	public class BehaviourTreeNode_Parallel : BehaviourTreeNodeController
	{
		public BehaviourTreeNode_Parallel()
		{
		}

		[System.Xml.Serialization.XmlElement("RunningNodes")]
		public bool[] RunningNodes
		{
			get;
			set;
		}

		public override void Reset()
		{
			for (int i = 0; i < base.Children.Length; i++)
			{
				base.Children[i].Reset();
				// Indexed by child position, so RunningNodes must be at least as long as Children.
				RunningNodes[i] = true;
			}
		}

		public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
		{
			State state = State.Running;

			int runningCount = RunningNodes.Count((bool match) => match == true);

			if (runningCount == 0)
			{
				state = State.Success;
			}
			else
			{
				// The loop stops as soon as Evaluate leaves Running, so later children are skipped
				// on that tick.
				for (int i = 0; i < RunningNodes.Length && state == State.Running; i++)
				{
					if (RunningNodes[i])
					{
						BehaviourTreeNode behaviourTreeNode = base.Children[i];
						State state2 = behaviourTreeNode.Execute(behaviourTree, parameters);

						if (state2 == State.Success)
						{
							RunningNodes[i] = false;
						}

						state = Evaluate(state2);
					}
				}
			}

			if (ShouldResetOnExecutionResult(state))
			{
				Reset();
				return State.Running;
			}

			return state;
		}

		public override bool Initialize(BehaviourTree behaviourTree)
		{
			if (RunningNodes == null || RunningNodes.Length == 0)
			{
				RunningNodes = new bool[base.Children.Length];
				for (int i = 0; i < RunningNodes.Length; i++)
				{
					RunningNodes[i] = false;
				}
			}

			return base.Initialize(behaviourTree);
		}

		/// <summary>
		/// Any ends on the first child success and All on the first failure. Any other result keeps
		/// the node Running.
		/// </summary>
		protected State Evaluate(State result)
		{
			if (base.CompletionPolicy == CompletionPolicy.Any && result == State.Success)
			{
				return State.Success;
			}

			if (base.CompletionPolicy == CompletionPolicy.All && result == State.Failure)
			{
				return State.Failure;
			}

			return State.Running;
		}
	}
}
