// Stand-in for the Unity engine's ParticleSystem: play state and timing kept; no particle is drawn.
namespace UnityEngine
{
	/// <summary>
	/// A particle effect's play state. A system that does not loop stops playing once its
	/// duration and the last particles' lifetime have passed in game time.
	/// </summary>
	public class ParticleSystem : Component
	{
		private bool playing;
		private float startTime;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startLifetime { get; set; } = 5f;

		public bool isPlaying
		{
			get { return this.playing && (this.loop || Time.time - this.startTime < this.duration + this.startLifetime); }
		}

		public void Play()
		{
			this.Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in this.Systems(withChildren))
			{
				if (!system.isPlaying)
				{
					system.playing = true;
					system.startTime = Time.time;
				}
			}
		}

		public void Stop()
		{
			this.Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in this.Systems(withChildren))
			{
				system.playing = false;
			}
		}

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? this.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
