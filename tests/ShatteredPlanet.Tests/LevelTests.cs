using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Play;

// The levels: generation from the mission's theme, moves, pick-ups, locks, teleporter, mission end, death, save and the tutorial.
public class LevelTests
{
	// The level as the title's Play button starts it once the tutorials are done (loadscreen, then the level scene);
	// theme, if given, changes the grasslands (the theme of its depth) first.
	static GamePlayer StartLevel(string dataDir = null, string mission = null, System.Action<MapTheme> theme = null)
	{
		GamePlayer p = Play.Start("loadscreen", 1, dataDir);
		// These settings are written after Start but before the wait, which is when the loadscreen
		// reads them (as TheLoadScreenOpensTheTutorialUntilItIsDone relies on).
		MissionSelectorManager.currentMissionInfo = null; // the mission the hub's Go button picked: here PlayerPrefs CurrentMissionIndex
		PlayerPrefs.SetInt("FinishedTutorialMap", 1);
		PlayerPrefs.SetInt("FinishedTutorial", 1);
		if (mission != null) PlayerPrefs.SetString("CurrentMissionIndex", mission);
		if (theme != null) theme((MapTheme)Resources.Load("Map/Themes/Grasslands"));
		p.Execute("wait 3");
		return p;
	}

	const string UI = "UI Root (2D)(Clone)/Camera/";
	const string Messages = UI + "Incoming Messages";

	static MapInstance Map { get { return GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>(); } }
	static MapCoordinate HeroAt { get { return Hero.GetComponent<LocatableObject>().location; } }

	static T Placeable<T>() where T : Component
	{
		return Placeables<T>().FirstOrDefault();
	}

	// What stands on the map's tiles (obstacles, locks and keys register with the map only once seen).
	static IEnumerable<T> Placeables<T>() where T : Component
	{
		// Distinct drops objects listed both on a tile and in placeableObjects; the null filter
		// drops destroyed ones.
		return Map.tiles.Values.Select(t => t.placeableObjectInstance).Concat(Map.placeableObjects).Where(o => o != null).Distinct().Select(o => o.GetComponent<T>()).Where(c => c != null);
	}

	// A placeable the hero comes in sight of: the map shows it and its tile (as MapInstance.updateVisibleObject does) and it starts.
	static T Seen<T>(GamePlayer p, T c) where T : Component
	{
		// This is two rounds because the first activation moves the object under its tile, whose
		// parents must then be activated too.
		for (int i = 0; i < 2; i++) // a placeable first seen moves under its tile
		{
			// Every parent up to the root is activated, since an object counts as active only when
			// all of them are.
			for (Transform t = c.transform; t != null; t = t.parent) t.gameObject.SetActive(true);
			p.Execute("wait");
		}
		return c;
	}

	static int ItemCount() { return Placeables<ItemPlaceable>().Count(); }

	// A tap on the tile, at the world point where MapRenderer puts it.
	static string Tap(GamePlayer p, MapCoordinate c)
	{
		Vector3 v = Map.GetComponent<MapRenderer>().ConvertToRealPosition(c);
		// The invariant culture keeps '.' as the decimal point whatever the machine's locale.
		return p.Execute("tap " + v.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + v.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	// The player's run drives the game: an error the game logs shows in the command's output.
	static void NoErrors(string output)
	{
		// This only sees errors the game logs during that one command.
		Assert.DoesNotContain("Error:", output);
	}

	[Fact]
	public void LevelIsGeneratedFromTheMissionTheme()
	{
		StartLevel(mission: "mission_rescue");
		MapInstance map = Map;
		Assert.Equal("levelscene", Application.loadedLevelName);
		Assert.Contains(map.theme, new[] { "biome_grasslands", "biome_desert" });
		Assert.True(map.tiles.Count > 50);
		Assert.NotNull(map.teleporter);
		Assert.Equal("Teleporter", map.teleporter.tag);
		Assert.NotEmpty(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler.enemies);
		Assert.NotNull(Placeable<LockPlaceable>());
		Assert.NotNull(Placeable<EventSpawner>());
		Assert.NotNull(Placeable<ItemPlaceable>());
		Assert.NotNull(Placeable<ShopSpawner>());
		Assert.False(map.fog.IsFogAtCoordinate(HeroAt));
		// The save flag is set once a level is built.
		Assert.Equal(1, PlayerPrefs.GetInt("GamePlaySave"));
	}

	// Crumbly edges take the crumble type of the biome's tile they border; a biome with only one crumble type gives it to every edge
	[Fact]
	public void ABiomeWithOneCrumbleTypeGivesItToEveryCrumblyEdge()
	{
		StartLevel(theme: t => t.roomBiomes.ForEach(b => b.secondaryCrumbleType = null));
		Assert.Contains(Map.tiles.Values, t => t.terrainData != null && t.terrainData.isCrumbleTile);
		Assert.All(Map.tiles.Values, t => Assert.NotNull(t.terrainData));
	}

	// More locks asked than off-path bridges into rooms no bridge leaves (off-path rooms branch from each other): the level is
	// built with a lock on each of those bridges
	[Fact(Timeout = 120000)]
	public async Task MoreLocksThanDeadEndBridgesStillBuildTheLevel()
	{
		// xUnit applies Timeout only to async tests, so generation runs in a task and a build that
		// never ends fails after two minutes.
		await Task.Run(() => StartLevel(theme: t =>
		{
			t.roomTypeData.roomTypes[0].minNumRooms = t.roomTypeData.roomTypes[0].maxNumRooms = 9;	// 3 on the critical path, 6 off it
			t.minimumLocks = t.maximumLocks = 6;
			t.glyphKeys = Enumerable.Repeat(t.glyphKeys[0], 6).ToArray();
		}));
		Assert.Equal("levelscene", Application.loadedLevelName);
		Assert.NotNull(Map.teleporter);
		// Fewer locks than asked is accepted, but at least one must be placed.
		Assert.InRange(Placeables<LockPlaceable>().Count(), 1, 6);
	}

	[Fact]
	public void TapOnATileWalksTheHeroThere()
	{
		GamePlayer p = StartLevel();
		MovingObject mover = Hero.GetComponent<MovingObject>();
		MapCoordinate start = HeroAt;
		GroundEffectManager effects = Map.GetComponent<GroundEffectManager>();
		Assert.True(((Blight)effects.groundEffects[0]).isOrigin); // the blight starts where the hero lands
		// The target tile has no enemy on it, so the tap walks rather than meets an enemy.
		TileInstance target = Map.GetNeighbouringTiles(start).First(t => mover.CanEnterTile(t) && Map.GetEnemy(t.coordinates, false) == null);
		NoErrors(Tap(p, target.coordinates));
		p.Execute("wait 1");
		Assert.Equal(target.coordinates, HeroAt);
		Assert.False(Map.fog.IsFogAtCoordinate(target.coordinates));
	}

	[Fact]
	public void WalkingOnAnItemPicksItUp()
	{
		GamePlayer p = Play.Start("tutoriallevel");
		p.Execute("wait 1");
		p.Execute("send \"" + Messages + "\" OnMessageClicked");
		// Scrap starts at 0, and the tutorial level's tile (2, 1) holds a scrap pick-up.
		Assert.Equal(0, Hero.scrap);
		Tap(p, new MapCoordinate(2, 1));
		p.Execute("wait 2");
		Assert.Equal(new MapCoordinate(2, 1), HeroAt);
		Assert.True(Hero.scrap > 0);
		Assert.True(Map.GetPlaceableObject(new MapCoordinate(2, 1)) == null);
	}

	[Fact]
	public void AFullInventoryKeepsTheItemOnTheGround()
	{
		GamePlayer p = StartLevel();
		HeroInstance hero = Hero;
		ItemPlaceable item = Placeables<ItemPlaceable>().First(i => i.item.itemData.itemType != ItemType.Currency);
		// The inventory is filled with glyph chunks up to its capacity, leaving no free slot.
		while (hero.inventory.Count < hero.maximumInventoryCapacity)
			hero.inventory.Add(new ItemInstance { itemData = ResourceCache.GetItemData("item_glyph_chunk") });
		Seen(p, item).OnInteract(hero.gameObject);
		p.Execute("wait");
		// Unity's == reports a destroyed object as null, so this means the item is still there.
		Assert.True(item != null);
		Assert.Equal(hero.maximumInventoryCapacity, hero.inventory.Count);
		Assert.Equal("Inventory full!", GameObject.Find(UI + "Message Panel/MessageLabel").GetComponent<UILabel>().text);
	}

	// An item that shows a tutorial message, picked up once the tutorials are done (no tutorial manager left).
	[Fact]
	public void ATutorialItemIsPickedUpOnceTheTutorialsAreDone()
	{
		GamePlayer p = StartLevel();
		ItemPlaceable scrap = Placeables<ItemPlaceable>().First(i => i.item.itemData.refID == "item_scrap_small");
		scrap.tutorialTrigger = "TutorialLevel_Pickup_Helmet";
		Seen(p, scrap).OnInteract(Hero.gameObject);
		p.Execute("wait");
		Assert.True(Hero.scrap > 0);
		Assert.True(scrap == null);
	}

	[Fact]
	public void TheGlyphKeyOpensTheLockAndItsBridge()
	{
		GamePlayer p = StartLevel();
		HeroInstance hero = Hero;
		LockPlaceable gate = Placeable<LockPlaceable>();
		ItemPlaceable key = Placeables<ItemPlaceable>().First(i => i.item.itemData.refID == "item_glyph_key");
		Seen(p, key).OnInteract(hero.gameObject);
		Assert.Contains(hero.inventory, i => i.itemData.refID == "item_glyph_key");
		Seen(p, gate).OnInteract(hero.gameObject);
		NoErrors(p.Execute("wait 3"));
		Assert.True(gate == null);
		Assert.DoesNotContain(hero.inventory, i => i.itemData.refID == "item_glyph_key");
		Assert.Equal(1, PlayerPrefs.GetInt("LockCounter"));
		Assert.All(Map.tiles.Values.Select(t => t.GetComponent<GlyphBridgeFXHandler>()).Where(g => g != null), g => Assert.True(g.isRevealed));
	}

	[Fact]
	public void BreakingAMushroomDropsItsLoot()
	{
		GamePlayer p = StartLevel();
		HeroInstance hero = Hero;
		((Effect)Resources.Load("Effects/MushroomBreaker")).OnEffectApplied(hero.gameObject, null);
		Obstacle mushroom = Placeable<Obstacle>();
		int before = ItemCount();
		Seen(p, mushroom).SendMessage("OnInteract", hero.gameObject);
		NoErrors(p.Execute("wait 2"));
		Assert.True(mushroom == null);
		Assert.True(ItemCount() > before);
	}

	[Fact]
	public void TheTeleporterSavesTheHeroAndBuildsTheNextLevel()
	{
		GamePlayer p = StartLevel(mission: "mission_rescue");
		int depth = Hero.levelDepth;
		MapInstance first = Map;
		Map.teleporter.SendMessage("OnInteract", Hero.gameObject);
		p.Execute("wait 8");
		Assert.True(first == null);
		Assert.Equal("levelscene", Application.loadedLevelName);
		Assert.Equal(depth + 1, Hero.levelDepth);
		Assert.True(GameObject.Find(Messages + "/Message Window") != null); // the mission's message for depth 1
		Assert.Equal(1, PlayerPrefs.GetInt("teleportCounter"));
	}

	[Fact]
	public void LeavingAndStartingAgainContinuesTheSavedHero()
	{
		// A data folder of its own lets the second start read back exactly the save the first
		// wrote.
		string dir = NewDir();
		GamePlayer p = StartLevel(dir);
		ItemPlaceable scrap = Placeables<ItemPlaceable>().First(i => i.item.itemData.refID == "item_scrap_small");
		Seen(p, scrap).OnInteract(Hero.gameObject);
		int gained = Hero.scrap;
		// The save is sent explicitly before the restart.
		Hero.SendMessage("Save");

		StartLevel(dir);
		Assert.True(gained > 0);
		Assert.Equal(gained, Hero.scrap);
	}

	[Theory]
	[InlineData(0, "tutoriallevel")]
	[InlineData(1, "levelscene")]
	public void TheLoadScreenOpensTheTutorialUntilItIsDone(int finishedTutorialMap, string scene)
	{
		GamePlayer p = Play.Start("loadscreen");
		// This is set after Start and before the wait, which is when the loadscreen picks the
		// scene.
		PlayerPrefs.SetInt("FinishedTutorialMap", finishedTutorialMap);
		p.Execute("wait 1");
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Theory]
	[InlineData(1, "biome_grasslands")]
	[InlineData(2, "biome_grasslands")]
	[InlineData(3, "biome_desert")]
	[InlineData(40, "biome_desert")]
	public void TheMissionThemeDependsOnTheDepth(int depth, string theme)
	{
		Play.Start("loadscreen");
		MapThemeSelector selector = (MapThemeSelector)Resources.Load("Map/ThemeSelectors/Main");
		Assert.Equal(theme, selector.GetTheme(depth).refID);
		Assert.Equal("biome_finallevel", selector.uniqueThemes[selector.uniqueThemes.Count - 1].theme.refID);
	}

	// A snowy map plays the title track as its explore music: stopping the explore music stops that track.
	[Fact]
	public void TheSnowyExploreMusicStops()
	{
		StartLevel();
		Map.theme = "biome_snowy";
		string log = Log(() => { AudioManager.PlayExploreMusic(); AudioManager.StopExploreMusic(); });
		Assert.Contains("Wwise: Play_MusicTitle", log);
		Assert.Contains("Wwise: Stop_MusicTitle", log);
	}

	[Fact]
	public void EventTriggerAndShopKioskOpenTheirWindows()
	{
		GamePlayer p = StartLevel();
		HeroInstance hero = Hero;
		Seen(p, Placeable<EventSpawner>()).OnInteract(hero.gameObject);
		p.Execute("wait 1");
		Assert.True(GameObject.Find(UI + "Event Panel/Windows") != null);
		Seen(p, Placeable<ShopSpawner>()).OnInteract(hero.gameObject);
		p.Execute("wait 1");
		Assert.True(GameObject.Find(UI + "Shop Panel/Shop Window") != null);
	}

	[Fact]
	public void TheFinalLevelsTeleporterCompletesTheMission()
	{
		GamePlayer p = StartLevel(mission: "mission_rescue");
		SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		// mission_rescue ends at depth 3.
		Assert.Equal(3, sceneLoader.FinalLevel);
		Hero.levelDepth = sceneLoader.FinalLevel;
		Map.teleporter.GetComponent<TeleportLogic>().isFinalTeleporter = true;	// as the map generator makes it on the last level
		Map.teleporter.SendMessage("OnInteract", Hero.gameObject);
		NoErrors(p.Execute("wait 6"));
		// Completing the mission resets the depth to 0.
		Assert.Equal(0, Hero.levelDepth);
		NoErrors(p.Execute("send \"" + UI + "Mission Complete\" OnMissionCompleteClicked"));
		p.Execute("wait 4");
		// This answers at most five messages while still in the level, then the credits must
		// follow.
		for (int i = 0; i < 5 && Application.loadedLevelName == "levelscene"; i++)
		{
			p.Execute("send \"" + Messages + "\" OnMessageClicked");
			p.Execute("wait 2");
		}
		Assert.Equal(1, PlayerPrefs.GetInt("mission_rescue_missionComplete"));
		Assert.Equal("creditsscreen", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("GamePlaySave"));	// Play goes to the hub, not back into the finished run
	}

	[Fact]
	public void DeathShowsTheObituaryAndLeadsBackToTheHub()
	{
		GamePlayer p = StartLevel();
		Hero.Die(DeathType.Normal);
		NoErrors(p.Execute("wait 4"));
		Assert.True(GameObject.Find(UI + "Death Panel") != null);
		Assert.Equal(0, PlayerPrefs.GetInt("GamePlaySave"));
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, HeroInstance.heroSaveFileName)));
		p.Execute("send \"" + UI + "Death Panel\" EndLevel");
		p.Execute("wait 2");
		Assert.Equal("hubscene", Application.loadedLevelName);
	}

	// A hero with no status dies: the obituary is written without a phrase, the crystal reward is credited and saved.
	[Fact]
	public void DeathWithNoStatusStillWritesTheObituaryAndCreditsTheReward()
	{
		GamePlayer p = StartLevel();
		Hero.statusList.Clear();
		int crystals = Hero.Crystal;
		Hero.Die(DeathType.Normal);
		NoErrors(p.Execute("wait 4"));
		// The first hero is Clone 001, and the sentence starts this way even with no status
		// phrase.
		Assert.StartsWith("Here lies Clone 001.", GameObject.Find(UI + "Death Panel/obitLabel").GetComponent<UILabel>().text);
		Assert.Equal(crystals + Hero.crystalReward, Hero.Crystal);
	}

	// A hero who dies as he steps onto the teleporter is not saved again by the teleport.
	[Fact]
	public void AHeroDeadOnTheTeleporterStaysDead()
	{
		GamePlayer p = StartLevel();
		Map.teleporter.SendMessage("OnInteract", Hero.gameObject);
		// This waits at most 60 frames for teleportCounter to turn non-zero, that is, for the
		// teleport to begin.
		for (int i = 0; i < 60 && PlayerPrefs.GetInt("teleportCounter") == 0; i++) p.Execute("wait");	// he steps on: the teleport starts
		Hero.Die(DeathType.Normal);
		NoErrors(p.Execute("wait 4"));
		Assert.Equal(0, PlayerPrefs.GetInt("GamePlaySave"));
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, HeroInstance.heroSaveFileName)));
	}

	[Fact]
	public void TheTutorialEndsInTheHub()
	{
		GamePlayer p = Play.Start("loadscreen");
		p.Execute("wait 1");
		Assert.Equal("tutoriallevel", Application.loadedLevelName);
		p.Execute("send \"" + Messages + "\" OnMessageClicked");
		// The tutorial's teleporter is used directly, without walking to it.
		Placeable<TeleportLogic>().OnInteract(Hero.gameObject);
		p.Execute("wait 1");
		p.Execute("send \"" + Messages + "\" OnMessageClicked");
		NoErrors(p.Execute("wait 6"));
		Assert.Equal(1, PlayerPrefs.GetInt("FinishedTutorialMap"));
		Assert.Equal("hubscene", Application.loadedLevelName);
	}
}
