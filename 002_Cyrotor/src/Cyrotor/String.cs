namespace Cyrotor
{
	/// <summary>
	/// Separator sets used to split lists written in text. Inside the Cyrotor namespaces this class
	/// hides System.String, so it also forwards the System.String members written as String.X there.
	/// </summary>
	public static class String
	{
		public static readonly char[] Separators = new char[] { ' ', ',', ';' };

		public static readonly char[] ExtendedSeparators = new char[] { ' ', ',', ';', '\t', '\r', '\n', '|' };

		public static readonly string Empty = string.Empty;

		public static string Format(string format, params object[] args)
		{
			return string.Format(format, args);
		}
	}
}
