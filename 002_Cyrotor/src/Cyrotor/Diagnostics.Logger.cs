namespace Cyrotor
{
	public static partial class Diagnostics
	{
		/// <summary>
		/// The logging half of Diagnostics, for callers that write Diagnostics.Logger.LogX.
		/// </summary>
		public static class Logger
		{
			public static void Log(string format, params object[] args)
			{
				Diagnostics.Log(format, args);
			}

			public static void LogError(string format, params object[] args)
			{
				Diagnostics.LogError(format, args);
			}

			public static void LogWarning(string format, params object[] args)
			{
				Diagnostics.LogWarning(format, args);
			}
		}
	}
}
