// Stand-in for the Unity engine's Cursor: the hardware cursor's image and visibility (kept, not drawn).
namespace UnityEngine
{
	public static class Cursor
	{
		internal static Texture2D texture;

		internal static Vector2 hotspot;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
		}
	}
}
