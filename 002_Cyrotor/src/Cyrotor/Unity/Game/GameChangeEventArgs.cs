using System;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// What happened to a game (created, releasing, released) and that game.
	/// </summary>
	public class GameChangeEventArgs : EventArgs
	{
		public GameChangeEventArgs(GameChangeAction action, IGame game)
		{
			this.Action = action;
			this.Game = game;
		}

		public GameChangeAction Action { get; private set; }

		public IGame Game { get; private set; }
	}
}
