// Stand-in for the FMOD wrapper's Error helper: a readable text for each RESULT.
namespace FMOD
{
	public static class Error
	{
		public static string String(RESULT errcode)
		{
			switch (errcode)
			{
				case RESULT.OK: return "No errors.";
				case RESULT.ERR_EVENT_FAILED: return "An event failed to be retrieved.";
				case RESULT.ERR_EVENT_NOTFOUND: return "The requested event, group, category or parameter was not found.";
				case RESULT.ERR_FILE_BAD: return "Error loading file.";
				case RESULT.ERR_FILE_NOTFOUND: return "File not found.";
				case RESULT.ERR_INITIALIZED: return "Cannot call this command after the system is initialized.";
				case RESULT.ERR_INVALID_HANDLE: return "An invalid object handle was used.";
				case RESULT.ERR_INVALID_PARAM: return "An invalid parameter was passed to this function.";
				case RESULT.ERR_UNINITIALIZED: return "The system has not been initialized.";
				default: return "Unknown error.";
			}
		}
	}
}
