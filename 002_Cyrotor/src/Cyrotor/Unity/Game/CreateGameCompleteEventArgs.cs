using System;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// The end of a game creation: the game made, or the exception that stopped it, or a cancel.
	/// </summary>
	public class CreateGameCompleteEventArgs : EventArgs
	{
		public CreateGameCompleteEventArgs(IGame game, Exception exception, bool cancelled)
		{
			this.Game = game;
			this.Exception = exception;
			this.Cancelled = cancelled;
		}

		public CreateGameCompleteEventArgs(Exception exception, bool cancelled)
			: this(null, exception, cancelled)
		{
		}

		public bool Cancelled { get; private set; }

		public Exception Exception { get; private set; }

		public IGame Game { get; private set; }
	}
}
