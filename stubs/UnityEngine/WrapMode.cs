// Stand-in for the Unity engine's WrapMode: what an animation does past its end.
namespace UnityEngine
{
	/// <summary>What an animation does past its end.</summary>
	public enum WrapMode
	{
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
	}
}
