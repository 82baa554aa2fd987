// Stand-in for the Unity engine's Time: simulated, deterministic frame time kept by the Host.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Scaled seconds since the start, at the beginning of this frame.</summary>
		public static float time
		{
			get { return Host.inFixedUpdate ? Host.fixedTime : Host.time; }
		}

		/// <summary>Scaled seconds of this frame (the fixed step inside FixedUpdate).</summary>
		public static float deltaTime
		{
			get { return Host.inFixedUpdate ? Host.fixedDeltaTime : Host.FrameDeltaTime * Host.timeScale; }
		}

		public static float unscaledDeltaTime
		{
			get { return Host.FrameDeltaTime; }
		}

		public static float timeScale
		{
			get { return Host.timeScale; }
			set { Host.timeScale = value; }
		}

		public static float realtimeSinceStartup
		{
			get { return Host.realtime; }
		}

		public static int frameCount
		{
			get { return Host.frameCount; }
		}

		public static float fixedDeltaTime
		{
			get { return Host.fixedDeltaTime; }
			set { Host.fixedDeltaTime = value; }
		}
	}
}
