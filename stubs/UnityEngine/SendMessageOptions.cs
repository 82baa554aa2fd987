// Stand-in for the Unity engine's SendMessageOptions: whether a message must find a receiver.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}
}
