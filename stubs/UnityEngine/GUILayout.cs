// Stand-in for the Unity engine's GUILayout: immediate-mode GUI controls; nothing is drawn, and a button answers the host's press.
namespace UnityEngine
{
	public static class GUILayout
	{
		/// <summary>True during the OnGUI pass that follows Host.PressGuiButton with this text; false otherwise.</summary>
		public static bool Button(string text)
		{
			return Host.guiButtonsPressed.Contains(text);
		}
	}
}
