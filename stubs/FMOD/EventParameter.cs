// Stand-in for the FMOD event system's EventParameter: a named value of one event instance.
namespace FMOD
{
	public class EventParameter
	{
		private float value;

		internal string Name { get; set; }

		internal bool KeyedOff { get; private set; }

		public RESULT setValue(float value)
		{
			this.value = value;
			return RESULT.OK;
		}

		public RESULT getValue(ref float value)
		{
			value = this.value;
			return RESULT.OK;
		}

		public RESULT keyOff()
		{
			this.KeyedOff = true;
			return RESULT.OK;
		}
	}
}
