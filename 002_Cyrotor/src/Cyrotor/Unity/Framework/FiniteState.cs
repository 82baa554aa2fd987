/*
 * Abstract base for states with overridable Begin, Run and End hooks, and a StateChange event that
 * code in this assembly raises through OnStateChange.
 */
using System;

namespace Cyrotor.Unity.Framework
{
	public abstract class FiniteState
	{
		public event EventHandler<FiniteStateChangeEventArgs> StateChange;

		public FiniteState()
		{
		}

		~FiniteState()
		{
		}

		public virtual void Begin(params object[] parameters)
		{
		}

		public virtual void End(bool abort)
		{
		}

		public virtual void Run()
		{
		}

		internal void OnStateChange(FiniteStateChangeEventArgs e)
		{
			if (this.StateChange != null)
			{
				this.StateChange(this, e);
			}
		}
	}
}
