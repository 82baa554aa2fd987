// Stand-in for the Unity engine's AnimationCurve: keys joined by cubic Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A curve through keys sorted by time; between two keys it follows the cubic Hermite
	/// segment given by their tangents, and it holds the end values outside them.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		private readonly List<Keyframe> keyList = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return this.keyList.ToArray(); }
			set
			{
				this.keyList.Clear();
				if (value != null)
				{
					this.keyList.AddRange(value);
					this.keyList.Sort((a, b) => a.time.CompareTo(b.time));
				}
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public float Evaluate(float time)
		{
			int count = this.keyList.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (time <= this.keyList[0].time)
			{
				return this.keyList[0].value;
			}
			if (time >= this.keyList[count - 1].time)
			{
				return this.keyList[count - 1].value;
			}
			int i = 1;
			while (this.keyList[i].time < time)
			{
				i++;
			}
			Keyframe k0 = this.keyList[i - 1];
			Keyframe k1 = this.keyList[i];
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
			{
				return k0.value;
			}
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * m1;
		}
	}
}
