// Stand-in for the Unity engine's Coroutine: a running IEnumerator stepped by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		internal bool done;

		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitingFor;
		private int waitFrame;
		private float waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.Owner = owner;
			this.stack.Push(routine);
		}

		/// <summary>Whether what the coroutine last yielded is over, in the given phase of the frame.</summary>
		internal bool IsReady(Host.Phase phase)
		{
			if (this.done)
			{
				return false;
			}
			if (this.waitingFor is WaitForEndOfFrame)
			{
				return phase == Host.Phase.EndOfFrame;
			}
			if (this.waitingFor is WaitForFixedUpdate)
			{
				return phase == Host.Phase.Fixed && Time.frameCount > this.waitFrame;
			}
			if (phase != Host.Phase.Update)
			{
				return false;
			}
			if (this.waitingFor is Coroutine)
			{
				return ((Coroutine)this.waitingFor).done;
			}
			if (this.waitingFor is WaitForSeconds)
			{
				return Time.frameCount > this.waitFrame && Time.time >= this.waitUntil;
			}
			return Time.frameCount > this.waitFrame;
		}

		/// <summary>Runs the routine up to its next yield that waits, going into nested enumerators; once done, resumes the coroutines waiting for it.</summary>
		internal void Step()
		{
			while (!this.done)
			{
				if (this.stack.Count == 0)
				{
					this.done = true;
					break;
				}
				IEnumerator top = this.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					this.done = true;
					break;
				}
				if (!moved)
				{
					this.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					this.stack.Push((IEnumerator)current);
					continue;
				}
				if (current is WWW || current is AsyncOperation || (current is Coroutine && ((Coroutine)current).done))
				{
					continue;
				}
				this.waitingFor = current;
				this.waitFrame = Time.frameCount;
				if (current is WaitForSeconds)
				{
					this.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
				}
				return;
			}
			foreach (Coroutine waiter in Host.coroutines.ToArray())
			{
				if (!waiter.done && waiter.waitingFor == (object)this)
				{
					waiter.waitingFor = null;
					waiter.Step();
				}
			}
		}
	}
}
