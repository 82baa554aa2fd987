/*
 * When a module toggle is clicked, starts the modifiers of the module panel and of its timer with
 * the toggle's state, so both follow the toggle together.
 */
using UnityEngine;

public class MajorModulePanel : GuiPanel
{
	[SerializeField]
	private AgeTransform modulePanel;
	[SerializeField]
	private AgeTransform moduleTimer;

	private void OnModuleButton(GameObject obj)
	{
		AgeControlToggle agePanel = obj.GetComponent<AgeControlToggle>();

		this.modulePanel.StartAllModifiers(agePanel.State, false);
		this.moduleTimer.StartAllModifiers(agePanel.State, false);
	}
}
