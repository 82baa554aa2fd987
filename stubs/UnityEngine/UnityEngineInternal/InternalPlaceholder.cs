// Stand-in for the Unity engine's UnityEngineInternal namespace: the game imports it but uses none of its types.
namespace UnityEngineInternal
{
	public static class InternalPlaceholder
	{
	}
}
