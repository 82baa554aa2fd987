// Stand-in for the Unity engine's GUILayout: immediate-mode GUI controls; nothing is drawn or clicked.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static bool Button(string text)
		{
			return false;
		}
	}
}
