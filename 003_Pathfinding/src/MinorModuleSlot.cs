/*
 * Highlights a minor module slot while the minor category is selected. Unlike the major slot,
 * selecting the category highlights even in an unpowered room; power changes then re-highlight
 * when powered and unhighlight when not.
 */
using UnityEngine;
using Cyrotor;

public class MinorModuleSlot : ModuleSlot
{
	public override void Activate()
	{
		base.Activate();

		gameEventManager.OnMinorModuleCategorySelected += OnMinorModuleCategorySelected;
		gameEventManager.OnMinorModuleCategoryUnselected += OnMinorModuleCategoryUnselected;

		ParentRoom.OnRoomPowerChanged += OnParentRoomPowerChanged;
	}

	private void OnMinorModuleCategorySelected()
	{
		Highlight();
	}
	private void OnMinorModuleCategoryUnselected()
	{
		UnHighlight();
	}

	private void OnParentRoomPowerChanged(bool powered)
	{
		if(powered)
		{
			if (gameControlManager.IsMinorModuleCategorySelected)
			{
				Highlight();
			}
		}
		else
		{
			UnHighlight();
		}
	}

	/// <summary>
	/// Removes the category handlers added in Activate.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		if (gameEventManager != null)
		{
			gameEventManager.OnMinorModuleCategorySelected -= OnMinorModuleCategorySelected;
			gameEventManager.OnMinorModuleCategoryUnselected -= OnMinorModuleCategoryUnselected;
		}
	}
}
