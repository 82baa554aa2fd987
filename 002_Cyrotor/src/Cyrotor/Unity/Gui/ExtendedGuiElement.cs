using UnityEngine;

namespace Cyrotor.Unity.Gui
{
	/// <summary>
	/// A gui element that also stands for a symbol: its text (or localization key, starting with
	/// '%') and the color it is written in.
	/// </summary>
	public class ExtendedGuiElement : GuiElement
	{
		public Color Color { get; set; }

		public string SymbolString { get; set; }
	}
}
