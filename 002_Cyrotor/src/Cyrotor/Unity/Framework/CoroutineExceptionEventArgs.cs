using System;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// The exception that ended a coroutine.
	/// </summary>
	public class CoroutineExceptionEventArgs : EventArgs
	{
		public CoroutineExceptionEventArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; private set; }
	}
}
