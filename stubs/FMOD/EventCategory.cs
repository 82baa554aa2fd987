// Stand-in for the FMOD event system's EventCategory: a named volume, pause and mute setting.
namespace FMOD
{
	public class EventCategory
	{
		private float volume = 1f;
		private bool mute;

		internal EventCategory(string name)
		{
			this.Name = name;
		}

		internal string Name { get; private set; }

		public RESULT getVolume(ref float volume)
		{
			volume = this.volume;
			return RESULT.OK;
		}

		public RESULT setVolume(float volume)
		{
			if (volume < 0f || volume > 1f)
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			this.volume = volume;
			return RESULT.OK;
		}

		public RESULT setMute(bool mute)
		{
			this.mute = mute;
			return RESULT.OK;
		}
	}
}
