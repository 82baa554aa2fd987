// Stand-in for the Unity engine's MonoBehaviour: base of scripts run by the player loop (messages, coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;

		internal void Activate()
		{
			if (!this.awoken)
			{
				this.awoken = true;
				Host.CallMagic(this, "Awake");
			}
			if (this.enabled && !this.onEnableCalled && !this.destroyed && this.gameObject.activeInHierarchy)
			{
				this.onEnableCalled = true;
				Host.CallMagic(this, "OnEnable");
			}
		}

		internal void Deactivate()
		{
			Host.StopCoroutines(this, null);
			if (this.onEnableCalled)
			{
				this.onEnableCalled = false;
				Host.CallMagic(this, "OnDisable");
			}
		}

		internal override void EnabledChanged()
		{
			if (!this.awoken || this.destroyed || !this.gameObject.activeInHierarchy)
			{
				return;
			}
			if (this.enabled)
			{
				this.Activate();
			}
			else if (this.onEnableCalled)
			{
				this.onEnableCalled = false;
				Host.CallMagic(this, "OnDisable");
			}
		}

		internal override void DestroyNow()
		{
			this.Deactivate();
			Host.CancelInvokes(this, null);
			if (this.awoken)
			{
				Host.CallMagic(this, "OnDestroy");
			}
			base.DestroyNow();
		}

		/// <summary>Starts a coroutine: it runs at once up to its first yield, then on through the player loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!this.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + this.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine);
			Host.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			Host.StopCoroutines(this, null);
		}

		/// <summary>Calls the named method after <paramref name="time"/> seconds of scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			Host.invokes.Add(new Host.PendingInvoke(this, methodName, Time.time + time, -1f));
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.invokes.Add(new Host.PendingInvoke(this, methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke(string methodName)
		{
			Host.CancelInvokes(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Host.invokes.Exists(i => i.Target == this && i.MethodName == methodName);
		}
	}
}
