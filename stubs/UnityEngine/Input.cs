// Stand-in for the Unity engine's Input: keyboard and mouse state fed by the Host.
namespace UnityEngine
{
	public static class Input
	{
		private const int MouseButtons = 7;

		private static readonly bool[] buttonsHeld = new bool[MouseButtons];
		private static readonly bool[] buttonsDown = new bool[MouseButtons];
		private static readonly bool[] buttonsUp = new bool[MouseButtons];

		public static Vector3 mousePosition
		{
			get { return Host.MousePosition; }
		}

		public static string inputString
		{
			get { return Host.InputString ?? string.Empty; }
		}

		public static bool anyKeyDown
		{
			get { return Host.keysDown.Count > 0 || System.Array.IndexOf(Input.buttonsDown, true) >= 0; }
		}

		public static bool GetKey(KeyCode key)
		{
			return Host.keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Host.keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return Host.keysUp.Contains(key);
		}

		/// <summary>An axis fed by the host, such as "Mouse ScrollWheel"; 0 when not fed.</summary>
		public static float GetAxis(string axisName)
		{
			float value;
			// An axis name the host never fed gives 0 here, whereas Unity throws an
			// ArgumentException for an axis that is not set up in the project's input settings.
			return Host.axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetMouseButton(int button)
		{
			return Input.buttonsHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return Input.buttonsDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return Input.buttonsUp[button];
		}

		internal static void SetMouseButton(int button, bool down)
		{
			if (Input.buttonsHeld[button] != down)
			{
				Input.buttonsHeld[button] = down;
				(down ? Input.buttonsDown : Input.buttonsUp)[button] = true;
			}
		}

		internal static void ClearMouseEdges()
		{
			System.Array.Clear(Input.buttonsDown, 0, MouseButtons);
			System.Array.Clear(Input.buttonsUp, 0, MouseButtons);
		}

		internal static void ClearMouse()
		{
			Input.ClearMouseEdges();
			System.Array.Clear(Input.buttonsHeld, 0, MouseButtons);
		}
	}
}
