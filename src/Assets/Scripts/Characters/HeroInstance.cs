/*
 * Holds the hero's stats, currencies, inventory, equipment and buffs, and carries out one queued
 * action per turn. Input code queues the action through SetMoveAction, SetAttackAction,
 * SetInteractAction, UseItemAbility or SelectedItem. TakeTurn then runs the matching coroutine,
 * and unless the step became an automatic attack, EndTurn ticks items, buffs and ground effects.
 * The stat, currency and status properties call OnHeroChanged, which recomputes defence and
 * equipment modifiers and messages each registered UI listener. Animation events such as
 * OnAttackImpactSpawn deliver damage and projectiles while the turn coroutine waits on
 * playingAnimation. Death, falling and finishing a level go through the save file, PlayerPrefs and
 * the SceneLoader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[RequireComponent(typeof(LocatableObject))]
public class HeroInstance : BaseCharacterInstance
{
	/// <summary>
	/// Combined with Application.persistentDataPath to form the save path. Die deletes that file.
	/// </summary>
	public static string heroSaveFileName = "heroDataEnc.sav";
	
	public string heroName;
	public string gender = "male";
	
	// Stats: base values come from the prefab and the global save, temp values from events, overrides from buffs
	public int _strength;
	public int _wits;
	public int _fate;
	/// <summary>
	/// Filled in Awake from the serialized values before any event or buff changes them.
	/// </summary>
	[HideInInspector]
	public int _baseStrength;
	[HideInInspector]
	public int _baseWits;
	[HideInInspector]
	public int _baseMaxHealth;
	public int tempStrength;
	public int tempWits;
	public int tempFate;
	/// <summary>
	/// An override replaces the base stat only when it is positive. For example, strengthOverride 7
	/// with _strength 3 gives strength 7, and 0 means no override.
	/// </summary>
	public int strengthOverride;
	public int witsOverride;
	public int fateOverride;
	
	public int level = 1;
	public int startingLevel;
	/// <summary>
	/// The XP needed grows with the level. With 100 per level, level 3 needs 300.
	/// </summary>
	public int xpPerLevel = 100;
	/// <summary>
	/// Only the XP property applies the level threshold. Loading writes this field directly, so a
	/// load triggers no level-up.
	/// </summary>
	private int xp;
	public int researchLevel;
	public int researchXP;
	public int startingResearchLevel;
	public int startingResearchXP;
	public bool isLevelingUp;
	
	// Training costs, from globalvars
	public List<int> healthCost = new List<int>();
	public List<int> strCost = new List<int>();
	public List<int> witsCost = new List<int>();
	
	// Currencies
	public int scrap;
	public int crystal;
	public int gekkoCredits;
	public float crystalStandardMultiplier = 1f;
	public int crystalReward;
	
	// Inventory
	public List<ItemInstance> inventory = new List<ItemInstance>();
	/// <summary>
	/// A stackable item that merges into an existing slot does not count against this limit.
	/// </summary>
	public int maximumInventoryCapacity = 6;
	public ItemInstance weapon;
	public ItemInstance armor;
	public List<string> discoveredItems = new List<string>();
	public GameObject itemPlaceablePrefab;
	public GameObject throwablePrefab;
	public GameObject meleeImpactPrefab;
	/// <summary>
	/// The setter's side effects run only through SelectedItem. UseItemAbility writes this field
	/// directly.
	/// </summary>
	private ItemInstance selectedItem;
	
	// Status and buffs
	private StatusInstance status;
	public List<StatusInstance> statusList = new List<StatusInstance>();
	public List<BuffInstance> buffs = new List<BuffInstance>();
	
	// Actions
	[HideInInspector]
	public HeroActionType actionType = HeroActionType.None;
	[HideInInspector]
	public bool isTakingTurn;
	/// <summary>
	/// Set by OnPathBlockedByEnemy. When set, TakeTurn skips EndTurn, so the blocked step and the
	/// attack it turns into count as one turn.
	/// </summary>
	[HideInInspector]
	public bool autoAttack;
	[HideInInspector]
	public MapCoordinate destination;
	[HideInInspector]
	public GameObject combatTarget;
	[HideInInspector]
	public GameObject itemTarget;
	[HideInInspector]
	public GameObject lastAttacker;
	private PlaceableObjectInstance interactTarget;
	
	public int viewRange = 3;
	public int discoveredTiles;
	public int totalTiles;
	
	public int levelDepth;
	public bool HUBMap;
	public bool isDead;
	public bool isInvincible;
	public bool isFalling;
	
	public bool distanceHighScore;
	public bool scrapHighScore;
	public bool xpHighScore;
	
	public CompanionInstance companion;
	
	[HideInInspector]
	public List<GameObject> uiListeners = new List<GameObject>();
	[HideInInspector]
	public TurnHandler turnHandler;
	[HideInInspector]
	public PathRenderer pathRenderer;
	[HideInInspector]
	public MovingObject heroMover;
	
	private MapInstance map;
	private HeroAnimationManager anim;
	private LocatableObject locatable;
	private WeaponData appliedWeapon;
	private ArmorData appliedArmor;
	private bool inCombat;
	/// <summary>
	/// UpdateStats only refreshes the equipment art once Start has run init on the animation
	/// manager.
	/// </summary>
	private bool started;
	
	/******************* Properties *************************/
	
	public int Health
	{
		get { return health; }
		set
		{
			// Clamped to 0..maxHealth. For example, with maxHealth 20, setting 25 gives 20 and
			// setting -3 gives 0.
			health = Mathf.Clamp(value, 0, maxHealth);
			OnHeroChanged();
		}
	}
	
	public int MaxHealth
	{
		get { return maxHealth; }
		set
		{
			maxHealth = value;
			OnHeroChanged();
		}
	}
	
	public int Scrap
	{
		get { return scrap; }
		set
		{
			scrap = value;
			OnHeroChanged();
		}
	}
	
	public int Crystal
	{
		get { return crystal; }
		set
		{
			crystal = value;
			OnHeroChanged();
		}
	}
	
	public int GekkoCredits
	{
		get { return gekkoCredits; }
		set
		{
			gekkoCredits = value;
			OnHeroChanged();
		}
	}
	
	public int XP
	{
		get { return xp; }
		set
		{
			xp = value;
			// One threshold is handled per assignment. Example: level 2, 100 per level, xp 150 +
			// 60 = 210 ≥ 200, so xp becomes 10 and LevelUp runs.
			if(xp >= xpPerLevel * level)
			{
				xp -= xpPerLevel * level;
				LevelUp();
			}
			OnHeroChanged();
		}
	}
	
	public int strength { get { return strengthOverride > 0 ? strengthOverride : _strength; } }
	public int wits { get { return witsOverride > 0 ? witsOverride : _wits; } }
	public int fate { get { return fateOverride > 0 ? fateOverride : _fate; } }
	
	public int StrItemBonus
	{
		get { return (EquippedWeapon != null ? EquippedWeapon.strength : 0) + (EquippedArmor != null ? EquippedArmor.strength : 0); }
	}
	
	public int WitsItemBonus
	{
		get { return (EquippedWeapon != null ? EquippedWeapon.wits : 0) + (EquippedArmor != null ? EquippedArmor.wits : 0); }
	}
	
	public int FateItemBonus
	{
		get { return (EquippedWeapon != null ? EquippedWeapon.fate : 0) + (EquippedArmor != null ? EquippedArmor.fate : 0); }
	}
	
	public int TotalStrength { get { return strength + tempStrength + StrItemBonus; } }
	public int TotalWits { get { return wits + tempWits + WitsItemBonus; } }
	public int TotalFate { get { return fate + tempFate + FateItemBonus; } }
	
	private WeaponData EquippedWeapon
	{
		// Empty slots hold an ItemInstance with amount 0 (see EmptyItem), so amount > 0 marks an
		// equipped piece. Data of another kind also yields null.
		get { return weapon != null && weapon.amount > 0 ? weapon.itemData as WeaponData : null; }
	}
	
	private ArmorData EquippedArmor
	{
		get { return armor != null && armor.amount > 0 ? armor.itemData as ArmorData : null; }
	}
	
	public StatusInstance Status
	{
		get { return status; }
		set
		{
			status = value;
			// A status is added to statusList only if no entry with the same statusData is already
			// there. Null leaves the list as it was.
			if(value != null && value.statusData != null && statusList.Find(s => s != null && s.statusData == value.statusData) == null)
			{
				statusList.Add(value);
			}
			OnHeroChanged();
		}
	}
	
	public ItemInstance SelectedItem
	{
		get { return selectedItem; }
		set
		{
			// The selection and target overlay are cleared first, so a null value, missing data or
			// an unusable item leaves nothing selected.
			selectedItem = null;
			GameObject targetSystem = GameObject.Find("TargetSystem");
			if(targetSystem != null)
			{
				targetSystem.SendMessage("RemoveTargetOverlay", SendMessageOptions.DontRequireReceiver);
			}
			
			if(value == null || value.itemData == null)
			{
				return;
			}
			
			switch(value.itemData.itemType)
			{
			case ItemType.Weapon:
			case ItemType.Armor:
				// Equipping: the item data swaps the old piece back into the inventory
				value.itemData.UseItem(value, gameObject, gameObject);
				OnInventoryChanged();
				break;
				
			default:
				// Items that are not usable right now are not selected.
				if(!value.CheckIfItemUsable())
				{
					return;
				}
				selectedItem = value;
				// A revealed self-target item is used at once by advancing the turn. Any other
				// item shows the target overlay and waits for the target tap.
				if(value.itemData.IsRevealed && value.itemData.targetMask == ItemTargetOption.Self)
				{
					itemTarget = gameObject;
					actionType = HeroActionType.UseItem;
					turnHandler.AdvanceTurn();
				}
				else if(targetSystem != null)
				{
					UITargetSystem targets = targetSystem.GetComponent<UITargetSystem>();
					targets.hero = gameObject;
					targets.AddTargetOverlay(value.itemData);
				}
				break;
			}
		}
	}
	
	/******************* Unity *************************/
	
	void Awake()
	{
		locatable = GetComponent<LocatableObject>();
		heroMover = GetComponent<MovingObject>();
		anim = GetComponent<HeroAnimationManager>();
		baseTypeMask = typeMask;
		_baseStrength = _strength;
		_baseWits = _wits;
		_baseMaxHealth = maxHealth;
		
		// After Awake both slots are always non-null, so later code reads weapon and armor without
		// checking the slot itself.
		if(weapon == null || weapon.itemData == null)
		{
			weapon = EmptyItem();
		}
		if(armor == null || armor.itemData == null)
		{
			armor = EmptyItem();
		}
	}
	
	void Start()
	{
		map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
		destination = locatable.location.Clone();
		
		UpdateStats();
		anim.Init();
		isFalling = false;
		started = true;
		
		// The companion only spawns outside the hub. Each spawn counts one more level travelled
		// together, and a positive saved health carries over.
		if(!HUBMap && companion != null && companion.prefab != null)
		{
			companion.SpawnCompanion();
			companion.distanceTravelledTogether++;
			if(companion.health > 0)
			{
				companion.instance.GetComponent<EnemyInstance>().Health = companion.health;
			}
		}
		
		OnHeroChanged();
	}
	
	/******************* Listeners *************************/
	
	public void OnHeroChanged()
	{
		UpdateStats();
		SendToListeners("OnHeroChanged", null);
	}
	
	public void OnInventoryChanged(int newItemIndex = -1)
	{
		UpdateStats();
		SendToListeners("OnHeroInventoryChanged", newItemIndex);
	}
	
	/// <summary>
	/// Destroyed listeners stay in the list and are skipped.
	/// </summary>
	private void SendToListeners(string message, object value)
	{
		for(int i = 0; i < uiListeners.Count; i++)
		{
			if(uiListeners[i] != null)
			{
				uiListeners[i].SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	// Defence follows wits; armor adds its defence modifiers; the rig shows the equipment
	private void UpdateStats()
	{
		// Defence is recomputed from TotalWits on every call, so temp and item wits take effect
		// immediately.
		defense = TotalWits;
		
		ArmorData armorData = EquippedArmor;
		WeaponData weaponData = EquippedWeapon;
		// appliedArmor records whose modifiers are in defenceModifiers. When the armor changes,
		// the old piece's modifiers are removed and the new ones added without duplicates.
		if(armorData != appliedArmor)
		{
			if(appliedArmor != null)
			{
				foreach(DefenceModifier modifier in appliedArmor.defenceModifiers)
				{
					defenceModifiers.Remove(modifier);
				}
			}
			if(armorData != null)
			{
				foreach(DefenceModifier modifier in armorData.defenceModifiers)
				{
					if(!defenceModifiers.Contains(modifier))
					{
						defenceModifiers.Add(modifier);
					}
				}
			}
		}
		
		if(started && (armorData != appliedArmor || weaponData != appliedWeapon))
		{
			anim.SetHeadWeaponsAndArmor();
		}
		// Recorded after the comparison, so the next call only acts on a real change.
		appliedArmor = armorData;
		appliedWeapon = weaponData;
	}
	
	/******************* Actions *************************/
	
	// The ability of the equipped weapon or armor (its button by the slot): used on the hero at once, else on the target tapped next
	public void UseItemAbility(ItemInstance item)
	{
		// The property clears the overlay. The field is then set directly, because the setter's
		// Weapon/Armor branch would run UseItem (the equip) on the piece already worn.
		SelectedItem = null;
		selectedItem = item;
		if(item.itemData.abilityTargetMask == ItemTargetOption.Self)
		{
			itemTarget = gameObject;
			actionType = HeroActionType.UseItem;
			turnHandler.AdvanceTurn();
		}
		else
		{
			UITargetSystem targets = GameObject.Find("TargetSystem").GetComponent<UITargetSystem>();
			targets.hero = gameObject;
			targets.AddTargetOverlay(item.itemData);
		}
	}
	
	public void SetMoveAction(MapCoordinate coord)
	{
		destination = coord.Clone();
		actionType = HeroActionType.Move;
	}
	
	public void SetAttackAction(EnemyInstance enemy)
	{
		combatTarget = enemy.gameObject;
		destination = enemy.GetComponent<LocatableObject>().location.Clone();
		actionType = HeroActionType.Attack;
	}
	
	public void SetInteractAction(PlaceableObjectInstance placeable)
	{
		interactTarget = placeable;
		destination = placeable.GetComponent<LocatableObject>().location.Clone();
		actionType = HeroActionType.Interact;
	}
	
	public IEnumerator TakeTurn()
	{
		if(isDead)
		{
			actionType = HeroActionType.None;
			yield break;
		}
		
		isTakingTurn = true;
		autoAttack = false;
		UpdateStats();
		
		switch(actionType)
		{
		case HeroActionType.Move:
			yield return StartCoroutine(MoveTurn());
			break;
		case HeroActionType.Attack:
			yield return StartCoroutine(AttackTurn());
			break;
		case HeroActionType.Interact:
			yield return StartCoroutine(InteractTurn());
			break;
		case HeroActionType.UseItem:
			yield return StartCoroutine(UseItemTurn());
			break;
		default:
			actionType = HeroActionType.None;
			break;
		}
		
		// Any finished or failed action resets destination to where the hero stands and clears the
		// drawn path.
		if(actionType == HeroActionType.None)
		{
			destination = locatable.location.Clone();
			ClearShownPath();
		}
		
		// A step blocked by an enemy turns into an attack on it: that is not a turn of its own
		if(!autoAttack && !isDead)
		{
			EndTurn();
		}
		
		isTakingTurn = false;
	}
	
	private IEnumerator MoveTurn()
	{
		if(locatable.location.CalculateManhattanDistanceBetweenCoordinates(destination) == 0)
		{
			actionType = HeroActionType.None;
			yield break;
		}
		
		MapCoordinate goal = destination.Clone();
		yield return heroMover.StartCoroutine(heroMover.GetPathUsingAStar(goal));
		yield return StartCoroutine(WalkPath());
		
		// Still Move with the destination unreached means the walk carries on next turn.
		if(actionType == HeroActionType.Move && (heroMover.path.Count == 0 || locatable.location.CalculateManhattanDistanceBetweenCoordinates(destination) == 0))
		{
			actionType = HeroActionType.None;
		}
	}
	
	// Walks toward a tile next to the goal
	private IEnumerator MoveNextTo(MapCoordinate goal)
	{
		// The goal test is Manhattan distance 1, meaning orthogonally adjacent. The Chebyshev
		// distance guides the search.
		yield return heroMover.StartCoroutine(heroMover.GetPathUsingAStar(
			coords => { return coords.CalculateManhattanDistanceBetweenCoordinates(goal) == 1; },
			coords => { return coords.CalculateChebyshevDistanceBetweenCoordinates(goal); }));
		yield return StartCoroutine(WalkPath());
	}
	
	private IEnumerator WalkPath()
	{
		// An empty path ends the action and shows the blocked notice at the destination's world
		// position.
		if(heroMover.path.Count == 0)
		{
			actionType = HeroActionType.None;
			GameObject uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
			if(uiRoot != null)
			{
				uiRoot.GetComponent<UIRootManager>().PathBlocked(map.GetComponent<MapRenderer>().ConvertToRealPosition(destination));
			}
			yield break;
		}
		
		if(pathRenderer != null)
		{
			pathRenderer.ShowPath(heroMover.path);
		}
		yield return heroMover.StartCoroutine("MoveAlongPath");
	}
	
	private IEnumerator AttackTurn()
	{
		EnemyInstance enemy = combatTarget != null ? combatTarget.GetComponent<EnemyInstance>() : null;
		if(enemy == null || enemy.aiState == EnemyAIState.Dead)
		{
			actionType = HeroActionType.None;
			yield break;
		}
		
		MapCoordinate targetLocation = enemy.GetComponent<LocatableObject>().location;
		destination = targetLocation.Clone();
		// Out of reach, the hero only walks this turn. actionType stays Attack unless the walk
		// finds no path, so a later turn re-checks the distance and strikes.
		if(locatable.location.CalculateManhattanDistanceBetweenCoordinates(targetLocation) > 1)
		{
			yield return StartCoroutine(MoveNextTo(targetLocation));
			yield break;
		}
		
		SetCombatState(true);
		anim.SetFacing(combatTarget.transform.position - transform.position);
		// OnAnimationFinished clears this and ends the wait. Damage itself is dealt from
		// OnAttackImpactSpawn during the animation.
		playingAnimation = true;
		anim.PlayAttackAnimation();
		WeaponData weaponData = EquippedWeapon;
		AudioManager.TriggerEvent(weaponData != null && weaponData.sfxName != string.Empty ? weaponData.sfxName : "Play_Sword", gameObject);
		
		while(playingAnimation)
		{
			yield return null;
		}
		
		actionType = HeroActionType.None;
	}
	
	private IEnumerator InteractTurn()
	{
		if(interactTarget == null)
		{
			actionType = HeroActionType.None;
			yield break;
		}
		
		MapCoordinate targetLocation = interactTarget.GetComponent<LocatableObject>().location;
		TileInstance targetTile = map.GetTile(targetLocation);
		
		// Walkable placeables are met by stepping on their tile (TileInstance.OnEnter)
		if(targetTile != null && !interactTarget.walkableInteractive && heroMover.CanEnterTile(targetTile))
		{
			// Switched to Move, so later turns keep walking onto the tile instead of coming back
			// here.
			actionType = HeroActionType.Move;
			yield return StartCoroutine(MoveTurn());
			yield break;
		}
		
		if(locatable.location.CalculateManhattanDistanceBetweenCoordinates(targetLocation) > 1)
		{
			yield return StartCoroutine(MoveNextTo(targetLocation));
			yield break;
		}
		
		// Reached only when adjacent. The action ends before the message, so OnInteract can queue
		// a new one.
		anim.SetFacing(targetLocation);
		actionType = HeroActionType.None;
		interactTarget.SendMessage("OnInteract", gameObject, SendMessageOptions.DontRequireReceiver);
	}
	
	private IEnumerator UseItemTurn()
	{
		ItemInstance item = selectedItem;
		GameObject target = itemTarget;
		if(item == null || target == null)
		{
			actionType = HeroActionType.None;
			yield break;
		}
		
		if(target != gameObject)
		{
			anim.SetFacing(target.transform.position - transform.position);
			ItemType type = item.itemData.itemType;
			// Only guns, throwables and potions aimed at something other than the hero play an
			// animation. Its events spawn the bullet or thrown sprite.
			if(type == ItemType.Gun || type == ItemType.Throwable || type == ItemType.Potion)
			{
				playingAnimation = true;
				anim.PlayItemAnimation(type);
				while(playingAnimation)
				{
					yield return null;
				}
			}
		}
		
		if(item.itemData.sfxName != string.Empty)
		{
			AudioManager.TriggerEvent(item.itemData.sfxName, gameObject);
		}
		// The equipped weapon and armor run their ability. Any other item runs its use.
		if(item == weapon)
		{
			((WeaponData)item.itemData).UseItemAbility(item, target, gameObject);
		}
		else if(item == armor)
		{
			((ArmorData)item.itemData).UseItemAbility(item, target, gameObject);
		}
		else
		{
			item.itemData.UseItem(item, target, gameObject);
		}
		
		// A consumable loses one unit. For example, a stack of 2 becomes 1 with full charges
		// again, and the last unit is removed from the inventory.
		if(item.itemData.isConsumable)
		{
			item.amount--;
			if(item.amount > 0)
			{
				item.currentCharges = item.itemData.maxCharges;
			}
			else
			{
				inventory.Remove(item);
			}
		}
		
		// Going through the property also removes the target overlay.
		SelectedItem = null;
		actionType = HeroActionType.None;
		OnInventoryChanged();
	}
	
	// Items recharge, buffs tick and expire, ground effects act on the hero
	private void EndTurn()
	{
		foreach(ItemInstance item in inventory)
		{
			if(item.itemData != null)
			{
				item.UpdateByTurn();
			}
		}
		if(weapon.itemData != null)
		{
			weapon.UpdateByTurn();
		}
		if(armor.itemData != null)
		{
			armor.UpdateByTurn();
		}
		SendToListeners("OnHeroInventoryChargeUpdated", null);
		
		List<BuffInstance> buffsToRemove = new List<BuffInstance>();
		// Iterates over a copy, so a buff's Tick or expiry may change the list. Expired buffs are
		// removed together afterwards.
		foreach(BuffInstance buff in buffs.ToArray())
		{
			buff.Tick(gameObject);
			// Permanent buffs stay even at zero turns.
			if(buff.turnsRemaining <= 0 && buff.buffData.isPermanent == false)
			{
				buff.buffData.OnEffectExpiration(gameObject, buff.source);
				buffsToRemove.Add(buff);
			}
		}
		buffs.RemoveAll(buff => buffsToRemove.Contains(buff));
		
		TileInstance tile = map.GetTile(locatable.location);
		if(tile != null)
		{
			if(tile.groundEffect != null)
			{
				tile.groundEffect.SendMessage("OnStay", gameObject, SendMessageOptions.DontRequireReceiver);
			}
			if(tile.blight != null)
			{
				tile.blight.SendMessage("OnStay", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		map.updateVisibleObject(locatable.location);
		OnHeroChanged();
	}
	
	/******************* Messages *************************/
	
	void OnAnimationFinished()
	{
		playingAnimation = false;
	}
	
	/// <summary>
	/// Bumping into the companion does nothing. Any other enemy becomes the attack target, and
	/// autoAttack makes TakeTurn skip EndTurn.
	/// </summary>
	void OnPathBlockedByEnemy(EnemyInstance enemy)
	{
		if(enemy.isFollower)
		{
			return;
		}
		combatTarget = enemy.gameObject;
		actionType = HeroActionType.Attack;
		autoAttack = true;
	}
	
	void OnAttackImpactSpawn()
	{
		if(combatTarget == null)
		{
			return;
		}
		
		if(meleeImpactPrefab != null)
		{
			Instantiate(meleeImpactPrefab, combatTarget.transform.position + new Vector3(0, 60, -10), Quaternion.identity);
		}
		
		BaseCharacterInstance target = combatTarget.GetComponent<BaseCharacterInstance>();
		if(target == null)
		{
			return;
		}
		
		WeaponData weaponData = EquippedWeapon;
		// Attack is TotalStrength plus the weapon's attack, for example 5 + 3 = 8, before
		// CalculateDamage applies the target.
		attack = TotalStrength + (weaponData != null ? weaponData.attack : 0);
		AttackEvent attackEvent = CombatManager.CalculateDamage(
			new AttackEvent(gameObject, attack, weaponData != null ? weaponData.damageType : DamageType.None, true, false, true), target);
		
		if(weaponData != null)
		{
			weaponData.AttackTarget(gameObject, combatTarget);
		}
		foreach(BuffInstance buff in buffs.FindAll(b => b.buffData.applyOnStrike))
		{
			buff.buffData.OnEffectApplied(combatTarget, gameObject);
		}
		
		combatTarget.SendMessage("TakeDamage", attackEvent, SendMessageOptions.DontRequireReceiver);
		
		EnemyInstance enemy = combatTarget.GetComponent<EnemyInstance>();
		// Checked after TakeDamage, so XP is granted only for the killing blow.
		if(enemy != null && enemy.aiState == EnemyAIState.Dead)
		{
			XP += enemy.experiencePoints;
		}
	}
	
	void OnThrowSpawn()
	{
		GameObject thrown = Instantiate(throwablePrefab, transform.position + new Vector3(0, 80, -10), Quaternion.identity) as GameObject;
		tk2dSprite sprite = thrown.GetComponent<tk2dSprite>();
		if(sprite != null && selectedItem != null)
		{
			sprite.SetSprite(selectedItem.itemData.spriteName);
		}
		ThrowableFXHandler handler = thrown.GetComponent<ThrowableFXHandler>();
		handler.StartCoroutine(handler.StartAnimation(itemTarget.transform.position));
	}
	
	void OnBulletSpawn()
	{
		GunData gunData = selectedItem != null ? selectedItem.itemData as GunData : null;
		// A gun's own bullet is preferred. Otherwise the inherited bulletPrefab is used.
		GameObject bullet = gunData != null && gunData.bullet != null ? gunData.bullet : bulletPrefab;
		
		Transform spawnPoint = anim.heroAnimationObject != null ? anim.heroAnimationObject.transform.Find("Root/BulletSpawn") : null;
		// Without the rig's BulletSpawn point, shots start 60 units above the hero.
		Vector3 startPoint = spawnPoint != null ? spawnPoint.position : transform.position + new Vector3(0, 60, 0);
		Vector3 endPoint = itemTarget.transform.position + new Vector3(0, 50, 0);
		
		GameObject bulletObj = Instantiate(bullet, startPoint, Quaternion.identity) as GameObject;
		bulletObj.GetComponent<BulletFXHandler>().Initialize(endPoint, gameObject);
	}
	
	void FadePath()
	{
		if(pathRenderer != null)
		{
			pathRenderer.FadePath();
		}
	}
	
	private void ClearShownPath()
	{
		if(pathRenderer != null)
		{
			pathRenderer.ClearPath();
		}
	}
	
	public void SetCombatState(bool combat)
	{
		if(HUBMap || isDead)
		{
			return;
		}
		
		// Combat cannot end while any alert enemy targets the hero.
		if(!combat && map != null && map.enemyHandler != null
			&& map.enemyHandler.enemies.Find(e => e != null && e.aiState == EnemyAIState.Alert && e.target == gameObject) != null)
		{
			return;
		}
		
		// Music only changes on a real switch between combat and exploring.
		if(combat == inCombat)
		{
			return;
		}
		
		inCombat = combat;
		if(combat)
		{
			AudioManager.StopExploreMusic();
			AudioManager.PlayCombatMusic();
		}
		else
		{
			AudioManager.StopCombatMusic();
			AudioManager.PlayExploreMusic();
		}
	}
	
	/******************* Damage and death *************************/
	
	public override void TakeDamage(AttackEvent attackEvent)
	{
		if(isDead || attackEvent == null)
		{
			return;
		}
		
		// Self-inflicted damage does not overwrite lastAttacker.
		if(attackEvent.source != null && attackEvent.source != gameObject)
		{
			lastAttacker = attackEvent.source;
		}
		
		if(!isInvincible)
		{
			Health -= attackEvent.damage;
		}
		
		GameObject indicatorObject = GameObject.Find("DamageIndicators");
		if(indicatorObject != null)
		{
			indicatorObject.GetComponent<DamageIndicatorManager>().dataQueue.Enqueue(new DamageIndicatorData(transform.position, attackEvent.damage,
				attackEvent.damageType, attackEvent.targetIsImmune, attackEvent.targetIsEvading, attackEvent.attackIsCritical));
		}
		
		// With invincibility, health is untouched and the hero never dies here. Otherwise the
		// damage type picks the death animation.
		if(health <= 0 && !isInvincible)
		{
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
		else if(attackEvent.playAnim && attackEvent.damage > 0 && !heroMover.isMoving)
		{
			anim.PlayDamagedAnimation();
		}
	}
	
	public void Die(DeathType deathType)
	{
		if(isDead)
		{
			return;
		}
		
		isDead = true;
		actionType = HeroActionType.None;
		selectedItem = null;
		if(turnHandler != null)
		{
			turnHandler.lockTurn = true;
		}
		heroMover.ClearPath();
		ClearShownPath();
		// isDead is already true, so listeners see the zeroed health through OnHeroChanged.
		Health = 0;
		
		if(deathType == DeathType.Fall)
		{
			anim.PlayDeathFallAnimation();
		}
		else
		{
			anim.PlayDeathAnimation();
		}
		AudioManager.StopMusic();
		AudioManager.TriggerEvent("Play_Death", gameObject);
		
		// Crystals are floor(depth × multiplier). For example, depth 7 with 1.5 gives 10.
		crystalReward = Mathf.FloorToInt(levelDepth * crystalStandardMultiplier);
		ReportScore();
		
		// The run is over: the next start is a fresh clone
		string savePath = Application.persistentDataPath + "/" + heroSaveFileName;
		if(File.Exists(savePath))
		{
			File.Delete(savePath);
		}
		PlayerPrefs.SetInt("GamePlaySave", 0);
		
		StartCoroutine("ShowObituary");
	}
	
	IEnumerator ShowObituary()
	{
		yield return new WaitForSeconds(2f);
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowObituary();
	}
	
	// Falling off the map drops the hero into the next level
	IEnumerator Fall()
	{
		if(isDead)
		{
			yield break;
		}
		
		// The turn lock stops further turns while the fall animation plays.
		turnHandler.lockTurn = true;
		actionType = HeroActionType.None;
		playingAnimation = true;
		anim.PlayFallAnimation();
		while(playingAnimation)
		{
			yield return null;
		}
		
		isFalling = true;
		// FinishLevel raises levelDepth on non-hub maps, so a fall counts as going one level
		// deeper.
		FinishLevel("loadscreen");
	}
	
	public void ReportScore()
	{
		// A record needs to be strictly greater. Missing keys read 0, so any positive first value
		// counts.
		distanceHighScore = levelDepth > PlayerPrefs.GetInt("leaderboard_distance");
		scrapHighScore = scrap > PlayerPrefs.GetInt("leaderboard_scrap");
		xpHighScore = level > PlayerPrefs.GetInt("leaderboard_level");
		
		if(distanceHighScore)
		{
			PlayerPrefs.SetInt("leaderboard_distance", levelDepth);
		}
		if(scrapHighScore)
		{
			PlayerPrefs.SetInt("leaderboard_scrap", scrap);
		}
		if(xpHighScore)
		{
			PlayerPrefs.SetInt("leaderboard_level", level);
		}
		PlayerPrefs.Save();
		
		// The leaderboards are only submitted when the connection check passes.
		if(GooglePlayConnection.CheckState())
		{
			Singletone<GooglePlayManager>.instance.submitScore("YOUR_LEADERBOARD_ID", levelDepth);
			Singletone<GooglePlayManager>.instance.submitScore("YOUR_LEADERBOARD_ID_SCRAP", scrap);
		}
	}
	
	// The level-up window holds the turns until it is closed (LevelUpPanelHandler.CloseLevelWindow)
	private void LevelUp()
	{
		GameObject levelUpPanel = GameObject.Find("Level Up Panel");
		// Without the panel, the level-up is not shown and turns are not locked.
		if(levelUpPanel == null)
		{
			return;
		}
		isLevelingUp = true;
		turnHandler.lockTurn = true;
		GameObject.FindGameObjectWithTag("FXHandler").SendMessage("ShowLevelUp", SendMessageOptions.DontRequireReceiver);
		levelUpPanel.GetComponent<LevelUpPanelHandler>().ShowLevelUpWindow();
	}
	
	/******************* Level end *************************/
	
	public void Save()
	{
		SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		sceneLoader.SaveHero(heroSaveFileName);
		sceneLoader.SaveGlobalData();
	}
	
	public void FinishLevel(string scene)
	{
		if(isDead)
		{
			return; // the obituary leads back to the hub
		}
		SceneLoader sceneLoader = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>();
		if(!HUBMap)
		{
			// The depth is raised before Save, so the saved hero already carries the next level's
			// depth.
			levelDepth++;
		}
		sceneLoader.nextLevelName = scene;
		Save();
		sceneLoader.FinishLevel();
	}
	
	// Past the final teleporter the run is over, whatever saved the hero since: Play goes to the hub
	void OnDestroy()
	{
		// This is checked whenever the hero object is destroyed, including on scene change.
		if(PlayerPrefs.GetInt("JustFinishedGame") == 1)
		{
			PlayerPrefs.SetInt("GamePlaySave", 0);
		}
	}
	
	public IEnumerator UseTeleporter(string scene)
	{
		turnHandler.lockTurn = true;
		actionType = HeroActionType.None;
		playingAnimation = true;
		anim.PlayTeleportAnimation(true);
		while(playingAnimation)
		{
			yield return null;
		}
		FinishLevel(scene);
	}
	
	/******************* Inventory *************************/
	
	// Returns the slot the item went to, -1 when full. With showNow false the slot waits for the pick-up FX.
	public int AddToInventory(ItemInstance item, bool showNow = true)
	{
		int index = -1;
		// A stackable item merges into the first slot with the same item data and adds its amount,
		// even when the inventory is full.
		if(item.itemData.canBeStacked)
		{
			index = inventory.FindIndex(i => i.itemData == item.itemData);
		}
		
		if(index >= 0)
		{
			inventory[index].amount += item.amount;
		}
		else if(inventory.Count < maximumInventoryCapacity)
		{
			inventory.Add(item);
			index = inventory.Count - 1;
		}
		else
		{
			// The pick-up is refused: told over the hero, as the item window does
			GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().ShowMessage(Localization.instance.Get("worldText_inventoryFull"), transform.position + new Vector3(0f, 170f, 0f));
			return -1;
		}
		
		// With showNow false, the new slot's index is sent so the UI can hold it back for the
		// pick-up effect. -1 means show at once.
		OnInventoryChanged(showNow ? -1 : index);
		return index;
	}
	
	public void RemoveFromInventory(ItemInstance item)
	{
		inventory.Remove(item);
		if(selectedItem == item)
		{
			SelectedItem = null;
		}
		OnInventoryChanged();
	}
	
	public void DropItem(ItemInstance item)
	{
		TileInstance tile = map.GetTile(locatable.location);
		// An occupied or missing tile falls back to the first free neighbour. With none free, the
		// item stays in the inventory.
		if(tile == null || tile.placeableObjectInstance != null)
		{
			List<TileInstance> freeTiles = map.GetNeighbouringEmptyTiles(locatable.location, 1);
			if(freeTiles.Count == 0)
			{
				return;
			}
			tile = freeTiles[0];
		}
		
		GameObject dropped = Instantiate(itemPlaceablePrefab, transform.position, Quaternion.identity) as GameObject;
		dropped.GetComponent<LocatableObject>().location = tile.coordinates.Clone();
		dropped.GetComponent<ItemPlaceable>().item = item;
		tile.placeableObjectInstance = dropped.GetComponent<PlaceableObjectInstance>();
		dropped.GetComponent<ItemPlaceable>().StartInventoryDropAnimation(tile.transform.position);
		
		RemoveFromInventory(item);
	}
	
	private static ItemInstance EmptyItem()
	{
		ItemInstance empty = new ItemInstance();
		empty.amount = 0;
		return empty;
	}
	
	/******************* Buffs and companion *************************/
	
	public void AddBuff(BuffInstance buffInst)
	{
		// A buff with the same name already present only gains one turn, and the incoming instance
		// is dropped.
		for(int i = 0; i < buffs.Count; ++i)
		{
			if(buffs[i].buffData.buffName == buffInst.buffData.buffName)
			{
				buffs[i].turnsRemaining = buffs[i].turnsRemaining + 1;
				return;
			}
		}
		
		buffs.Add(buffInst);
		OnHeroChanged();
	}
	
	public void RemoveBuff(BuffData buffData)
	{
		List<BuffInstance> removed = buffs.FindAll(b => b.buffData == buffData);
		foreach(BuffInstance buff in removed)
		{
			buff.buffData.OnEffectRemoved(gameObject, buff.source);
			buffs.Remove(buff);
		}
		OnHeroChanged();
	}
	
	public void AddCompanion(GameObject followerObject)
	{
		// A different companion already present is destroyed first, so there is only one.
		if(companion != null && companion.instance != null && companion.instance != followerObject)
		{
			Destroy(companion.instance);
		}
		
		EnemyInstance follower = followerObject.GetComponent<EnemyInstance>();
		follower.isFollower = true;
		
		companion = new CompanionInstance();
		// "(Clone)" is stripped so the name matches the prefab under COMPANION_PATH.
		companion.name = followerObject.name.Replace("(Clone)", string.Empty);
		companion.enemyName = follower.enemyName;
		companion.prefab = Resources.Load(CompanionInstance.COMPANION_PATH + companion.name) as GameObject;
		companion.instance = followerObject;
		companion.distanceFound = levelDepth;
		
		GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().EnemyHandler.follower = follower;
		DataLogManager.DiscoverCompanion(follower.refID);
		OnHeroChanged();
	}
	
	public void KillCompanion()
	{
		companion = null;
		OnHeroChanged();
	}
	
	/******************* Save / load *************************/
	
	public string SerializeToString()
	{
		// Builds the text that DeserializeFromString reads back through JSONHelper. Weapon and
		// armor are written only when equipped, and statuses by name.
		string jsonString = "{";
		jsonString += "location : " + locatable.location.ToString() + ", ";
		jsonString += "levelDepth : " + levelDepth + ", ";
		jsonString += "health : " + health + ", ";
		jsonString += "tempStrength : " + tempStrength + ", ";
		jsonString += "tempWits : " + tempWits + ", ";
		jsonString += "tempFate : " + tempFate + ", ";
		jsonString += "xp : " + xp + ", ";
		jsonString += "gender : " + gender + ", ";
		jsonString += "isFalling : " + isFalling + ", ";
		jsonString += "totalTiles : " + totalTiles + ", ";
		
		List<string> parts = new List<string>();
		foreach(ItemInstance item in inventory)
		{
			parts.Add(item.SerializeToString());
		}
		jsonString += "inventory : " + ToList(parts) + ", ";
		
		if(EquippedWeapon != null)
		{
			jsonString += "weapon : " + weapon.SerializeToString() + ", ";
		}
		if(EquippedArmor != null)
		{
			jsonString += "armor : " + armor.SerializeToString() + ", ";
		}
		
		parts.Clear();
		foreach(BuffInstance buff in buffs)
		{
			parts.Add(buff.SerializeToString());
		}
		jsonString += "buffs : " + ToList(parts) + ", ";
		
		if(status != null && status.statusData != null)
		{
			jsonString += "status : " + status.statusData.statusName + ", ";
		}
		
		parts.Clear();
		foreach(StatusInstance s in statusList)
		{
			if(s != null && s.statusData != null)
			{
				parts.Add(s.statusData.statusName);
			}
		}
		jsonString += "statusList : " + ToList(parts) + ", ";
		jsonString += "discoveredItems : " + ToList(discoveredItems);
		
		jsonString += "}";
		return jsonString;
	}
	
	private static string ToList(List<string> parts)
	{
		return "[" + string.Join(", ", parts.ToArray()) + "]";
	}
	
	public static HeroInstance DeserializeFromString(string serializedHero)
	{
		Dictionary<string, string> content = JSONHelper.ConvertStringToDict(serializedHero);
		
		// A new hero is made from the prefab, and the saved values are then written over it.
		HeroInstance hero = ((GameObject)Instantiate(ResourceCache.GetHeroPrefab())).GetComponent<HeroInstance>();
		
		hero.GetComponent<LocatableObject>().location = MapCoordinate.FromString(content["location"]);
		hero.levelDepth = System.Convert.ToInt32(content["levelDepth"]);
		// Fields are set directly, bypassing the properties, so loading runs no OnHeroChanged,
		// clamp or level-up.
		hero.health = System.Convert.ToInt32(content["health"]);
		hero.tempStrength = System.Convert.ToInt32(content["tempStrength"]);
		hero.tempWits = System.Convert.ToInt32(content["tempWits"]);
		hero.tempFate = System.Convert.ToInt32(content["tempFate"]);
		hero.xp = System.Convert.ToInt32(content["xp"]);
		hero.gender = content["gender"];
		hero.isFalling = bool.Parse(content["isFalling"]);
		hero.totalTiles = System.Convert.ToInt32(content["totalTiles"]);
		
		hero.inventory.Clear();
		foreach(string str in JSONHelper.ConvertStringToList(content["inventory"]))
		{
			hero.inventory.Add(ItemInstance.DeserializeFromString(str));
		}
		
		// Without a saved weapon or armor, the prefab's slot contents remain.
		if(content.ContainsKey("weapon"))
		{
			hero.weapon = ItemInstance.DeserializeFromString(content["weapon"]);
		}
		if(content.ContainsKey("armor"))
		{
			hero.armor = ItemInstance.DeserializeFromString(content["armor"]);
		}
		
		hero.buffs.Clear();
		foreach(string str in JSONHelper.ConvertStringToList(content["buffs"]))
		{
			hero.buffs.Add(BuffInstance.DeserializeFromString(str));
		}
		
		hero.statusList.Clear();
		foreach(string str in JSONHelper.ConvertStringToList(content["statusList"]))
		{
			hero.statusList.Add(new StatusInstance(ResourceCache.GetStatusData(str)));
		}
		if(content.ContainsKey("status"))
		{
			// Set through the property, which adds it to the just-loaded statusList only if its
			// data is not already there.
			hero.Status = new StatusInstance(ResourceCache.GetStatusData(content["status"]));
		}
		
		hero.discoveredItems = JSONHelper.ConvertStringToList(content["discoveredItems"]);
		
		return hero;
	}
}
