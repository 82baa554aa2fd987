/*
 * Registers each instance with SingletonManager after the base Awake runs.
 */
using UnityEngine;
using Cyrotor.Unity.Gui;

public class SingletonGuiModalPanel:GuiModalPanel
{
	protected override void Awake()
	{
		base.Awake();
		
		SingletonManager.Set(this);
	}
}
