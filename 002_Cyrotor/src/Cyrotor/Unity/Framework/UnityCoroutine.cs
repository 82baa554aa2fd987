using System;
using System.Collections;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// A coroutine whose first step runs at once and whose later steps run over the player loop,
	/// through its owner's StartCoroutine; the values it yields (null, WaitForSeconds...) are
	/// handed to the engine. It can still be driven to the end by hand with RunUntilIsFinished.
	/// </summary>
	public class UnityCoroutine : Cyrotor.Coroutine
	{
		private UnityCoroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
			: base(enumerator, exceptionHandler)
		{
		}

		public static UnityCoroutine StartCoroutine(UnityEngine.MonoBehaviour owner, IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			UnityCoroutine coroutine = new UnityCoroutine(enumerator, exceptionHandler);
			coroutine.Run();
			if (!coroutine.IsFinished)
			{
				owner.StartCoroutine(coroutine.RunOverPlayerLoop());
			}
			return coroutine;
		}

		private IEnumerator RunOverPlayerLoop()
		{
			while (!this.IsFinished)
			{
				yield return this.Current;
				if (!this.IsFinished)
				{
					this.Run();
				}
			}
		}
	}
}
