// Stand-in for the FMOD event system's EventProject: the groups and events of one loaded project file.
using System.Collections.Generic;

namespace FMOD
{
	public class EventProject
	{
		private readonly Dictionary<string, EventGroup> groups = new Dictionary<string, EventGroup>();

		internal EventProject(EventSystem system, string name)
		{
			this.System = system;
			this.Name = name;
		}

		internal EventSystem System { get; private set; }

		internal string Name { get; private set; }

		internal EventGroup GetOrAddGroup(string path)
		{
			EventGroup group;
			if (!this.groups.TryGetValue(path, out group))
			{
				group = new EventGroup(this, path);
				this.groups.Add(path, group);
			}
			return group;
		}

		/// <summary>Group path inside the project, e.g. "Environment".</summary>
		public RESULT getGroup(string name, bool cacheevents, ref EventGroup group)
		{
			EventGroup found;
			if (!this.groups.TryGetValue(name, out found))
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			group = found;
			return cacheevents ? found.loadEventData() : RESULT.OK;
		}

		/// <summary>Event path inside the project: "group/event", e.g. "Environment/AddMainModule".</summary>
		public RESULT getEvent(string name, EVENT_MODE mode, ref Event ev)
		{
			int slash = name.LastIndexOf('/');
			EventGroup group;
			if (slash < 0 || !this.groups.TryGetValue(name.Substring(0, slash), out group))
			{
				return RESULT.ERR_EVENT_NOTFOUND;
			}
			return group.getEvent(name.Substring(slash + 1), mode, ref ev);
		}
	}
}
