// Stand-in for the FMOD event system (the Designer "event system" API): loads project files, hands out
// event instances, categories and reverb presets, and advances playing events in update(). No sound is made.
//
// A project file stands for the built project: a text file, the project named after the file (Master.txt
// gives "Master"), one entry a line, '#' starting a comment:
//   <group path>/<event> [length in ms, -1 loops; 0 when left out] [parameter names...]
//   category <name>
//   reverb <name>
// Events are then named "<project>/<group path>/<event>", e.g. "Master/Environment/AddMainModule".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace FMOD
{
	public class EventSystem
	{
		private readonly Dictionary<string, EventProject> projects = new Dictionary<string, EventProject>();
		private readonly Dictionary<string, EventCategory> categories = new Dictionary<string, EventCategory>();
		private readonly List<string> reverbPresets = new List<string>();
		private readonly Dictionary<string, IntPtr> nativeNames = new Dictionary<string, IntPtr>();
		private readonly List<Event> playing = new List<Event>();
		private readonly Stopwatch clock = new Stopwatch();
		private VECTOR[] listeners = new VECTOR[4];
		private REVERB_PROPERTIES ambientReverb = new REVERB_PROPERTIES { Environment = -1 };
		private bool initialized;

		internal EventSystem()
		{
			this.categories.Add("master", new EventCategory("master"));
		}

		public RESULT init(int maxchannels)
		{
			if (this.initialized)
			{
				return RESULT.ERR_INITIALIZED;
			}
			this.initialized = true;
			this.clock.Start();
			return RESULT.OK;
		}

		public RESULT load(string filename, ref EventProject project)
		{
			if (!this.initialized)
			{
				return RESULT.ERR_UNINITIALIZED;
			}
			if (!File.Exists(filename))
			{
				return RESULT.ERR_FILE_NOTFOUND;
			}
			string name = Path.GetFileNameWithoutExtension(filename);
			if (this.projects.ContainsKey(name))
			{
				return RESULT.ERR_INITIALIZED;
			}
			EventProject loaded = new EventProject(this, name);
			foreach (string rawLine in File.ReadAllLines(filename))
			{
				string line = rawLine.Split('#')[0].Trim();
				if (line.Length == 0)
				{
					continue;
				}
				string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (tokens[0] == "category" && tokens.Length == 2)
				{
					if (!this.categories.ContainsKey(tokens[1]))
					{
						this.categories.Add(tokens[1], new EventCategory(tokens[1]));
					}
					continue;
				}
				if (tokens[0] == "reverb" && tokens.Length == 2)
				{
					this.reverbPresets.Add(tokens[1]);
					continue;
				}
				int slash = tokens[0].LastIndexOf('/');
				if (slash <= 0)
				{
					return RESULT.ERR_FILE_BAD;
				}
				int lengthms = 0;
				int first = 1;
				if (tokens.Length > 1 && int.TryParse(tokens[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out lengthms))
				{
					first = 2;
				}
				string[] parameters = new string[tokens.Length - first];
				Array.Copy(tokens, first, parameters, 0, parameters.Length);
				loaded.GetOrAddGroup(tokens[0].Substring(0, slash)).Declare(tokens[0].Substring(slash + 1), lengthms, parameters);
			}
			this.projects.Add(name, loaded);
			project = loaded;
			return RESULT.OK;
		}

		/// <summary>Full event name: "project/group path/event".</summary>
		public RESULT getEvent(string name, EVENT_MODE mode, ref Event ev)
		{
			EventProject project;
			string rest;
			RESULT result = this.FindProject(name, out project, out rest);
			return result != RESULT.OK ? result : project.getEvent(rest, mode, ref ev);
		}

		/// <summary>Full group name: "project/group path".</summary>
		public RESULT getGroup(string name, bool cacheevents, ref EventGroup group)
		{
			EventProject project;
			string rest;
			RESULT result = this.FindProject(name, out project, out rest);
			return result != RESULT.OK ? result : project.getGroup(rest, cacheevents, ref group);
		}

		public RESULT getCategory(string name, ref EventCategory category)
		{
			if (!this.initialized)
			{
				return RESULT.ERR_UNINITIALIZED;
			}
			EventCategory found;
			if (!this.categories.TryGetValue(name, out found))
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			category = found;
			return RESULT.OK;
		}

		public RESULT getReverbPreset(string name, ref REVERB_PROPERTIES properties)
		{
			int index = this.reverbPresets.IndexOf(name);
			if (index < 0)
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			properties.Environment = index;
			return RESULT.OK;
		}

		public RESULT setReverbAmbientProperties(ref REVERB_PROPERTIES properties)
		{
			if (properties.Environment < -1 || properties.Environment >= this.reverbPresets.Count)
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			this.ambientReverb = properties;
			return RESULT.OK;
		}

		public RESULT set3DNumListeners(int numlisteners)
		{
			if (numlisteners < 1)
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			Array.Resize(ref this.listeners, numlisteners * 4);
			return RESULT.OK;
		}

		public RESULT set3DListenerAttributes(int listener, ref VECTOR position, ref VECTOR velocity, ref VECTOR forward, ref VECTOR up)
		{
			if (listener < 0 || listener * 4 >= this.listeners.Length)
			{
				return RESULT.ERR_INVALID_PARAM;
			}
			this.listeners[listener * 4] = position;
			this.listeners[(listener * 4) + 1] = velocity;
			this.listeners[(listener * 4) + 2] = forward;
			this.listeners[(listener * 4) + 3] = up;
			return RESULT.OK;
		}

		/// <summary>Advances the playing events by the real time since the last update; events whose length has run out stop.</summary>
		public RESULT update()
		{
			if (!this.initialized)
			{
				return RESULT.ERR_UNINITIALIZED;
			}
			double deltaMs = this.clock.Elapsed.TotalMilliseconds;
			this.clock.Restart();
			this.playing.RemoveAll(ev => !ev.Advance(deltaMs));
			return RESULT.OK;
		}

		internal void AddPlaying(Event ev)
		{
			if (!this.playing.Contains(ev))
			{
				this.playing.Add(ev);
			}
		}

		internal IntPtr NativeName(string name)
		{
			IntPtr pointer;
			if (!this.nativeNames.TryGetValue(name, out pointer))
			{
				pointer = Marshal.StringToHGlobalAnsi(name);
				this.nativeNames.Add(name, pointer);
			}
			return pointer;
		}

		private RESULT FindProject(string name, out EventProject project, out string rest)
		{
			project = null;
			rest = null;
			if (!this.initialized)
			{
				return RESULT.ERR_UNINITIALIZED;
			}
			int slash = name == null ? -1 : name.IndexOf('/');
			if (slash < 0 || !this.projects.TryGetValue(name.Substring(0, slash), out project))
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			rest = name.Substring(slash + 1);
			return RESULT.OK;
		}
	}
}
