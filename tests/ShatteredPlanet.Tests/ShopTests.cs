/*
 * Each test starts a scene on a fresh save folder whose PlayerPrefs file already marks both
 * tutorials done, then drives it through the GamePlayer's "send", "tap" and "wait" commands as a
 * player would. The tests check the outcome on the hero, the shop panels, the vault (MetaGameData)
 * and PlayerPrefs. Some tests check persistence by starting the hub again on the same
 * persistentDataPath and looking the hero and vault up afresh. Card finds an IAP product's card by
 * walking the open IAP shop's tab grids.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The NPC scrap shop (levels), the crystal shop (hub), the Gekko event shop (ShopPanelManager) and the IAP shop
// (IAPShopHandler, IAPItemHandler), driven as the player does. Billing answers every purchase not paid; only the
// granting test makes it answer paid (AndroidInAppPurchaseManager.TestMarkPurchased).
public class ShopTests
{
	/// <summary>
	/// Root of the IAP shop UI; Card and the assertions append child names to it.
	/// </summary>
	public const string IAPPanel = "UI Root (2D)(Clone)/Camera/IAPShopPanel";

	// Starts the scene in a fresh save folder with these PlayerPrefs ints already set, then runs its start-up.
	public static GamePlayer Start(string scene, string prefs = "", Action beforeFirstFrame = null)
	{
		// The folder must exist before the prefs file is written into it, and both come before
		// Play.Start reads them.
		string dir = Play.NewDir();
		Directory.CreateDirectory(dir);
		// prefs is spliced in as raw JSON inside "ints", so it must begin with a comma: ",
		// \"starterTimerRemaining\": 3" gives {"ints": {"FinishedTutorial": 1,
		// "FinishedTutorialMap": 1, "starterTimerRemaining": 3}}.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"),
			"{\"ints\": {\"FinishedTutorial\": 1, \"FinishedTutorialMap\": 1" + prefs + "}}");
		GamePlayer p = Play.Start(scene, 1, dir);
		// Runs after the scene is started but before the first wait, so what it writes is in place
		// when the scene's start-up runs.
		if (beforeFirstFrame != null) beforeFirstFrame();
		p.Execute("wait 3");
		return p;
	}

	public static HeroInstance Hero() { return Play.Hero; }

	/// <summary>
	/// A path that finds nothing makes GetComponent throw on null, failing the test there rather
	/// than returning null.
	/// </summary>
	public static T Get<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

	static bool Has(System.Collections.Generic.List<ItemInstance> items, string refID)
	{
		return items.Exists(i => i.itemData.refID == refID);
	}

	// The card of that product in the open IAP shop.
	public static IAPItemHandler Card(string refID)
	{
		// Looks through every tab's grid and every card under it, returning the first card whose
		// product refID matches, or null so callers can assert absence or presence.
		foreach (UIGrid grid in GameObject.Find(IAPPanel).GetComponent<IAPShopHandler>().tabGrids)
			foreach (Transform card in grid.transform)
				if (card.GetComponent<IAPItemHandler>().data.refID == refID) return card.GetComponent<IAPItemHandler>();
		return null;
	}

	[Theory]
	[InlineData("BuyNormalItem", 500, true)]
	[InlineData("BuyMysteryItem", 500, true)]
	[InlineData("BuyNormalItem", 10, false)]
	public void LevelShopSellsItsOffersForScrapOrSendsToTheIAPShop(string button, int scrap, bool bought)
	{
		GamePlayer p = Start("levelscene");
		ShopPanelManager shop = Get<ShopPanelManager>("Shop Panel");
		// The offer is read before the shop is shown and compared by refID after buying.
		ItemInstance offer = button == "BuyNormalItem" ? shop.normalItem : shop.mysteryItem;
		Assert.False(shop.isCrystalShop);
		HeroInstance hero = Hero();
		hero.Scrap = scrap;
		hero.inventory.Clear();

		p.Execute("send \"Shop Panel\" ShowShop");
		// The scrap shop's price label shows the item's baseItemValue unchanged.
		Assert.Equal(offer.itemData.baseItemValue.ToString(), (button == "BuyNormalItem" ? shop.normalItemValue : shop.mysteryItemValue).text);
		p.Execute("send \"Shop Panel\" " + button);
		p.Execute("wait 2");

		// With 500 scrap the offer lands in the emptied inventory and its value is taken off; with
		// 10 the scrap stays at 10, nothing is added and the IAP shop window opens instead.
		Assert.Equal(bought, Has(hero.inventory, offer.itemData.refID));
		Assert.Equal(bought ? scrap - offer.itemData.baseItemValue : scrap, hero.Scrap);
		Assert.Equal(!bought, GameObject.Find(IAPPanel + "/Shop Window") != null);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void HubCrystalShopSellsIntoTheInventoryOrTheVaultWhenItIsFull(bool inventoryFull)
	{
		GamePlayer p = Start("hubscene");
		HeroInstance hero = Hero();
		hero.Crystal = 50;
		hero.inventory.Clear();
		// Fills every inventory slot with wrenches so the purchase has no room.
		if (inventoryFull)
			for (int i = 0; i < hero.maximumInventoryCapacity; i++)
				hero.AddToInventory(new ItemInstance { itemData = (ItemData)Resources.Load("Items/Weapons/Wrench") }, false);

		// World point of the hub's crystal shop kiosk; after the walk the shop window must be
		// open.
		p.Execute("tap 576 -96"); // the crystal shop kiosk: the hero walks up to it
		p.Execute("wait 3");
		ShopPanelManager shop = Get<ShopPanelManager>("Shop Panel");
		Assert.True(shop.isCrystalShop);
		Assert.True(shop.shopWindow.activeSelf);
		string refID = shop.normalItem.itemData.refID;
		// Crystal price comes from the item's rarity: rarity 2 gives (2 + 1) * 2 = 6 crystals.
		int cost = (DataLogManager.FindRarity(shop.normalItem.itemData.baseItemValue) + 1) * 2;
		Assert.Equal(cost.ToString(), shop.normalItemValue.text);

		p.Execute("send \"Shop Panel\" BuyNormalItem");
		p.Execute("wait 2");

		MetaGameData vault = GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>();
		Assert.Equal(50 - cost, hero.Crystal);
		// Exactly one of the inventory or the vault receives the item, chosen by whether the
		// inventory was full.
		Assert.Equal(!inventoryFull, Has(hero.inventory, refID));
		Assert.Equal(inventoryFull, Has(vault.metaInventory, refID));

		Play.Start("hubscene", 1, Application.persistentDataPath).Execute("wait 3");	// the next start keeps what was bought
		// Objects are looked up again because the restart built a new hero and vault.
		Assert.True(Has(inventoryFull ? GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>().metaInventory : Hero().inventory, refID));
	}

	// Each offer is an item of its own: the Valentine's mystery potion (its table's only item) bought three times is three potions.
	[Fact]
	public void HubCrystalShopSellsTheSameValentineOfferThreeTimesAsThreeItems()
	{
		GamePlayer p = Start("hubscene");
		// Set after start-up but before the tap that opens the shop.
		SceneLoader.currentSpecialEvent = "vday";
		HeroInstance hero = Hero();
		hero.Crystal = 100;
		hero.inventory.Clear();
		p.Execute("tap 576 -96");
		p.Execute("wait 3");
		for (int i = 0; i < 3; i++)
		{
			p.Execute("send \"Shop Panel\" BuyMysteryItem");
			p.Execute("wait 1");
		}

		// Three buys take 100 down to 70, 10 crystals each, and the inventory holds the potion
		// with an amount of 3.
		Assert.Equal(70, hero.Crystal);
		Assert.Equal(3, hero.inventory.Find(i => i.itemData.refID == "item_mystery_base").amount);
	}

	// A reset data log (the development menu's RESET CHARACTER: no save, its defaults not applied) knows no
	// consumable: the crystal shop sets the data log up again and offers one of its default consumables.
	[Fact]
	public void HubCrystalShopAfterADataLogResetOffersADefaultConsumable()
	{
		GamePlayer p = Start("hubscene");
		// Deleting the data log save, clearing the defaults flag and marking every consumable
		// undiscovered together stand for the reset state before the kiosk is reached.
		File.Delete(Path.Combine(Application.persistentDataPath, DataLogManager.SaveFileName));
		PlayerPrefs.SetInt("ConsumableDefaultsApplied", 0);
		DataLogManager.consumablesList.ForEach(e => e.status = DataLogEntry.DataEntryStatus.undiscovered);

		p.Execute("tap 576 -96");
		p.Execute("wait 3");
		ShopPanelManager shop = Get<ShopPanelManager>("Shop Panel");
		Assert.True(shop.shopWindow.activeSelf);
		Assert.Contains(shop.normalItem.itemData.refID, new[] { "item_grenade", "item_juice", "item_regen_bandage" });
	}

	// The map's kiosk reads the event as it is placed, before the global vars of its own start: back from a level
	static GamePlayer BackInTheHubDuringTheGekkoEvent()
	{
		// The mission and a Gekko event ending three days from now are saved before the load
		// screen's first frame; the hero then dies and the death panel's EndLevel leads to the
		// hub.
		GamePlayer p = Start("loadscreen", "", () =>
		{
			PlayerPrefs.SetString("CurrentMissionIndex", "mission_survival");
			Play.SaveGekkoEvent(Application.persistentDataPath, "gekko_spring", DateTime.Now.AddDays(3));
		});
		p.Execute("send \"Hero(Clone)\" Die Normal");
		p.Execute("wait 3");
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Death Panel\" EndLevel");
		p.Execute("wait 3");
		return p;
	}

	[Fact]
	public void GekkoShopRestocksForACreditAndGivesItsRewardOnceEveryCollectableIsFound()
	{
		GamePlayer p = BackInTheHubDuringTheGekkoEvent();
		HeroInstance hero = Hero();
		// Five credits; a restock spends one, leaving 4.
		hero.GekkoCredits = 5;
		hero.inventory.Clear();
		ShopPanelManager shop = Get<ShopPanelManager>("Gekko Shop Panel");
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Incoming Messages/Message Window/Next\" OnClick"); // the event's news
		p.Execute("tap 384 -192");
		p.Execute("wait 3");
		Assert.True(shop.shopWindow.activeSelf);
		Assert.Equal("CurrencyGekkos", shop.currencyIconNormal.spriteName);

		p.Execute("send \"Gekko Shop Panel\" RestockItems");
		Assert.Equal(4, hero.GekkoCredits);
		Assert.NotNull(shop.normalItem.itemData);

		// The Zapper is still to find: no reward
		p.Execute("send \"Gekko Shop Panel\" ClaimReward");
		Assert.False(Has(hero.inventory, "item_blink_cloak"));

		DataLogManager.DiscoverGun("item_zapper");
		// The shop is closed and reached again by the kiosk tap after the discovery, before
		// claiming.
		p.Execute("send \"Gekko Shop Panel\" CloseShopWindow");
		p.Execute("tap 384 -192");
		p.Execute("wait 2");
		p.Execute("send \"Gekko Shop Panel\" ClaimReward");
		// A second claim in a row must not grant a second cloak: exactly one is in the inventory
		// and the claimed flag is 1.
		p.Execute("send \"Gekko Shop Panel\" ClaimReward");
		Assert.Single(hero.inventory.FindAll(i => i.itemData.refID == "item_blink_cloak"));
		Assert.Equal(1, PlayerPrefs.GetInt("gekko_spring_claimed"));
	}

	// With the inventory full the reward goes to the vault, which the next start still holds.
	[Fact]
	public void GekkoRewardClaimedWithAFullInventoryIsKeptInTheVault()
	{
		GamePlayer p = BackInTheHubDuringTheGekkoEvent();
		HeroInstance hero = Hero();
		hero.inventory.Clear();
		for (int i = 0; i < hero.maximumInventoryCapacity; i++)
			hero.AddToInventory(new ItemInstance { itemData = (ItemData)Resources.Load("Items/Weapons/Wrench") }, false);
		DataLogManager.DiscoverGun("item_zapper");
		// Both collectables are discovered here so the claim is granted straight away.
		DataLogManager.DiscoverArmor("item_blink_cloak");
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Incoming Messages/Message Window/Next\" OnClick");
		p.Execute("tap 384 -192");
		p.Execute("wait 3");
		p.Execute("send \"Gekko Shop Panel\" ClaimReward");
		p.Execute("wait 3");
		Assert.Equal(1, PlayerPrefs.GetInt("gekko_spring_claimed"));

		Play.Start("hubscene", 1, Application.persistentDataPath).Execute("wait 3");
		Assert.True(Has(GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>().metaInventory, "item_blink_cloak"));
	}

	[Fact]
	public void IAPShopShowsACardPerProductWithSoldOutAndTheStarterPackCountdown()
	{
		// Seeds the starter-pack timer at 3; after the wait below it has run out, the buy button
		// hides and disableStarterPurchase becomes 1.
		GamePlayer p = Start("hubscene", ", \"starterTimerRemaining\": 3");
		// Owned before the shop opens, so its card shows "Sold out" with no buy button.
		IAPShopHandler.purchasedPermanentItems.Add("crystal_doubler");
		p.Execute("send \"UI Root (2D)(Clone)\" ShowIAPShop");

		Assert.Equal("Pile of Crystals", Card("crystals_small").titleLabel.text);
		Assert.Equal("$ 1.99", Card("crystals_small").priceLabel.text);
		Assert.True(Card("crystals_small").buyButton.activeSelf);
		Assert.Equal("Sold out", Card("crystal_doubler").priceLabel.text);
		Assert.False(Card("crystal_doubler").buyButton.activeSelf);
		Assert.NotNull(Card("clone_scientist")); // on the clones tab
		IAPItemHandler starter = Card("starter_pack");
		Assert.Equal("0:00:02", starter.timerLabel.text);

		p.Execute("wait 3");
		Assert.False(starter.buyButton.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("disableStarterPurchase"));
	}

	[Theory]
	[InlineData("crystals_small", 100, 1f)]
	[InlineData("crystal_doubler", 0, 2f)]
	[InlineData("clone_scientist", 0, 1f)]
	public void APaidPurchaseGrantsTheProduct(string refID, int crystals, float multiplier)
	{
		GamePlayer p = Start("hubscene");
		HeroInstance hero = Hero();
		// Billing answers paid for this product only.
		AndroidInAppPurchaseManager.TestMarkPurchased(refID);
		p.Execute("send \"UI Root (2D)(Clone)\" ShowIAPShop");
		// The scientist clone sits on tab 1, the crystal products on tab 0.
		GameObject.Find(IAPPanel).GetComponent<IAPShopHandler>().SelectTab(refID == "clone_scientist" ? 1 : 0);
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		// Console output is captured to read the analytics log lines and is restored in finally
		// even if a step throws.
		Console.SetOut(log);
		try
		{
			Card(refID).buyButton.SendMessage("OnClick");
			p.Execute("wait 5");
		}
		finally { Console.SetOut(console); }

		Assert.Contains("Flurry: event \"IAP Purchase Completed\" Item RefID=" + refID, log.ToString());
		Assert.DoesNotContain("Error", log.ToString()); // Mobile App Tracking's native library measures the purchase

		// Per row: the crystal pile adds 100 crystals, the doubler sets the standard multiplier to
		// 2, the clone changes neither; only the latter two are recorded as permanent.
		Assert.Equal(crystals, hero.Crystal);
		Assert.Equal(multiplier, hero.crystalStandardMultiplier);
		Assert.Equal(refID != "crystals_small", IAPShopHandler.purchasedPermanentItems.Contains(refID));
	}

	[Fact]
	public void RestorePurchasesGivesBackOwnedPermanentProductsOnly()
	{
		GamePlayer p = Start("hubscene");
		AndroidInAppPurchaseManager.TestMarkPurchased("crystal_doubler");
		// Both are marked paid, but only the permanent doubler is restored, and restoring it
		// applies its 2x multiplier.
		AndroidInAppPurchaseManager.TestMarkPurchased("crystals_small");
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Options Panel\" RestorePurchases");

		Assert.Contains("crystal_doubler", IAPShopHandler.purchasedPermanentItems);
		Assert.DoesNotContain("crystals_small", IAPShopHandler.purchasedPermanentItems);
		Assert.Equal(2f, Hero().crystalStandardMultiplier);
		Assert.Equal("Your purchases have been restored.", Get<UILabel>(IAPPanel + "/Message Window/Label").text);
	}
}
