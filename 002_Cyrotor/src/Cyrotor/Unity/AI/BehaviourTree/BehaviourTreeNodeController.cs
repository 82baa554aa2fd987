using System;

namespace Cyrotor.Unity.AI.BehaviourTree
{
	/// <summary>
	/// A node that runs children. It resets itself and reports Running when its result is one of
	/// ResetOnExecutionResults.
	/// </summary>
	public abstract class BehaviourTreeNodeController : BehaviourTreeNode
	{
		[System.Xml.Serialization.XmlElement("Child")]
		public BehaviourTreeNode[] Children
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlAttribute("CompletionPolicy")]
		public CompletionPolicy CompletionPolicy
		{
			get;
			set;
		}

		[System.Xml.Serialization.XmlElement("ResetOnExecutionResult")]
		public State[] ResetOnExecutionResults
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes every child; false when one of them fails.
		/// </summary>
		public override bool Initialize(BehaviourTree behaviourTree)
		{
			bool initialized = true;
			for (int i = 0; i < this.Children.Length; i++)
			{
				initialized &= this.Children[i].Initialize(behaviourTree);
			}

			return initialized;
		}

		protected bool ShouldResetOnExecutionResult(State state)
		{
			return this.ResetOnExecutionResults != null && Array.IndexOf(this.ResetOnExecutionResults, state) >= 0;
		}
	}
}
