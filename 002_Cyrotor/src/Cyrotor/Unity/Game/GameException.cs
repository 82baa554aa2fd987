using System;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// An error while creating or running a game.
	/// </summary>
	public class GameException : Exception
	{
		public GameException(string message)
			: base(message)
		{
		}

		public GameException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
