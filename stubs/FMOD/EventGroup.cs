// Stand-in for the FMOD event system's EventGroup: a named set of events of a project, whose data is loaded
// and freed as a whole. Fetching an event loads the data on demand, as the real system does.
using System.Collections.Generic;

namespace FMOD
{
	public class EventGroup
	{
		private readonly List<(string Name, int LengthMs, string[] Parameters)> events = new List<(string, int, string[])>();
		private readonly List<Event> instances = new List<Event>();

		internal EventGroup(EventProject project, string path)
		{
			this.Project = project;
			this.Path = path;
		}

		internal EventProject Project { get; private set; }

		/// <summary>Path of the group inside its project, e.g. "Environment".</summary>
		internal string Path { get; private set; }

		internal bool IsLoaded { get; private set; }

		internal void Declare(string name, int lengthms, string[] parameters)
		{
			this.events.Add((name, lengthms, parameters));
		}

		public RESULT loadEventData()
		{
			this.IsLoaded = true;
			return RESULT.OK;
		}

		/// <summary>Frees the data; the event instances fetched from this group become invalid handles.</summary>
		public RESULT freeEventData()
		{
			foreach (Event instance in this.instances)
			{
				instance.Valid = false;
			}
			this.instances.Clear();
			this.IsLoaded = false;
			return RESULT.OK;
		}

		/// <summary>Fetches a new instance of the event of that name in this group.</summary>
		public RESULT getEvent(string name, EVENT_MODE mode, ref Event ev)
		{
			int index = this.events.FindIndex(e => e.Name == name);
			if (index < 0)
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			this.IsLoaded = true;
			var description = this.events[index];
			ev = new Event(this, name, index, description.LengthMs, description.Parameters);
			this.instances.Add(ev);
			return RESULT.OK;
		}
	}
}
