// Stand-in for the Unity engine's GL: the low-level matrix and viewport state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keeps the current projection matrix, its stack and the viewport; draws nothing.</summary>
	public static class GL
	{
		private static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();
		private static Matrix4x4 projection = Matrix4x4.identity;
		private static Rect viewport;

		public static void PushMatrix()
		{
			stack.Push(projection);
		}

		public static void PopMatrix()
		{
			projection = stack.Pop();
		}

		/// <summary>Maps pixel coordinates of the given area to the screen.</summary>
		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			projection = Matrix4x4.Ortho(left, right, bottom, top, -1f, 100f);
		}

		public static void Viewport(Rect pixelRect)
		{
			viewport = pixelRect;
		}
	}
}
