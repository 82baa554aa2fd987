using System;
using System.Collections.Generic;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Runs one registered state at a time. A posted change is applied at the start of the next
	/// Update, which ends the current state, begins the posted one, then runs it; a later post
	/// before that Update replaces an earlier one. If nothing is posted before the first Update, it
	/// begins the initial state.
	/// </summary>
	public class FiniteStateMachine
	{
		private readonly Dictionary<Type, FiniteState> states = new Dictionary<Type, FiniteState>();
		private FiniteState initialState;
		private FiniteState postedState;
		private object[] postedParameters;

		public event EventHandler<FiniteStateChangeEventArgs> StateChange;

		public FiniteState CurrentState { get; private set; }

		public void RegisterInitialState(FiniteState state)
		{
			this.RegisterState(state);
			this.initialState = state;
		}

		public void RegisterState(FiniteState state)
		{
			this.states.Add(state.GetType(), state);
		}

		public void PostStateChange(Type type, params object[] parameters)
		{
			FiniteState state;
			if (!this.states.TryGetValue(type, out state))
			{
				Diagnostics.LogError("The state '{0}' is not registered.", type);
				return;
			}
			this.postedState = state;
			this.postedParameters = parameters;
		}

		public void Update()
		{
			if (this.postedState == null && this.CurrentState == null && this.initialState != null)
			{
				this.postedState = this.initialState;
				this.postedParameters = new object[0];
			}
			this.initialState = null;
			if (this.postedState != null)
			{
				FiniteState state = this.postedState;
				object[] parameters = this.postedParameters;
				this.postedState = null;
				this.postedParameters = null;
				this.End(false);
				this.CurrentState = state;
				state.Begin(parameters);
				this.OnStateChange(FiniteStateChangeAction.Begun, state);
			}
			if (this.CurrentState != null)
			{
				this.CurrentState.Run();
			}
		}

		/// <summary>
		/// Ends the current state as aborted and drops any posted change.
		/// </summary>
		public void Abort()
		{
			this.postedState = null;
			this.postedParameters = null;
			this.End(true);
		}

		private void End(bool abort)
		{
			FiniteState state = this.CurrentState;
			if (state == null)
			{
				return;
			}
			this.OnStateChange(FiniteStateChangeAction.Ending, state);
			state.End(abort);
			this.CurrentState = null;
			this.OnStateChange(FiniteStateChangeAction.Ended, state);
		}

		private void OnStateChange(FiniteStateChangeAction action, FiniteState state)
		{
			FiniteStateChangeEventArgs e = new FiniteStateChangeEventArgs(action, state);
			state.OnStateChange(e);
			if (this.StateChange != null)
			{
				this.StateChange(this, e);
			}
		}
	}
}
