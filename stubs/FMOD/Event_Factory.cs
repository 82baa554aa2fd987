// Stand-in for the FMOD event system's factory, which creates the EventSystem.
namespace FMOD
{
	public static class Event_Factory
	{
		public static RESULT EventSystem_Create(ref EventSystem eventsystem)
		{
			eventsystem = new EventSystem();
			return RESULT.OK;
		}
	}
}
