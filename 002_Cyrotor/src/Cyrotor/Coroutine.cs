using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Unity.Framework;

namespace Cyrotor
{
	/// <summary>
	/// A coroutine stepped by hand. A yielded IEnumerator runs nested in place; any other yielded
	/// value ends the step and stays in Current. An exception finishes the coroutine and is kept in
	/// LastException.
	/// </summary>
	public class Coroutine
	{
		private readonly Stack<IEnumerator> enumerators = new Stack<IEnumerator>();
		private readonly EventHandler<CoroutineExceptionEventArgs> exceptionHandler;

		protected Coroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
		{
			this.enumerators.Push(enumerator);
			this.exceptionHandler = exceptionHandler;
		}

		public object Current { get; private set; }

		public bool IsFinished { get; private set; }

		public Exception LastException { get; private set; }

		/// <summary>
		/// Runs the first step at once, so a coroutine that never yields is finished on return.
		/// </summary>
		public static Coroutine StartCoroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
		{
			Coroutine coroutine = new Coroutine(enumerator, exceptionHandler);
			coroutine.Run();
			return coroutine;
		}

		public void Run()
		{
			while (this.enumerators.Count > 0)
			{
				IEnumerator enumerator = this.enumerators.Peek();
				try
				{
					if (!enumerator.MoveNext())
					{
						this.enumerators.Pop();
						continue;
					}
				}
				catch (Exception exception)
				{
					this.Fail(exception);
					return;
				}
				IEnumerator nested = enumerator.Current as IEnumerator;
				if (nested != null)
				{
					this.enumerators.Push(nested);
					continue;
				}
				this.Current = enumerator.Current;
				return;
			}
			this.Current = null;
			this.IsFinished = true;
		}

		public void RunUntilIsFinished()
		{
			while (!this.IsFinished)
			{
				this.Run();
			}
		}

		private void Fail(Exception exception)
		{
			this.enumerators.Clear();
			this.Current = null;
			this.IsFinished = true;
			this.LastException = exception;
			if (this.exceptionHandler != null)
			{
				this.exceptionHandler(this, new CoroutineExceptionEventArgs(exception));
			}
			else
			{
				Diagnostics.LogError("A coroutine has raised an exception: {0}", exception);
			}
		}
	}
}
