/*
 * Runs the merchant trade screen on top of the inventory panel it extends. Show expects an
 * NPCMerchant as its first parameter, with optional restricted equipment slots as the second. Bind
 * stores the merchant and listens to its hits to redraw the life bar until OnHide unsubscribes and
 * clears it. IsBuying chooses the listed inventory and cost field: the merchant's stock with Cost
 * when buying, the dungeon's general inventory with SellingCost when selling. Every selection or
 * trade calls RefreshContent, which redraws the dialog line, icon, life bar and action button,
 * then resets DealDone.
 */
using Cyrotor.Unity.Gui;
using System.Collections;
using UnityEngine;

public class MerchantPanel : InventoryPanel
{
	public delegate void OnHidePanelHandler();

	public AgeControlToggle BuyToggle;
	public AgeControlToggle SellToggle;
	public AgeControlButton ItemActionButton;
	public AgeTransform ItemAction;
	public AgePrimitiveLabel ItemActionLabel;
	public AgePrimitiveLabel MerchantDialogLabel;
	public AgeTransform MerchantHealth;
	public AgePrimitiveImage MerchantIcon;

	/// <summary>
	/// Invoked at the very end of OnHide, after the merchant has been released and the base hide
	/// has finished.
	/// </summary>
	public MerchantPanel.OnHidePanelHandler OnHidePanel;
	protected bool disableUnequipableItems = false;

	#region Getters - Setters

	public bool IsBuying { get; private set; }
	public NPCMerchant Merchant { get; private set; }
	/// <summary>
	/// True only between a completed trade and the next RefreshContent: the trade methods set it
	/// and call RefreshContent, which reads it for the dialog and then clears it.
	/// </summary>
	public bool DealDone { get; private set; }

	#endregion

	#region GuiPanel Overrides

	/// <summary>
	/// Each parameter is type-checked: a first parameter that is not an NPCMerchant leaves Merchant
	/// unchanged, and a missing or wrongly typed second parameter leaves restrictedSlots null.
	/// </summary>
	public override void Bind(params object[] parameters)
	{
		EquipmentSlot[] restrictedSlots = null;
		if (parameters.Length >= 1)
		{
			if (parameters[0] is NPCMerchant)
			{
				this.Merchant = parameters[0] as NPCMerchant;
				// Removed again in OnHide; this pairing must be kept, or every further bind
				// without a hide in between adds another handler.
				this.Merchant.HealthCpnt.OnHit += this.Health_OnHit;
			}

			if (parameters.Length >= 2 && parameters[1] is EquipmentSlot[])
				restrictedSlots = parameters[1] as EquipmentSlot[];

		}

		this.Bind(this.Merchant.CurrentInventory, restrictedSlots);
	}

	public override void Hide(bool instant = false)
	{
		// If the hero's stat panel is already visible, but merchant wasn't
		// we toggle the hero's stat panel
		if (SingletonManager.Get<HeroStatsPanel>().IsVisible == true)
			Cyrotor.Unity.Framework.Services.GetService<IGameControlService>().SetHeroStatsPanel(false, true);

		base.Hide(instant);
	}

	public override void Show(params object[] parameters)
	{
		// If the hero stats panel isn't visible we toggle it
		if (SingletonManager.Get<HeroStatsPanel>().IsVisible == false)
			Cyrotor.Unity.Framework.Services.GetService<IGameControlService>().SetHeroStatsPanel(true, false);

		base.Show(parameters);
	}

	/// <summary>
	/// The dialog, icon and life bar need a merchant and are skipped once OnHide has cleared it,
	/// while the action button is refreshed either way. The icon changes only when both the GUI
	/// element lookup by the merchant's config name and its small-icon texture lookup succeed;
	/// otherwise the previous image stays.
	/// </summary>
	public override void RefreshContent(IGuiPanelHelper helper = null)
	{
		base.RefreshContent(helper);
		
		if (this.Merchant != null)
		{
			this.RefreshDialog();

			if (helper == null)
				helper = this.GuiService.GuiPanelHelper;

			GuiElement element;
			Texture2D texture;
			if (helper.TryGetGuiElement(this.Merchant.Config.Name, out element) == true && helper.TryGetTextureFromIcon(element, IconSize.Small, out texture) == true)
				this.MerchantIcon.Image = texture;

			this.RefreshLifeBar();
		}

		this.RefreshBuyItemButton();

		this.DealDone = false;
	}
	
	protected override IEnumerator OnShow(params object[] parameters)
	{
		// Every show starts in buy mode before the base show runs, whichever mode the panel was
		// left in.
		BuyToggle.State = true;
		SellToggle.State = false;
		IsBuying = true;

		yield return base.OnShow(parameters);

		Cyrotor.Diagnostics.Assert(this.Merchant != null, "[MerchantPanel] wrong parameters for panel. The linked NPCMerchant is needed as first parameter of the function Show");
	}

	protected override IEnumerator OnHide(bool instant)
	{
		if (this.Merchant != null)
		{
			this.Merchant.HealthCpnt.OnHit -= this.Health_OnHit;
			
			this.Merchant = null;
		}

		yield return base.OnHide(instant);

		if (this.OnHidePanel != null)
			this.OnHidePanel();
	}

	protected override IEnumerator OnLoadGame()
	{
		yield return base.OnLoadGame();
		// A game load closes any open merchant screen instantly.
		this.Hide(true);

		yield break;
	}

	/// <summary>
	/// Buy mode shows prices from Cost and turns edition mode on; sell mode shows SellingCost with
	/// edition mode off.
	/// </summary>
	protected override void BindInventoryList(Inventory inventory, EquipmentSlot[] restrictedSlots = null)
	{
		Cyrotor.StaticString userMenuField = null;
		bool editionMode = false;

		if (this.IsBuying == true)
		{
			userMenuField = SimulationProperties.Cost;
			editionMode = true;
		}
		else
			userMenuField = SimulationProperties.SellingCost;

		this.inventoryList.Bind(inventory, restrictedSlots, userMenuField, false, editionMode);
	}

	protected override void InventoryListPanel_OnItemSelected(InventoryListPanel sender, InventoryItemPanel itemPanel)
	{
		this.RefreshContent();
	}

	#endregion

	#region Private getter/setter Methodes

	private void RefreshLifeBar()
	{
		// The health ratio is scaled to a percentage for the bar; a ratio of 0.25 gives 25.
		this.MerchantHealth.PercentRight = 100 * this.Merchant.HealthCpnt.GetHealthRatio();
	}

	/// <summary>
	/// Picks one of six dialog lines from the mode, the selection and DealDone. When buying with a
	/// selection, the line depends on whether the item is affordable with the current dust stock;
	/// with nothing selected, on whether a purchase just finished. Selling with a selection has a
	/// single line. With no Dungeon singleton the label keeps its text.
	/// </summary>
	private void RefreshDialog()
	{
		Dungeon dungeon = SingletonManager.Get<Dungeon>();
		if (dungeon == null)
			return;

		string dialog = string.Empty;
		if (this.IsBuying == true)
		{
			if (InventoryListPanel.SelectedItem != null)
			{
				if (InventoryListPanel.SelectedItem.CurrentItem.CanBeBought(dungeon.DustStock) == true)
					dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_PurchaseItemSelected);
				else
					dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_PurchaseNotEnoughDust);
			}
			else
			{
				if (this.DealDone == true)
					dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_PurchaseDone);
				else
					dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_PurchaseIntroduction);
			}
		}
		else
		{
			if (InventoryListPanel.SelectedItem != null)
				dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_SaleItemSelected);
			else
			{
				if (this.DealDone == true)
					dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_SaleDone);
				else
					dialog = this.Merchant.GetDialogLocalizedTextByName(NPCMerchantConfig.NPCDialog_Merchant_SaleIntroduction);
			}
		}

		this.MerchantDialogLabel.Text = dialog;
	}

	/// <summary>
	/// The action area is visible only while an item is selected. When buying, the button is
	/// disabled and drawn at half alpha if the item is not affordable; when selling it is always
	/// enabled.
	/// </summary>
	private void RefreshBuyItemButton()
	{
		Dungeon dungeon = SingletonManager.Get<Dungeon>();
		if (dungeon == null)
			return;

		if (InventoryListPanel.SelectedItem != null)
		{
			if (this.IsBuying == true)
			{
				this.ItemActionLabel.Text = AgeLocalizer.Instance.LocalizeString("%MerchantBuyItemTitle");

				if (InventoryListPanel.SelectedItem.CurrentItem.CanBeBought(dungeon.DustStock) == true)
				{
					this.ItemActionButton.AgeTransform.Enable = true;
					this.ItemActionButton.AgeTransform.Alpha = 1f;
				}
				else
				{
					this.ItemActionButton.AgeTransform.Enable = false;
					this.ItemActionButton.AgeTransform.Alpha = 0.5f;
				}
			}
			else
			{
				this.ItemActionLabel.Text = AgeLocalizer.Instance.LocalizeString("%MerchantSellItemTitle");

				this.ItemActionButton.AgeTransform.Enable = true;
			}

			this.ItemAction.Visible = true;
		}
		else
		{
			this.ItemAction.Visible = false;
			this.ItemActionButton.AgeTransform.Enable = false;
		}
	}

	/// <summary>
	/// The selection is cleared before rebinding, so no item from the other inventory stays
	/// selected; forceRefresh then redraws the panel.
	/// </summary>
	private void DisplayMerchantInventory(bool forceRefresh = false)
	{
		BuyToggle.State = true;
		SellToggle.State = false;
		IsBuying = true;

		inventoryList.SelectItem(null);
		this.Bind(this.Merchant.CurrentInventory, null);

		if (forceRefresh == true)
			this.RefreshContent();
	}

	private void DisplayGeneralInventory(bool forceRefresh = false)
	{
		BuyToggle.State = false;
		SellToggle.State = true;
		IsBuying = false;

		inventoryList.SelectItem(null);

		// With no Dungeon, the toggles and IsBuying still switch to sell mode but the list is not
		// rebound.
		Dungeon dungeon = SingletonManager.Get<Dungeon>(true);
		if (dungeon != null)
		{
			this.Bind(dungeon.GeneralInventory, null);

			if (forceRefresh == true)
				this.RefreshContent();
		}
	}

	#endregion

	#region On Click functions

	private void OnItemActionButtonClick()
	{
		this.ApplyItemAction();
	}

	#endregion

	#region Public functions

	/// <summary>
	/// Buying may first ask for confirmation; selling happens at once.
	/// </summary>
	public void ApplyItemAction()
	{
		if (IsBuying == true)
		{
			Dungeon dungeon = SingletonManager.Get<Dungeon>();

			// The cost is compared with the dust left after paying power for every powered room:
			// with 100 dust, 3 powered rooms at 10 each and an item costing 80, 80 > 70, so the
			// player must confirm before buying.
			if (InventoryListPanel.SelectedItem.CurrentItem.GetCost() > (dungeon.DustStock - dungeon.GetRoomPowerDustCost() * dungeon.GetPoweredRoomCount()))
				SingletonManager.Get<RequesterPanel>().SetContentAndShow("%MerchantConfirmBuyWillUnpower", OnConfirmBuyResult, RequesterPanel.ButtonsMode.YesNo);
			else
				this.BuyCurrentItem();
		}
		else
			this.SellCurrentItem();
	}

	private void BuyCurrentItem()
	{
		Dungeon dungeon = SingletonManager.Get<Dungeon>();

		// The bought item goes to the dungeon's general inventory; the selection is cleared before
		// DealDone is set so the refresh picks the purchase-done line, which is used only when
		// nothing is selected.
		dungeon.BuyItem(InventoryListPanel.SelectedItem.CurrentItem, dungeon.GeneralInventory, true);

		inventoryList.SelectItem(null);

		DealDone = true;

		this.RefreshContent();
	}

	private void SellCurrentItem()
	{
		Dungeon dungeon = SingletonManager.Get<Dungeon>();

		// Sold items go into the merchant's current inventory, where they appear when switching
		// back to buy mode.
		dungeon.SellItem(InventoryListPanel.SelectedItem.CurrentItem, this.Merchant.CurrentInventory, true);

		inventoryList.SelectItem(null);

		DealDone = true;

		this.RefreshContent();
	}

	#endregion

	#region Events

	private void OnConfirmBuyResult(RequesterPanel.Result result)
	{
		if (result == RequesterPanel.Result.Yes)
			this.BuyCurrentItem();
	}

	private void OnSwitchBuyButtonClick()
	{
		this.DisplayMerchantInventory(true);
	}

	private void OnSwitchSellButtonClick()
	{
		this.DisplayGeneralInventory(true);
	}

	private void Health_OnHit(AttackInfo hit)
	{
		this.RefreshLifeBar();
	}

	#endregion
}
