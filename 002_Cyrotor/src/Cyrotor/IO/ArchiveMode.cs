namespace Cyrotor.IO
{
	/// <summary>
	/// How an <see cref="Archive"/> is opened.
	/// </summary>
	public enum ArchiveMode
	{
		/// <summary>Reads the entries of an existing archive.</summary>
		ReadOnly,

		/// <summary>Creates (or overwrites) the archive; entries are written as they are added.</summary>
		Create,
	}
}
