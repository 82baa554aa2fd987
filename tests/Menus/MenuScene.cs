using System.Linq;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// The gui of the boot scene, used with the engine stand-in's mouse.
	/// </summary>
	internal static class MenuScene
	{
		/// <summary>
		/// Presses the control of the panel that calls the named handler, through the age manager: the
		/// mouse moves onto it, then the left button goes down and up.
		/// </summary>
		public static void Click(Component panel, string handler)
		{
			AgeControl control = panel.GetComponentsInChildren<AgeControl>(true).First(c => (c is AgeControlButton && ((AgeControlButton)c).OnActivateMethod == handler) || (c is AgeControlToggle && ((AgeControlToggle)c).OnSwitchMethod == handler));
			Rect position;
			control.GetComponent<AgeTransform>().ComputeGlobalPosition(out position);
			Host.MousePosition = new Vector3(position.x + position.width / 2f, Screen.height - position.y - position.height / 2f, 0f);
			Host.RunFrame();
			Host.SetMouseButton(0, true);
			Host.RunFrame();
			Host.SetMouseButton(0, false);
			Host.RunFrames(3);
		}
	}
}
