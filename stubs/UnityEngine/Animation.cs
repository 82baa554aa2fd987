// Stand-in for the Unity engine's Animation: named clip states played by game time; nothing is animated.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Named animation states; playing one stops the others. Clip times run on with game time.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> statesOf = new List<AnimationState>();

		public AnimationClip clip { get; set; }

		/// <summary>This animation's states; a copy made by Instantiate first takes fresh states of the same clips.</summary>
		private List<AnimationState> States
		{
			get
			{
				if (this.statesOf.Count > 0 && this.statesOf[0].owner != this)
				{
					this.statesOf = this.statesOf.ConvertAll(s => new AnimationState(this, s.clip, s.name));
				}
				return this.statesOf;
			}
		}

		public AnimationState this[string name]
		{
			get { return this.States.Find(s => s.name == name); }
		}

		/// <summary>Adds the clip as a state of that name, replacing a state of the same name.</summary>
		public void AddClip(AnimationClip clip, string newName)
		{
			this.States.RemoveAll(s => s.name == newName);
			this.States.Add(new AnimationState(this, clip, newName));
		}

		public bool Play()
		{
			return this.clip != null && this.Play(this.clip.name);
		}

		/// <summary>Plays the named state from where it stands (from its start once stopped) and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState other in this.States)
			{
				if (other != state)
				{
					other.enabled = false;
					other.time = 0f;
				}
			}
			if (!state.Running)
			{
				state.time = 0f;
				state.enabled = true;
			}
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			return this.States.GetEnumerator();
		}
	}
}
