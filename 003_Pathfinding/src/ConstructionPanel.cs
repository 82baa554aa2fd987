/*
 * Drives the build menu. Four category toggles open a table of constructible modules. The player
 * steps through the modules or clicks one to arm the build cursor and store that module's name on
 * the game control service. Opening a category sets ConstructionActive, which rebuilds the table
 * under the clicked toggle and keeps the info box level with the highlighted row. Module names the
 * player highlights go into checkedModuleNames, which drives the new icons on rows and category
 * toggles. Opening a category leaves destruction mode, and entering destruction mode closes the
 * category, so the two modes never run together.
 */
using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstructionPanel : SingletonGuiPanel
{
	/// <summary>
	/// Category type names in the same order as constructionCategories; index 0 is the major module
	/// category.
	/// </summary>
	private List<string> categoryNames;

	/// <summary>
	/// Index into categoryNames and constructionCategories, or -1 when no category is open.
	/// </summary>
	private int currentCategoryIndex;

	/// <summary>
	/// Row of the highlighted module among the visible table children, or -1 when none;
	/// UpdateSelectedCategory resets it on each category change.
	/// </summary>
	private int currentModuleIndex;

	private bool constructionActive;

	/// <summary>
	/// Filled in constructionCategories order, so IndexOf on a clicked panel gives its category
	/// index.
	/// </summary>
	private List<ConstructionCategoryPanel> constructionCategoryPanels;

	[SerializeField]
	private AgeTransform constructionInfos;

	[SerializeField]
	private AgePrimitiveLabel moduleDescriptionLabel;

	[SerializeField]
	private AgeControlToggle[] constructionCategories;

	[SerializeField]
	private AgeTransform constructionOptionsTable;

	[SerializeField]
	private Transform constructionOptionPrefab;

	[SerializeField]
	private AgeTransform displayTransform;

	[SerializeField]
	private Texture2D buildCursorTexture;

	[SerializeField]
	private AgeControlToggle moduleDestructionToggle;

	[SerializeField]
	private Texture2D moduleDestructionCursorTexture;

	private IGuiService guiManager;

	private IGameControlService gameControlManager;

	private IGameEventService gameEventManager;

	/// <summary>
	/// A category or row shows its new icon while any of its module names is missing here; entries
	/// are only ever added.
	/// </summary>
	private List<string> checkedModuleNames = new List<string>();

	/// <summary>
	/// Setting false hides the table and info box, clears every category toggle, restores the
	/// default cursor and clears the chosen module name. Setting true highlights the current
	/// category, which rebuilds the table, then places the info box.
	/// </summary>
	public bool ConstructionActive
	{
		get
		{
			return this.constructionActive;
		}
		set
		{
			this.constructionActive = value;
			this.constructionOptionsTable.Visible = value;
			this.constructionInfos.Visible = value;
			this.constructionOptionsTable.StartAllModifiers(value, false);
			if (!this.constructionActive)
			{
				for (int i = 0; i < this.constructionCategories.Length; i++)
				{
					this.constructionCategories[i].State = false;
				}
				this.guiManager.SetDefaultCursor(null);
				this.guiManager.ChangeCursorToDefault();
				this.gameControlManager.ConstructionModuleName = null;
			}
			else
			{
				// UpdateSelectedCategory resets currentModuleIndex to -1 before refreshing, so the
				// following UpdateSelectedModule highlights no row.
				this.UpdateSelectedCategory();
				this.UpdateSelectedModule();
			}
		}
	}

	/// <summary>
	/// Each category toggle carries its own panel, shown together with this one.
	/// </summary>
	public override void Show(params object[] parameters)
	{
		base.Show(parameters);
		AgeControlToggle[] array = this.constructionCategories;
		for (int i = 0; i < array.Length; i++)
		{
			AgeControlToggle ageControlToggle = array[i];
			ageControlToggle.GetComponent<ConstructionCategoryPanel>().Show(new object[0]);
		}
	}

	/// <summary>
	/// A category shows the new icon when at least one of its constructible modules is not in
	/// checkedModuleNames. A category with no constructible modules shows none. This needs
	/// categoryNames to hold at least as many entries as there are toggles.
	/// </summary>
	private void RefreshCategoriesNewIcons()
	{
		Dungeon dungeon = SingletonManager.Get<Dungeon>(true);
		AgeControlToggle[] array = this.constructionCategories;
		for (int i = 0; i < array.Length; i++)
		{
			AgeControlToggle ageControlToggle = array[i];
			List<ConstructibleModuleInfos> constructibleModules = dungeon.GetConstructibleModules(this.categoryNames[i]);
			ConstructionCategoryPanel component = ageControlToggle.GetComponent<ConstructionCategoryPanel>();
			bool newIconShowed = false;
			foreach (ConstructibleModuleInfos current in constructibleModules)
			{
				if (!this.checkedModuleNames.Contains(current.ModuleName))
				{
					newIconShowed = true;
					break;
				}
			}
			component.SetNewIcon(newIconShowed);
		}
	}

	/// <summary>
	/// The table is rebuilt only while construction is active. With no visible rows, the table and
	/// info box are hidden. Otherwise the table is centred under the open category's toggle and the
	/// info box sits against its right edge.
	/// </summary>
	public override void RefreshContent()
	{
		base.RefreshContent();
		this.RefreshCategoriesNewIcons();
		if (this.ConstructionActive)
		{
			List<ConstructibleModuleInfos> constructibleModules = SingletonManager.Get<Dungeon>().GetConstructibleModules(this.categoryNames[this.currentCategoryIndex]);
			this.constructionOptionsTable.Height = 0f;
			this.constructionOptionsTable.ReserveChildren(constructibleModules.Count, this.constructionOptionPrefab, "Module");
			this.constructionOptionsTable.RefreshChildrenIList(constructibleModules.AsReadOnly(), new AgeTransform.RefreshTableItem<ConstructibleModuleInfos>(this.RefreshConstructibleItem), true, false);
			this.constructionOptionsTable.ArrangeChildren();
			int visibleOptionCount = this.constructionOptionsTable.ComputeVisibleChildren();
			this.constructionOptionsTable.Visible = (visibleOptionCount > 0);
			this.constructionInfos.Visible = (visibleOptionCount > 0);
			if (visibleOptionCount > 0)
			{
				Rect rect = default(Rect);
				base.AgeTransform.ComputeGlobalPosition(out rect);
				Rect rect2 = default(Rect);
				this.constructionCategories[this.currentCategoryIndex].AgeTransform.ComputeGlobalPosition(out rect2);
				// Both rectangles are global, so subtracting the panel origin gives the toggle's
				// place inside this panel. Example: toggle x 300, width 60, panel x 100, table
				// width 120 gives table X = 200 + 30 - 60 = 170.
				rect2.x -= rect.x;
				rect2.y -= rect.y;
				this.constructionOptionsTable.X = rect2.x + 0.5f * rect2.width - 0.5f * this.constructionOptionsTable.Width;
				this.constructionOptionsTable.Y = rect2.y + rect2.height;
				this.constructionInfos.X = this.constructionOptionsTable.X + this.constructionOptionsTable.Width;
				// Called after the table moves so the info box follows the highlighted row.
				this.UpdateSelectedModule();
			}
		}
	}

	/// <summary>
	/// Builds the highlighted module in Room.SelectedRoom, with the row toggle's OnSwitchData as
	/// the module name. Does nothing when no row is highlighted (-1) or the index is past the
	/// visible rows.
	/// </summary>
	public void ValidateConstruction()
	{
		if (this.currentModuleIndex >= 0 && this.currentModuleIndex < this.constructionOptionsTable.ComputeVisibleChildren())
		{
			AgeControlToggle component = this.constructionOptionsTable.GetChildren()[this.currentModuleIndex].GetComponent<AgeControlToggle>();
			Room.SelectedRoom.BuildModule(component.OnSwitchData, true, true, false);
		}
	}

	/// <summary>
	/// Clamped to the last category; from -1 it moves to the first.
	/// </summary>
	public void CategoryNext()
	{
		this.currentCategoryIndex = Mathf.Min(this.currentCategoryIndex + 1, this.categoryNames.Count - 1);
		this.UpdateSelectedCategory();
	}

	/// <summary>
	/// Clamped at 0, so from -1 this also opens the first category.
	/// </summary>
	public void CategoryPrevious()
	{
		this.currentCategoryIndex = Mathf.Max(this.currentCategoryIndex - 1, 0);
		this.UpdateSelectedCategory();
	}

	/// <summary>
	/// Clamped to the last visible row: with 3 rows, index 2 stays 2 and -1 becomes 0.
	/// </summary>
	public void ConstructionNext()
	{
		int visibleOptionCount = this.constructionOptionsTable.ComputeVisibleChildren();
		if (visibleOptionCount > 0)
		{
			this.currentModuleIndex = Mathf.Min(this.currentModuleIndex + 1, visibleOptionCount - 1);
			this.UpdateSelectedModule();
		}
	}

	/// <summary>
	/// Clamped at row 0; from -1 it highlights the first row.
	/// </summary>
	public void ConstructionPrevious()
	{
		int visibleOptionCount = this.constructionOptionsTable.ComputeVisibleChildren();
		if (visibleOptionCount > 0)
		{
			this.currentModuleIndex = Mathf.Max(this.currentModuleIndex - 1, 0);
			this.UpdateSelectedModule();
		}
	}

	/// <summary>
	/// Fetches services and starts with nothing selected. It then defines the four category names
	/// and subscribes to room selection, module built and click events, and to each category
	/// panel's click.
	/// </summary>
	protected override IEnumerator OnLoad()
	{
		this.guiManager = Services.GetService<IGuiService>();
		this.gameControlManager = Services.GetService<IGameControlService>();
		this.gameEventManager = Services.GetService<IGameEventService>();
		this.currentCategoryIndex = -1;
		this.currentModuleIndex = -1;
		// Must come after the services are fetched, because the setter calls guiManager and
		// gameControlManager.
		this.ConstructionActive = false;
		this.categoryNames = new List<string>();
		// This order must match the toggles in constructionCategories; SelectCategoryByIndex and
		// UnselectCategoryByIndex treat index 0 as the major category.
		this.categoryNames.Add(SimulationProperties.SimDescTypeMajorModule);
		this.categoryNames.Add(SimulationProperties.SimDescTypeMinorModule_Support);
		this.categoryNames.Add(SimulationProperties.SimDescTypeMinorModule_Offense);
		this.categoryNames.Add(SimulationProperties.SimDescTypeMinorModule_Debuff);
		this.gameEventManager.OnRoomSelectionChanged += new RoomSelectionEventHandler(this.OnRoomSelectionChanged);
		this.gameEventManager.OnModuleBuilt += new ModuleBuiltEventHandler(this.OnModuleBuilt);
		this.gameEventManager.OnInGameClickDown += new InGameClickDownEventHandler(this.OnInGameClickDown);
		this.constructionCategoryPanels = new List<ConstructionCategoryPanel>();
		AgeControlToggle[] array = this.constructionCategories;
		for (int i = 0; i < array.Length; i++)
		{
			AgeControlToggle ageControlToggle = array[i];
			ConstructionCategoryPanel panel = ageControlToggle.GetComponent<ConstructionCategoryPanel>();
			this.constructionCategoryPanels.Add(panel);
			panel.OnClicked += new ConstructionCategoryPanel.OnSelectedHandler(this.OnCategoryClicked);
		}
		yield return base.OnLoad();
		yield break;
	}

	private void OnCategoryClicked(ConstructionCategoryPanel panel)
	{
		this.ToggleCategoryByIndex(this.constructionCategoryPanels.IndexOf(panel));
	}

	/// <summary>
	/// Clicking the open category closes it; any other index opens that category.
	/// </summary>
	public void ToggleCategoryByIndex(int categoryIndex)
	{
		if (categoryIndex == this.currentCategoryIndex)
		{
			this.UnselectCategoryByIndex(categoryIndex);
		}
		else
		{
			this.SelectCategoryByIndex(categoryIndex);
		}
	}

	/// <summary>
	/// Closes the current category and leaves destruction mode before opening the new one. It then
	/// tells the game control service whether a major (index 0) or minor category is open and
	/// raises the matching event.
	/// </summary>
	public void SelectCategoryByIndex(int categoryIndex)
	{
		this.UnselectCurrentCategory();
		this.SetModuleDestructionMode(false);
		this.currentCategoryIndex = categoryIndex;
		this.ConstructionActive = true;
		if (categoryIndex == 0)
		{
			this.gameControlManager.IsMajorModuleCategorySelected = true;
			this.gameControlManager.IsMinorModuleCategorySelected = false;
			this.gameEventManager.TriggerMajorModuleCategorySelectedEvent();
		}
		else
		{
			this.gameControlManager.IsMajorModuleCategorySelected = false;
			this.gameControlManager.IsMinorModuleCategorySelected = true;
			this.gameEventManager.TriggerMinorModuleCategorySelectedEvent();
		}
	}

	/// <summary>
	/// Needs an open category, because currentCategoryIndex indexes constructionCategories before
	/// it is reset to -1. Only the flag for the closed category's kind is cleared.
	/// </summary>
	private void UnselectCategoryByIndex(int categoryIndex)
	{
		this.ConstructionActive = false;
		this.constructionCategories[this.currentCategoryIndex].State = false;
		this.currentCategoryIndex = -1;
		if (categoryIndex == 0)
		{
			this.gameEventManager.TriggerMajorModuleCategoryUnselectedEvent();
			this.gameControlManager.IsMajorModuleCategorySelected = false;
		}
		else
		{
			this.gameEventManager.TriggerMinorModuleCategoryUnselectedEvent();
			this.gameControlManager.IsMinorModuleCategorySelected = false;
		}
	}

	/// <summary>
	/// Searches the visible rows for the clicked panel to set currentModuleIndex; if it is not
	/// found, the index keeps its old value. It then arms the build cursor and stores the module
	/// name for placement.
	/// </summary>
	private void OnModuleSelected(ConstructibleModulePanel selectedModulePanel)
	{
		int visibleOptionCount = this.constructionOptionsTable.ComputeVisibleChildren();
		for (int i = 0; i < visibleOptionCount; i++)
		{
			if (this.constructionOptionsTable.GetChildren()[i].GetComponent<ConstructibleModulePanel>() == selectedModulePanel)
			{
				this.currentModuleIndex = i;
				break;
			}
		}
		this.UpdateSelectedModule();
		this.guiManager.SetDefaultCursor(this.buildCursorTexture);
		this.guiManager.ChangeCursor(this.buildCursorTexture, CursorMode.Auto);
		this.gameControlManager.ConstructionModuleName = selectedModulePanel.ModuleInfos.ModuleName;
	}

	private void OnRoomSelectionChanged(Room selectedRoom)
	{
		this.RefreshContent();
	}

	/// <summary>
	/// Table callback for each row: binds the module infos, subscribes OnModuleSelected and shows
	/// the new icon when the module name is not yet checked.
	/// </summary>
	private void RefreshConstructibleItem(AgeTransform tableItem, ConstructibleModuleInfos moduleInfos, int index)
	{
		ConstructibleModulePanel component = tableItem.GetComponent<ConstructibleModulePanel>();
		component.ModuleInfos = moduleInfos;
		// Removing before adding keeps a single subscription when the same row is refreshed again.
		if (component.OnSelected != null)
		{
			component.OnSelected -= new ConstructibleModulePanel.OnSelectedHandler(this.OnModuleSelected);
		}
		component.OnSelected += new ConstructibleModulePanel.OnSelectedHandler(this.OnModuleSelected);
		component.RefreshContent(base.GuiService.GuiPanelHelper, !this.checkedModuleNames.Contains(component.ModuleInfos.ModuleName));
	}

	/// <summary>
	/// Highlights only the toggle at currentCategoryIndex, so -1 clears them all, then drops the
	/// module highlight and rebuilds the table.
	/// </summary>
	private void UpdateSelectedCategory()
	{
		for (int i = 0; i < this.constructionCategories.Length; i++)
		{
			this.constructionCategories[i].State = (i == this.currentCategoryIndex);
		}
		this.currentModuleIndex = -1;
		this.RefreshContent();
	}

	/// <summary>
	/// Places the info box level with the highlighted row and syncs the row toggles. It then marks
	/// the row's module as checked, hiding its new icon, updating the category icons and showing
	/// its description.
	/// </summary>
	private void UpdateSelectedModule()
	{
		// The row top is table Y + margin + index × (row height + spacing), then centred on the
		// row. Example: Y 100, margin 10, row height 40, spacing 5, index 2, info height 20 gives
		// 100 + 10 + 80 + 10 + 20 - 10 = 210.
		this.constructionInfos.Y = this.constructionOptionsTable.Y + this.constructionOptionsTable.VerticalMargin + this.constructionOptionsTable.ChildHeight * (float)this.currentModuleIndex;
		if (this.currentModuleIndex > 0)
		{
			this.constructionInfos.Y += (float)this.currentModuleIndex * this.constructionOptionsTable.VerticalSpacing;
		}
		this.constructionInfos.Y += this.constructionOptionsTable.ChildHeight * 0.5f - this.constructionInfos.Height * 0.5f;
		int visibleOptionCount = this.constructionOptionsTable.ComputeVisibleChildren();
		for (int i = 0; i < visibleOptionCount; i++)
		{
			this.constructionOptionsTable.GetChildren()[i].GetComponent<AgeControlToggle>().State = (i == this.currentModuleIndex);
		}
		List<AgeTransform> children = this.constructionOptionsTable.GetChildren();
		// Skipped when no row is highlighted or the table is empty.
		if (children.Count > 0 && this.currentModuleIndex >= 0)
		{
			AgeControlToggle component = children[this.currentModuleIndex].GetComponent<AgeControlToggle>();
			this.checkedModuleNames.Add(component.OnSwitchData);
			children[this.currentModuleIndex].GetComponent<ConstructibleModulePanel>().HideNewIcon();
			this.RefreshCategoriesNewIcons();
			GuiElement guiElement;
			if (base.GuiService.GuiPanelHelper.TryGetGuiElement(component.OnSwitchData, out guiElement))
			{
				this.moduleDescriptionLabel.Text = guiElement.Description;
			}
			else
			{
				// Shown when the GUI helper has no element for the module name.
				this.moduleDescriptionLabel.Text = "<<UNABLE TO FIND MODULE DESCRIPTION>>";
			}
		}
	}

	/// <summary>
	/// After a build, the category closes unless multiple-construction mode keeps it open.
	/// </summary>
	private void OnModuleBuilt(StaticString moduleTypeName)
	{
		if (this.gameControlManager != null && !this.gameControlManager.MultipleModuleConstructionsMode)
		{
			this.UnselectCurrentCategory();
		}
	}

	/// <summary>
	/// A right click leaves both construction and destruction modes.
	/// </summary>
	private void OnInGameClickDown(MouseButton mouseButton)
	{
		if (mouseButton == MouseButton.Right)
		{
			this.UnselectCurrentCategory();
			this.SetModuleDestructionMode(false);
		}
	}

	/// <summary>
	/// Does nothing when no category is open.
	/// </summary>
	public void UnselectCurrentCategory()
	{
		if (this.ConstructionActive)
		{
			this.UnselectCategoryByIndex(this.currentCategoryIndex);
		}
	}

	/// <summary>
	/// Applies the destruction toggle's current state as the mode.
	/// </summary>
	private void OnModuleDestructionButtonClick()
	{
		this.SetModuleDestructionMode(this.moduleDestructionToggle.State);
	}

	/// <summary>
	/// Keeps the game control flag and the toggle in step. Turning the mode on sets the destruction
	/// cursor as the default; turning it off restores the default cursor.
	/// </summary>
	public void SetModuleDestructionMode(bool on)
	{
		this.gameControlManager.ModuleDestructionMode = on;
		this.moduleDestructionToggle.State = on;
		if (on)
		{
			// The category closes first, as closing it resets the cursor to the default.
			this.UnselectCurrentCategory();
			this.guiManager.SetDefaultCursor(this.moduleDestructionCursorTexture);
			this.guiManager.ChangeCursor(this.moduleDestructionCursorTexture, CursorMode.Auto);
		}
		else
		{
			this.guiManager.SetDefaultCursor(null);
			this.guiManager.ChangeCursorToDefault();
		}
	}
}
