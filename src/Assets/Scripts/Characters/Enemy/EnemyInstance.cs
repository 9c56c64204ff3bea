/*
 * Runs one enemy on the map: its stats, turn-based AI, sight and aggro, combat, buffs, death, loot
 * and save string. Start scales Survival stats, fills health, creates the health bar and fog-eye
 * effect, then sets init; TakeTurn does nothing until init is set. Each turn CheckSight picks a
 * target and may set aiState to Alert, and the aiState setter swaps in the behaviour whose
 * ProcessAI coroutine then runs; buffs tick and expire and tile effects apply afterwards.
 * TakeDamage lowers Health and calls Die at zero or below, which locks the state to Dead and may
 * drop loot, and OnDeathAnimationFinished destroys the object. EnemySpecialAttackData holds the
 * effects and buffs that a special attack applies to a target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake caches this LocatableObject, and turns, sight, loot and serialization all read the enemy's
/// map location from it.
/// </summary>
[RequireComponent(typeof(LocatableObject))]
public class EnemyInstance : BaseCharacterInstance
{
	/// <summary>
	/// Set in Start from the Map-tagged object and used for fog checks, radius tile searches and
	/// loot tile searches, so it is null before Start runs.
	/// </summary>
	MapInstance map;
	
	public string refID;
	public string enemyName;
	public string enemyDescription;
	public string dataLogIconName;
	
	[CharacterMask]
	public CharacterType aggroMask;
	protected CharacterType baseAggroMask;

	public bool isShippable = false;
    public int enemyValue = 100;
	
	private GameObject HealthBarObject;
	
	[HideInInspector]
	private GameObject fogEyes;
	
	public int experiencePoints = 0;
	
	public DamageType damageType;
	
	/// <summary>
	/// Scratch value that StrengthBonus resets to zero and recomputes on every read.
	/// </summary>
	private int totalBonus;
	
	public bool orthogonal = true;
	/// <summary>
	/// OnBulletSpawn does nothing when this is below 2.
	/// </summary>
	public int attackRange = 1;
	public bool hitFirstAvailableTarget = false;
	/// <summary>
	/// Used both as the radius of the target search in CheckSight and as the distance limit for
	/// turning Alert.
	/// </summary>
	public int sightRadius = 6;
	
	public BlightReaction blightReaction = BlightReaction.TakesDamage;

    
	public List<EnemySpecialAttackData> enemySpecialAttacks;
	
	public List<BuffInstance> currentBuffs;
	
	/// <summary>
	/// Whose ProcessAI runs each turn; the aiState setter picks it, and Start falls back to
	/// idleBehaviour if it is still null.
	/// </summary>
	private BaseAIBehaviour aiBehaviour = null;
	public BaseAIBehaviour idleBehaviour;
	public BaseAIBehaviour aggressiveBehaviour;
	public BaseAIBehaviour corruptBehaviour;
	public BaseAIBehaviour followerBehaviour;
	
	public GameObject followerPrefab;
	
	public string followerSpriteName = string.Empty;
	
	public int currentTurn = 0;
	
	public GameObject enemyAggroPrefab;
	
	/// <summary>
	/// Backing field for aiState; once it holds Dead the setter refuses every later change.
	/// </summary>
	private EnemyAIState _aiState;
	public bool isCorrupted = false;
	/// <summary>
	/// Set when the state moves from Unaware or Corrupted to Alert; nothing in this class clears
	/// it.
	/// </summary>
	public bool justBecameAggressive = false;
	/// <summary>
	/// True only while the body of TakeTurn runs past its early exits, including the wait on the AI
	/// coroutine.
	/// </summary>
	public bool isTakingTurn = false;
	public bool isFollower = false;
	
	public string aggroSFXName = string.Empty;	// The Sound Effect to play when the enemy turns aggressive, if any
	public string deathSFXName = string.Empty;	// The Sound Effect to play when the enemy dies, if any ( ex. the boss's roar )
	public string attackSFXName = string.Empty; // if any custom attack sfx
	
	private GameObject UIHealthBarPanel;
	
	/// <summary>
	/// Filled by CheckSight when null, with the first matching character found within sightRadius.
	/// </summary>
	public GameObject target;
	/// <summary>
	/// TakeDamage records any source other than this enemy; OnDeathAnimationFinished checks it for
	/// the Hero tag.
	/// </summary>
	public GameObject lastAttacker;
	
	public GameObject itemPlaceablePrefab;
	public GameObject scrapPlaceablePrefab;
	
	public GameObject spawnPrefab;
	public List<GameObject> spawnList = new List<GameObject>();
	
	public int turnsTillSpawn    = 6;
	public int minTurnsTillSpawn = 6;
	public int maxTurnsTillSpawn = 12;
	public int maxSpawn          = 5;
	/// <summary>
	/// TakeTurn skips an enemy standing in fog when its Manhattan distance to the hero is above
	/// this value.
	/// </summary>
	private int enemyActivationDist = 15;

	public LootTable lootTable;
	
	public EventOptionEffect deathEventEffect;
	
	public string killAchievementCode;
	public string companionAchievementCode;
	
	public string[] iosKillAchCodes;
	public string   iosCompAchCode;
	
	public string[] andKillAchCodes;
	public string   andCompAchCode;
	
	private LocatableObject locatableObj;
	
	public bool isMissionObjective = false;
	
	/// <summary>
	/// Set last in Start, so TakeTurn cannot run before the map, behaviour and effects exist.
	/// </summary>
	private bool init;
	
	/// <summary>
	/// The active buffs: AddBuff stacks them by name, TakeTurn ticks and expires them,
	/// StrengthBonus sums them and SerializeToString saves them.
	/// </summary>
	public List<BuffInstance> buffs;
	
	/// <summary>
	/// The setter only clamps upward. For example, with maxHealth 40, setting 55 stores 40, while
	/// setting -3 stores -3, which is why TakeDamage tests for zero or below.
	/// </summary>
	public int Health
	{
		get
		{
			return health;
		}
		set
		{
			health = value;
			if(health > maxHealth)
			{
				health = maxHealth;
			}
		}
	}
	
	/// <summary>
	/// Sums strengthChange over every effect of every buff whose exact runtime type is
	/// StatChangeEffect, so subclasses are not counted. For example, buffs with +2 and +3 give 5,
	/// which AttackTarget adds to attack.
	/// </summary>
	public int StrengthBonus
	{
		get
		{
			totalBonus = 0;
			
			if(buffs.Count > 0)
			{
				foreach(BuffInstance buff in buffs)
				{
					for(int i = 0; i < buff.buffData.effects.Count; ++i)
					{
						if(buff.buffData.effects[i].GetType() == typeof(StatChangeEffect))
						{
							totalBonus += ((StatChangeEffect)buff.buffData.effects[i]).strengthChange;
						}
					}
				}
			}
			
			return totalBonus;
		}
	}
	
	/// <summary>
	/// The setter ignores a repeat of the current value and any change once Dead. Moving from
	/// Unaware or Corrupted to Alert triggers the aggro tutorial, sound, effect and hero notice.
	/// Alert and Corrupted keep the previous behaviour when their slot is empty, and Dead leaves
	/// the behaviour unchanged.
	/// </summary>
	public EnemyAIState aiState
	{
		get
		{
			return _aiState;
		}
		set
		{
			if(value == _aiState || _aiState == EnemyAIState.Dead)
			{
				return;
			}
			
			if(EnemyAIState.Unaware == _aiState || EnemyAIState.Corrupted == _aiState)
			{
				if(EnemyAIState.Alert == value)
				{
					justBecameAggressive = true;
					
					if (null != TutorialManagerLogic.instance)
					{
						TutorialManagerLogic.ShowTutorialMessage("TutorialLevel_Crablet_Aggro");
					}
					
					if(aggroSFXName != string.Empty)
					{
						AudioManager.TriggerEvent(aggroSFXName, gameObject);
					}
					
					if(enemyAggroPrefab != null)
					{
						// The effect is raised 120 units above the enemy and parented to it, so it
						// follows the enemy's movement.
						GameObject fx = Instantiate(enemyAggroPrefab, transform.position + new Vector3(0, 120, -10), Quaternion.identity) as GameObject;
						fx.transform.parent = transform;
					}
					
					// When the target is the hero, it learns who is attacking and enters combat
					// state.
					if(target != null && target.tag == "Hero")
					{
						HeroInstance heroInst = target.GetComponent<HeroInstance>();
						heroInst.lastAttacker = gameObject;
						heroInst.SetCombatState(true);
					}
				}
			}
			
			switch(value)
			{
			case EnemyAIState.Unaware:
			case EnemyAIState.Following:
				aiBehaviour = idleBehaviour;
				break;
				
			case EnemyAIState.Alert:
				if(aggressiveBehaviour != null)
				{
					aiBehaviour = aggressiveBehaviour;
				}
				break;
				
			case EnemyAIState.Corrupted:
				if(corruptBehaviour != null)
				{
					aiBehaviour = corruptBehaviour;
				}
				break;
			}
			
			_aiState = value;
		}
	}
	
	void OnDestroy()
	{
		map = null;
		HealthBarObject = null;
	}
	
	void Awake()
	{
		// Keeps the starting masks before anything else in the game changes aggroMask or typeMask.
		baseAggroMask = aggroMask;
		baseTypeMask = typeMask;
		currentBuffs = new List<BuffInstance>();
		locatableObj = GetComponent<LocatableObject>();
	}
	
	/// <summary>
	/// The order matters: stats are scaled before health is filled, so a new enemy starts at its
	/// scaled max, and the map is found before the behaviour Init and UpdateFogEyes run.
	/// </summary>
	void Start()
	{
		//Scale Enemy Strength based on HeroLevelDepth, if we're in Survival mode
		if(GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().missionInfo.missionType
			== MissionType.Survival && false == isFollower)
		{
			int levelDepth = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().levelDepth;
			int maxLevelDepth = 15; //The level depth we used to be capped at
			
			// For example, levelDepth 18 gives a factor of 3. A maxHealth of 50 then gains 3 ×
			// ceil(5) = 15 to reach 65, and an attack of 7 gains 3 × ceil(0.7) = 3 to reach 10.
			if(levelDepth > maxLevelDepth)
			{
				int levelDepthScaleFactor = levelDepth - maxLevelDepth;
				maxHealth += levelDepthScaleFactor * Mathf.CeilToInt(maxHealth * .1f);
				//A loaded enemy's saved attack and defense are already scaled
				if(health == 0)
				{
					attack += levelDepthScaleFactor * Mathf.CeilToInt(attack * .1f);
					defense += levelDepthScaleFactor * Mathf.CeilToInt(defense * .1f);
				}
			}
		}
		
		// Zero health marks an enemy that was not loaded from a save, so it starts at full health.
		if(Health == 0)
		{
			Health = maxHealth;
		}
		else
		{
			//A loaded enemy's saved health is held to its max health once that is scaled
			Health = health;
		}
		
		map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		// Assigning aiState during deserialization may already have chosen a behaviour, and this
		// only fills in the default when none was chosen.
		if(aiBehaviour == null)
		{
			aiBehaviour = idleBehaviour;
		}
		aiBehaviour.Init(this);
		UIHealthBarPanel = GameObject.Find("UI Overlay Panel");
		
		// The bar is offset from the enemy and parented to it, and EnemyHealthBar gets a
		// back-reference so it can read this enemy's health.
		HealthBarObject = (GameObject) Instantiate(UIHealthBarPanel.GetComponent<UIHealthBarManager>().HealthBarPrefab,
		                                           transform.position + new Vector3(-30,-30,-20), Quaternion.identity);
		HealthBarObject.transform.parent = transform;
		HealthBarObject.transform.gameObject.SetActive(true);
		HealthBarObject.GetComponent<EnemyHealthBar>().enemy = this;
		
		HealthBarObject.GetComponent<EnemyHealthBar>().healthBar.sliderValue = 1.0f;
		HealthBarObject.SendMessage("UpdateHealthBar", SendMessageOptions.DontRequireReceiver);
		
		// Registers this enemy as the occupant of its starting tile.
		if(locatableObj.tile != null)
		{
			locatableObj.tile.OnEnter(gameObject);
		}
		
		fogEyes = (GameObject)Instantiate(Resources.Load("FX/FogEyes"), transform.position + new Vector3(0,0,-50), Quaternion.identity);
		fogEyes.transform.parent = transform;
		
	    UpdateFogEyes();
		
		init = true;
		
		// Checks sight at spawn, so an enemy that starts near a target can turn Alert before its
		// first turn.
		CheckSight ();
	}
	
	/// <summary>
	/// Builds a brace-delimited list of key : value pairs for DeserializeFromString to read back
	/// through JSONHelper. aiState is stored as its integer value, and each buff adds its own
	/// serialized string.
	/// </summary>
	public string SerializeToString()
	{
		string jsonString = "{";
		
		jsonString = jsonString + "location : " + GetComponent<LocatableObject>().location.ToString() + ", ";
		jsonString = jsonString + "refID : " + refID + ", ";
		jsonString = jsonString + "currentHealth : " + Health.ToString() + ", ";
		jsonString = jsonString + "attack : " + attack.ToString() + ", ";
		jsonString = jsonString + "defense : " + defense.ToString() + ", ";
		jsonString = jsonString + "aiState : " + ((int)aiState).ToString() + ", ";
		jsonString += "buffs : [";
		
		for(int i = 0; i < buffs.Count; ++i)
		{
			jsonString += buffs[i].SerializeToString() + ", ";
		}
		// Strips the trailing ", " left after the last buff; with no buffs the output ends in
		// "buffs : []".
		jsonString = jsonString.TrimEnd(new char[]{',', ' '});
		jsonString += "]";
		
		jsonString += "}";
		
		return jsonString;
	}
	
	/// <summary>
	/// Instantiates the prefab looked up by refID, then overwrites the saved fields. health is
	/// written to the field directly, so the clamp only applies when Start assigns it through
	/// Health after scaling. aiState goes through the setter, so the matching behaviour gets
	/// chosen.
	/// </summary>
	public static EnemyInstance DeserializeFromString(string serializedEnemy) 
	{
		Dictionary<string,string> content = JSONHelper.ConvertStringToDict(serializedEnemy);
		
		GameObject enemyObject = Instantiate(ResourceCache.GetEnemyPrefab(content["refID"])) as GameObject;
		EnemyInstance enemy = enemyObject.GetComponent<EnemyInstance>();
		
		enemy.GetComponent<LocatableObject>().location = MapCoordinate.FromString(content["location"]);
		enemy.health = System.Convert.ToInt32(content["currentHealth"]);
		enemy.attack = System.Convert.ToInt32(content["attack"]);
		enemy.defense = System.Convert.ToInt32(content["defense"]);
		enemy.aiState = (EnemyAIState)System.Convert.ToInt32(content["aiState"]);
		
		List<string> buffList = JSONHelper.ConvertStringToList(content["buffs"]);
		foreach(string str in buffList)
		{
			enemy.buffs.Add(BuffInstance.DeserializeFromString(str));
		}
		
		return enemy;
	}
	
	/******************* Actions *************************/
	
	public void OnClicked(HeroInstance hero)
	{
		// Clicking an ordinary enemy orders an attack on it, while clicking a follower makes the
		// hero move to its tile.
		if(isFollower == false)
		{
			hero.SetAttackAction(this);
		}
		else
		{
			hero.SetMoveAction(GetComponent<LocatableObject>().location);
		}
	}
	
	public void OnAnimationFinished()
	{
		// AttackTarget waits until this flag is cleared.
		playingAnimation = false;
	}
	
	/// <summary>
	/// Returns early when the enemy is dead, has not finished Start, is still moving, or is fogged
	/// and far from the hero. Otherwise it waits for the AI coroutine, then handles buffs and tile
	/// effects, then checks sight and fog eyes again because the AI may have moved the enemy.
	/// </summary>
	public IEnumerator TakeTurn()
	{
		if(aiState == EnemyAIState.Dead)
		{
			yield break;
		}
		
		if(false == init)
		{
			yield break;
		}
		
		MovingObject mover = GetComponent<MovingObject>();
		if(true == mover.isMoving)
		{
			yield break;
		}
		
		LocatableObject heroLocatableObj = GameObject.FindGameObjectWithTag("Hero").GetComponent<LocatableObject>();

		if(map.fog.IsFogAtCoordinate(locatableObj.location) && 
		   MapCoordinate.CalculateManhattanDistanceBetweenCoordinates(locatableObj.location, heroLocatableObj.location) > enemyActivationDist)
		{
			yield break;
		}
		
		isTakingTurn = true;
		
		CheckSight();
		yield return StartCoroutine(aiBehaviour.ProcessAI(this));
		
		// Expired buffs are collected first and removed after the loop, because removing from
		// buffs inside the foreach would break the enumeration.
		List<BuffInstance> buffsToRemove = new List<BuffInstance>();
		foreach(BuffInstance buff in buffs)
		{
			if(buff.buffData.reapplyEffectEveryTick)
			{
				buff.Tick(gameObject);
			}
			
			// Only non-permanent buffs expire, and each one runs its expiration effect before it
			// is removed.
			if(buff.turnsRemaining <= 0 && buff.buffData.isPermanent == false)
			{
				buff.buffData.OnEffectExpiration(gameObject);
				buffsToRemove.Add(buff);
			}
		}
		
		buffs.RemoveAll(buff => buffsToRemove.Contains(buff));
		
		// The ground effect and the blight on the tile the enemy ends its turn on each receive
		// OnStay.
		if(locatableObj.tile != null)
		{
			if(locatableObj.tile.groundEffect != null)
			{
				locatableObj.tile.groundEffect.SendMessage("OnStay", gameObject, SendMessageOptions.DontRequireReceiver);
			}
			
			if(locatableObj.tile.blight != null)
			{
				locatableObj.tile.blight.SendMessage("OnStay", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		CheckSight();
		UpdateFogEyes();
		
		isTakingTurn = false;
	}
	
	//Functions that are tested for and applying to Enemies
	
	private void UpdateFogEyes()
	{
		FogInstance tileFog = map.fog.GetFogTile(locatableObj.location);
		if(tileFog == null)
		{
			fogEyes.gameObject.SetActive(false);
		}
		else if(tileFog.revealed)
		{
			fogEyes.gameObject.SetActive(false);
		}
		else if(tileFog.halfFog)
		{
			fogEyes.gameObject.SetActive(false);
		}
		else
		{
			fogEyes.gameObject.SetActive(true);
		}
		
		tileFog = null;
	}
	

	/// <summary>
	/// Works in two phases. If there is no target, it takes the first character within sightRadius
	/// that matches aggroMask and shares no type bit with this enemy, and it returns at once if the
	/// radius holds no tiles. Then, unless the enemy is already Alert or Corrupted, it compares the
	/// distance to the target with sightRadius.
	/// </summary>
	private void CheckSight()
	{
		if(target == null)
		{
			List<TileInstance> nearTiles = map.GetTilesWithinRadius(locatableObj.location, sightRadius);
			
			if(nearTiles.Count > 0)
			{
				nearTiles = nearTiles.FindAll(tile => tile.characterOnTile != null 
				      && (tile.characterOnTile.typeMask & aggroMask) != 0 
					  && (tile.characterOnTile.typeMask & typeMask) == 0);
				
				if(nearTiles.Count > 0)
				{
					target = nearTiles[0].characterOnTile.gameObject;
				}
			}
			else
			{
				return;
			}
		}
		
		if(target == null || target.GetComponent<LocatableObject>() == null)
		{
			return;
		}
		
		MapCoordinate coords = GetComponent<LocatableObject>().location;
		MapCoordinate targetCoords = target.GetComponent<LocatableObject>().location;
		int realDist = 0;
		
		if(EnemyAIState.Alert != aiState && EnemyAIState.Corrupted != aiState)
		{
			realDist = coords.CalculateManhattanDistanceBetweenCoordinates(targetCoords);
			int stealthDist = 0;
			
			if(target.tag == "Hero")
			{
				HeroInstance hInst = target.GetComponent<HeroInstance>();	
				
				stealthDist += hInst.stealth;
				
				// Only stealth entries whose type shares a bit with this enemy's typeMask apply,
				// and after sorting only the first one counts.
				List<StealthData> stealthDataList = hInst.stealthTable.FindAll(s => ((s.type & typeMask) != 0));
				
				if(stealthDataList.Count > 0)
				{
					stealthDataList.Sort(delegate(StealthData x, StealthData y) { return x.Compare(x, y); });
					
					if(stealthDataList[0] != null)
					{
							// A matching stealth entry turns an enemy that has a follower
							// behaviour into a companion, and the alert test is skipped.
							if(followerBehaviour != null && !isFollower)
							{
								BecomeFollower();
								return;
							}
						stealthDist += stealthDataList[0].amount;
					}
				}
				
				stealthDataList.Clear();
				
				// Stealth lengthens the effective distance, and a negative total counts as 0. For
				// example, a distance of 3 plus stealth 2 plus a table bonus of 2 gives 7, which
				// is over a sightRadius of 6, so the enemy stays unaware.
				if(realDist + Mathf.Max(stealthDist, 0) <= sightRadius)
				{
					aiState = EnemyAIState.Alert;
				}
				
				hInst = null;
			}
			else if(realDist <= sightRadius)
			{
				aiState = EnemyAIState.Alert;
			}
		}
		
		coords = null;
		targetCoords = null;
	}
	
	/// <summary>
	/// A buff with a name already present adds one turn to the existing buff and the incoming
	/// instance is dropped. For example, 3 turns remaining becomes 4. New names are appended.
	/// </summary>
	public void AddBuff(BuffInstance buffInst)
	{
		for(int i = 0; i < buffs.Count; ++i)
		{
			if(buffs[i].buffData.buffName == buffInst.buffData.buffName)
			{
				buffs[i].turnsRemaining = buffs[i].turnsRemaining + 1;
				return;
			}
		}

		buffs.Add(buffInst);
	}
	
	/// <summary>
	/// Does nothing once dead. Otherwise it records the attacker, lowers Health, queues a damage
	/// number, and either dies or plays a knockback. It always refreshes the bar and sets Alert,
	/// which has no effect after Die because the state is then Dead.
	/// </summary>
	public override void TakeDamage(AttackEvent attackEvent)
	{
		if(aiState == EnemyAIState.Dead)
		{
			return;
		}
		
		if(attackEvent.source != null && attackEvent.source != this.gameObject)
		{
			lastAttacker = attackEvent.source;
		}
		
		Health -= attackEvent.damage;
		
		GameObject indicatorObject = GameObject.Find("DamageIndicators");
		if(indicatorObject != null)
		{
			DamageIndicatorManager dim = indicatorObject.GetComponent<DamageIndicatorManager>();
			
			Vector3 origin = GameObject.FindGameObjectWithTag("Map").GetComponent<MapRenderer>().ConvertToRealPosition(GetComponent<LocatableObject>().location);
			
			if(attackEvent.source != null)
			{
				// x is checked before y, so an attacker at relative (1, 1) gets the x > 0 offset
				// of (20, -20).
				MapCoordinate relativeCoords = attackEvent.source.GetComponent<LocatableObject>().location - locatableObj.location;
				
				if(relativeCoords.x > 0)
				{
					origin += new Vector3(20f, -20f, 0f);
				}
				else if(relativeCoords.x < 0)
				{
					origin += new Vector3(-20f, 20f, 0f);
				}
				else if(relativeCoords.y > 0)
				{
					origin += new Vector3(20f, 20f, 0f);
				}
				else if(relativeCoords.y < 0)
				{
					origin += new Vector3(-20f, -20f, 0f);
				}
			}
			
			dim.dataQueue.Enqueue(new DamageIndicatorData(origin, attackEvent.damage, attackEvent.damageType, attackEvent.targetIsImmune, attackEvent.targetIsEvading, attackEvent.attackIsCritical));
		}
		
		if(Health <= 0)
		{
			// Heat damage maps to a Fire death, Blight and Chemical map to their own deaths, and
			// every other damage type gives a Normal death.
			switch(attackEvent.damageType)
			{
			case DamageType.Heat:
				Die(DeathType.Fire);
				break;
				
			case DamageType.Blight:
				Die(DeathType.Blight);
				break;

			case DamageType.Chemical:
				Die(DeathType.Chemical);
				break;
				
			default:
				Die(DeathType.Normal);
				break;
			}
		}
		else if(attackEvent.playAnim && playingAnimation == false && GetComponent<MovingObject>().isMoving == false)
		{
			SendMessage("StartKnockback", SendMessageOptions.DontRequireReceiver);
		}
		
		HealthBarObject.SendMessage("UpdateHealthBar", SendMessageOptions.DontRequireReceiver);
		aiState = EnemyAIState.Alert;
	}
	
	/// <summary>
	/// Returns at once when the target is an enemy that is already dead. Damage is computed by
	/// CombatManager from attack plus StrengthBonus, on-strike buffs are applied to the target, and
	/// the coroutine then yields each frame until OnAnimationFinished clears playingAnimation, so a
	/// caller that yields on it waits for the animation.
	/// </summary>
	public IEnumerator AttackTarget()
	{
		EnemyInstance enemy = target.GetComponent<EnemyInstance>();
		if(enemy != null && enemy.aiState == EnemyAIState.Dead)
		{
			yield break;
		}
		
		SendMessage("SetFacing", target.transform.position - transform.position, SendMessageOptions.DontRequireReceiver);
		SendMessage("PlayAttackAnimation", SendMessageOptions.DontRequireReceiver);
		playingAnimation = true;
		
		if(attackSFXName != string.Empty)
		{
			AudioManager.TriggerEvent(attackSFXName, gameObject);
		}
		else
		{
			AudioManager.TriggerEvent("Play_Sword", gameObject);
		}
		// SendMessage with DontRequireReceiver means a target without a TakeDamage method takes no
		// damage and raises no error.
		target.SendMessage("TakeDamage", CombatManager.CalculateDamage(new AttackEvent(gameObject, attack + StrengthBonus, damageType, true), target), SendMessageOptions.DontRequireReceiver);
		
		List<BuffInstance> attackBuffs = buffs.FindAll(b => b.buffData.applyOnStrike == true);
		foreach(BuffInstance buff in attackBuffs)
		{
			buff.buffData.OnEffectApplied(target, gameObject);
		}
		
		while(playingAnimation == true)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Waits half a second after starting the animation before applying the effects. Enemy-targeted
	/// specials hit the target, Self specials hit this enemy, and any other target type does
	/// nothing.
	/// </summary>
	public IEnumerator UseSpecialAttack(EnemySpecialAttackData special)
	{
		SendMessage("SetFacing", target.transform.position - transform.position, SendMessageOptions.DontRequireReceiver);
		SendMessage("PlaySpecialAnimation", SendMessageOptions.DontRequireReceiver);
		playingAnimation = true;
		
		yield return new WaitForSeconds(.5f);
		
		switch(special.targetType)
		{
		case TargetType.Enemy:
			special.OnEffectApplied(target, gameObject);
			break;
			
		case TargetType.Self:
			special.OnEffectApplied(gameObject, gameObject);
			break;
		}
	}
	
	/// <summary>
	/// Returns at once once Dead. StopAllCoroutines halts this enemy's running turn or attack. Loot
	/// drops only for Normal, Blight, Fire and Chemical deaths, and Fall and Teleport deaths drop
	/// nothing. It also reports the kill, notifies the hero, updates achievements and may complete
	/// a mission objective.
	/// </summary>
	public void Die(DeathType death = DeathType.Normal)
	{
		if(aiState == EnemyAIState.Dead)
		{
			return;
		}
		
		StopAllCoroutines();
		Health = 0;
		
		HealthBarObject.SendMessage("UpdateHealthBar", SendMessageOptions.DontRequireReceiver);
		
		playingAnimation = true;
		aiState = EnemyAIState.Dead;
		
		switch(death)
		{
		case DeathType.Normal:
			DropLoot();
			SendMessage("PlayDeathAnimation");
			break;

		case DeathType.Blight:
			DropLoot();
			SendMessage("PlayDeathBlightAnimation");
			break;

		case DeathType.Fire:
			DropLoot();
			SendMessage("PlayDeathFireAnimation");
			break;

		case DeathType.Chemical:
			DropLoot();
			SendMessage("PlayDeathPoisonAnimation");
			break;
		
		case DeathType.Fall:
			SendMessage("PlayDeathFallAnimation");
			break;

		case DeathType.Teleport:
			SendMessage("PlayDeathTeleportAnimation");
			break;
			
		}

		if(deathSFXName != string.Empty)
		{
			AudioManager.TriggerEvent(deathSFXName, gameObject);
		}

		GameObject.FindGameObjectWithTag("Hero").SendMessage("SetCombatState", false, SendMessageOptions.DontRequireReceiver);
		
		Dictionary<string,string> dict = new Dictionary<string, string>();
		dict.Add("RefID", refID);
		dict.Add("GlobalVarsVersion", SceneLoader.version.ToString());
		dict.Add("HeroLevel", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().level.ToString());
		dict.Add("LevelDepth", GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().levelDepth.ToString());
		FlurryReporter.LogEvent("Enemy Killed", dict, false);
				
		if(isFollower)
		{
			GameObject.FindGameObjectWithTag("Hero").SendMessage("KillCompanion", SendMessageOptions.DontRequireReceiver);
		}
		if(killAchievementCode != string.Empty)
		{
			
			// PlayerPrefs.GetInt returns 0 for a missing key, so the first kill stores 1.
			int currProgress = PlayerPrefs.GetInt(killAchievementCode) + 1; 
			PlayerPrefs.SetInt(killAchievementCode, currProgress);
			
			// Each listed Google Play achievement is incremented by one per kill.
			for(int i=0;i<andKillAchCodes.Length;++i)
			{
				Singletone<GooglePlayManager>.instance.incrementAchievementById(andKillAchCodes[i], 1);
			}
		}
		
		if(isMissionObjective)
		{
			MissionSelectorManager.currentMissionInfo.SetObjectiveComplete(ObjectiveType.KillEnemy, refID);
		}
	}
	
	public void OnDeathAnimationFinished()
	{
		// The enemy is added to the data log only when the hero landed the last recorded hit.
		if(lastAttacker != null && lastAttacker.tag == "Hero") 
		{
			DataLogManager.DiscoverEnemy(refID);
		}

		playingAnimation = false;
		// Unity's Destroy takes effect at the end of the frame, so the death event below still
		// runs with this object.
		Destroy(gameObject);
		
		if(deathEventEffect)
		{
			deathEventEffect.OnEffectApplied(gameObject, null);
		}
	}
	
	/// <summary>
	/// Requires both an item prefab and a loot table. Candidate tiles are the enemy's own tile if
	/// it holds no placeable, then empty neighbouring tiles other than the hero's tile. Items
	/// beyond the number of candidate tiles are not spawned. For example, with 3 items, an occupied
	/// own tile and 2 free neighbours, only the first 2 items drop.
	/// </summary>
	private void DropLoot()
	{
		if(itemPlaceablePrefab != null && lootTable != null)
		{
			//Gather the items we're going to be dropping
			List<ItemInstance> items = lootTable.GetItems();
			
			//Let's determine what valid spots we have on the map.  We need one distinct tile for each item.
			// We have to reserve space in the list for each item that's been added, in case one of the tiles
			//adjacent to us already has an item on it.
			//		Note that we could do the opposite, have a wait for the tile clear to be available before
			//spawning the item, but that might be much more laggy than just ensuring there's a spot before spawning.
			
			List<TileInstance> validTiles = new List<TileInstance>();
			LocatableObject locatable = GetComponent<LocatableObject>();
			if(locatable.tile == null) { return; }
			if(locatable.tile.placeableObjectInstance == null) 
			{ 
				validTiles.Add(locatable.tile); 
			}
			
			// Asks for one tile more than the item count, as the trailing comment notes.
			List<TileInstance> neighbourTiles = map.GetNeighbouringEmptyTiles(locatable.location, items.Count + 1); //+1 to account for us, since we won't loot the tile we died on
			GameObject hero = GameObject.FindGameObjectWithTag("Hero");
			LocatableObject heroLocatable = hero.GetComponent<LocatableObject>();
			foreach(TileInstance ti in neighbourTiles)
			{
				if(ti != heroLocatable.tile && ti.placeableObjectInstance == null)
				{
					validTiles.Add(ti);
				}
			}
			
			//Spawn the items based on the number of items compared to the number of valid tiles
			for(int i = 0; i < items.Count && i < validTiles.Count; ++i)
			{
				GameObject itemObj;
				ItemInstance item = items[i];
				
				//Set up the prefab and position it on the correct tile
				GameObject placeablePrefab;
				// Currency uses the scrap prefab. A missing prefab returns out of DropLoot, so no
				// later items are spawned either.
				if(item.itemData.itemType == ItemType.Currency)
				{
					if(scrapPlaceablePrefab == null)
					{
						Debug.LogWarning("No scrap placeable prefab!");
						return;
					}
					
					placeablePrefab = scrapPlaceablePrefab;
				}
				else
				{
					if(itemPlaceablePrefab == null)
					{
						Debug.LogWarning("No item placeable prefab!");
						return;
					}
					
					placeablePrefab = itemPlaceablePrefab;
				}
				
				// Sets the location on the prefab itself, so the instantiated copy starts with the
				// chosen tile's coordinates.
				placeablePrefab.GetComponent<LocatableObject>().location = validTiles[i].coordinates;
				
				//Spawn and set its tile, its item, and animate the drop over to it.
				itemObj = Instantiate(placeablePrefab, this.gameObject.transform.position, Quaternion.identity) as GameObject;
				// The tile is claimed at once, then the item spawns at the enemy's position and
				// animates over to the tile.
				validTiles[i].placeableObjectInstance = itemObj.GetComponent<PlaceableObjectInstance>();
				itemObj.GetComponent<ItemPlaceable>().item = item;
				itemObj.SendMessage("StartLootDropAnimation", validTiles[i].transform.position);
			}
		}
	}
	
	/// <summary>
	/// Applies only once. Clearing lootTable means a corrupted enemy drops nothing when it dies,
	/// and the Corrupted state switches to corruptBehaviour when one is set.
	/// </summary>
	public void BecomeCorrupted()
	{
		if(isCorrupted == true)
		{
			return;
		}
		experiencePoints = 0;
		lootTable        = null;
		
		aiState     = EnemyAIState.Corrupted;
		isCorrupted = true;
		
		SendMessage("UseCorruptedAnimation");
	}
	
	/// <summary>
	/// Spawns followerPrefab with the same parent, scale, local position and map location as this
	/// enemy. If the hero already has a companion with a prefab, the companion panel opens so the
	/// player can choose; otherwise the new follower is added directly. This enemy is destroyed in
	/// both cases.
	/// </summary>
	public void BecomeFollower()
	{
		GameObject followerObject = Instantiate(followerPrefab) as GameObject;
		followerObject.transform.parent = transform.parent;
		followerObject.transform.localScale = transform.localScale;
		followerObject.transform.localPosition = transform.localPosition;
		followerObject.GetComponent<LocatableObject>().location = locatableObj.location;
		
		CompanionInstance oldFollower = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().companion;
		if(oldFollower != null && oldFollower.prefab != null)
		{
			CompanionPanelHandler companionHandler = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().companionPanel.GetComponent<CompanionPanelHandler>();
			companionHandler.companionObject = followerObject;
			companionHandler.ShowWindow();
		}
		else
		{
			GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>().AddCompanion(followerObject);
		}

		Destroy(gameObject);
		
	}
	
	/// <summary>
	/// Fires from the animation rig's Root/BulletSpawn point toward a spot 50 units above the
	/// target, with this object passed as the source.
	/// </summary>
	public void OnBulletSpawn()
	{
		if(attackRange < 2)
			return;
		Vector3 startPoint = GetComponent<EnemyAnimationManager>().EnemyAnimationObject.transform.Find("Root/BulletSpawn").position;
		Vector3 endPoint   = target.transform.position + new Vector3(0,50,0);
		
		GameObject bulletObj = Instantiate(bulletPrefab, startPoint, Quaternion.identity) as GameObject;
		BulletFXHandler handler = bulletObj.GetComponent<BulletFXHandler>();
		handler.Initialize(endPoint, this.gameObject);
	}
}

/// <summary>
/// Asset that describes an enemy special attack; activationChance is not read anywhere in this
/// class. OnEffectApplied applies every non-null effect, then sends each buff to the target as a
/// new BuffInstance through AddBuff.
/// </summary>
public class EnemySpecialAttackData : ScriptableObject 
{
	public string refID;
	public string specialName;
	[Multiline]
	public string description;
	public int activationChance;
	public List<Effect> effects;
	public List<BuffData> buffs;
	public TargetType targetType;
	
	public void OnEffectApplied(GameObject target, GameObject src)
	{
		// Only logs; execution continues with the null target.
		if(target == null)
		{
			Debug.Log("Target is null?!");
		}
		
		foreach(Effect effect in effects)
		{
			if(effect == null)
			{
				Debug.Log("Effect is null!");
				continue;
			}
			
			effect.OnEffectApplied(target, src);
		}
		
		foreach(BuffData buff in buffs)
		{
			target.SendMessage("AddBuff", new BuffInstance(buff, target, src), SendMessageOptions.DontRequireReceiver);
		}
	}
}
