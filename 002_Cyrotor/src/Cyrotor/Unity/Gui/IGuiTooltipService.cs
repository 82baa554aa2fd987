using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Gui
{
	/// <summary>
	/// Shows one tooltip of a class after the hover delay, and hides it.
	/// </summary>
	public interface IGuiTooltipService : IService
	{
		void HideTooltip();

		void ShowTooltip(StaticString tooltipClass, string content, object context, float depth = 0);

		bool TryGetGuiTooltipByClass(StaticString guiTooltipClass, out GuiTooltipPanel guiTooltip);
	}
}
