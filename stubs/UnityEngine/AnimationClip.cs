// Stand-in for the Unity engine's AnimationClip: an animation's length and wrap mode; no curves.
namespace UnityEngine
{
	/// <summary>An animation clip: its length in seconds and what it does past its end.</summary>
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}
}
