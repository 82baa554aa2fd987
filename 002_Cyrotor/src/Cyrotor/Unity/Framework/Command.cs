namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// A console command registered with the command service under its name.
	/// </summary>
	public class Command
	{
		public Command(string name, string help)
		{
			this.Name = name;
			this.Help = help;
		}

		public string Name { get; private set; }

		public string Help { get; private set; }
	}
}
