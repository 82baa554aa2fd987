namespace Cyrotor
{
	public static partial class Diagnostics
	{
		/// <summary>
		/// The logging half of Diagnostics, for callers that write Diagnostics.Logger.LogX.
		/// </summary>
		public static class Logger
		{
			public static void LogWarning(string format, params object[] args)
			{
				Diagnostics.LogWarning(format, args);
			}
		}
	}
}
