/*
 * Item tests, covering cost, equipment slots, gathering of chests and resources, and dust loot.
 * LoadItemData fills the item and descriptor databases from the game's XML files, and other test
 * classes call it as well. Scene tests spawn loot through private Dungeon members reached by
 * reflection, then run frames until a stock or inventory changes. Notified reads the notification
 * panel's private queue and current message so a gathering message is found whether or not it has
 * been shown yet.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Path = System.IO.Path;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using Cyrotor.Xml.Serialization;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ItemsTests
	{
		/// <summary>
		/// Loads the item databases of the game's data once.
		/// </summary>
		internal static void LoadItemData()
		{
			IDatabase<ItemConfig> items = Databases.GetDatabase<ItemConfig>(false);
			// A present "Sword" entry means the data is already loaded, so repeated calls do
			// nothing.
			if (items != null && items.ContainsKey("Sword"))
			{
				return;
			}

			string folder = Path.Combine(AppContext.BaseDirectory, "Public", "Databases");
			// Declares ItemHeroConfig as an extra derived type so entries of that type in
			// ItemConfig.xml can be deserialized.
			XmlExtraType heroItem = new XmlExtraType { XmlSerializableDataType = "ItemHeroConfig, Assembly-CSharp" };
			Assert.True(Databases.LoadDatabase<ItemConfig>(Path.Combine(folder, "ItemConfig.xml"), null, new[] { heroItem }));
			Assert.True(Databases.LoadDatabase<ItemHeroRarityConfig>(Path.Combine(folder, "ItemHeroRarityConfig.xml")));
			IDatabase<SimulationDescriptor> descriptors = Databases.GetDatabase<SimulationDescriptor>(false);
			// Descriptors are loaded only when the item descriptor is missing, since another
			// loader may already have filled that database.
			if (descriptors == null || !descriptors.ContainsKey("ItemHero_Sword"))
			{
				Assert.True(Databases.LoadDatabase<SimulationDescriptor>(Path.Combine(folder, "SimulationDescriptors.xml")));
			}
		}

		private static EquipmentSlot Slot(string category, SimulationObjectWrapper hero)
		{
			// A bare slot of the given category bound to the hero, with no other config.
			return new EquipmentSlot(new EquipmentSlotConfig { XmlSerializableCategoryName = category }, hero);
		}

		[Fact]
		public void Items()
		{
			ItemsTests.LoadItemData();
			SimulationObjectWrapper dungeon = new SimulationObjectWrapper("Dungeon");
			Inventory inventory = new Inventory(Inventory.GeneralInventoryName, dungeon);
			SimulationObjectWrapper hero = new SimulationObjectWrapper("Hero");
			hero.SimulationObject.AddDescriptor(SimMonoBehaviour.GetDBDescriptorByName("Hero"));
			// The hero's AttackPower starts from a base of 10, which the equip and unequip asserts
			// measure against.
			hero.SimulationObject.AddDescriptor(new XmlSerializer(typeof(SimulationDescriptor)).Deserialize(System.Xml.XmlReader.Create(new StringReader(
				"<SimulationDescriptor Name='HeroStats'><SimulationPropertyDescriptors><SimulationPropertyDescriptor Name='AttackPower' BaseValue='10'/></SimulationPropertyDescriptors></SimulationDescriptor>"))) as SimulationDescriptor);
			hero.Refresh();

			InventoryItem sword = InventoryItem.BuildInventoryItem("Sword", "Rare", inventory);
			Assert.Same(inventory, sword.CurrentInventory);
			// A Rare sword costs 40 and sells for 20, half its cost.
			Assert.Equal(40f, sword.GetCost());
			Assert.Equal(20f, sword.GetSellingCost());

			EquipmentSlot weaponSlot = Slot("Weapon", hero);
			Assert.False(Slot("Armor", hero).CanEquipItem(sword));
			// Of an Armor slot and a Weapon slot, the Weapon slot is picked for the sword.
			Assert.Same(weaponSlot, EquipmentSlot.GetBestEquipmentSlotForItem(new[] { Slot("Armor", hero), weaponSlot }, sword));

			weaponSlot.EquipItem(sword, inventory);
			// 18 is the base 10 plus 8 from the equipped sword, and the sword leaves the
			// inventory.
			Assert.Equal(18f, hero.GetPropertyValue(SimulationProperties.AttackPower));
			Assert.Empty(inventory.AvailableItems);

			weaponSlot.UnequipItem(inventory);
			// Unequipping restores the base 10 and returns the sword to the inventory.
			Assert.Equal(10f, hero.GetPropertyValue(SimulationProperties.AttackPower));
			Assert.Same(inventory, sword.CurrentInventory);
			Assert.Null(weaponSlot.EquippedItem);
		}

		/// <summary>
		/// A chest of the given gear dropped at a point of the room, as the dungeon spawns loot.
		/// </summary>
		internal static ItemHero SpawnChest(Dungeon dungeon, Room room, Vector3 position, string gear)
		{
			// The chest prefab is a private field, so it is read through reflection.
			GameObject prefab = (GameObject)typeof(Dungeon).GetField("itemPfb", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dungeon);
			ItemHero chest = ((GameObject)UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity)).GetComponent<ItemHero>();
			// Registered the same way as the dungeon's own dynamic elements before Init.
			dungeon.AddDynamicElementForScaling(chest.transform);
			chest.Init(gear, room, ItemType.ItemHero);
			return chest;
		}

		/// <summary>
		/// Whether the notification panel holds (shown or queued) a message with the text.
		/// </summary>
		private static bool Notified(string text)
		{
			NotificationPanel panel = SingletonManager.Get<NotificationPanel>();
			// Both private fields are read so a message counts whether it is queued or currently
			// shown.
			var queue = (System.Collections.Generic.Queue<NotificationData>)typeof(NotificationPanel).GetField("notificationsQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
			var current = (NotificationData)typeof(NotificationPanel).GetField("currentNotification", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
			// current is null when nothing is shown, hence the null check.
			return queue.Concat(new[] { current }).Any(n => n != null && n.MessageType == NotificationType.Message && n.Message.Contains(text));
		}

		[Fact]
		public void ItemGathering()
		{
			Dungeon dungeon = DungeonScene.Create(8);
			int count = dungeon.GeneralInventory.AvailableItems.Count;
			ItemHero chest = ItemsTests.SpawnChest(dungeon, dungeon.StartRoom, dungeon.StartRoom.CenterPosition + new Vector3(3f, 0f, -3f), "Mail");

			// A hero of the room walks to the chest and gathers it.
			DungeonScene.RunUntil(() => dungeon.GeneralInventory.AvailableItems.Count > count);
			Assert.Equal("Mail", (string)dungeon.GeneralInventory.AvailableItems.Last().ItemConfig.Name);
			Assert.True(ItemsTests.Notified(AgeLocalizer.Instance.LocalizeString("%Item_Mail")));
			// A destroyed Unity object compares equal to null, so this waits for the gathered
			// chest to be removed.
			DungeonScene.RunUntil(() => chest == null);
		}

		[Fact]
		public void AFoundResourceGatheredByAHeroAddsItsAmountToTheStockOnce()
		{
			Dungeon dungeon = DungeonScene.Create(8);
			// The private GetItemPrefab picks the prefab for the FIDS item type.
			GameObject prefab = (GameObject)typeof(Dungeon).GetMethod("GetItemPrefab", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dungeon, new object[] { ItemType.FIDS });
			Item food = ((GameObject)UnityEngine.Object.Instantiate(prefab, dungeon.StartRoom.CenterPosition + new Vector3(3f, 0f, -3f), Quaternion.identity)).GetComponent<Item>();
			dungeon.AddDynamicElementForScaling(food.transform);
			food.Init("Food", dungeon.StartRoom, ItemType.FIDS);
			Cyrotor.StaticString type;
			float stock = dungeon.FoodStock, amount = food.GetFIDSAmount(out type);
			Assert.True(amount > 0f);

			DungeonScene.RunUntil(() => food == null);
			// The extra 30 frames after pickup let a second addition show up, so the equality
			// proves the amount is added only once.
			Host.RunFrames(30);
			Assert.Equal(stock + amount, dungeon.FoodStock);
		}

		[Fact]
		public void ADismissedHerosGearIsGatheredByAnotherHero()
		{
			Dungeon dungeon = DungeonScene.Create(8);
			Hero carrier = Hero.ActiveRecruitedHeroes[0];
			InventoryItem sword = dungeon.GeneralInventory.AvailableItems.First();
			carrier.EquipmentSlots.First(slot => slot.CanEquipItem(sword)).EquipItem(sword, dungeon.GeneralInventory);
			Assert.Empty(dungeon.GeneralInventory.AvailableItems);

			// His gear drops in a chest where he stood; the other hero of the room gathers it.
			carrier.Dismiss();
			// The inventory was emptied above, so a count of 1 means the dropped gear was gathered
			// again.
			DungeonScene.RunUntil(() => dungeon.GeneralInventory.AvailableItems.Count == 1);
			Assert.Equal(sword.ItemConfig.Name, dungeon.GeneralInventory.AvailableItems[0].ItemConfig.Name);
		}

		[Fact]
		public void DustLootOfAKilledMobFliesToAHeroOfItsRoomAndAddsItsDust()
		{
			Dungeon dungeon = DungeonScene.Create(7);
			typeof(Dungeon).GetMethod("SpawnMobs", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dungeon, new object[] { dungeon.StartRoom, 1, true, null, null });
			Mob mob = Mob.ActiveMobs.Last();
			// A probability of 1 makes the dust drop certain.
			mob.SetSimPropertyBaseValue(SimulationProperties.DustLootProbability, 1f);
			mob.transform.position = dungeon.StartRoom.CenterPosition + new Vector3(3f, 0f, -3f);
			// Waits until the mob's mover reports a room before it is killed.
			DungeonScene.RunUntil(() => mob.MoverCpnt.CurrentRoom != null);
			mob.HealthCpnt.Hit(new AttackInfo(100f, Hero.ActiveRecruitedHeroes[0].transform.position));

			// Single also checks that exactly one loot object exists.
			MobDustLoot loot = UnityEngine.Object.FindObjectsOfType<MobDustLoot>().Single();
			float dust = dungeon.DustStock, amount = loot.DustAmount;
			DungeonScene.RunUntil(() => loot == null);
			Assert.Equal(dust + amount, dungeon.DustStock);
		}
	}
}
