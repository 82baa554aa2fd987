/*
 * Hosts an InventoryListPanel that OnLoad creates under the container, and binds it to an
 * inventory passed as show parameters. Showing binds, refreshes, subscribes to hero stats and item
 * selection events, and registers this panel as MainGameScreen.CurrentInventoryPanel; hiding
 * undoes each step. When the hero stats panel announces a hero, the list's restricted slots become
 * that hero's equipment slots. Virtual members let subclasses handle selection and item actions.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.View;

public class InventoryPanel : SingletonGuiPanel {
    public AgeTransform InventoryListContainer;
	public Transform InventoryListPrefab;

	protected InventoryListPanel inventoryList;
	private IGameEventService gameEventManager;

	public Inventory CurrentInventory { get; protected set; }

	/// <summary>
	/// parameters[0] is taken as the Inventory and parameters[1] as the restricted slots; a missing
	/// or mistyped entry leaves that value null.
	/// </summary>
	public virtual void Bind(params object[] parameters) {
		Inventory inventory = null;
		EquipmentSlot[] restrictedSlots = null;

		if (parameters.Length >= 1) {
			if (parameters[0] is Inventory)
				inventory = parameters[0] as Inventory;

			if (parameters.Length >= 2 && parameters[1] is EquipmentSlot[])
				restrictedSlots = parameters[1] as EquipmentSlot[];
		}

		Bind(inventory, restrictedSlots);
	}

	public virtual void Unbind() {
		inventoryList.Unbind();
	}

	public virtual void RefreshContent(IGuiPanelHelper helper = null) {
		base.RefreshContent();

		// On appelle la fonction de rafraîchissement de la liste d'inventaire
		inventoryList.RefreshContent(helper);
	}

	/// <summary>
	/// Unbinds first so the list stops listening to the previous inventory before it attaches to
	/// the new one.
	/// </summary>
	protected void Bind(Inventory inventory, EquipmentSlot[] restrictedSlots = null) {
		Unbind();
		BindInventoryList(inventory, restrictedSlots);
		CurrentInventory = inventory;
	}

	protected virtual void BindInventoryList(Inventory inventory, EquipmentSlot[] restrictedSlots = null) {
		inventoryList.Bind(inventory, restrictedSlots);
	}

	protected override IEnumerator OnLoad() {
		Transform newItem = Instantiate(InventoryListPrefab) as Transform;
		newItem.parent = InventoryListContainer.transform;
		newItem.name = "InventoryList";
		// The new list is initialized and loaded here because Bind and RefreshContent use it from
		// the first Show.
		newItem.GetComponent<AgeTransform>().Init();
		inventoryList = newItem.GetComponent<InventoryListPanel>();
		inventoryList.Load();

		gameEventManager = Services.GetService<IGameEventService>();
		gameEventManager.OnInGameClickDown += OnInGameClickDown;

		yield return base.OnLoad();
	}

	protected override IEnumerator OnShow(params object[] parameters) {
		inventoryList.Show(parameters);
		Bind(parameters);
		RefreshContent();

		gameEventManager.OnDisplayedHeroStatsRefreshed += HeroStatsPanel_OnDisplayedHeroStatsRefreshed;
		gameEventManager.OnItemListSelected += InventoryListPanel_OnItemSelected;

		// InventoryItemPanel's double-click reads this field to reach the open panel.
		MainGameScreen.CurrentInventoryPanel = this;

		yield return base.OnShow(parameters);
	}
	
	protected override IEnumerator OnHide(bool instant) {
		inventoryList.Hide(instant);
		Unbind();

		gameEventManager.OnDisplayedHeroStatsRefreshed -= HeroStatsPanel_OnDisplayedHeroStatsRefreshed;
		if (inventoryList != null)
			gameEventManager.OnItemListSelected -= InventoryListPanel_OnItemSelected;

		MainGameScreen.CurrentInventoryPanel = null;

		yield return base.OnHide(instant);
	}

	protected virtual void InventoryListPanel_OnItemSelected(InventoryListPanel sender, InventoryItemPanel itemPanel) {
		
	}

	protected virtual void HeroStatsPanel_OnDisplayedHeroStatsRefreshed(Hero selectedHero) {
		if (selectedHero != null) {
			// Sets the slots directly instead of rebinding, then refreshes so the equipable states
			// are recomputed.
			inventoryList.RestrictedSlots = selectedHero.EquipmentSlots;
			RefreshContent();
		}
	}

	protected virtual void OnCloseButtonClick() {
		ClosePanel();
	}
	
	private void ClosePanel() {
		MainGameScreen mainGameScreen = SingletonManager.Get<MainGameScreen>();
		// The general inventory panel closes through MainGameScreen's toggle, and any other
		// instance just hides.
		if (mainGameScreen != null && this == mainGameScreen.GeneralInventoryPanel)
		{
			mainGameScreen.ToggleGeneralInventoryPanel(false);
		}
		else
		{
			Hide();
		}
	}

	public virtual void OnItemAction()
	{
		
	}

	private void OnInGameClickDown(MouseButton mouseButton) {
		if (mouseButton == MouseButton.Right && IsVisible) ClosePanel();
	}
}
