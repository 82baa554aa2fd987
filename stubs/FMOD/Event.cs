// Stand-in for the FMOD event system's Event: one instance of an event of a loaded project. It keeps its
// playing, paused, volume, mute, 3D and parameter state; it plays no sound and ends when its length has run out.
using System;
using System.Collections.Generic;

namespace FMOD
{
	public class Event
	{
		private readonly List<EventParameter> parameters = new List<EventParameter>();
		private bool playing;
		private bool paused;
		private VECTOR position;
		private VECTOR velocity;
		private VECTOR orientation;

		internal Event(EventGroup group, string name, int index, int lengthms, string[] parameterNames)
		{
			this.Group = group;
			this.Name = name;
			this.Index = index;
			this.LengthMs = lengthms;
			foreach (string parameterName in parameterNames)
			{
				this.parameters.Add(new EventParameter { Name = parameterName });
			}
		}

		internal EventGroup Group { get; private set; }

		internal string Name { get; private set; }

		internal int Index { get; private set; }

		internal int LengthMs { get; private set; }

		internal double ElapsedMs { get; private set; }

		/// <summary>False once the group's data is freed or its project unloaded.</summary>
		internal bool Valid { get; set; } = true;

		public RESULT start()
		{
			if (!this.Valid)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			this.playing = true;
			this.ElapsedMs = 0;
			this.Group.Project.System.AddPlaying(this);
			return RESULT.OK;
		}

		public RESULT stop(bool immediate = false)
		{
			if (!this.Valid)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			this.playing = false;
			return RESULT.OK;
		}

		public RESULT getState(ref EVENT_STATE state)
		{
			if (!this.Valid)
			{
				state = EVENT_STATE.ERROR;
				return RESULT.ERR_INVALID_HANDLE;
			}
			state = EVENT_STATE.READY;
			if (this.playing)
			{
				state |= EVENT_STATE.PLAYING | EVENT_STATE.CHANNELSACTIVE;
			}
			return RESULT.OK;
		}

		public RESULT getParameter(string name, ref EventParameter parameter)
		{
			if (!this.Valid)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			EventParameter found = this.parameters.Find(p => p.Name == name);
			if (found == null)
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			parameter = found;
			return RESULT.OK;
		}

		/// <summary>Index -1 is the primary parameter, the first one listed for the event.</summary>
		public RESULT getParameterByIndex(int index, ref EventParameter parameter)
		{
			if (!this.Valid)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			if (index == -1)
			{
				index = 0;
			}
			if (index < 0 || index >= this.parameters.Count)
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			parameter = this.parameters[index];
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ref VECTOR position, ref VECTOR velocity)
		{
			if (!this.Valid)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			this.position = position;
			this.velocity = velocity;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ref VECTOR position, ref VECTOR velocity, ref VECTOR orientation)
		{
			this.orientation = orientation;
			return this.set3DAttributes(ref position, ref velocity);
		}

		public RESULT get3DAttributes(ref VECTOR position, ref VECTOR velocity, ref VECTOR orientation)
		{
			position = this.position;
			velocity = this.velocity;
			orientation = this.orientation;
			return this.Valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		/// <summary>Gives the event's index in its group, its name (an unmanaged ANSI string owned by the system) and its length and position.</summary>
		public RESULT getInfo(ref int index, ref IntPtr name, ref EVENT_INFO info)
		{
			if (!this.Valid)
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			index = this.Index;
			name = this.Group.Project.System.NativeName(this.Name);
			info.lengthms = this.LengthMs;
			info.positionms = (int)this.ElapsedMs;
			return RESULT.OK;
		}

		/// <summary>Advances a playing, unpaused event; returns false once it no longer plays.</summary>
		internal bool Advance(double deltaMs)
		{
			if (!this.Valid || !this.playing)
			{
				return false;
			}
			if (!this.paused)
			{
				this.ElapsedMs += deltaMs;
			}
			if (this.LengthMs >= 0 && this.ElapsedMs >= this.LengthMs)
			{
				this.playing = false;
			}
			return this.playing;
		}
	}
}
