/*
 * ItemPlay starts a scene with the cover UI flag cleared, clicks through incoming messages, and
 * gives tests the hero, items in the inventory, prefabs on free tiles next to the hero and taps at
 * an object's position. ItemTests drives the inventory by sending OnClick to slots and to the info
 * window's buttons, then checks the hero's stats, the map, the vault and the save file. Every tap
 * clears messages first, because an open message window holds the turn. Most tests use levelscene;
 * tutoriallevel and hubscene are used where nearby enemies or the hub's own button rules matter.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Shared by ItemTests, EventTests and DataLogTests: the hub or a level as the player starts it, the hero, the UI paths.
public static class ItemPlay
{
	public const string Cam = "UI Root (2D)(Clone)/Camera/";
	public const string Inv = Cam + "Inventory Panel/";

	public static GamePlayer Start(string scene)
	{
		// The flag is static on UIRootManager, so it is reset before each start instead of
		// carrying over between tests in one process.
		UIRootManager.CoverUIOpen = false;
		GamePlayer p = Play.Start(scene);
		p.Execute("wait 2");
		ReadMessages(p);
		return p;
	}

	// Zek's and the tutorial's messages hold the turns until read
	public static void ReadMessages(GamePlayer p)
	{
		// Capped at ten clicks so a window that never closes cannot loop forever; each Next click
		// advances or closes it.
		for (int i = 0; i < 10 && GameObject.Find(Cam + "Incoming Messages/Message Window") != null; i++)
		{
			p.Execute("send \"" + Cam + "Incoming Messages/Message Window/Next\" OnClick");
		}
	}

	/// <summary>
	/// Looked up by tag on every access, so it always follows the hero of the scene that is loaded
	/// now.
	/// </summary>
	public static HeroInstance Hero { get { return GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>(); } }

	public static ItemInstance Give(string refID, int amount = 1)
	{
		ItemData data = ResourceCache.GetItemData(refID);
		// Charges start at the data's maxCharges; AddToInventory may merge the stack into an
		// existing slot instead of taking a new one.
		ItemInstance item = new ItemInstance { itemData = data, amount = amount, currentCharges = data.maxCharges };
		Hero.AddToInventory(item);
		return item;
	}

	public static string Send(GamePlayer p, string path, string message = "OnClick")
	{
		return p.Execute("send \"" + path + "\" " + message);
	}

	public static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	// A placeable from the game data, put on a free tile next to the hero, as the map generator leaves it
	public static TileInstance Place(string prefab)
	{
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		// Find returns null when every tile returned is a crumble tile, and the next lines would
		// then throw.
		TileInstance tile = map.GetNeighbouringEmptyTiles(Hero.GetComponent<LocatableObject>().location, 8).Find(t => !t.terrainData.isCrumbleTile); // no item targets a crumble tile
		GameObject placed = (GameObject)Object.Instantiate(Resources.Load(prefab));
		placed.transform.parent = tile.transform;
		placed.transform.position = tile.transform.position;
		// Both the object's location and the tile's placeableObjectInstance are set, so the map
		// can reach the object from its tile.
		placed.GetComponent<LocatableObject>().location = tile.coordinates.Clone();
		tile.placeableObjectInstance = placed.GetComponent<PlaceableObjectInstance>();
		return tile;
	}

	public static string Tap(GamePlayer p, GameObject target)
	{
		ReadMessages(p);
		Vector3 pos = target.transform.position;
		// Taps at the target's world x and y, the way a player's touch reaches the level.
		return p.Execute("tap " + pos.x + " " + pos.y);
	}
}

// Inventory slots, the item info window and what its buttons do; targeting; mystery potions; the item rules.
public class ItemTests
{
	const string Win = ItemPlay.Inv + "Item Info Window/";
	static HeroInstance Hero { get { return ItemPlay.Hero; } }

	/// <summary>
	/// Slots are named Inventory Item 0, 1 and on; clicking one opens the info window for the stack
	/// it holds.
	/// </summary>
	static void OpenSlot(GamePlayer p, int slot)
	{
		ItemPlay.Send(p, ItemPlay.Inv + "UIItemHandler/Grid/Inventory Item " + slot);
	}

	[Fact]
	public void TheInfoWindowOfAWeaponWieldsItAndItsSlotTakesItOff()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemPlay.Give("item_wrench");
		p.Execute("wait");
		OpenSlot(p, 0);
		Assert.Equal("Wrench", ItemPlay.Text(Win + "itemName"));
		Assert.Equal("Wield", ItemPlay.Text(Win + "UseButton/Label"));

		ItemPlay.Send(p, Win + "UseButton");
		p.Execute("wait");
		Assert.Equal("item_wrench", Hero.weapon.itemData.refID);
		Assert.Empty(Hero.inventory);
		// Strength is 1 bare and 2 with the wrench, then back to 1 once it is removed.
		Assert.Equal(2, Hero.TotalStrength);
		Assert.True(GameObject.Find(ItemPlay.Inv + "UIItemHandler/Weapon Slot").GetComponent<UIInventoryItem>().sprite.gameObject.activeSelf);

		ItemPlay.Send(p, ItemPlay.Inv + "UIItemHandler/Weapon Slot");
		Assert.Equal("Remove", ItemPlay.Text(Win + "UseButton/Label"));
		ItemPlay.Send(p, Win + "UseButton");
		// Removing leaves the weapon slot holding an item with amount 0 rather than null, and
		// closes the window.
		Assert.Equal(0, Hero.weapon.amount);
		Assert.Equal("item_wrench", Hero.inventory[0].itemData.refID);
		Assert.Equal(1, Hero.TotalStrength);
		Assert.Null(GameObject.Find(Win));
	}

	[Fact]
	public void WearingArmorAddsItsDefenceAndSwapsTheOldPieceBack()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemPlay.Give("item_jumpsuit");
		ItemPlay.Give("item_blink_cloak");
		OpenSlot(p, 0);
		ItemPlay.Send(p, Win + "UseButton");
		// The jumpsuit gives Sharp resistance; swapping to the cloak must drop it and add the
		// fireproof buff and 3 wits.
		Assert.Contains(Hero.defenceModifiers, m => m.damageType == DamageType.Sharp && m.defenceType == DefenceType.Resistant);

		OpenSlot(p, 0);
		ItemPlay.Send(p, Win + "UseButton");
		p.Execute("wait");
		Assert.Equal("item_blink_cloak", Hero.armor.itemData.refID);
		Assert.Equal("item_jumpsuit", Hero.inventory[0].itemData.refID);
		Assert.Empty(Hero.defenceModifiers);
		Assert.Contains(Hero.buffs, b => b.buffData.refID == "buff_fireproof");
		Assert.Equal(3, Hero.TotalWits);
	}

	[Fact]
	public void UsingAPotionHealsTheHeroAndTakesOneFromTheStack()
	{
		GamePlayer p = ItemPlay.Start("tutoriallevel"); // no enemy next to the hero (a generated level may start one there)
		ItemPlay.Give("item_juice", 2);
		Hero.Health = 10;
		OpenSlot(p, 0);
		Assert.Equal("x2", ItemPlay.Text(Win + "itemAmount"));
		ItemPlay.Send(p, Win + "UseButton");
		p.Execute("wait 1");

		// Health 10 plus the juice's heal gives 13, and the stack of 2 drops to 1 in the same
		// slot.
		Assert.Equal(13, Hero.Health);
		Assert.Equal(1, Hero.inventory[0].amount);
	}

	[Fact]
	public void AThrowableShowsTheTargetsInRangeAndATapThrowsIt()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemPlay.Give("item_grenade");
		OpenSlot(p, 0);
		ItemPlay.Send(p, Win + "UseButton");
		Transform targets = GameObject.Find(ItemPlay.Cam + "TargetSystem").transform;
		// More than one child under TargetSystem means targets were shown; after the throw none
		// may remain.
		Assert.True(targets.childCount > 1);
		Assert.Same(Hero.inventory[0], Hero.SelectedItem);

		ItemPlay.Tap(p, ItemPlay.Place("PlaceableObjects/PlaceableObject Prefabs/Level/Rock").gameObject);
		p.Execute("wait 2");
		Assert.Empty(Hero.inventory);
		Assert.Null(Hero.SelectedItem);
		Assert.Equal(0, targets.childCount);
	}

	[Fact]
	public void AMysteryPotionIsUnknownUntilItIsUsed()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemInstance potion = ItemPlay.Give("item_healing_fluid");
		// Init is called on the item data before the slot opens, and the window then shows the
		// unrevealed name.
		potion.itemData.Init();
		OpenSlot(p, 0);
		Assert.Equal("Mystery Potion", ItemPlay.Text(Win + "itemName"));

		Hero.Health = 5;
		ItemPlay.Send(p, Win + "UseButton");
		// The hero is tapped as the potion's target.
		ItemPlay.Tap(p, Hero.gameObject);
		p.Execute("wait 1");
		Assert.True(potion.itemData.IsRevealed);
		Assert.Contains("item_healing_fluid", Hero.discoveredItems);
		Assert.Contains(Hero.buffs, b => b.buffData.refID == "buff_regenerating");
		Assert.True(Hero.Health > 5);
	}

	[Fact]
	public void TheFirstMysteryPotionFoundIsHealingFluidWithABottleOfItsOwn()
	{
		GamePlayer p = ItemPlay.Start("hubscene");   // the hub forgets which bottle is which
		ItemPlaceable found = ItemPlay.Place("PlaceableObjects/PlaceableObject Prefabs/Level/Items/Mystery Potion").placeableObjectInstance.GetComponent<ItemPlaceable>();
		p.Execute("wait");
		ItemSpriteTable table = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().ItemSpriteTable;

		Assert.Equal("item_healing_fluid", found.item.itemData.refID);
		// UsedBottles maps the refID to a bottle key, and Bottles maps that key to the sprite the
		// found item must carry.
		string bottle = table.UsedBottles["item_healing_fluid"];
		Assert.Equal(table.Bottles[bottle], found.item.itemData.spriteName);
	}

	[Fact]
	public void DroppingAnItemLeavesItUnderTheHero()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemPlay.Give("item_zapper");
		OpenSlot(p, 0);
		Assert.Equal("Drop", ItemPlay.Text(Win + "DropButton/Label"));
		ItemPlay.Send(p, Win + "DropButton");
		p.Execute("wait 1");

		Assert.Empty(Hero.inventory);
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		// The dropped item is looked up on the hero's own tile.
		PlaceableObjectInstance dropped = map.GetTile(Hero.GetComponent<LocatableObject>().location).placeableObjectInstance;
		Assert.Equal("item_zapper", dropped.GetComponent<ItemPlaceable>().item.itemData.refID);
	}

	// Opened by the hero, a loot chest goes and leaves its loot on the tiles next to it
	[Fact]
	public void ALootChestLeavesItsLootNextToIt()
	{
		GamePlayer p = ItemPlay.Start("tutoriallevel");
		TileInstance chest = ItemPlay.Place("PlaceableObjects/PlaceableObject Prefabs/Level/Loot Chest");
		ItemPlay.Tap(p, chest.gameObject);
		p.Execute("wait 1");

		Assert.Null(chest.placeableObjectInstance);
		MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		// Drops are found by their clone name, skipping null entries in placeableObjects.
		var loot = map.placeableObjects.FindAll(o => o != null && o.name == "Item Drop(Clone)");
		Assert.NotEmpty(loot);
		// Each drop must sit on one of the tiles next to the chest's coordinates.
		Assert.All(loot, o => Assert.Contains(map.GetNeighbouringTiles(chest.coordinates), t => t.placeableObjectInstance == o));
	}

	[Fact]
	public void InTheHubAnItemIsPutBackIntoTheVaultAndSaved()
	{
		GamePlayer p = ItemPlay.Start("hubscene");
		ItemPlay.Give("item_juice", 2);
		OpenSlot(p, 0);
		// In the hub the drop button reads Put back, and the stack goes to the vault with its
		// amount of 2.
		Assert.Equal("Put back", ItemPlay.Text(Win + "DropButton/Label"));
		ItemPlay.Send(p, Win + "DropButton");

		MetaGameData vault = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		Assert.Empty(Hero.inventory);
		Assert.Equal(2, vault.metaInventory.Find(i => i.itemData.refID == "item_juice").amount);
		// Putting an item back also writes the meta game file under persistentDataPath.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, MetaGameData.metaGameDataFileName)));
	}

	[Theory]
	[InlineData("Crystal", 1, 3, 0)]
	[InlineData("Gekko Credits", 1, 2, 1)]
	[InlineData("Scrap Pile", 6, 12, 2)]     // 5..10 scrap, +20 % a level of depth
	public void WalkingOnCurrencyAddsItToItsCounter(string prefab, int min, int max, int counter)
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		// Depth 1 gives the scrap its +20 %: 5..10 becomes 6..12, the range in the data above.
		Hero.levelDepth = 1;
		int[] before = { Hero.Crystal, Hero.GekkoCredits, Hero.Scrap };
		ItemPlay.Tap(p, ItemPlay.Place("PlaceableObjects/PlaceableObject Prefabs/Level/Items/" + prefab).gameObject);
		p.Execute("wait 2");
		int[] after = { Hero.Crystal, Hero.GekkoCredits, Hero.Scrap };
		// The counter index picks crystals (0), credits (1) or scrap (2); only that one's gain is
		// checked.
		Assert.InRange(after[counter] - before[counter], min, max);
		Assert.Empty(Hero.inventory);
	}

	[Fact]
	public void APickedUpItemFliesIntoTheFirstFreeSlot()
	{
		GamePlayer p = ItemPlay.Start("levelscene");
		ItemPlay.Tap(p, ItemPlay.Place("PlaceableObjects/PlaceableObject Prefabs/Level/Items/Juice").gameObject);
		p.Execute("wait 3");
		Assert.Equal("item_juice", Hero.inventory[0].itemData.refID);
		UIInventoryItem slot = GameObject.Find(ItemPlay.Inv + "UIItemHandler/Grid/Inventory Item 0").GetComponent<UIInventoryItem>();
		Assert.Same(Hero.inventory[0], slot.itemStack);
		// No item may still be in flight once it has landed in its slot.
		Assert.Empty(GameObject.Find(ItemPlay.Inv + "UIItemHandler").GetComponent<UIItemHandler>().itemsStillAnimating);
	}

	[Fact]
	public void AnArmorAbilitySpendsAChargeAndAddsItsBuff()
	{
		ItemPlay.Start("levelscene");
		ItemInstance cloak = ItemPlay.Give("item_blink_cloak");
		Hero.SelectedItem = cloak;
		ArmorData data = (ArmorData)cloak.itemData;

		// The ability is called directly, without the UI; after it the worn armor has no charges
		// left and the hero is cloaked.
		data.UseItemAbility(Hero.armor, Hero.gameObject, Hero.gameObject);
		Assert.Equal(0, Hero.armor.currentCharges);
		Assert.Contains(Hero.buffs, b => b.buffData.refID == "buff_cloaked");
	}

	[Theory]
	[InlineData("item_juice", 3, 1, 3)]      // stackable: one slot
	[InlineData("item_wrench", 3, 3, 1)]     // one slot each
	[InlineData("item_wrench", 4, 3, 1)]     // the fourth finds the inventory full
	public void StackableItemsShareASlotUntilTheInventoryIsFull(string refID, int given, int slots, int amountInFirst)
	{
		ItemPlay.Start("levelscene");
		ItemData data = ResourceCache.GetItemData(refID);
		int last = 0;
		for (int i = 0; i < given; i++)
		{
			last = Hero.AddToInventory(new ItemInstance { itemData = data });
		}
		Assert.Equal(slots, Hero.inventory.Count);
		Assert.Equal(amountInFirst, Hero.inventory[0].amount);
		// When more unstackable items are given than maximumInventoryCapacity, the last call
		// returns -1; otherwise it returns the index of the last slot used, so 3 juices end at 0
		// and 3 wrenches at 2.
		Assert.Equal(given > Hero.maximumInventoryCapacity && !data.canBeStacked ? -1 : slots - 1, last);
	}

	[Fact]
	public void AGunRunsOutOfChargesAndRechargesAfterItsTurns()
	{
		ItemPlay.Start("levelscene");
		// Charges are set and spent by hand here, without the gun ever being fired.
		ItemInstance gun = new ItemInstance { itemData = ResourceCache.GetItemData("item_zapper"), currentCharges = 3, init = true };
		for (int i = 0; i < 3; i++)
		{
			Assert.True(gun.CheckIfItemUsable());
			gun.currentCharges--;
		}
		Assert.False(gun.CheckIfItemUsable());

		// With turnsTilCharge at turnsBetweenCharges, one turn short of it leaves the gun empty,
		// and the last turn refills all 3 charges.
		gun.turnsTilCharge = gun.itemData.turnsBetweenCharges;
		for (int turn = 0; turn < gun.itemData.turnsBetweenCharges - 1; turn++)
		{
			gun.UpdateByTurn();
		}
		Assert.False(gun.CheckIfItemUsable());
		gun.UpdateByTurn();
		Assert.Equal(3, gun.currentCharges);
	}

	[Theory]
	[InlineData(40, 1)]
	[InlineData(41, 2)]
	[InlineData(160, 4)]
	[InlineData(251, 5)]
	public void RarityComesFromTheItemsValue(int value, int stars)
	{
		ItemPlay.Start("levelscene");
		// The boundaries: 40 is still 1 star, 41 gives 2, 160 gives 4 and 251 gives 5.
		Assert.Equal(stars, DataLogManager.FindRarity(value));
	}

	[Fact]
	public void ALootTableRollsOneWeightedElementWithItsNestedTables()
	{
		ItemPlay.Start("levelscene");
		LootTable table = (LootTable)Resources.Load("Items/Loot Tables/Gear Loot", typeof(ScriptableObject));
		bool nested = false;
		// Over 40 rolls, the grenade element brings its nested table, so that roll holds more than
		// one item and any other roll exactly one; at least one roll must hit the grenade.
		for (int i = 0; i < 40; i++)
		{
			var items = table.GetItems();
			Assert.NotEmpty(items);
			if (items[0].itemData.refID == "item_grenade")
			{
				Assert.True(items.Count > 1);
				nested = true;
			}
			else
			{
				Assert.Single(items);
			}
		}
		Assert.True(nested);
	}
}
