/*
 * A merchant NPC. Its Init extends the base setup with a randomly filled inventory, keeps the
 * merchant from moving, can focus the camera and show an intro dialog, and plays a jingle. The
 * pool of hero items is built once, lazily, and shared by all merchants. Beginning an interaction
 * opens the merchant inventory panel and listens for it to hide; hiding the panel ends the
 * interaction for every instigator. Cancelling or ending hides the panel only when it is showing
 * this merchant. A right click sends the selected hero toward the merchant.
 */
using Cyrotor;
using Cyrotor.Unity.Audio;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCMerchant : NPC
{
    #region Serialized fields

    [SerializeField]
    protected float introDialogDuration;

    #endregion

    #region Not-serialized fields
    private NPCMerchantConfig merchantConfig;

    /// <summary>
    /// Static, so it is built on the first BuildInventory and shared by all merchants.
    /// </summary>
    private static ItemHeroConfig[] availableItemHeroArray = null; 
    #endregion

    #region Properties
    public Inventory CurrentInventory { get; private set; }
    #endregion

    #region Public methods
    /// <summary>
    /// Declared as an overload, not an override: only calls through an NPCMerchant-typed reference
    /// reach it, and those pick it even with two arguments.
    /// </summary>
    public void Init(NPCConfig config, Room spawnRoom = null, bool displayDialog = true)
    {     
        base.Init(config, spawnRoom);

        // The config must be an NPCMerchantConfig.
        Diagnostics.Assert(this.Config is NPCMerchantConfig);
        merchantConfig = this.Config as NPCMerchantConfig;

        // build inventory
        this.BuildInventory(spawnRoom);

        // merchant does not move
        this.MoverCpnt.CanMove = false;

        // focus camera on merchant and display intro dialog
        if (displayDialog)
        {
            var gameCamService = Services.GetService<IGameCameraService>();
            gameCamService.Focus(this.transform.position);
            gameCamService.Zoom();
            // Shows one randomly chosen, localized intro dialog near the merchant for
            // introDialogDuration.
            SingletonManager.Get<DialogPanel>().Display(AgeLocalizer.Instance.LocalizeString(Utilities.GetRandom<DialogConfig>(merchantConfig.IntroDialogs).Text), this.transform, introDialogDuration);
        }

        var audioEvtService = Services.GetService<IAudioEventService>();
        audioEvtService.Play2DEvent("Master/Jingles/Merchant");        
    }

    public override Type GetSimClass()
    {
        // Reports NPC as its simulation class.
        return typeof(NPC);
    }

    public override void BeginInteraction(Hero instigator)
    {
        base.BeginInteraction(instigator);

        Diagnostics.Log("Hey dude! I'm the merchant.");
        var inGameScreen = SingletonManager.Get<MainGameScreen>();
        inGameScreen.DisplayInventoryPanel(inGameScreen.MerchantPanel, new object[] { this });
        // The handler unsubscribes itself when the panel hides, so each interaction adds one
        // subscription.
        inGameScreen.MerchantPanel.OnHidePanel += MerchantPanel_OnHidePanel;        
    }

    public override void CancelInteraction(Hero instigator)
    {
        base.CancelInteraction(instigator);

        Diagnostics.Log("Cancel");
        var inGameScreen = SingletonManager.Get<MainGameScreen>();
        // Hides the panel only if it is the current inventory panel and bound to this merchant.
        if (inGameScreen != null && inGameScreen.MerchantPanel == MainGameScreen.CurrentInventoryPanel && inGameScreen.MerchantPanel.Merchant == this)
            inGameScreen.MerchantPanel.Hide(false);
    }

    public override void EndInteraction(Hero instigator)
    {
        base.EndInteraction(instigator);

        Diagnostics.Log("Thanks buddy. See ya!");
        var inGameScreen = SingletonManager.Get<MainGameScreen>();
        if (inGameScreen != null && inGameScreen.MerchantPanel == MainGameScreen.CurrentInventoryPanel && inGameScreen.MerchantPanel.Merchant == this)
            inGameScreen.MerchantPanel.Hide(false);
    }
    #endregion

    #region Private helper methods

    private static void BuildAvailableItemHeroList()
    {
        var itemConfigDB = Databases.GetDatabase<ItemConfig>(false);

        // build available item hero array from all item configs
        ItemConfig[] items = itemConfigDB.GetValues();
        // Keeps only ItemHeroConfig entries; later database changes are not reflected in the
        // cached array.
        var availableItemHeroList = new List<ItemHeroConfig>();
        for (var i = 0; i < items.Length; i++)
        {
            if (items[i] is ItemHeroConfig)
                availableItemHeroList.Add(items[i] as ItemHeroConfig);
        }
        availableItemHeroArray = availableItemHeroList.ToArray();
    }

    private void BuildInventory(Room spawnRoom = null)
    {
        this.CurrentInventory = new Inventory("Inventory_" + this.name, this.GetSimWrapper());

        if (availableItemHeroArray == null)
            BuildAvailableItemHeroList();

        // fill inventory, regarding open rooms count, room surface and dungeon level 
        if (spawnRoom != null)
        {            
            // Runs only with a spawn room; without one, the inventory stays empty.
            var numItemsToBuild = UnityEngine.Random.Range(merchantConfig.ItemsCountMin, merchantConfig.ItemsCountMax);
            // Levels are relative to the dungeon level: level 3 with offsets -1 and +1 allows
            // items of levels 2 to 4.
            var itemMinLevel = this.dungeon.Level + merchantConfig.ItemsRelativeLevelMin;
            var itemMaxLevel = this.dungeon.Level + merchantConfig.ItemsRelativeLevelMax;            
            var roomSurface = Mathf.RoundToInt(spawnRoom.FloorSurface);

            for (int i = 0; i < numItemsToBuild; i++)
            {
                // pick up an item config
                var itemConfig = ProbabilityConfig.PickRandomElementByLevelRange<ItemHeroConfig>(availableItemHeroArray, this.dungeon.OpenRoomsCount, roomSurface, itemMinLevel, itemMaxLevel);
                // Stops filling at the first failed pick and keeps the items already built.
                if (itemConfig == null)
                {
                    Diagnostics.LogError("[NPCMerchant] BuildInventory: no item found for dungeon levels [" + itemMinLevel + ", " + itemMaxLevel + "]");                    
                    break;
                }
                
                // choose a rarity for the selected item config
                var rarity = itemConfig.PickRandomRarityParametersByLevelRange(this.dungeon.OpenRoomsCount, roomSurface, itemMinLevel, itemMaxLevel);
                // When no rarity fits, null is passed as the rarity name.
                StaticString rarityName = null;
                if (rarity != null)
                    rarityName = rarity.Name;

                // add item in inventory
                InventoryItem.BuildInventoryItem(itemConfig.Name, rarityName, this.CurrentInventory);
            }
        }   
    }
    #endregion

    #region Merchant panel events
    private void MerchantPanel_OnHidePanel()
    {
        var inGameScreen = SingletonManager.Get<MainGameScreen>();
        // After unsubscribing, ends the interaction of every listed instigator.
        inGameScreen.MerchantPanel.OnHidePanel -= MerchantPanel_OnHidePanel;

        // ends interaction with all instigators
        for (int i = 0; i < this.InteractionInstigators.Count; i++)
            InteractionInstigators[i].EndNPCInteraction();
    }
    #endregion

    #region Input events
    private void OnRightClickDown(ClickDownInfo clickInfo)
    {
        // set target on merchant
        if (Hero.SelectedHero != null)
        {
            // A hero carrying the crystal moves to the merchant's room instead of to the merchant
            // itself.
            if (Hero.SelectedHero.HasCrystal)
            {
                Hero.SelectedHero.MoveToRoom(this.MoverCpnt.CurrentRoom, false, true);
            }
            else
            {
                Hero.SelectedHero.MoveToNPC(this);
            }

            var inputService = Cyrotor.Unity.Framework.Services.GetService<IInputService>();
            // Propagation is stopped only when a hero was selected.
            inputService.StopClickEventPropagation();
        }
    }
    #endregion
}
