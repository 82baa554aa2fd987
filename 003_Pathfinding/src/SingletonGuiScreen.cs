/*
 * Registers each instance with SingletonManager after the base Awake runs.
 */
using UnityEngine;

public class SingletonGuiScreen:GuiScreen
{
	protected override void Awake()
	{
		base.Awake();
		
		SingletonManager.Set(this);
	}
}
