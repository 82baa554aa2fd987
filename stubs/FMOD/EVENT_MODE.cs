// Stand-in for the FMOD event system's EVENT_MODE (how an event is fetched).
namespace FMOD
{
	public enum EVENT_MODE
	{
		DEFAULT = 0,
		NONBLOCKING = 1
	}
}
