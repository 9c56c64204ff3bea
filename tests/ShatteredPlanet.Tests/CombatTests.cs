using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Combat, enemies, companions, buffs and effects, played on the tutorial level (hero at (0;1), a crablet at (6;2)).
public class CombatTests
{
	GamePlayer p;
	MapInstance Map { get { return GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>(); } }

	void StartTutorial()
	{
		p = Play.Start("tutoriallevel");
		Run("wait 3");
	}

	// A generated level (it has a teleporter, which the tempest and mission objectives need), its blight off.
	void StartLevel()
	{
		p = Play.Start("levelscene");
		Run("wait 3");
		Blight.Active = false;
	}

	// A free walkable tile at that distance from the hero.
	MapCoordinate FreeTile(int distance)
	{
		MapCoordinate hero = Hero.GetComponent<LocatableObject>().location;
		// Exactly that Manhattan distance, empty and walkable; with no such tile Find gives null
		// and reading coordinates throws.
		return Map.GetTilesWithinRadius(hero, distance).Find(t => t.coordinates.CalculateManhattanDistanceBetweenCoordinates(hero) == distance
			&& Map.IsTileEmpty(t) && (t.GetMovementMask(true) & MovementMode.Walking) != 0).coordinates;
	}

	// Runs a command, then reads away the incoming messages (tutorial lines lock the turns), as the player does.
	string Run(string command)
	{
		string output = p.Execute(command);
		GameObject messages = GameObject.Find("Incoming Messages");
		// Five messages at most per command, so a window that never closes cannot hang the test; a
		// scene without the handler skips the loop.
		for (int i = 0; i < 5 && messages != null && messages.GetComponent<IncomingMessageHandler>().messageWindow.activeSelf; i++)
		{
			output += p.Execute("send \"Incoming Messages\" OnMessageClicked");
			output += p.Execute("wait 3");
		}
		return output;
	}

	string Tap(int x, int y)
	{
		// The tap command takes world coordinates; the extra wait lets the turn play out.
		Vector3 v = Map.GetComponent<MapRenderer>().ConvertToRealPosition(x, y);
		return Run("tap " + v.x + " " + v.y) + Run("wait 2");
	}

	// Puts a character on a tile, as the map does when it places one.
	static void Place(GameObject character, int x, int y)
	{
		LocatableObject locatable = character.GetComponent<LocatableObject>();
		TileInstance old = locatable.tile;
		// The old tile is left before the location changes: locatable.tile follows location, so
		// afterwards it already names the new tile.
		if (old != null) old.OnExit(character);
		locatable.location = new MapCoordinate(x, y);
		character.GetComponent<MovingObject>().UpdatePosition();
		locatable.tile.OnEnter(character);
	}

	EnemyInstance Spawn(string prefab, int x, int y)
	{
		GameObject go = (GameObject)Object.Instantiate(Resources.Load("Enemies/" + prefab));
		go.GetComponent<LocatableObject>().location = new MapCoordinate(x, y);
		Map.enemyHandler.AddEnemy(go.GetComponent<EnemyInstance>());
		p.Execute("wait");
		return go.GetComponent<EnemyInstance>();
	}

	/// <summary>
	/// e != null also skips destroyed enemies still in the list, which Unity's == counts as null.
	/// </summary>
	EnemyInstance Crablet { get { return Map.enemyHandler.enemies.Find(e => e != null && e.refID == "enemy_crablet"); } }

	void KillCrablet()
	{
		// Strength 30 so a few taps kill it; six taps at most.
		Hero._strength = 30;
		// FindLast: a crablet the test spawned comes after the level's own, so it is the one
		// attacked.
		EnemyInstance crablet = Map.enemyHandler.enemies.FindLast(e => e != null && e.refID == "enemy_crablet");
		for (int i = 0; i < 6 && crablet != null; i++)
		{
			MapCoordinate at = crablet.GetComponent<LocatableObject>().location;
			Tap(at.x, at.y);
		}
		// Unity's == rather than Assert.Null: a destroyed object is still a reference, and only
		// Unity's == calls it null.
		Assert.True(crablet == null);
	}

	[Fact]
	public void HeroKillsAnEnemy_LootXpKillCounterAndDataLog()
	{
		StartTutorial();
		KillCrablet();
		Assert.Equal(20, Hero.XP);
		Assert.Equal(1, PlayerPrefs.GetInt("kills_crablet"));
		Assert.Equal(1, Singletone<GooglePlayManager>.instance.achievementSteps["YOUR_ACHIEVEMENT_ID_CRABLET_KILLS"]);
		Assert.NotEqual(DataLogEntry.DataEntryStatus.undiscovered, DataLogManager.enemyList.Find(e => e.refID == "enemy_crablet").status);
		Assert.Contains(Map.placeableObjects, o => o != null && o.GetComponent<ItemPlaceable>() != null && o.name.Contains("Drop"));
	}

	// Each kind of lethal damage plays its own death (burn, blight, poison or the plain one), then the enemy drops its loot and goes.
	[Theory]
	[InlineData(DamageType.Sharp)]
	[InlineData(DamageType.Heat)]
	[InlineData(DamageType.Chemical)]
	[InlineData(DamageType.Blight)]
	public void EnemyDeathByDamageType(DamageType type)
	{
		StartTutorial();
		EnemyInstance crablet = Crablet;
		// 50 is far over the crablet's 6 health (5 left after a 1-point hit reads 5/6), so one hit
		// kills.
		crablet.SendMessage("TakeDamage", new AttackEvent(Hero.gameObject, 50, type));
		Assert.Equal(EnemyAIState.Dead, crablet.aiState);
		Run("wait 2");
		Assert.True(crablet == null);
		Assert.Contains(Map.placeableObjects, o => o != null && o.name.Contains("Drop"));
	}

	// A burn, blight or poison death clip lasting half a second: the enemy stays until it has played.
	[Theory]
	[InlineData(DamageType.Heat, "DeathFire")]
	[InlineData(DamageType.Blight, "DeathBlight")]
	[InlineData(DamageType.Chemical, "DeathPoison")]
	public void EnemyDeathAnimationPlaysToItsEnd(DamageType type, string clip)
	{
		StartTutorial();
		EnemyInstance crablet = Crablet;
		AnimationClip death = ((GameObject)Resources.Load("Animations/Deaths/" + clip)).animation.clip;
		// The loaded clip stays in use for later tests, so its length is set back to 0 even when
		// an assert fails.
		death.length = 0.5f;
		try
		{
			crablet.SendMessage("TakeDamage", new AttackEvent(Hero.gameObject, 50, type));
			// At 0.2 s the half-second clip still runs, so the crablet is there; by 0.7 s it is
			// gone.
			p.Execute("wait 0.2");
			Assert.True(crablet != null);
			p.Execute("wait 0.5");
			Assert.True(crablet == null);
		}
		finally { death.length = 0f; }
	}

	// A crablet saved deep in a survival run comes back as it was saved (its attack and defense already scaled, its
	// health above the prefab's) and, saved aggroed, attacks on its next turn.
	[Fact]
	public void SavedEnemyComesBackAsItWasSaved()
	{
		StartTutorial();
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.missionType = MissionType.Survival;
		Hero.levelDepth = 20;
		string saved = "{location : (1;1), refID : enemy_crablet, currentHealth : 10, attack : 7, defense : 6, aiState : 1, buffs : []}";
		EnemyInstance crablet = EnemyInstance.DeserializeFromString(saved);
		Map.enemyHandler.AddEnemy(crablet);
		p.Execute("wait");

		// 11, over the prefab's 6, while health, attack and defense keep the saved 10, 7 and 6.
		Assert.Equal(11, crablet.maxHealth);
		Assert.Equal(10, crablet.health);
		Assert.Equal(7, crablet.attack);
		Assert.Equal(6, crablet.defense);

		// With its special attacks gone, only the plain attack can hurt the hero; the saved
		// aiState 1 makes it attack at once.
		crablet.enemySpecialAttacks.Clear();
		int health = Hero.health;
		crablet.StartCoroutine(crablet.TakeTurn());
		p.Execute("wait 2");
		Assert.True(Hero.health < health);
	}

	[Fact]
	public void EnemyHitsBack_DamageNumbersAndHealthBar()
	{
		StartTutorial();
		EnemyInstance crablet = Crablet;
		// Next to the hero at (0;1), so the tap is a melee hit.
		Place(crablet.gameObject, 1, 1);
		Run("tap " + crablet.transform.position.x + " " + crablet.transform.position.y);
		p.Execute("wait 0.5");
		Transform indicators = GameObject.Find("DamageIndicators").transform;
		// The hero's hit shows as a 1 over the crablet.
		Assert.Contains(indicators.Cast<Transform>(), t => t.GetComponent<UILabel>().text == "1");
		Run("wait 3");
		Assert.Equal(5, crablet.health);
		EnemyHealthBar bar = crablet.GetComponentInChildren<EnemyHealthBar>();
		Assert.True(bar.healthBar.gameObject.activeSelf);
		Assert.Equal(5f / 6f, bar.healthBar.sliderValue, 3);
		Assert.Equal(EnemyAIState.Alert, crablet.aiState);
		// The hero starts at 20.
		Assert.True(Hero.health < 20);
		Assert.Same(crablet.gameObject, Hero.lastAttacker);
	}

	[Fact]
	public void EnemySpecialPoisonsTheHero_BuffTicksShowsAndExpires()
	{
		StartTutorial();
		EnemyInstance crablet = Crablet;
		// 100 makes the poison certain on the crablet's hit.
		crablet.enemySpecialAttacks[0].activationChance = 100;
		Place(crablet.gameObject, 1, 1);
		Tap(1, 1);
		BuffInstance poison = Hero.buffs.Find(b => b.buffData.refID == "buff_poisoned");
		Assert.NotNull(poison);
		UIBuffIconManager icons = GameObject.Find("Buff Icons").GetComponent<UIBuffIconManager>();
		Assert.Contains(icons.buffList, b => b.gameObject.activeSelf && b.buffName == "Poisoned");
		int health = Hero.health;
		// No poison roll and no attack damage now, so the next turn's loss is the poison tick
		// alone: exactly 1.
		crablet.enemySpecialAttacks[0].activationChance = 0;
		crablet.attack = 0;
		Tap(1, 1);
		Assert.Equal(health - 1, Hero.health);
		// One more turn and the poison has expired.
		Tap(1, 1);
		Assert.DoesNotContain(Hero.buffs, b => b.buffData.refID == "buff_poisoned");
	}

	// CombatManager.CalculateDamage: evade, defence modifiers (base and temporary), defence.
	[Theory]
	[InlineData(0, false, DefenceType.None, DefenceType.None, 0, 10, false, false)]
	[InlineData(0, false, DefenceType.None, DefenceType.None, 40, 5, false, false)]
	[InlineData(100, false, DefenceType.None, DefenceType.None, 0, 0, false, true)]
	[InlineData(100, true, DefenceType.None, DefenceType.None, 0, 10, false, false)]
	[InlineData(0, false, DefenceType.Sensitive, DefenceType.None, 0, 15, false, false)]
	[InlineData(0, false, DefenceType.Resistant, DefenceType.None, 0, 5, false, false)]
	[InlineData(0, false, DefenceType.Immune, DefenceType.None, 0, 0, true, false)]
	[InlineData(0, false, DefenceType.Absorb, DefenceType.None, 0, -5, false, false)]
	[InlineData(0, false, DefenceType.Sensitive, DefenceType.Resistant, 0, 10, false, false)]
	[InlineData(0, false, DefenceType.None, DefenceType.Immune, 0, 0, true, false)]
	public void DamageFormula(int evade, bool unavoidable, DefenceType baseDefence, DefenceType tempDefence, int defense, int expected, bool immune, bool evading)
	{
		p = Play.Start("none");
		BaseCharacterInstance target = new GameObject("target").AddComponent<BaseCharacterInstance>();
		target.evade = evade;
		target.defense = defense;
		target.defenceModifiers.Add(new DefenceModifier { damageType = DamageType.Heat, defenceType = baseDefence });
		target.tempDefenceModifiers.Add(new DefenceModifier { damageType = DamageType.Heat, defenceType = tempDefence });
		// Rows from a 10-point Heat hit: Sensitive 15, Resistant 5, Absorb -5, a temporary
		// Resistant over a base Sensitive 10, a temporary Immune 0 whatever the base; 100 evade
		// gives 0 unless the attack is unavoidable.
		AttackEvent hit = CombatManager.CalculateDamage(new AttackEvent(null, 10, DamageType.Heat, true, unavoidable), target);
		Assert.Equal(expected, hit.damage);
		Assert.Equal(immune, hit.targetIsImmune);
		Assert.Equal(evading, hit.targetIsEvading);
	}

	// The hero's own hits add up to fate to the damage and crit (double) fate percent of the time.
	[Fact]
	public void HeroFateCrits()
	{
		p = Play.Start("none");
		GameObject heroObject = new GameObject("hero");
		heroObject.tag = "Hero";
		HeroInstance hero = heroObject.AddComponent<HeroInstance>();
		BaseCharacterInstance target = new GameObject("target").AddComponent<BaseCharacterInstance>();
		hero._fate = 100;
		AttackEvent hit = CombatManager.CalculateDamage(new AttackEvent(heroObject, 10, DamageType.None, true, true, true), target);
		Assert.True(hit.attackIsCritical);
		// (10 + a bonus of 0 to 99) × 2 gives 20 to 218, always even.
		Assert.InRange(hit.damage, 20, 218);
		Assert.Equal(0, hit.damage % 2);
		hero._fate = 0;
		hit = CombatManager.CalculateDamage(new AttackEvent(heroObject, 10, DamageType.None, true, true, true), target);
		Assert.False(hit.attackIsCritical);
		Assert.Equal(10, hit.damage);
	}

	void AddBuff(string refID)
	{
		Hero.AddBuff(new BuffInstance(ResourceCache.GetBuffData(refID), Hero.gameObject, null));
	}

	// A crablet sees the hero within its sight radius (4) and turns Alert; stealth adds to the distance, a disguise hides the hero.
	[Theory]
	[InlineData(null, EnemyAIState.Alert)]
	[InlineData("buff_cloaked", EnemyAIState.Unaware)]
	[InlineData("buff_disguised", EnemyAIState.Unaware)]
	public void EnemySightAggroStealthAndDisguise(string buff, EnemyAIState expected)
	{
		StartTutorial();
		EnemyInstance crablet = Crablet;
		Place(crablet.gameObject, 5, 1);
		if (buff != null) AddBuff(buff);
		// The hero steps to (1;1), 4 tiles from the crablet, just at its sight radius; the cloak's
		// stealth adds to that distance.
		Tap(1, 1);
		Assert.Equal(expected, crablet.aiState);
	}

	// Pheromones make a glowbug that sees the hero a companion; with a companion already there, the companion panel asks.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RecruitCompanion_PanelYesOrNo(bool yes)
	{
		StartTutorial();
		Spawn("Glowbug", 4, 1);
		AddBuff("buff_pheromones");
		Tap(1, 1);
		// The glowbug, 3 tiles away, turns into a companion object; the wild one is gone.
		GameObject first = Hero.companion.instance;
		Assert.Equal("CompanionGlowbug(Clone)", first.name);
		Assert.Same(first.GetComponent<EnemyInstance>(), Map.enemyHandler.follower);
		Assert.Null(GameObject.Find("Glowbug(Clone)"));
		Place(first, 9, 0);
		Spawn("Glowbug", 4, 2);
		// From (2;1) the second glowbug at (4;2) is 3 tiles away, and the hero already has a
		// companion, so the panel asks.
		Tap(2, 1);
		GameObject panel = GameObject.Find("Companion Panel");
		Assert.Equal("Take Glowbug along as your companion?", panel.GetComponent<CompanionPanelHandler>().questionLabel.text);
		GameObject second = panel.GetComponent<CompanionPanelHandler>().companionObject;
		Run("send \"Companion Panel\" " + (yes ? "OnYesClick" : "OnNoClick"));
		Run("wait 2");
		Assert.False(panel.activeSelf);
		// Yes keeps the new one and destroys the first; no destroys the newcomer.
		Assert.True(Hero.companion.instance == (yes ? second : first));
		Assert.True(yes ? first == null : second == null);
	}

	// The companion walks after the hero; when it dies, the hero has none.
	[Fact]
	public void CompanionFollowsAndDies()
	{
		StartTutorial();
		// At (9;0) the crablet is over 4 tiles from the hero, out of sight for the turns that
		// follow.
		Place(Crablet.gameObject, 9, 0);
		Spawn("Glowbug", 4, 1);
		AddBuff("buff_pheromones");
		Tap(1, 1);
		EnemyInstance companion = Hero.companion.instance.GetComponent<EnemyInstance>();
		Tap(1, 2);
		Tap(1, 1);
		Tap(1, 2);
		// After three steps the companion stands next to the hero's (1;2).
		Assert.Equal(1, companion.GetComponent<LocatableObject>().location.CalculateManhattanDistanceBetweenCoordinates(new MapCoordinate(1, 2)));
		companion.SendMessage("TakeDamage", new AttackEvent(Crablet.gameObject, 99, DamageType.Sharp));
		Run("wait 2");
		Assert.Null(Hero.companion);
		Assert.True(companion == null);
	}

	GroundEffect Lay(string prefab, int x, int y)
	{
		Map.GetComponent<GroundEffectManager>().AddGroundEffect(null, (GameObject)Resources.Load("FX/Ground FX/" + prefab), new MapCoordinate(x, y), 0f);
		p.Execute("wait");
		TileInstance tile = Map.GetTile(new MapCoordinate(x, y));
		// A blight sits in the tile's own field, other effects in groundEffect.
		return tile.blight != null ? tile.blight : tile.groundEffect;
	}

	// Stepping on a blight carpet: each enemy reacts in its own way.
	[Theory]
	[InlineData("Crablet", 4, false, EnemyAIState.Alert)]
	[InlineData("Glowbug", 8, true, EnemyAIState.Corrupted)]
	[InlineData("Blightling", 6, false, EnemyAIState.Unaware)]
	[InlineData("CrabletNest", 0, false, EnemyAIState.Dead)]
	public void BlightCorruptsOrHurtsEnemies(string prefab, int health, bool corrupted, EnemyAIState state)
	{
		StartTutorial();
		EnemyInstance enemy = Spawn(prefab, 5, 0);
		Blight blight = (Blight)Lay("blightGroundEffect", 5, 1);
		blight.blightState = Blight.State.Carpet;
		// Moving it through Place runs the carpet tile's OnEnter.
		Place(enemy.gameObject, 5, 1);
		p.Execute("wait 2");
		Assert.Equal(health, enemy.health);
		Assert.Equal(corrupted, enemy.isCorrupted);
		Assert.Equal(state, enemy.aiState);
		// A corrupted enemy loses its loot table.
		Assert.Equal(corrupted, enemy.lootTable == null);
	}

	int BlightedTiles { get { return Map.GetComponentsInChildren<Blight>().Length; } }

	// The blight grows from its origin under the hero's start tile; a stasis field stops it until it ends with a jolt;
	// a water balloon clears it around where it lands, but never the origin.
	[Fact]
	public void BlightSpreadsFromOriginStopsAndIsExtinguished()
	{
		StartTutorial();
		Place(Crablet.gameObject, 9, 0);
		Assert.True(Map.GetTile(new MapCoordinate(0, 1)).blight.isOrigin);
		// Each tap is a turn; alternating targets keep the hero moving while the blight grows, for
		// 16 turns at most.
		for (int i = 0; i < 16 && BlightedTiles < 3; i++) Tap(1, i % 2 == 0 ? 2 : 0);
		Assert.True(BlightedTiles >= 3);
		UseItem("item_stasis_field");
		Assert.False(Blight.Active);
		UseItem("item_water_balloon");
		Tap(0, 1);
		// Radius 1.5 takes in the 8 neighbours; only the origin keeps its blight.
		Assert.Empty(Map.GetTilesWithinRadius(new MapCoordinate(0, 1), 1.5f).FindAll(t => t.blight != null && !t.blight.isOrigin));
		Assert.NotNull(Map.GetTile(new MapCoordinate(0, 1)).blight);
		// Two more turns end the stasis, and its jolt hurts the hero (from 20).
		Tap(1, 1);
		Tap(1, 2);
		Assert.True(Blight.Active);
		Assert.True(Hero.health < 20);
	}

	// Fire burns who stands in it, spreads to flammable neighbours, leaves ash and dies out; water puts it out.
	[Fact]
	public void FireBurnsSpreadsAndDiesOut()
	{
		StartTutorial();
		Blight.Active = false;
		Place(Crablet.gameObject, 9, 0);
		Lay("fireGroundEffect", 2, 2);
		UseItem("item_water_balloon");
		// The balloon lands on the fire, which goes out and leaves ash.
		Tap(2, 2);
		Assert.Null(Map.GetTile(new MapCoordinate(2, 2)).groundEffect);
		Assert.Equal("Ash", Map.GetTile(new MapCoordinate(2, 2)).terrainData.refID);
		EnemyInstance nest = Spawn("CrabletNest", 5, 1);
		Lay("fireGroundEffect", 5, 1);
		Tap(1, 1);
		Tap(0, 1);
		Assert.True(nest.health < 20);
		// Ten more turns let the fire at (5;1) spread and burn out; a neighbour at Manhattan
		// distance 1 has turned to ash.
		for (int i = 0; i < 10; i++) Tap(i % 2, 1);
		Assert.Equal("Ash", Map.GetTile(new MapCoordinate(5, 1)).terrainData.refID);
		Assert.Null(Map.GetTile(new MapCoordinate(5, 1)).groundEffect);
		Assert.Contains(Map.GetComponentsInChildren<TileInstance>(), t => t.terrainData.refID == "Ash" && t.coordinates.CalculateManhattanDistanceBetweenCoordinates(new MapCoordinate(5, 1)) == 1);
	}

	// Uses an item from the first inventory slot as the player does (slot, then the info window's use button).
	void UseItem(string refID)
	{
		ItemPlay.Give(refID);
		ItemPlay.Send(p, ItemPlay.Inv + "UIItemHandler/Grid/Inventory Item 0");
		ItemPlay.Send(p, ItemPlay.Inv + "Item Info Window/UseButton");
		Run("wait 2");
	}

	// Items the hero uses on himself reach the effects of the game, through buffs that expire or at once.
	[Theory]
	[InlineData("item_disguise_kit", 4)]
	[InlineData("item_scavenger_kit", 5)]
	[InlineData("item_crab_juice", 3)]
	[InlineData("item_stasis_field", 3)]
	[InlineData("item_blink_juice", 0)]
	[InlineData("item_supply_capsule", 0)]
	[InlineData("item_radar_chip", 0)]
	public void SelfItemsApplyTheirEffectsAndBuffsExpire(string item, int turns)
	{
		StartTutorial();
		Place(Crablet.gameObject, 9, 0);
		// Connected so the polymorph achievement is recorded.
		GooglePlayConnection.instance.connect();
		HeroAnimationManager anim = Hero.GetComponent<HeroAnimationManager>();
		// From (1;1) the blink lands on (4;1).
		if (item == "item_blink_juice") Tap(1, 1);
		UseItem(item);
		switch (item)
		{
			case "item_disguise_kit": Assert.Equal(CharacterType.ALL, Hero.typeMask); break;
			case "item_scavenger_kit": Assert.InRange(Hero.scrap, 2, 5); Assert.Equal(ObstacleType.Mushroom, Hero.obstacleBreakMask); break;
			case "item_crab_juice":
				Assert.Equal("CrabPolymorph", anim.HeroAnimationPrefab.name);
				Assert.Contains("YOUR_ACHIEVEMENT_ID_POLYMORPH", Singletone<GooglePlayManager>.instance.unlockedAchievements);
				break;
			case "item_stasis_field": Assert.False(Blight.Active); break;
			case "item_blink_juice": Assert.Equal(new MapCoordinate(4, 1), Hero.GetComponent<LocatableObject>().location); break;
			case "item_supply_capsule": Assert.NotEmpty(Hero.inventory); Assert.DoesNotContain(Hero.inventory, i => i.itemData is CurrencyData); break;
			case "item_radar_chip": Assert.True(GameObject.Find("UI Root (2D)(Clone)/Camera/Anchor (Center)/Radar").GetComponent<Radar>().pointer.activeSelf); break;
		}
		// As many turns as the buff lasts (0 for the items that act at once); then the hero is
		// back to his defaults.
		for (int i = 0; i < turns; i++) Tap(1, i % 2 == 0 ? 2 : 0);
		Assert.Empty(Hero.buffs);
		Assert.Equal(CharacterType.Hero, Hero.typeMask);
		Assert.Equal(ObstacleType.none, Hero.obstacleBreakMask);
		Assert.Equal("RenegadeAnimation", anim.HeroAnimationPrefab.name);
		Assert.True(Blight.Active);
	}

	// An achievement reported a part at a time steps on by its part, unlocked only when complete.
	[Fact]
	public void ReportAchievementReportsItsProgressPerReport()
	{
		StartTutorial();
		GooglePlayConnection.instance.connect();
		ReportAchievement report = (ReportAchievement)Object.Instantiate(Resources.Load("Effects/ReportAchievement"));
		report.progressPerReport = 25;
		// One report of 25 steps leaves the achievement short of complete.
		report.OnEffectApplied(Hero.gameObject, null);
		Assert.Equal(25, Singletone<GooglePlayManager>.instance.achievementSteps[report.achievementName]);
		Assert.DoesNotContain(report.achievementName, Singletone<GooglePlayManager>.instance.unlockedAchievements);
	}

	// An event's spawn effect puts a crablet next to the hero; an egg hatches a companion, which the panel offers.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SpawnEnemyEffect_EnemyOrCompanion(bool companion)
	{
		StartTutorial();
		Place(Crablet.gameObject, 9, 0);
		if (companion)
		{
			UseItem("item_glowbug_egg");
			Assert.True(GameObject.Find("Companion Panel").activeSelf);
			Run("send \"Companion Panel\" OnYesClick");
			Assert.Equal("companion_glowbug", Map.enemyHandler.follower.refID);
			Assert.Equal("Glowbug", Hero.companion.enemyName);
		}
		else
		{
			((Effect)Resources.Load("Events/Effects/SpawnCrablet")).OnEffectApplied(Hero.gameObject);
			p.Execute("wait");
			// The level's crablet and the spawned one.
			Assert.Equal(2, Map.enemyHandler.enemies.FindAll(e => e != null && e.refID == "enemy_crablet").Count);
		}
	}

	// The event-option effects on an item: a signal beacon shows the teleporter and adds a buff.
	[Fact]
	public void EventOptionEffectsOnAnItem()
	{
		StartLevel();
		// Hidden first, so only the beacon can show it again.
		Map.teleporter.SetActive(false);
		UseItem("item_signal_beacon");
		Assert.True(Map.teleporter.activeSelf);
		Assert.Contains(Hero.buffs, b => b.buffData.refID == "buff_strong");
	}

	// A nest hatches a crablet next to it every 3 to 4 turns, 2 at most; an idle crablet wanders one tile a turn.
	[Fact]
	public void SpawnerAndWanderAI()
	{
		StartTutorial();
		Blight.Active = false;
		EnemyInstance crablet = Crablet;
		Place(crablet.gameObject, 7, 1);
		EnemyInstance nest = Spawn("CrabletNest", 4, 0);
		MapCoordinate before = crablet.GetComponent<LocatableObject>().location.Clone();
		Tap(1, 1);
		// The idle crablet moved exactly one tile in that turn.
		Assert.Equal(1, before.CalculateManhattanDistanceBetweenCoordinates(crablet.GetComponent<LocatableObject>().location));
		for (int i = 0; i < 9; i++) Tap(i % 2, 1);
		Assert.Equal(2, nest.spawnList.Count);
		Assert.All(nest.spawnList, s => Assert.Contains(s.GetComponent<EnemyInstance>(), Map.enemyHandler.enemies));
	}

	// A shock glove knocks the crablet back along the hero's facing and roots it (from its next turn) until the buff expires.
	[Fact]
	public void OnStrikeKnockbackAndRoot()
	{
		StartTutorial();
		Blight.Active = false;
		UseItem("item_shock_glove");
		EnemyInstance crablet = Crablet;
		// 50 health so it survives the hit and can be knocked back.
		crablet.maxHealth = crablet.health = 50;
		Place(crablet.gameObject, 1, 1);
		Tap(1, 1);
		// thrown to (3;1), it steps back once before its root takes hold
		Assert.Equal(new MapCoordinate(2, 1), crablet.GetComponent<LocatableObject>().location);
		Assert.True(crablet.isStationary);
		// Two turns later the root has expired with its buff.
		Tap(0, 0);
		Tap(0, 1);
		Assert.False(crablet.isStationary);
		Assert.Empty(crablet.buffs);
	}

	// Killing the enemy a mission asks for completes its objective, which opens the teleporter.
	[Fact]
	public void MissionKillObjective()
	{
		StartLevel();
		MapCoordinate at = FreeTile(1);
		EnemyInstance target = Spawn("Crablet", at.x, at.y);
		MissionObjective objective = new MissionObjective { objectiveType = ObjectiveType.KillEnemy, refID = "enemy_crablet" };
		MissionSelectorManager.currentMissionInfo = new MissionInfo();
		MissionSelectorManager.currentMissionInfo.missionObjectives.Add(objective);
		// currentMissionInfo is static; the finally resets it for later tests even when an assert
		// fails.
		try
		{
			target.isMissionObjective = true;
			// KillCrablet's FindLast picks this spawned target.
			KillCrablet();
			Assert.True(objective.isCompleted);
		}
		finally { MissionSelectorManager.currentMissionInfo = new MissionInfo(); }
	}

	// The Zapper shot at a crablet: the bullet flies to it and the shot hits (2 damage) and spends a charge.
	[Fact]
	public void AGunShotHitsTheEnemy()
	{
		StartTutorial();
		MapCoordinate at = FreeTile(2);
		EnemyInstance crablet = Spawn("Crablet", at.x, at.y);
		UseItem("item_zapper");
		// Log gathers the output of the tap, to check no error was logged.
		string log = Log(() => Tap(at.x, at.y));
		Assert.DoesNotContain("Error", log);
		// 6 - 2 = 4.
		Assert.Equal(4, crablet.health);
		// The Zapper in slot 0 has spent one charge, leaving 2.
		Assert.Equal(2, Hero.inventory[0].currentCharges);
	}

	// Thrown at a crablet: a grenade blows it up (fire death), a tempest shatters the ground around it, a fire flask sets its tile alight.
	[Theory]
	[InlineData("item_grenade")]
	[InlineData("item_tempest")]
	[InlineData("item_fire_flask")]
	public void ThrownAreaEffects(string item)
	{
		StartLevel();
		MapCoordinate at = FreeTile(2);
		EnemyInstance crablet = Spawn("Crablet", at.x, at.y);
		TileInstance tile = Map.GetTile(at);
		UseItem(item);
		Tap(at.x, at.y);
		if (item == "item_fire_flask")
		{
			Assert.IsType<Fire>(tile.groundEffect);
			return;
		}
		if (item == "item_tempest")
		{
			// the tiles around shatter (the crablet falls) but the path to the teleporter, which turns to bone (the crablet takes 5)
			bool shattered = Map.GetTile(at) == null;
			Assert.True(shattered ? crablet == null : tile.terrainData == Resources.Load("Map/TerrainData/Gen Bone") && crablet.health == 1,
				shattered + " " + tile.terrainData.refID + " " + (crablet == null ? -1 : crablet.health) + " " + at);
		}
		else Assert.True(crablet == null);
	}
}
