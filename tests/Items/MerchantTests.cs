using System.Linq;
using System.Reflection;
using Cyrotor.Unity.Framework;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MerchantTests
	{
		/// <summary>
		/// The merchant's row that is clicked: the last one of the shown list.
		/// </summary>
		private static InventoryItemPanel LastRow(MerchantPanel panel)
		{
			return panel.transform.parent.GetComponentsInChildren<InventoryItemPanel>(false).Last(row => row.CurrentItem != null && row.GetComponent<AgeTransform>().Visible);
		}

		[Fact]
		public void MerchantBuyAndSell()
		{
			Dungeon dungeon = DungeonScene.Create(6);
			Room room;
			DungeonScene.StartDoor(dungeon, out room).Open(dungeon.StartRoom, false, true);
			Host.RunFrame();
			typeof(Dungeon).GetMethod("SpawnNPC", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dungeon, new object[] { room, SimulationProperties.NPCRoomEvent });
			NPCMerchant merchant = Object.FindObjectsOfType<NPCMerchant>().Single();

			// His intro dialog stays for its duration.
			DialogPanel dialog = SingletonManager.Get<DialogPanel>();
			Host.RunFrames(30);
			Assert.True(dialog.IsVisible);
			DungeonScene.RunUntil(() => !dialog.IsVisible);

			// A right click on him sends the selected hero, whose arrival opens the merchant panel.
			Host.MousePosition = Services.GetService<IGameCameraService>().WorldToScreenPoint(merchant.transform.position);
			Host.RunFrames(2);
			Host.SetMouseButton(1, true);
			Host.RunFrame();
			Host.SetMouseButton(1, false);
			MerchantPanel panel = SingletonManager.Get<MainGameScreen>().MerchantPanel;
			DungeonScene.RunUntil(() => panel.IsVisible, 900);
			Assert.Same(merchant, panel.Merchant);

			// With too little dust the purchase is refused: its button stays disabled.
			InventoryItem item = MerchantTests.LastRow(panel).CurrentItem;
			dungeon.AddDust(item.GetCost() - 1f - dungeon.DustStock, false);
			MenuScene.Click(MerchantTests.LastRow(panel), "OnItemButtonClick");
			MenuScene.Click(panel, "OnItemActionButtonClick");
			Assert.Equal(item.GetCost() - 1f, dungeon.DustStock);
			Assert.Same(merchant.CurrentInventory, item.CurrentInventory);

			// Buying lowers the dust; selling raises it. The action button follows the dust when a row is
			// selected: the row is clicked off and on, slower than a double click.
			dungeon.AddDust(100f, false);
			Host.RunFrames(30);
			MenuScene.Click(MerchantTests.LastRow(panel), "OnItemButtonClick");
			Host.RunFrames(30);
			MenuScene.Click(MerchantTests.LastRow(panel), "OnItemButtonClick");
			float dust = dungeon.DustStock;
			MenuScene.Click(panel, "OnItemActionButtonClick");
			Assert.Equal(dust - item.GetCost(), dungeon.DustStock);
			Assert.Same(dungeon.GeneralInventory, item.CurrentInventory);

			MenuScene.Click(panel, "OnSwitchSellButtonClick");
			InventoryItem sold = MerchantTests.LastRow(panel).CurrentItem;
			MenuScene.Click(MerchantTests.LastRow(panel), "OnItemButtonClick");
			dust = dungeon.DustStock;
			MenuScene.Click(panel, "OnItemActionButtonClick");
			Assert.Equal(dust + sold.GetSellingCost(), dungeon.DustStock);
			Assert.Same(merchant.CurrentInventory, sold.CurrentInventory);
		}
	}
}
