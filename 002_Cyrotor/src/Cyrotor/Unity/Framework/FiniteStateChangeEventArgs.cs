/*
 * Carries a change action and the state it concerns to StateChange handlers, and asserts that the
 * state is not null.
 */
using System;

namespace Cyrotor.Unity.Framework
{
	public class FiniteStateChangeEventArgs : EventArgs
	{
		public FiniteStateChangeAction Action
		{
			get;
			private set;
		}

		public FiniteState State
		{
			get;
			private set;
		}

		public FiniteStateChangeEventArgs(FiniteStateChangeAction action, FiniteState state)
		{
			Diagnostics.Assert(state != null);
			this.Action = action;
			this.State = state;
		}
	}
}
