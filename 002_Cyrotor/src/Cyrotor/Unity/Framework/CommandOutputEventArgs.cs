using System;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Carries the text a command has written.
	/// </summary>
	public class CommandOutputEventArgs : EventArgs
	{
		public CommandOutputEventArgs(string output)
		{
			this.Output = output;
		}

		public string Output { get; private set; }
	}
}
