// Stand-in for the Unity engine's AnimationState: the play position of one clip in an Animation.
namespace UnityEngine
{
	/// <summary>The play state of a clip: its time runs on with game time at speed while enabled.</summary>
	public class AnimationState
	{
		private float storedTime;
		private float stamp;
		private bool isEnabled;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			this.wrapMode = clip.wrapMode;
		}

		/// <summary>The Animation these states belong to; a copied Animation makes its own.</summary>
		internal Animation owner;

		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return this.clip.length; } }

		public bool enabled
		{
			get { return this.isEnabled; }
			set
			{
				this.storedTime = this.time;
				this.stamp = Time.time;
				this.isEnabled = value;
			}
		}

		public float time
		{
			get { return this.isEnabled ? this.storedTime + (Time.time - this.stamp) * this.speed : this.storedTime; }
			set
			{
				this.storedTime = value;
				this.stamp = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return this.length > 0f ? this.time / this.length : 0f; }
			set { this.time = value * this.length; }
		}

		/// <summary>Whether the clip is still running: enabled, and looping or not yet past its end.</summary>
		internal bool Running
		{
			get { return this.isEnabled && (this.wrapMode == WrapMode.Loop || this.wrapMode == WrapMode.PingPong || this.wrapMode == WrapMode.ClampForever || this.time < this.length); }
		}
	}
}
