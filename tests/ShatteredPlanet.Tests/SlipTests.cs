using System;
using System.IO;
using UnityEngine;
using Xunit;

// Tests of the mended slips of issue 13, grouped by the job each one belongs to.
// A "level" here is loaded the way the game loads a saved map (MapInstance/EnemyHandler.DeserializeFromString over the game's
// prefabs), on a straight corridor of Dirt tiles, and wired as SceneLoader.Init wires it.
public class SlipTests
{
	class Level
	{
		public MapInstance map;
		public EnemyHandler enemies;
		public HeroInstance hero;
		public TurnHandler turns;
		public GroundEffectManager ground;
	}

	static string NewDir() { return Path.Combine(Path.GetTempPath(), "sp-test-" + Guid.NewGuid().ToString("N")); }

	// tiles (0;0)..(length-1;0); hero and enemies as "x" positions along the corridor.
	static Level LoadLevel(int length, int heroX, params string[] enemies)
	{
		Engine.Reset();
		Directory.CreateDirectory(Application.persistentDataPath = NewDir());
		UIRootManager.CoverUIOpen = false;
		new GameObject("ResourceCache").AddComponent<ResourceCache>();
		GameObject loaderObject = new GameObject("SceneLoader");
		loaderObject.tag = "SceneLoader";
		SceneLoader loader = loaderObject.AddComponent<SceneLoader>();
		loader.enabled = false; // the level below stands for what its Init builds
		loader.missionInfo = new MissionInfo();

		string tiles = "";
		for (int x = 0; x < length; x++) tiles += (x > 0 ? ", " : "") + "{type : Dirt, location : (" + x + ";0)}";
		Level l = new Level();
		l.map = MapInstance.DeserializeFromString("{tiles : [" + tiles + "], placeables : [], environment : Exterior}");
		l.enemies = EnemyHandler.DeserializeFromString("{enemies : [" + string.Join(", ", enemies) + "]}");
		l.hero = ((GameObject)UnityEngine.Object.Instantiate(ResourceCache.GetHeroPrefab())).GetComponent<HeroInstance>();
		l.hero.GetComponent<LocatableObject>().location = new MapCoordinate(heroX, 0);
		l.turns = ((GameObject)UnityEngine.Object.Instantiate(ResourceCache.GetTurnHandlerPrefab())).GetComponent<TurnHandler>();
		l.ground = l.map.GetComponent<GroundEffectManager>();
		FogSystem fog = ((GameObject)UnityEngine.Object.Instantiate(ResourceCache.GetFogPrefab())).GetComponent<FogSystem>();
		l.map.fog = fog;
		fog.mapInstance = l.map;
		fog.mapRenderer = l.map.GetComponent<MapRenderer>();
		fog.GenerateFog();
		l.map.enemyHandler = l.enemies;
		l.map.hero = l.hero;
		l.hero.turnHandler = l.turns;
		l.turns.hero = l.hero;
		l.turns.enemyHandler = l.enemies;
		l.turns.groundEffectManager = l.ground;
		Run(2);
		return l;
	}

	static string Crablet(int x) { return "{location : (" + x + ";0), refID : enemy_crablet, currentHealth : 10, attack : 3, defense : 2, aiState : 0, buffs : []}"; }

	static void Run(int frames) { for (int i = 0; i < frames; i++) Engine.RunFrame(); }

	// ---- MOV5 jump / knock-back (Jump effect → MovingObject.Jump) ----

	[Fact]
	public void KnockedBackEnemyStoppedByAnotherLandsOnTheTileBeforeIt()
	{
		Level l = LoadLevel(6, 0, Crablet(1), Crablet(3));
		EnemyInstance jumper = l.enemies.enemies[0], blocker = l.enemies.enemies[1];
		// The hero strikes with a Repulsor: its Knockback throws the target 2 tiles the way the hero faces
		l.hero.GetComponent<BaseAnimManager>().SetFacing(jumper.GetComponent<LocatableObject>().location);
		((Jump)Resources.Load("Effects/Knockback")).OnEffectApplied(jumper.gameObject, l.hero.gameObject);
		Run(120);

		Assert.Equal(new MapCoordinate(2, 0), jumper.GetComponent<LocatableObject>().location);
		Assert.Same(jumper, l.map.GetTile(new MapCoordinate(2, 0)).characterOnTile);
		Assert.NotSame(jumper, l.map.GetTile(new MapCoordinate(3, 0)).characterOnTile);
		Assert.Equal(new MapCoordinate(3, 0), blocker.GetComponent<LocatableObject>().location);
	}

	// ---- CMB3 enemy attack (SimpleEnemyAttackAI, a shooter that hits the first thing on its line) ----

	[Fact]
	public void ShooterHitsTheFirstCreatureInItsLineOfFire()
	{
		Level l = LoadLevel(4, 3, Crablet(0), Crablet(1), Crablet(2));
		EnemyInstance shooter = l.enemies.enemies[0], first = l.enemies.enemies[1];
		shooter.hitFirstAvailableTarget = true;
		shooter.attackRange = 3;
		shooter.enemySpecialAttacks.Clear();
		shooter.target = l.hero.gameObject; // aggroed on the hero

		shooter.StartCoroutine(shooter.aggressiveBehaviour.ProcessAI(shooter));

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
		puddleEffect.effects = new System.Collections.Generic.List<Effect>();
		puddleEffect.buffs = new System.Collections.Generic.List<BuffData> { (BuffData)Resources.Load("Buffs/Poisoned") };
		l.ground.AddGroundEffect(null, (GameObject)Resources.Load("FX/Ground FX/blightGroundEffect"), spot, 0f);
		l.ground.AddGroundEffect(null, puddle, spot, 0f);
		Run(2);
		Assert.NotNull(tile.blight);

		// Doused next to it: the blight goes out, the puddle stays
		((Effect)Resources.Load("Effects/ExtinguishBlight")).OnEffectApplied(l.hero.gameObject, l.hero.gameObject);
		Run(2);
		Assert.Null(tile.blight);
		Assert.NotNull(tile.groundEffect);
		tile.SendMessage("OnEnter", l.hero.gameObject);
		Assert.Contains(l.hero.buffs, b => b.buffData.refID == "buff_poisoned");
	}
}
