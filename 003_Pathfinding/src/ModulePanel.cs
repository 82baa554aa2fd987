/*
 * Shows a context panel over a clicked module. DisplayForModule stores the module, shows the
 * destroy group for minor or major modules, pins the panel to the module's transform and shows it.
 * Removing asks for confirmation and hides the panel at once; the stored module is removed only on
 * Yes. Any in-game mouse click closes the panel, through a subscription made on load.
 */
using System.Collections;
using Cyrotor.Extensions;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;
using Cyrotor.Unity.View;
using UnityEngine;

public class ModulePanel : SingletonGuiPanel
{
	[SerializeField]
	private AgeTransform majorModuleDestroyGroup;

	[SerializeField]
	private AgeTransform minorModuleDestroyGroup;

	private Module module;

	public void DisplayForModule(Module module)
	{
		this.module = module;
	
		this.minorModuleDestroyGroup.Visible = module is MinorModule;
		this.majorModuleDestroyGroup.Visible = module is MajorModule;

		GetComponent<GamePositionSync>().GameEntityTfm = module.transform;

		Show();
	}

	protected override IEnumerator OnLoad()
	{
		yield return base.OnLoad();

		IGameEventService gameEventManager = Cyrotor.Unity.Framework.Services.GetService<IGameEventService>();

		gameEventManager.OnInGameClickDown += OnInGameClickDown;
	}
	
	private void OnRemoveButtonClick()
	{
		// Hiding does not clear the stored module, so the confirmation callback can still remove
		// it after the panel is gone.
		SingletonManager.Get<RequesterPanel>(true).SetContentAndShow("%DestroyModuleConfirm", OnConfirmRemove, RequesterPanel.ButtonsMode.YesNo);
		Hide(false);
	}

	private void OnConfirmRemove(RequesterPanel.Result result)
	{
		if (result == RequesterPanel.Result.Yes)
			module.Remove();
	}

	private void OnInGameClickDown(MouseButton mouseButton)
	{
		// Close panel on any mouse Click
		Hide(true);
	}
}
