// Stand-in for the Unity engine's UnityEngine.Rendering namespace: the game imports it but uses none of its types.
namespace UnityEngine.Rendering
{
	public static class RenderingPlaceholder
	{
	}
}
