/*
 * Repeats a sequence of children. Each time the whole sequence succeeds, LoopNumber rises and,
 * until it reaches LoopCount, the children are reset and rerun at once within the same Execute
 * call. Failure or Running from the sequence passes straight out, so with LoopCount 3 Success
 * comes back on the third full pass.
 */
using Cyrotor.Xml;


namespace Cyrotor.Unity.AI.BehaviourTree
{
	public class BehaviourTreeNode_Loop : BehaviourTreeNode_Sequence
	{
		public BehaviourTreeNode_Loop()
		{
			this.LoopNumber = 0;
		}

		[System.Xml.Serialization.XmlAttribute("LoopCount")]
		public int LoopCount
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlAttribute("LoopNumber")]
		public int LoopNumber
		{
			get;
			protected set;
		}

		public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
		{
			State state = EvaluateLoop(base.Execute(behaviourTree, parameters), behaviourTree, parameters);
			if (ShouldResetOnExecutionResult(state))
			{
				Reset();
				return State.Running;
			}

			return state;
		}

		public override void Reset()
		{
			base.Reset();
			LoopNumber = 0;
		}

		protected State EvaluateLoop(State state, BehaviourTree behaviourTree, params object[] parameters)
		{
			if (state == State.Success)
			{
				LoopNumber++;

				if (LoopNumber >= LoopCount)
				{
					return State.Success;
				}

				this.Index = 0;
				foreach (var child in this.Children)
				{
					child.Reset();
				}
				// The rerun passes null parameters, just as later children of a sequence get none.
				return Execute(behaviourTree, null);
			}

			return state;
		}
	}
}
