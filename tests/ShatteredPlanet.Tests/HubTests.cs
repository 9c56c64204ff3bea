/*
 * Starts the hub scene through Play, often in a new directory prepared beforehand with
 * PlayerPrefs.json and encrypted save files. The tests then act as the player does, with taps on
 * world points and UI messages sent by object path. Saves are written and read with StringCipher
 * and one fixed key, so a test can both seed a game and inspect what the game wrote. Incoming
 * messages hold the turns, so most tests call ReadMessages after starting the hub or after tapping
 * a placeable, before anything else. The asserts check the hero, the vault
 * (MetaGameData.metaInventory), PlayerPrefs and the saved text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;
using static Play;

// The hub (hubscene): arriving, the cloning vats, ROSA the inventor, the survival kit, training, the mission
// selector and the start-up windows, driven as the player does (taps on the map, the UI's messages).
public class HubTests
{
	/// <summary>
	/// Root path of the hub's 2D UI; the message, panel and inventor paths below are built on it.
	/// </summary>
	const string UI = "UI Root (2D)(Clone)/Camera/";
	const string Next = UI + "Incoming Messages/Message Window/Next";
	/// <summary>
	/// The cloning vats have a UI of their own, with their own camera, outside the main UI root.
	/// </summary>
	const string Vat = "CloneVatUI(Clone)/Camera/CloningVatPanel/";
	const string Inventor = UI + "HUB Inventor Panel/Inventor Window/";

	// World points of the hub placeables' tiles (Maps/HubMap: tile (x;y) is at (64(x+y), 32(y-x)))
	const string TapCloneVats = "tap 384 192";
	/// <summary>
	/// Tile (0;3): 64·3 = 192 and 32·3 = 96.
	/// </summary>
	const string TapInventor = "tap 192 96";
	/// <summary>
	/// Tile (0;0) lies at the origin.
	/// </summary>
	const string TapSurvivalKit = "tap 0 0";
	/// <summary>
	/// Tile (6;6): 64·12 = 768 and 32·0 = 0.
	/// </summary>
	const string TapTraining = "tap 768 0";
	/// <summary>
	/// Tile (3;0): 64·3 = 192 and 32·(0−3) = −96.
	/// </summary>
	const string TapTeleporter = "tap 192 -96";


	// PlayerPrefs written before the game starts (the stand-in keeps them as PlayerPrefs.json).
	static void Prefs(string dir, params string[] keys)
	{
		// Creates the directory if needed, then writes every key as the int 1: the keys A and B
		// give {"ints": {"A": 1, "B": 1}}. Any earlier file is overwritten, so a second call
		// replaces the first one's keys.
		Directory.CreateDirectory(dir);
		List<string> ints = new List<string>();
		foreach (string k in keys) ints.Add("\"" + k + "\": 1");
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"ints\": {" + string.Join(", ", ints) + "}}");
	}

	// The hub tutorial done: ROSA, the survival kit and the clone vats were seen (training, teleporter, start-up windows on).
	static void HubTutorialDone(string dir)
	{
		// All keys go in one call, because a second Prefs call would replace the file.
		Prefs(dir, "FinishedTutorialMap", "HUBLevel_Load", "HUBLevel_ROSA", "HUBLevel_SurvivalKit", "HUBLevel_CloneVats");
	}

	static void WriteSave(string dir, string file, string content)
	{
		Directory.CreateDirectory(dir);
		// The saves are encrypted with the same key ReadSave uses, so the tests can read back what
		// they seeded.
		File.WriteAllText(Path.Combine(dir, file), StringCipher.Encrypt(content, "SAVE_CIPHER_KEY_PLACEHOLDER"));
	}

	static string ReadSave(string file)
	{
		// Reads from Application.persistentDataPath, the data directory of the game now running.
		return StringCipher.Decrypt(File.ReadAllText(Path.Combine(Application.persistentDataPath, file)), "SAVE_CIPHER_KEY_PLACEHOLDER");
	}

	static string Item(string refID, int amount = 1)
	{
		// Item("item_juice", 2) gives "{itemData : item_juice, amount : 2, turnsTilCharge : 0,
		// currentCharges : 0}"; the vault test matches this text in the saved file.
		return "{itemData : " + refID + ", amount : " + amount + ", turnsTilCharge : 0, currentCharges : 0}";
	}

	// A hero save as SceneLoader.SaveHero writes it at the end of a level.
	static string HeroSave(int health, params string[] items)
	{
		// Depth 4, temporary strength 2 and location (5;5) are the values the arrival test expects
		// the hub to reset.
		return "{hero : {location : (5;5), levelDepth : 4, health : " + health + ", tempStrength : 2, tempWits : 1, tempFate : 0, xp : 0, gender : male, isFalling : False, totalTiles : 0, inventory : ["
			+ string.Join(", ", items) + "], buffs : [], statusList : [], discoveredItems : []}}";
	}

	static GamePlayer StartHub(string dir = null)
	{
		GamePlayer p = Play.Start("hubscene", 1, dir);
		// The wait lets the hub finish starting before any object is looked up.
		p.Execute("wait 2");
		return p;
	}

	// The hub with that many crystals, ROSA's window open.
	static GamePlayer OpenInventor(int crystals)
	{
		GamePlayer p = StartHub();
		ReadMessages(p);
		// The crystals are set after the start-up messages and before the tap that opens the
		// inventor's window.
		Hero.Crystal = crystals;
		p.Execute(TapInventor);
		p.Execute("wait 3");
		ReadMessages(p);
		return p;
	}

	// Reads every incoming message to the end (each one holds the turns until it is read).
	static void ReadMessages(GamePlayer p)
	{
		// At most 5 Next clicks, so a window that never closes cannot keep the loop going; the
		// wait then lets the last one close.
		for (int i = 0; i < 5 && GameObject.Find(UI + "Incoming Messages/Message Window") != null; i++) p.Execute("send \"" + Next + "\" OnClick");
		p.Execute("wait 1");
	}

	/// <summary>
	/// Found anew on every use, so it always belongs to the latest scene.
	/// </summary>
	static MetaGameData Vault { get { return GameObject.FindGameObjectWithTag("MetaGameData").GetComponent<MetaGameData>(); } }
	static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	[Fact]
	public void ArrivingFromALevelKeepsThreeItemsSendsTheRestToTheVaultAndHealsTheHero()
	{
		string dir = NewDir();
		Prefs(dir, "FinishedTutorialMap");
		// Six stacks arrive: the first, second and fourth stay with the hero, the fifth and sixth
		// go to the vault, and the glyph key ends up in neither list.
		WriteSave(dir, HeroInstance.heroSaveFileName, HeroSave(5, Item("item_juice"), Item("item_grenade", 2), Item("item_glyph_key"),
			Item("item_fire_flask"), Item("item_regen_bandage"), Item("item_zapper")));
		GamePlayer p = StartHub(dir);

		HeroInstance hero = Hero;
		Assert.Equal(new[] { "item_juice", "item_grenade", "item_fire_flask" }, hero.inventory.ConvertAll(i => i.itemData.refID));
		Assert.Equal(new[] { "item_regen_bandage", "item_zapper" }, Vault.metaInventory.ConvertAll(i => i.itemData.refID));
		// The vault is written to disk at once.
		Assert.Contains("item_zapper", ReadSave(MetaGameData.metaGameDataFileName));
		Assert.Equal(hero.maxHealth, hero.Health);
		// Arriving resets depth to 1, temporary strength to 0 and health to the maximum.
		Assert.Equal(1, hero.levelDepth);
		Assert.Equal(0, hero.tempStrength);
		// the level's save is gone: the one left is the hub's own (GamePlaySave 0: Play starts in the hub)
		Assert.Contains("location : (3;3)", ReadSave(HeroInstance.heroSaveFileName));
		Assert.Equal(0, PlayerPrefs.GetInt("GamePlaySave"));
		// Zek's hub tutorial
		Assert.Equal(1, PlayerPrefs.GetInt("HUBLevel_Load"));
		Assert.Equal("Welcome back to the hub, clone. I'm Zek: I run this place.", Text(UI + "Incoming Messages/Message Window/Label"));
		Assert.Equal("The Curious", Text(UI + "Hero Info Panel/Status"));
	}

	[Theory]
	[InlineData(1, "hubscene")]
	[InlineData(0, "tutoriallevel")]
	public void TheHubLoadScreenLoadsTheHubOnceTheTutorialMapIsDone(int finishedTutorialMap, string scene)
	{
		string dir = NewDir();
		// With 0, only HUBLevel_Load is written, so FinishedTutorialMap is absent.
		Prefs(dir, finishedTutorialMap == 1 ? "FinishedTutorialMap" : "HUBLevel_Load");
		GamePlayer p = Play.Start("hubloadscreen", 1, dir);
		p.Execute("wait 2");
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void TheCloningVatsChangeTheBodyHeadAndNameAndTheGlobalSaveKeepsThem()
	{
		GamePlayer p = StartHub();
		ReadMessages(p);
		p.Execute(TapCloneVats);
		p.Execute("wait 3");
		ReadMessages(p);
		Assert.NotNull(GameObject.Find("CloneVatUI(Clone)"));
		Assert.True(Hero.turnHandler.lockTurn);

		// One move right reaches the Survivor clone; head B and the name Zed are chosen before Go.
		p.Execute("send \"" + Vat + "Carousel\" MoveRight");
		p.Execute("wait 1");
		Assert.Equal("Survivor", Text(Vat + "Clone Type/Label"));
		p.Execute("send \"" + Vat + "Heads/Head B\" OnClick");
		p.Execute("send \"" + Vat + "Name Input\" OnInput Zed");
		p.Execute("send \"" + Vat + "Go Button\" OnClick");
		p.Execute("wait 1");

		HeroAnimationManager anim = Hero.GetComponent<HeroAnimationManager>();
		Assert.Null(GameObject.Find("CloneVatUI(Clone)"));
		Assert.False(Hero.turnHandler.lockTurn);
		// The choice sets the animation prefab, the head ID, the gender and the name.
		Assert.Equal("SurvivorAnimation", anim.standardPrefabName);
		Assert.Equal("B", anim.currentID);
		Assert.Equal("female", Hero.gender);
		Assert.Equal("Zed", Hero.heroName);

		p.Execute("send \"Hero(Clone)\" Save");	// as the teleporter does before leaving the hub
		string global = ReadSave(SceneLoader.globalDataFileName);
		// The global save keeps the name, the animation prefab and the head ID.
		Assert.Contains("heroName : Zed", global);
		Assert.Contains("animPrefabName : SurvivorAnimation", global);
		Assert.Contains("currentID : B", global);
	}

	[Fact]
	public void ALockedCloneOpensTheIAPShopWhichGrantsNothingUnpaid()
	{
		GamePlayer p = StartHub();
		ReadMessages(p);
		p.Execute(TapCloneVats);
		p.Execute("wait 3");
		ReadMessages(p);
		p.Execute("send \"" + Vat + "Carousel\" MoveRight");
		p.Execute("wait 1");
		// A second move right reaches a locked clone: it offers Unlock in place of Go.
		p.Execute("send \"" + Vat + "Carousel\" MoveRight");
		p.Execute("wait 1");
		Assert.Null(GameObject.Find(Vat + "Go Button"));
		Assert.Equal("Unlock", Text(Vat + "Unlock Button/Label"));

		// Unlock closes the vats and opens the shop's clone grid.
		p.Execute("send \"" + Vat + "Unlock Button\" OnClick");
		Assert.Null(GameObject.Find("CloneVatUI(Clone)"));
		Assert.NotNull(GameObject.Find(UI + "IAPShopPanel/Shop Window/Clones Grid"));

		// Without a payment the buy click grants nothing, so the clone never joins the purchased
		// items.
		p.Execute("send \"" + UI + "IAPShopPanel/Shop Window/Clones Grid/IAPItem(Clone)\" OnBuyClick");
		p.Execute("wait 2");
		Assert.DoesNotContain("clone_scientist", IAPShopHandler.purchasedPermanentItems);
	}

	[Theory]
	[InlineData("Bronze", 5, new[] { "item_wrench", "item_jumpsuit" })]
	[InlineData("Silver", 20, new[] { "item_flame_blade", "item_blink_cloak" })]
	[InlineData("Gold", 50, new[] { "item_star_hammer" })]
	public void RosaSpendsCrystalsForARandomItemOfHerTier(string button, int price, string[] tier)
	{
		GamePlayer p = OpenInventor(60);
		p.Execute("send \"" + Inventor + button + "\" OnClick");
		p.Execute("wait 5");

		HeroInstance hero = Hero;
		// For Silver: 60 − 20 + 5 = 45.
		Assert.Equal(60 - price + 5, hero.Crystal);	// +5: the new item's data log entry
		List<string> got = new List<string>();
		// The new item may be equipped as weapon or armor or go to the vault, and exactly one of
		// these places holds it.
		if (hero.weapon.itemData != null) got.Add(hero.weapon.itemData.refID);
		if (hero.armor.itemData != null) got.Add(hero.armor.itemData.refID);
		got.AddRange(Vault.metaInventory.ConvertAll(i => i.itemData.refID));
		Assert.Single(got);
		Assert.Contains(got[0], tier);
	}

	// Each invention is an item of its own: the gold tier's one item invented twice is not one item in two places.
	[Fact]
	public void RosaInventingTheSameItemTwiceGivesTwoSeparateItems()
	{
		// 100 crystals pay for two gold inventions: 100 − 50 + 5 = 55 after the first, whose new
		// entry pays 5, then 55 − 50 = 5.
		GamePlayer p = OpenInventor(100);
		p.Execute("send \"" + Inventor + "Gold\" OnClick");
		p.Execute("wait 5");
		p.Execute("send \"" + Inventor + "Gold\" OnClick");
		p.Execute("wait 5");

		// The first star hammer is equipped and the second goes to the vault, each as an instance
		// of its own.
		Assert.Equal("item_star_hammer", Hero.weapon.itemData.refID);
		Assert.Equal(new[] { "item_star_hammer" }, Vault.metaInventory.ConvertAll(i => i.itemData.refID));
		Assert.NotSame(Hero.weapon, Vault.metaInventory[0]);
	}

	[Fact]
	public void RosaWithTooFewCrystalsOpensTheIAPShop()
	{
		// 4 crystals are below the Bronze price of 5, so nothing is charged and the shop opens on
		// its crystals grid.
		GamePlayer p = OpenInventor(4);
		p.Execute("send \"" + Inventor + "Bronze\" OnClick");

		Assert.Equal(4, Hero.Crystal);
		Assert.NotNull(GameObject.Find(UI + "IAPShopPanel/Shop Window/Crystals Grid"));
	}

	[Fact]
	public void TheSurvivalKitListsTheVaultByTabTakesAnItemAndTakesOneBack()
	{
		string dir = NewDir();
		Prefs(dir, "FinishedTutorialMap");
		// The vault is seeded with three stacks, the juice stack holding two.
		WriteSave(dir, MetaGameData.metaGameDataFileName, "{inventory : [" + Item("item_wrench") + ", " + Item("item_juice", 2) + ", " + Item("item_grenade") + "]}");
		GamePlayer p = StartHub(dir);
		ReadMessages(p);
		p.Execute(TapSurvivalKit);
		p.Execute("wait 3");
		ReadMessages(p);
		string kit = UI + "HUB Survival Kit Panel";
		// Before a tab is chosen, all three stacks are listed.
		Assert.Equal(3, GameObject.Find(kit).GetComponent<HUBSurvivalKitUIManager>().itemList.Count);

		// The consumables tab shows only the juice.
		p.Execute("send \"" + kit + "/Survival Kit Window/Tab3\" OnClick");	// consumables
		List<UIInventoryItem> shown = GameObject.Find(kit).GetComponent<HUBSurvivalKitUIManager>().itemList;
		Assert.Equal(new[] { "item_juice" }, shown.ConvertAll(i => i.itemStack.itemData.refID));

		// Only one item is in the grid, so this path reaches the juice.
		p.Execute("send \"" + kit + "/Survival Kit Window/Grid/InventoryItem(Clone)\" OnClick");
		// In the survival kit the item window's button takes the item from the vault.
		Assert.Equal("TakeItem", GameObject.Find(kit + "/Item Info Window/UseButton").GetComponent<UIButtonMessage>().functionName);
		p.Execute("send \"" + kit + "/Item Info Window/UseButton\" OnClick");
		p.Execute("wait 2");
		// one juice of the stack of two goes to the inventory
		Assert.Equal(new[] { "item_juice" }, Hero.inventory.ConvertAll(i => i.itemData.refID));
		// Taking splits the stack: the vault's juice drops from 2 to 1.
		Assert.Equal(new[] { "item_wrench:1", "item_juice:1", "item_grenade:1" }, Vault.metaInventory.ConvertAll(i => i.itemData.refID + ":" + i.amount));

		p.Execute("send \"" + UI + "Inventory Panel/UIItemHandler/Grid/Inventory Item 0\" OnClick");
		// In the hub the inventory's drop button returns the item to the vault.
		Assert.Equal("ReturnItem", GameObject.Find(UI + "Inventory Panel/Item Info Window/DropButton").GetComponent<UIButtonMessage>().functionName);
		p.Execute("send \"" + UI + "Inventory Panel/Item Info Window/DropButton\" OnClick");
		Assert.Empty(Hero.inventory);
		// The returned juice merges back into its stack, now 2 again, and that stack is saved.
		Assert.Equal(new[] { "item_wrench:1", "item_juice:2", "item_grenade:1" }, Vault.metaInventory.ConvertAll(i => i.itemData.refID + ":" + i.amount));
		Assert.Contains(Item("item_juice", 2), ReadSave(MetaGameData.metaGameDataFileName));
	}

	[Theory]
	[InlineData("Strength Button")]
	[InlineData("Wits Button")]
	[InlineData("Health Button")]
	public void TrainingSpendsScrapAtTheGlobalvarsPrice(string button)
	{
		string dir = NewDir();
		HubTutorialDone(dir);
		PlayerPrefs.DeleteAll();
		GamePlayer p = StartHub(dir);
		ReadMessages(p);
		// After the start-up windows, training's level-up window is open; it is closed here so the
		// tap on the training tile opens it again.
		GameObject.Find(UI + "Level Up Panel").SendMessage("CloseWindow");
		HeroInstance hero = Hero;
		hero.Scrap = 100;
		p.Execute(TapTraining);
		p.Execute("wait 3");
		Assert.NotNull(GameObject.Find(UI + "Level Up Panel/Level Up Windows"));

		// Values before training, to compare with after.
		int str = hero._strength, wits = hero._wits, maxHealth = hero.maxHealth;
		p.Execute("send \"" + UI + "Level Up Panel/Level Up Windows/" + button + "\" OnClick");
		p.Execute("wait 3");
		// prices: globalvars strChart/witsChart/healthChart, from the second step on (the hero's first training)
		int[] expected = button == "Strength Button" ? new[] { str + 1, wits, maxHealth, 40 }
			: button == "Wits Button" ? new[] { str, wits + 1, maxHealth, 40 } : new[] { str, wits, maxHealth + 5, 50 };
		Assert.Equal(expected, new[] { hero._strength, hero._wits, hero.maxHealth, 100 - hero.Scrap });
		// One training raises the hero to level 2, and the global save records it.
		Assert.Equal(2, hero.level);
		Assert.Contains("level : 2", ReadSave(SceneLoader.globalDataFileName));
	}

	// A training button the scrap can't pay for greys out: its own collider goes off, not the window's.
	[Fact]
	public void TrainingGreysOutOnlyTheButtonsTheScrapCannotPay()
	{
		GamePlayer p = StartHub();
		// 45 scrap covers strength at 40 but not health at 50.
		Hero.Scrap = 45;
		p.Execute("send \"" + UI + "Level Up Panel\" ShowLevelUpWindow");
		Assert.True(GameObject.Find(UI + "Level Up Panel/Level Up Windows/Strength Button").collider.enabled);
		Assert.False(GameObject.Find(UI + "Level Up Panel/Level Up Windows/Health Button").collider.enabled);
	}

	// The health price follows the hero's maximum health, whatever his wounds.
	[Fact]
	public void TrainingPricesHealthByTheMaximumHealthOfAHurtHero()
	{
		GamePlayer p = StartHub();
		Hero.Scrap = 100;
		// At 10 health the price is still 50, set by the maximum.
		Hero.Health = 10;
		p.Execute("send \"" + UI + "Level Up Panel\" ShowLevelUpWindow");
		Assert.Equal("50", Text(UI + "Level Up Panel/Level Up Windows/Health Button/healthCostLabel"));
	}

	[Fact]
	public void TheTeleporterOpensTheMissionSelectorWhoseGoLeavesForTheLoadScreen()
	{
		string dir = NewDir();
		HubTutorialDone(dir);
		GamePlayer p = StartHub(dir);
		ReadMessages(p);
		GameObject.Find(UI + "Level Up Panel").SendMessage("CloseWindow");
		HeroInstance hero = Hero;
		hero.weapon = new ItemInstance { itemData = ResourceCache.GetItemData("item_wrench") };
		hero.armor = new ItemInstance { itemData = ResourceCache.GetItemData("item_jumpsuit") };
		p.Execute(TapTeleporter);
		p.Execute("wait 3");
		ReadMessages(p);	// Zek's "teleporting" line, while the tutorial runs
		p.Execute("wait 2");

		GameObject selector = GameObject.FindGameObjectWithTag("MissionSelector");
		Assert.NotNull(selector);
		// The selector shows two mission cards.
		Assert.Equal(2, selector.GetComponent<MissionSelectorManager>().ScrollBoxUIGrid.transform.childCount);
		Assert.Equal("Survival", Text("MissionSelectorPrefab(Clone)/Title"));

		p.Execute("send \"MissionSelectorPrefab(Clone)/Next\" OnClick");
		p.Execute("wait 2");
		Assert.Equal("Rescue", Text("MissionSelectorPrefab(Clone)/Title"));
		p.Execute("send \"MissionSelectorPrefab(Clone)/Scroll Panel/Grid/Mission Card(Clone)/Go Button\" OnClick");
		p.Execute("wait 2");
		Assert.Equal("mission_survival", PlayerPrefs.GetString("CurrentMissionIndex"));
	}

	[Fact]
	public void StartUpWindowsGiveTheGlobalvarsGiftOnceThenOpenTrainingAndNoDailyRewardOffline()
	{
		string dir = NewDir();
		HubTutorialDone(dir);
		StartHub(dir);
		// On the first start the globalvars gift is given and goes to the vault.
		Assert.Equal("A welcome gift", Text(UI + "Gift Window/Title"));
		Assert.Equal("Wrench", Text(UI + "Gift Window/Item Name"));
		Assert.Equal(new[] { "item_wrench" }, Vault.metaInventory.ConvertAll(i => i.itemData.refID));
		// The pref marks the gift as given, so it is not offered again.
		Assert.Equal(1, PlayerPrefs.GetInt("gift_welcome"));
		// no network: the server time is never read, so the daily reward is never checked
		Assert.Null(GameObject.Find(UI + "Daily Reward Panel"));
		PlayerPrefs.Save();	// as Unity does when the app quits (the player's `quit` does not write them)

		// A second start in the same directory skips the gift and opens training.
		StartHub(dir);
		Assert.Null(GameObject.Find(UI + "Gift Window"));
		Assert.NotNull(GameObject.Find(UI + "Level Up Panel/Level Up Windows"));
		Assert.Null(GameObject.Find(UI + "Daily Reward Panel"));
	}

	[Fact]
	public void OnlineTheDailyRewardIsOfferedOnTheFirstStartOfTheDayOnly()
	{
		// Binding port 0 lets the system pick a free port; it is read and the listener stopped so
		// the game server can take it.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		// The server answers from the project's globalvars.txt.
		HttpListener server = GameServer.Start(port, Path.Combine(Engine.DataRoot, "Assets", "Resources", "globalvars.txt"));
		try
		{
			string dir = NewDir();
			HubTutorialDone(dir);
			// The server address passed to Play lets the game read the server's time and offer the
			// daily reward.
			GamePlayer p = Play.Start("hubscene", 1, dir, "http://127.0.0.1:" + port);
			p.Execute("wait 2");
			string reward = Text(UI + "Daily Reward Panel/Crystal Label");
			p.Execute("send \"" + UI + "Daily Reward Panel/Collect\" OnClick");
			p.Execute("wait 1");
			// The label reads "+" and the crystal total after collecting, e.g. "+10" with 10
			// crystals.
			Assert.Equal(reward, "+" + Hero.Crystal);
			PlayerPrefs.Save();	// as Unity does when the app quits

			Play.Start("hubscene", 1, dir, "http://127.0.0.1:" + port).Execute("wait 2");
			Assert.Null(GameObject.Find(UI + "Daily Reward Panel"));
			Assert.NotNull(GameObject.Find(UI + "Level Up Panel/Level Up Windows"));
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void ARunningGekkoEventIsAnnouncedOnce()
	{
		string dir = NewDir();
		HubTutorialDone(dir);
		// The event ends two days from now, so it is running at start.
		SaveGekkoEvent(dir, "gekko_spring", DateTime.Now.AddDays(2));
		StartHub(dir);
		Assert.Equal("The Gekkos are in town! Collect Gekko credits and trade them at their shop.", Text(UI + "Incoming Messages/Message Window/Label"));
		// The pref marks the announcement as shown, so it is made once only.
		Assert.Equal(1, PlayerPrefs.GetInt("gekko_spring_messageShown"));
		Assert.Null(GameObject.Find(UI + "Gift Window"));	// one start-up window at a time
	}

	[Fact]
	public void TheHudShowsTheMissionAndDepthTogglesTheStatsAndOpensTheDataLog()
	{
		string dir = NewDir();
		Prefs(dir, "FinishedTutorialMap");
		// The file is rewritten to add a string pref next to the int, since Prefs writes ints
		// only.
		File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"ints\": {\"FinishedTutorialMap\": 1}, \"strings\": {\"CurrentMissionIndex\": \"mission_rescue\"}}");
		GamePlayer p = StartHub(dir);
		ReadMessages(p);
		Assert.Equal("Rescue", Text(UI + "Hero Info Panel/Mission Label"));
		// In the hub the depth is 1.
		Assert.Equal("1", Text(UI + "Hero Info Panel/Depth Label"));

		// Each click on the Stats Panel toggles its Mini Info.
		p.Execute("send \"" + UI + "Stats Panel\" OnClick");
		Assert.NotNull(GameObject.Find(UI + "Stats Panel/Mini Info"));
		p.Execute("send \"" + UI + "Stats Panel\" OnClick");
		Assert.Null(GameObject.Find(UI + "Stats Panel/Mini Info"));

		p.Execute("send \"" + UI + "Data Log Panel/Data Log Button\" OnClick");
		Assert.NotNull(GameObject.Find(UI + "DataLogUI/Data Log Window"));
		Assert.True(UIRootManager.CoverUIOpen);
	}

	[Fact]
	public void TheHeroSaveKeepsInventoryEquipmentStatsAndLocation()
	{
		GamePlayer p = StartHub();
		ReadMessages(p);
		SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		HeroInstance hero = Hero;
		hero.inventory.Add(new ItemInstance { itemData = ResourceCache.GetItemData("item_grenade"), amount = 3 });
		hero.weapon = new ItemInstance { itemData = ResourceCache.GetItemData("item_flame_blade"), currentCharges = 1, turnsTilCharge = 4 };
		hero.armor = new ItemInstance { itemData = ResourceCache.GetItemData("item_jumpsuit") };
		hero.levelDepth = 6;
		hero.health = 9;
		hero.tempStrength = 2;
		hero.tempWits = 1;
		hero.gender = "female";
		hero.GetComponent<LocatableObject>().location = new MapCoordinate(2, 5);

		// Saved and loaded back through the SceneLoader, as at the end of a level, then rebuilt
		// from the "hero" key.
		sceneLoader.SaveHero(HeroInstance.heroSaveFileName);
		string saved = sceneLoader.LoadFromFile(HeroInstance.heroSaveFileName);
		HeroInstance back = HeroInstance.DeserializeFromString(JSONHelper.ConvertStringToDict(saved)["hero"]);

		// The rebuilt hero is a new instance, so every value below comes from the saved text.
		Assert.NotSame(hero, back);
		Assert.Equal("item_grenade:3", back.inventory[0].itemData.refID + ":" + back.inventory[0].amount);
		Assert.Equal("item_flame_blade", back.weapon.itemData.refID);
		Assert.Equal(new[] { 1, 4 }, new[] { back.weapon.currentCharges, back.weapon.turnsTilCharge });
		Assert.Equal("item_jumpsuit", back.armor.itemData.refID);
		Assert.Equal(new[] { 6, 9, 2, 1 }, new[] { back.levelDepth, back.health, back.tempStrength, back.tempWits });
		Assert.Equal("female", back.gender);
		Assert.Equal(new MapCoordinate(2, 5), back.GetComponent<LocatableObject>().location);
		// With no status saved, the rebuilt hero has the Curious status.
		Assert.Equal("Curious", back.Status.statusData.statusName);
	}
}
