using System;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// Raised while a game is being created.
	/// </summary>
	public class CreateGameProgressChangeEventArgs : EventArgs
	{
	}
}
