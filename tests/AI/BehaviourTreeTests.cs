/*
 * Checks the behaviour tree controllers with scripted leaves and a small inverting decorator. Run
 * wraps a root in a new BehaviourTree, initializes it and calls Execute once per simulated update,
 * collecting the states. Leaves keep their call count between runs unless they are reset, so a
 * second Run on the same nodes continues from where they stopped. The tests cover sequence,
 * selector, parallel and loop results, reset-on-result options and both parallel completion
 * policies.
 */
using Cyrotor.Unity.AI.BehaviourTree;
using Xunit;

namespace Tests
{
	public class BehaviourTreeTests
	{
		/// <summary>A leaf giving its results in turn, the last one from then on; Reset starts it over.</summary>
		private class Leaf : BehaviourTreeNode
		{
			private readonly State[] results;
			private int calls;

			public Leaf(params State[] results)
			{
				this.results = results;
			}

			public int Resets { get; private set; }

			public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
			{
				// The index is clamped to the last entry: for results (Running, Success), call 0
				// gives Running and call 1 onward gives Success.
				return this.results[System.Math.Min(this.calls++, this.results.Length - 1)];
			}

			public override void Reset()
			{
				this.calls = 0;
				// Counted so that a test can check how often a controller reset this leaf.
				this.Resets++;
			}
		}

		private class Not : BehaviourTreeNode_Decorator
		{
			private readonly BehaviourTreeNode child;

			public Not(BehaviourTreeNode child)
			{
				this.child = child;
				// Set here so that Execute passes the child's state through Inverse; a failing
				// leaf therefore yields Success.
				this.Inversed = true;
			}

			public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
			{
				State state = this.child.Execute(behaviourTree, parameters);
				return this.Inversed ? this.Inverse(state) : state;
			}
		}

		/// <summary>
		/// A new tree per call, but the nodes passed in keep their own state, such as leaf call
		/// counts and controller indices.
		/// </summary>
		private static State[] Run(BehaviourTreeNode root, int updates)
		{
			var tree = new BehaviourTree(root);
			Assert.True(tree.Initialize());
			var results = new State[updates];
			for (int i = 0; i < updates; i++)
			{
				results[i] = tree.Execute();
			}

			return results;
		}

		[Fact]
		public void ABehaviourTreeRunsOverUpdatesToTheResultItsNodesGiveAndResets()
		{
			var selector = new BehaviourTreeNode_Selector { Children = new BehaviourTreeNode[] { new Leaf(State.Failure), new Leaf(State.Running, State.Success) } };
			var parallel = new BehaviourTreeNode_Parallel { CompletionPolicy = CompletionPolicy.All, Children = new BehaviourTreeNode[] { new Leaf(State.Success), new Leaf(State.Running, State.Success) } };
			var loop = new BehaviourTreeNode_Loop { LoopCount = 3, Children = new BehaviourTreeNode[] { new Leaf(State.Success) } };
			// Its last child is a failing leaf inverted to Success.
			var root = new BehaviourTreeNode_Sequence { Children = new BehaviourTreeNode[] { selector, parallel, loop, new Not(new Leaf(State.Failure)) } };

			// Selector waits one update, the parallel two more (All succeeds the update after its last child), then the rest succeeds.
			Assert.Equal(new[] { State.Running, State.Running, State.Running, State.Success }, Run(root, 4));
			// The loop ran its only child three times, matching LoopCount.
			Assert.Equal(3, loop.LoopNumber);

			root.ResetOnExecutionResults = new[] { State.Success };
			// With Success as a reset result, the root resets instead of finishing, and it reports
			// only Running over five updates.
			Assert.Equal(new[] { State.Running, State.Running, State.Running, State.Running, State.Running }, Run(root, 5));
			Assert.Equal(0, root.Index);
			// After those updates the root is back at its first child, while the selector stays at
			// its second.
			Assert.Equal(1, selector.Index);
		}

		[Fact]
		public void ParallelEndsOnTheFirstSuccessUnderOneAndOnTheFirstFailureUnderAll()
		{
			var one = new BehaviourTreeNode_Parallel { CompletionPolicy = CompletionPolicy.Any, Children = new BehaviourTreeNode[] { new Leaf(State.Running), new Leaf(State.Running, State.Success) } };
			// Under Any, the parallel ends on the update in which its second child first succeeds,
			// though the first is still running.
			Assert.Equal(new[] { State.Running, State.Success }, Run(one, 2));

			var all = new BehaviourTreeNode_Parallel { CompletionPolicy = CompletionPolicy.All, Children = new BehaviourTreeNode[] { new Leaf(State.Running), new Leaf(State.Running, State.Failure) } };
			// Under All, the first failure of a child fails the whole parallel.
			Assert.Equal(new[] { State.Running, State.Failure }, Run(all, 2));
		}

		[Fact]
		public void AControllerResetsOnlyOnTheResultsItIsGiven()
		{
			var first = new Leaf(State.Failure, State.Success);
			var selector = new BehaviourTreeNode_Selector { ResetOnExecutionResults = new[] { State.Failure }, Children = new BehaviourTreeNode[] { first, new Leaf(State.Failure) } };
			var tree = new BehaviourTree(selector);
			tree.Initialize();

			Assert.Equal(State.Running, tree.Execute());
			// The single Execute returns Running, and the first leaf has been reset twice by then.
			Assert.Equal(2, first.Resets);
			// Without ResetOnExecutionResults, a selector whose only child fails simply reports
			// Failure.
			Assert.Equal(State.Failure, Run(new BehaviourTreeNode_Selector { Children = new BehaviourTreeNode[] { new Leaf(State.Failure) } }, 1)[0]);
		}
	}
}
