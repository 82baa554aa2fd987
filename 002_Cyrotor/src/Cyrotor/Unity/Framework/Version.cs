namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// The application's version, as set by the application and stored in saved games.
	/// </summary>
	public class Version
	{
		public int Major;
		public int Minor;
		public int Revision;
		public int Serial;
		public string Label;
		public bool Public;

		public override string ToString()
		{
			return string.Format("{0} {1}.{2}.{3}.{4}", this.Label, this.Major, this.Minor, this.Revision, this.Serial);
		}
	}
}
