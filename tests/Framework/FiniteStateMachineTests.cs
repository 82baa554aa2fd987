/*
 * Checks when FiniteStateMachine applies a posted change: a change posted while a state runs only
 * takes effect on the next Update. That Update ends the running state normally and begins the
 * posted one with its parameters. Abort ends the current state as aborted and discards the posted
 * change.
 */
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using Xunit;

namespace Tests
{
	public class FiniteStateMachineTests
	{
		/// <summary>
		/// Posts a change to Next each time it runs and records how it was ended.
		/// </summary>
		private class Posting : FiniteState
		{
			public FiniteStateMachine Machine;
			public bool? EndedAborted;

			public override void Run()
			{
				this.Machine.PostStateChange(typeof(Next), "parameter");
			}

			public override void End(bool abort)
			{
				this.EndedAborted = abort;
			}
		}

		private class Next : FiniteState
		{
			public object[] Parameters;

			public override void Begin(params object[] parameters)
			{
				this.Parameters = parameters;
			}
		}

		[Fact]
		public void AStatePostedDuringOneStatesRunEndsThatStateAndBeginsTheNextOnTheFollowingUpdate()
		{
			FiniteStateMachine machine = new FiniteStateMachine();
			Posting posting = new Posting { Machine = machine };
			Next next = new Next();
			List<string> changes = new List<string>();
			machine.StateChange += (sender, e) => changes.Add(e.Action + " " + e.State.GetType().Name);
			machine.RegisterInitialState(posting);
			machine.RegisterState(next);

			// The first Update begins the initial state and runs it, which posts the change
			// without applying it yet.
			machine.Update();
			Assert.Same(posting, machine.CurrentState);
			Assert.Equal(new[] { "Begun Posting" }, changes);

			// The second Update applies the posted change in the order ending, ended, begun, and
			// Posting ends without abort.
			machine.Update();
			Assert.Same(next, machine.CurrentState);
			Assert.Equal(new[] { "Begun Posting", "Ending Posting", "Ended Posting", "Begun Next" }, changes);
			Assert.False(posting.EndedAborted);
			Assert.Equal(new object[] { "parameter" }, next.Parameters);
		}

		[Fact]
		public void AbortEndsTheCurrentStateAsAbortedAndDropsAPostedChange()
		{
			FiniteStateMachine machine = new FiniteStateMachine();
			Posting posting = new Posting { Machine = machine };
			machine.RegisterInitialState(posting);
			machine.RegisterState(new Next());
			machine.Update();

			// Abort ends Posting with abort true and discards the change posted during the first
			// Update, leaving no current state.
			machine.Abort();
			machine.Update();

			Assert.True(posting.EndedAborted);
			Assert.Null(machine.CurrentState);
		}
	}
}
