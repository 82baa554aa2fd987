// Stand-in for the FMOD wrapper's RESULT: the code every FMOD call returns.
namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_EVENT_FAILED,
		ERR_EVENT_NOTFOUND,
		ERR_FILE_BAD,
		ERR_FILE_NOTFOUND,
		ERR_INITIALIZED,
		ERR_INVALID_HANDLE,
		ERR_INVALID_PARAM,
		ERR_UNINITIALIZED
	}
}
