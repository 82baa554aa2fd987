namespace Cyrotor.Unity.Framework
{
	public partial class Manager
	{
		/// <summary>
		/// Error codes given to SetLastError; 0 is success.
		/// </summary>
		public class ErrorState
		{
			public const int None = 0;
			public const int OngoingLongProcess = 1;
			public const int MissingResources = 2;
		}
	}
}
