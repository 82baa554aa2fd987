/*
 * Panel that hides itself when its quit button is clicked.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using UnityEngine;

public class CreditsPanel : SingletonGuiPanel
{
	private void OnQuitButtonClick(GameObject obj)
	{
		this.Hide(false);
	}
}
