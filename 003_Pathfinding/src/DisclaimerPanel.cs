/*
 * Agreeing stores "Y" under the disclaimer key in the registry and hides the panel; refusing quits
 * the application.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class DisclaimerPanel : SingletonGuiPanel
{
	public static readonly StaticString RegistryDisclaimerAcceptedKey = "Options/Misc/DisclaimerAccepted";

	private void OnAgreeButtonClick()
	{
		Cyrotor.Unity.Framework.Application.Registry.SetValue(DisclaimerPanel.RegistryDisclaimerAcceptedKey, "Y");
		this.Hide(false);
	}

	private void OnRefuseButtonClick()
	{
		UnityEngine.Application.Quit();
	}
}
