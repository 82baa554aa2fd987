// Stand-in for the FMOD event system's EVENT_STATE flags.
using System;

namespace FMOD
{
	[Flags]
	public enum EVENT_STATE
	{
		READY = 1,
		ERROR = 4,
		PLAYING = 8,
		CHANNELSACTIVE = 16,
		STARVING = 64
	}
}
