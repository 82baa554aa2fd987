// Stand-in for the FMOD event system's EVENT_INFO: what Event.getInfo tells of an event.
namespace FMOD
{
	public struct EVENT_INFO
	{
		/// <summary>Length in milliseconds; -1 for an event that loops until stopped.</summary>
		public int lengthms;

		public int positionms;
	}
}
