// Stand-in for the Unity engine's CursorMode: how a cursor image is shown.
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto,
	}
}
