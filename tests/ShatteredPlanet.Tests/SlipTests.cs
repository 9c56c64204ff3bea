using System;
using System.IO;
using UnityEngine;
using Xunit;

// Tests of mended slips (issues 13, 27 and 29), grouped by the job each one belongs to.
// A "level" here is loaded the way the game loads a saved map (MapInstance/EnemyHandler.DeserializeFromString over the game's
// prefabs), on a straight corridor of Dirt tiles, and wired as SceneLoader.Init wires it.
public class SlipTests
{
	/// <summary>
	/// The objects a loaded level is made of, wired to one another by LoadLevel.
	/// </summary>
	class Level
	{
		public MapInstance map;
		public EnemyHandler enemies;
		public HeroInstance hero;
		public TurnHandler turns;
		public GroundEffectManager ground;
	}


	// tiles (0;0)..(length-1;0); hero and enemies as "x" positions along the corridor.
	static Level LoadLevel(int length, int heroX, params string[] enemies)
	{
		Engine.Reset();
		// A fixed seed makes random rolls repeat from run to run.
		UnityEngine.Random.seed = 1;
		Directory.CreateDirectory(Application.persistentDataPath = Play.NewDir());
		Play.FreshProcess();
		// The ResourceCache object exists before the ResourceCache calls below.
		new GameObject("ResourceCache").AddComponent<ResourceCache>();
		GameObject loaderObject = new GameObject("SceneLoader");
		// Code that looks the loader up by tag finds this one.
		loaderObject.tag = "SceneLoader";
		SceneLoader loader = loaderObject.AddComponent<SceneLoader>();
		loader.enabled = false; // the level below stands for what its Init builds
		loader.missionInfo = new MissionInfo();

		string tiles = "";
		// For length 3 this gives three Dirt tiles at (0;0), (1;0) and (2;0).
		for (int x = 0; x < length; x++) tiles += (x > 0 ? ", " : "") + "{type : Dirt, location : (" + x + ";0)}";
		Level l = new Level();
		l.map = MapInstance.DeserializeFromString("{tiles : [" + tiles + "], placeables : [], environment : Exterior}");
		// With no enemies given this reads "{enemies : []}".
		l.enemies = EnemyHandler.DeserializeFromString("{enemies : [" + string.Join(", ", enemies) + "]}");
		l.hero = ((GameObject)UnityEngine.Object.Instantiate(ResourceCache.GetHeroPrefab())).GetComponent<HeroInstance>();
		l.hero.GetComponent<LocatableObject>().location = new MapCoordinate(heroX, 0);
		l.turns = ((GameObject)UnityEngine.Object.Instantiate(ResourceCache.GetTurnHandlerPrefab())).GetComponent<TurnHandler>();
		l.ground = l.map.GetComponent<GroundEffectManager>();
		FogSystem fog = ((GameObject)UnityEngine.Object.Instantiate(ResourceCache.GetFogPrefab())).GetComponent<FogSystem>();
		l.map.fog = fog;
		fog.mapInstance = l.map;
		fog.mapRenderer = l.map.GetComponent<MapRenderer>();
		// The fog needs its map and renderer before it is generated.
		fog.GenerateFog();
		l.map.enemyHandler = l.enemies;
		l.map.hero = l.hero;
		l.hero.turnHandler = l.turns;
		l.turns.hero = l.hero;
		l.turns.enemyHandler = l.enemies;
		l.turns.groundEffectManager = l.ground;
		// Two frames let the new objects run their Start.
		Run(2);
		return l;
	}

	static string Crablet(int x) { return "{location : (" + x + ";0), refID : enemy_crablet, currentHealth : 10, attack : 3, defense : 2, aiState : 0, buffs : []}"; }

	static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.RunFrame(); }

	// A level placeable at (x;0), placed as the map places it on its Start.
	static GameObject Placeable(string prefab, int x)
	{
		// The placeable only reaches its tile once the next frames run, so the tests run frames
		// after calling this.
		GameObject placeable = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PlaceableObjects/PlaceableObject Prefabs/Level/" + prefab));
		placeable.GetComponent<LocatableObject>().location = new MapCoordinate(x, 0);
		return placeable;
	}

	// ---- MOV5 jump / knock-back (Jump effect → MovingObject.Jump) ----

	[Fact]
	public void KnockedBackEnemyStoppedByAnotherLandsOnTheTileBeforeIt()
	{
		// The hero is at 0 with crablets at 1 and 3. A two-tile throw from 1 would land on 3,
		// which is taken, so the jumper must stop at 2.
		Level l = LoadLevel(6, 0, Crablet(1), Crablet(3));
		EnemyInstance jumper = l.enemies.enemies[0], blocker = l.enemies.enemies[1];
		// The hero's knock-back (Effects/Knockback) throws the target 2 tiles the way the hero faces
		l.hero.GetComponent<BaseAnimManager>().SetFacing(jumper.GetComponent<LocatableObject>().location);
		((Jump)Resources.Load("Effects/Knockback")).OnEffectApplied(jumper.gameObject, l.hero.gameObject);
		Run(120);

		Assert.Equal(new MapCoordinate(2, 0), jumper.GetComponent<LocatableObject>().location);
		Assert.Same(jumper, l.map.GetTile(new MapCoordinate(2, 0)).characterOnTile);
		Assert.NotSame(jumper, l.map.GetTile(new MapCoordinate(3, 0)).characterOnTile);
		Assert.Equal(new MapCoordinate(3, 0), blocker.GetComponent<LocatableObject>().location);
	}

	// ---- a placeable's death by fire (PlaceableObjectInstance.DeathFire) ----

	// A burn clip lasting half a second: the placeable stays until it has played.
	[Fact]
	public void PlaceableBurnsForItsWholeAnimation()
	{
		Level l = LoadLevel(3, 0);
		GameObject drop = Placeable("Items/Item Drop", 2);
		PlaceableObjectInstance placeable = drop.GetComponent<PlaceableObjectInstance>();
		GameObject burn = (GameObject)Resources.Load("Animations/Deaths/DeathFire");
		placeable.deathFirePrefab = burn;
		// The loaded prefab is a shared asset, so its clip length is put back in the finally
		// block.
		burn.animation.clip.length = 0.5f;
		try
		{
			Run(2);
			placeable.StartCoroutine("DeathFire");
			Run(6);
			// Checked partway through the clip and again after it. Because a destroyed object only
			// compares equal to null through Unity's ==, the test uses == instead of Assert.Null.
			Assert.True(drop != null);
			Run(15);
			Assert.True(drop == null);
		}
		finally { burn.animation.clip.length = 0f; }
	}

	// ---- spawner AI (IdleSpawnEnemy: a nest spawns crablets on free tiles) ----

	[Fact]
	public void NestWithNoFreeTileSkipsItsSpawn()
	{
		// A corridor of two tiles with the nest at 0 and the hero at 1 leaves no free tile to
		// spawn on.
		Level l = LoadLevel(2, 1, "{location : (0;0), refID : enemy_crablet_nest, currentHealth : 20, attack : 0, defense : 5, aiState : 0, buffs : []}");
		EnemyInstance nest = l.enemies.enemies[0];
		// Setting the counter to turnsTillSpawn makes the spawn due on this turn.
		nest.currentTurn = nest.turnsTillSpawn;
		string log = Play.Log(() =>
		{
			nest.StartCoroutine(nest.idleBehaviour.ProcessAI(nest));
			Run(2);
		});
		Assert.DoesNotContain("Exception", log);
		Assert.Empty(nest.spawnList);
		// The counter restarts at 0 even though nothing was spawned.
		Assert.Equal(0, nest.currentTurn);
	}

	// ---- effects on a creature: stealth that ticks, a root on the root-immune ----

	// A cloak that reapplies every turn gives its stealth once, and takes it back when it runs out.
	[Fact]
	public void StealthTickingEveryTurnIsTakenBackOnExpiry()
	{
		Level l = LoadLevel(3, 0);
		// A copy is used so changing reapplyEffectEveryTick leaves the shared asset untouched.
		BuffData cloaked = (BuffData)UnityEngine.Object.Instantiate(Resources.Load("Buffs/Cloaked"));
		cloaked.reapplyEffectEveryTick = true;
		l.hero.SendMessage("AddBuff", new BuffInstance(cloaked, l.hero.gameObject, null));
		l.hero.SendMessage("EndTurn");
		Assert.Equal(3, l.hero.stealth);
		// The loop stops once the buff is gone or after its duration, whichever comes first.
		for (int i = 0; i < cloaked.duration && l.hero.buffs.Count > 0; i++) l.hero.SendMessage("EndTurn");

		Assert.Empty(l.hero.buffs);
		Assert.Equal(0, l.hero.stealth);
		Assert.Empty(l.hero.stealthTable);
	}

	[Fact]
	public void RootImmuneEnemyIsNotRooted()
	{
		Level l = LoadLevel(3, 0, Crablet(2));
		EnemyInstance crablet = l.enemies.enemies[0];
		crablet.immuneToRoot = true;
		((Effect)Resources.Load("Effects/Root")).OnEffectApplied(crablet.gameObject, l.hero.gameObject);
		Assert.False(crablet.isStationary);
	}

	// ---- CMB3 enemy attack (SimpleEnemyAttackAI, a shooter that hits the first thing on its line) ----

	[Theory]
	[InlineData(false)] // the hero to its right
	[InlineData(true)]  // the hero to its left
	public void ShooterHitsTheFirstCreatureInItsLineOfFire(bool mirrored)
	{
		// When mirrored, at(x) = 3 − x: the crablets stand at 3, 2 and 1 and the hero at 0.
		Func<int, int> at = x => mirrored ? 3 - x : x;
		Level l = LoadLevel(4, at(3), Crablet(at(0)), Crablet(at(1)), Crablet(at(2)));
		EnemyInstance shooter = l.enemies.enemies[0], first = l.enemies.enemies[1];
		shooter.hitFirstAvailableTarget = true;
		// A range of 3 reaches the hero three tiles away, past both other crablets.
		shooter.attackRange = 3;
		shooter.enemySpecialAttacks.Clear();
		shooter.target = l.hero.gameObject; // aggroed on the hero

		shooter.StartCoroutine(shooter.aggressiveBehaviour.ProcessAI(shooter));

		// The shooter's target moves from the hero to the adjacent crablet.
		Assert.Same(first.gameObject, shooter.target);
	}

	// ---- GND3 ground effects on a tile (GroundEffectManager: a blight and another ground effect share a tile) ----

	[Fact]
	public void DousingABlightKeepsTheOtherGroundEffectOfItsTile()
	{
		Level l = LoadLevel(3, 0);
		MapCoordinate spot = new MapCoordinate(1, 0);
		TileInstance tile = l.map.GetTile(spot);
		// A poison puddle: a plain ground effect that poisons whoever steps in
		GameObject puddle = new GameObject("Poison Puddle");
		puddle.AddComponent<tk2dSprite>();
		GroundEffect puddleEffect = puddle.AddComponent<GroundEffect>();
		puddleEffect.movementMask = MovementMode.Walking;
		puddleEffect.maxDuration = 5;
		// An empty effects list is set so the poison comes only from the buff.
		puddleEffect.effects = new System.Collections.Generic.List<Effect>();
		puddleEffect.buffs = new System.Collections.Generic.List<BuffData> { (BuffData)Resources.Load("Buffs/Poisoned") };
		l.ground.AddGroundEffect(null, (GameObject)Resources.Load("FX/Ground FX/blightGroundEffect"), spot, 0f);
		l.ground.AddGroundEffect(null, puddle, spot, 0f);
		Run(2);
		Assert.NotNull(tile.blight);

		// Doused next to it: the blight goes out, the puddle stays
		((Effect)Resources.Load("Effects/ExtinguishBlight")).OnEffectApplied(l.hero.gameObject, l.hero.gameObject);
		Run(2);
		Assert.True(tile.blight == null);
		Assert.NotNull(tile.groundEffect);
		// Stepping in and getting poisoned shows the puddle still works.
		tile.SendMessage("OnEnter", l.hero.gameObject);
		Assert.Contains(l.hero.buffs, b => b.buffData.refID == "buff_poisoned");
	}

	[Fact]
	public void ABlightLaidOnABlightReplacesIt()
	{
		Level l = LoadLevel(3, 0);
		MapCoordinate spot = new MapCoordinate(1, 0);
		GameObject blight = (GameObject)Resources.Load("FX/Ground FX/blightGroundEffect");
		l.ground.AddGroundEffect(null, blight, spot, 0f);
		// The first blight is kept to prove it is destroyed when the second one lands.
		Blight first = l.map.GetTile(spot).blight;
		l.ground.AddGroundEffect(null, blight, spot, 0f);
		Run(2);

		Blight second = l.map.GetTile(spot).blight;
		Assert.True(first == null);
		Assert.NotNull(second);
		Assert.Equal(new GroundEffect[] { second }, l.ground.groundEffects); // only the new one ticks
	}

	// ---- a loot chest opened (LootPlaceable.OnInteract: its loot on the free tiles next to it) ----

	[Fact]
	public void ALootChestWithMoreLootThanFreeTilesLeavesWhatFitsAndGoes()
	{
		// Hero at 0 and chest at 1 leave only tile 2 free, so only one of the two items fits.
		Level l = LoadLevel(3, 0);
		GameObject chest = Placeable("Loot Chest", 1);
		LootPlaceable loot = chest.GetComponent<LootPlaceable>();
		loot.lootTable.elements.RemoveAll(e => e.items.Count < 2); // the roll of two items: tiny scrap and a crystal
		Run(2);

		// the hero on one side, one free tile on the other
		loot.OnInteract(l.hero.gameObject);
		Run(2);

		Assert.True(chest == null);
		Assert.NotNull(l.map.GetTile(new MapCoordinate(2, 0)).placeableObjectInstance.GetComponent<ItemPlaceable>());
	}

	// ---- SAV3 global profile (SceneLoader.SaveGlobalData → LoadGlobalData on the next hub load) ----

	[Fact]
	public void HeroFateOutlivesTheTripBackToTheHub()
	{
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 1");
		SceneLoader loader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		HeroInstance before = loader.Hero;
		// The backing field is set directly. The assert below reads fate after the reload.
		before._fate = 4; // a clone whose fate isn't the prefab's
		loader.SaveGlobalData(); // as the data log, level up, item info and mission complete do

		Application.LoadLevel("hubscene");
		p.Execute("wait 1");

		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		// A different hero instance shows the fate came from the saved data, not from a survivor
		// of the old scene.
		Assert.NotSame(before, hero);
		Assert.Equal(4, hero.fate);
	}

	// ---- SAV6 enemy serialiser (EnemyHandler/EnemyInstance.SerializeToString → DeserializeFromString) ----

	[Fact]
	public void SavedEnemyKeepsItsBuffs()
	{
		Level l = LoadLevel(3, 0, Crablet(2));
		EnemyInstance crablet = l.enemies.enemies[0];
		BuffData rooted = (BuffData)Resources.Load("Buffs/Rooted");
		crablet.SendMessage("AddBuff", new BuffInstance(rooted, crablet.gameObject, l.hero.gameObject));

		EnemyHandler loaded = EnemyHandler.DeserializeFromString(l.enemies.SerializeToString());

		BuffInstance buff = Assert.Single(loaded.enemies[0].buffs);
		Assert.Same(rooted, buff.buffData);
		// No turn has passed, so the loaded buff still has its full duration.
		Assert.Equal(rooted.duration, buff.turnsRemaining);
	}

	// ---- DLG1 data log open/close (DataLogUI.ShowWindow, refused while the turn is locked) ----

	const string DataLogButton = "send \"UI Root (2D)(Clone)/Camera/Data Log Panel/Data Log Button\" OnClick";

	[Fact]
	public void DataLogTappedDuringTheWelcomeMessageOpensOnceItIsRead()
	{
		// The static persists between tests, so it is reset before the scene starts.
		UIRootManager.CoverUIOpen = false;
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 2");
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		DataLogUI dataLog = GameObject.Find("UI Root (2D)(Clone)/Camera/DataLogUI").GetComponent<DataLogUI>();
		GameObject message = GameObject.Find("UI Root (2D)(Clone)/Camera/Incoming Messages/Message Window");

		// The hub's welcome message holds the turn: the data log refuses to open
		Assert.True(hero.turnHandler.lockTurn);
		p.Execute(DataLogButton);
		Assert.False(dataLog.dataLogWindow.activeSelf);
		Assert.False(UIRootManager.CoverUIOpen);

		// Up to five presses, stopping as soon as the message closes.
		for (int i = 0; i < 5 && message.activeSelf; i++)
		{
			p.Execute("send \"UI Root (2D)(Clone)/Camera/Incoming Messages/Message Window/Next\" OnClick");
			p.Execute("wait 1");
		}
		Assert.False(hero.turnHandler.lockTurn);
		p.Execute(DataLogButton);
		Assert.True(dataLog.dataLogWindow.activeSelf);
		Assert.True(UIRootManager.CoverUIOpen);
	}

	// ---- EVT3 event windows (EventWindowsHandler: question → stat test → results and their reward icons) ----

	const string EventWindows = "\"UI Root (2D)(Clone)/Camera/Event Panel/Windows/";

	[Fact]
	public void EventWithoutItemsShowsNoItemOfAnEarlierEvent()
	{
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 2");
		SceneLoader loader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		EventWindowsHandler windows = GameObject.Find("UI Root (2D)(Clone)/Camera/Event Panel").GetComponent<EventWindowsHandler>();
		// Wits are raised before the wreckage's wits check.
		loader.Hero._wits = 10;

		// Wreckage: search (a wits check) finds scrap and a Juice
		loader.EventHandler.StartEvent((EventData)Resources.Load("Events/event_wreckage"));
		p.Execute("send " + EventWindows + "questionObject/Option1\" OnClick");
		p.Execute("wait 1");
		p.Execute("send " + EventWindows + "testObject/nextButton\" OnClick");
		p.Execute("wait 1");
		p.Execute("send " + EventWindows + "resultsObject/Reward0\" OnClick");
		Assert.True(windows.rewardItemWindow.activeSelf);
		p.Execute("send \"UI Root (2D)(Clone)/Camera/Event Panel/Reward Item Window/Close\" OnClick");
		p.Execute("send " + EventWindows + "resultsObject/OK\" OnClick");
		p.Execute("wait 1");
		Assert.Equal(EventState.NoEvent, loader.EventHandler.State);

		// Egg: leaving it gives only experience
		loader.EventHandler.StartEvent((EventData)Resources.Load("Events/event_egg"));
		p.Execute("send " + EventWindows + "questionObject/Option2\" OnClick");
		p.Execute("wait 1");
		// Leaving the egg goes straight to the results, so its Reward0 must not show the earlier
		// Juice.
		Assert.Equal(EventState.WaitingForResultAcknowledgement, loader.EventHandler.State);
		p.Execute("send " + EventWindows + "resultsObject/Reward0\" OnClick");
		Assert.False(windows.rewardItemWindow.activeSelf);
	}

	// ---- J7 HUD buff icons (UIBuffIconManager: a new buff's icon shines) ----

	[Fact]
	public void NewBuffIconShinesWhenAHiddenBuffComesFirst()
	{
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 2");
		HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
		UIBuffIconManager icons = GameObject.Find("UI Root (2D)(Clone)/Camera/Buff Icons").GetComponent<UIBuffIconManager>();
		BuffData hidden = (BuffData)UnityEngine.Object.Instantiate(Resources.Load("Buffs/Scavenger"));
		hidden.isHidden = true;
		hero.SendMessage("AddBuff", new BuffInstance(hidden, hero.gameObject, null));
		// The icon's child count is taken before the new buff arrives.
		int parts = icons.buffList[0].transform.childCount;

		hero.SendMessage("AddBuff", new BuffInstance((BuffData)Resources.Load("Buffs/Strong"), hero.gameObject, null));
		p.Execute("wait 1");

		Assert.Equal("buff_strong", icons.buffList[0].refID);
		// The visible buff comes first, and the hidden one's slot stays inactive.
		Assert.False(icons.buffList[1].gameObject.activeSelf);
		Assert.True(icons.buffList[0].transform.childCount > parts); // the shine's copies of its background
	}

	// ---- J118/J119 tutorial state (TutorialManagerLogic: every message shown → FinishedTutorial) ----

	[Fact]
	public void TutorialIsFinishedOnceEveryMessageHasBeenShown()
	{
		GamePlayer p = Play.Start("hubscene");
		p.Execute("wait 2");
		TutorialManagerLogic tutorial = TutorialManagerLogic.instance;
		Assert.NotNull(tutorial);
		Assert.True(PlayerPrefs.GetInt("HUBLevel_Load") == 1);

		// The level and hub triggers show the rest (two of them, TutorialLevel_Levelup and _Pickup_Helmet, count as shown from the start)
		foreach (TutorialMessage message in tutorial.tutorialMessages.ToArray())
			TutorialManagerLogic.ShowTutorialMessage(message.refID);
		p.Execute("wait 1");

		Assert.Equal(1, PlayerPrefs.GetInt("FinishedTutorial"));
		// The manager is destroyed once the tutorial is finished.
		Assert.True(tutorial == null);
	}
}
