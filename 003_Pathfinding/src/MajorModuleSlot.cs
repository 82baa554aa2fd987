/*
 * Highlights a major module slot while the major category is selected, but only when its room is
 * powered. Activate subscribes to the category and room power events, and losing power always
 * removes the highlight.
 */
using UnityEngine;
using Cyrotor;

public class MajorModuleSlot : ModuleSlot
{
	public override void Activate()
	{
		base.Activate();

		gameEventManager.OnMajorModuleCategorySelected += OnMajorModuleCategorySelected;
		gameEventManager.OnMajorModuleCategoryUnselected += OnMajorModuleCategoryUnselected;

		ParentRoom.OnRoomPowerChanged += OnParentRoomPowerChanged;
	}

	private void OnMajorModuleCategorySelected()
	{
		if (ParentRoom.IsPowered)
		{
			Highlight();
		}
	}
	private void OnMajorModuleCategoryUnselected()
	{
		UnHighlight();
	}

	private void OnParentRoomPowerChanged(bool powered)
	{
		if(powered)
		{
			if (gameControlManager.IsMajorModuleCategorySelected)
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
			gameEventManager.OnMajorModuleCategorySelected -= OnMajorModuleCategorySelected;
			gameEventManager.OnMajorModuleCategoryUnselected -= OnMajorModuleCategoryUnselected;
		}
	}
}
