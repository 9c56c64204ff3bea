/*
 * Base item definition asset. It holds display, targeting, charge and effect settings, plus shared
 * behaviour for pickup, use, target checks and sprite choice. Init caches the Hero-tagged object,
 * so it must run before OnGenerate, UseItem, IsValidTarget or a pickup with pickupEventEffects.
 * Mystery items show unrevealedName and unrevealedDescription until revealed. OnGenerate restores
 * that state from hero.discoveredItems, and UseItem reveals the item and records its refID there.
 * AssignSprite gives the item a random unused sprite from the shared ItemSpriteTable and remembers
 * it by refID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class ItemData : ScriptableObject
{
    public bool ShippableItem = false;

    public string refID;
    public string itemName; // For consumables
    public int baseItemValue; //Base value to be divided by redem traders etc.
    public string unrevealedName; // For mystery items
    [HideInInspector]
    public string unrevealedNameKey;
    [Multiline]
    public string itemDescription;
    [Multiline]
    public string unrevealedDescription; // For mystery items
    public ItemType itemType;
    public ConsumableBGColor consumableBGColor;
    public tk2dSpriteCollectionData spriteCollection;
	public string spriteName;
	public string sfxName;
	public ItemTargetOption targetMask;
    public ItemTargetOption abilityTargetMask;
    public int maxRange;
	public int radius;

    public bool isMysterious;
    public bool excludeFromMysteryPool;
    protected bool isRevealed;
    public bool isUsableInHub;
    public bool isConsumable;
    public bool excludeFromShops;
    public bool canBeStacked;
    public int maxCharges = 1;
    public int turnsBetweenCharges = 40;
    public bool discardInHub;
    public bool useAutomaticallyOnCharged;

    public List<Effect> effects;
    public List<BuffData> buffs;
    public List<EventOptionEffect> pickupEventEffects;

    protected HeroInstance hero;

    public string ItemName
    {
        get
        {
            return IsRevealed ? itemName : unrevealedName;
        }
    }
    public string Description
    {
        get
        {
            return IsRevealed ? itemDescription : unrevealedDescription;
        }
    }
    public bool IsRevealed
    {
        // A non-mystery item always reads as revealed; isRevealed only matters when isMysterious
        // is set. The single & and | on bools give the same result as && and ||.
        get { return !isMysterious | (isMysterious & isRevealed); }
        set { isRevealed = value; }
    }

    /// <summary>
    /// Initializes item. 
    /// </summary>
    public void Init()
    {
        // FindGameObjectWithTag returns null when no Hero-tagged object exists, and calling
        // GetComponent on it throws.
        hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
        OnGenerate();
    }

    public void OnGenerate()
    {
        // For non-mystery items isRevealed is left as it is, since IsRevealed ignores it.
        if (isMysterious)
        {
            if (hero.discoveredItems.Contains(refID))
            {
                isRevealed = true;
            }
            else
            {
                isRevealed = false;
            }
        }
    }

    public virtual bool OnPickedUp(GameObject picker,ItemInstance instance)
    {
        if (picker.tag == "Hero")
        {
            HeroInstance hero = picker.GetComponent<HeroInstance>();

            //Returns -1 if unable to pickup

            int inventoryIndex = hero.AddToInventory(instance, false);

			// The returned slot index drives the UI animation from the world position into that
			// slot. A failed add skips both the animation and the pickup effects and returns
			// false.
			if ( inventoryIndex != -1)
			{
				GameObject.Find("UIFXHandler").GetComponent<UIFXHandler>().CollectItemFromWorldPos(inventoryIndex, false, picker.transform.position);

                //Apply option effects
                foreach (EventOptionEffect effect in pickupEventEffects)
                {
                    // Pickup effects go to the hero cached by Init, not to the picker found above.
                    effect.OnEffectApplied(this.hero.gameObject);
                }

				return true;
			}
        }

        return false;
    }

    public virtual void UseItem(ItemInstance item,GameObject target, GameObject src)
    {   
        if (!IsValidTarget(target))
        {
            return;
        }

        item.currentCharges--;

        // Throwables with buffs split by target. A Hero-tagged target gets only the buffs; any
        // other target gets only the effects. Null entries are skipped here. Every other item
        // applies all effects, then all buffs, without null checks.
        if(itemType == ItemType.Throwable && buffs.Count > 0)
        {
            if(target.tag == "Hero")
            {
                //Add buff properly
                foreach (BuffData b in buffs)
                {
                    if (b != null)
                    {
                        target.SendMessage("AddBuff", new BuffInstance(b, target, src), SendMessageOptions.DontRequireReceiver);
                    }
                }
            }else
            {
                foreach (Effect e in effects)
                {
                    if(e != null)
                    {
                        e.OnEffectApplied(target, src);
                    }
                }
            }

        }else
        {
            foreach (Effect e in effects)
            {
                e.OnEffectApplied(target, src);

                // The exact type is compared, so a subclass of SpawnEnemyEffect does not open the
                // companion window.
                if(e.GetType() == typeof(SpawnEnemyEffect))
                {
                    SpawnEnemyEffect spawnEnemyEffect = e as SpawnEnemyEffect;

                    if(spawnEnemyEffect.addAsCompanion)
                    {
                        GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRootManager>().companionPanel.GetComponent<CompanionPanelHandler>().ShowWindow();
                    }
                }

            }

            foreach (BuffData b in buffs)
            {
                target.SendMessage("AddBuff", new BuffInstance(b, target, src), SendMessageOptions.DontRequireReceiver);
                //Spawns particle effect for this buff
                b.InstantiateParticleEffect(target);
            }
		}

        if(!IsRevealed)
        {
            // The first use reveals the item, and its refID is added once to discoveredItems.
            // Later OnGenerate calls on items with this refID then start revealed.
            IsRevealed = true;
            
            if(!hero.discoveredItems.Contains(refID))
            {
                hero.discoveredItems.Add(refID);
            }
        }
    }

    public bool IsValidTarget(GameObject target,bool useAbilityTargetMask = false)
    {
        ItemTargetOption optionMask;

        if(useAbilityTargetMask)
        {
            optionMask = abilityTargetMask;
        }else
        {
            optionMask = targetMask;
        }

        // An unrevealed item ignores the mask. Any target within maxRange counts unless it is a
        // crumble tile. The position comes from LocatableObject, else from TileInstance; a target
        // with neither throws.
        if (!IsRevealed)
        {
            LocatableObject lo = target.GetComponent<LocatableObject>();
            MapCoordinate coord = lo != null ? lo.location : target.GetComponent<TileInstance>().coordinates;

            if (target.tag == "Tile" && target.GetComponent<TileInstance>().terrainData.isCrumbleTile)
            {
                return false;
            }

            // Range is the Manhattan distance. A hero at (2,3) and a target at (5,1) are 3 + 2 = 5
            // apart, which fails when maxRange is 4.
            if (hero.GetComponent<LocatableObject>().location.CalculateManhattanDistanceBetweenCoordinates(coord) > maxRange)
            {
                return false;
            }
            return true;
        }

        // Tags other than Hero, Enemy and Tile fall through to true.
        switch (target.tag)
        {
            case "Hero":
                // Self-targeting has no range check.
                if ((optionMask & ItemTargetOption.Self) == 0)
                {
                    return false;
                }
                break;
            case "Enemy":
                if ((optionMask & ItemTargetOption.Enemy) == 0)
                {
                    return false;
                }

                if (hero.GetComponent<LocatableObject>().location.CalculateManhattanDistanceBetweenCoordinates(target.GetComponent<LocatableObject>().location) > maxRange)
                {
                    return false;
                }

                break;
            case "Tile":
                if ((optionMask & ItemTargetOption.Tile) == 0)
                {
                    return false;
                }

                if (target.GetComponent<TileInstance>().terrainData.isCrumbleTile)
                {
                    return false;
                }

                if (hero.GetComponent<LocatableObject>().location.CalculateManhattanDistanceBetweenCoordinates(target.GetComponent<TileInstance>().coordinates) > maxRange)
                {
                    return false;
                }

                break;
        }

        return true;
    }

    public virtual string AssignSprite()
    {
        KeyValuePair<string, string> spriteNamePair = new KeyValuePair<string, string>();

        Dictionary<string, string> spriteNameList;
        Dictionary<string, string> usedSpriteNameList;

        ItemSpriteTable itemSpriteTable = GameObject.FindGameObjectWithTag("SceneLoader").GetComponent<SceneLoader>().ItemSpriteTable;
        bool bSearchFinished = false;

        // Only guns, bottles (potions and throwables) and key-item glyphs have sprite pools. Other
        // types return empty and leave spriteName unchanged.
        switch (itemType)
        {
            case ItemType.Gun:
                spriteNameList = itemSpriteTable.Guns;
                usedSpriteNameList = itemSpriteTable.UsedGuns;
                break;
            case ItemType.Potion:
            case ItemType.Throwable:
                spriteNameList = itemSpriteTable.Bottles;
                usedSpriteNameList = itemSpriteTable.UsedBottles;
                break;
            case ItemType.KeyItem:
                spriteNameList = itemSpriteTable.Glyphs;
                usedSpriteNameList = itemSpriteTable.UsedGlyphs;
                break;
            default:
                return string.Empty;
        }

        // The used map stores item name or refID to pool key. An item already recorded gets its
        // old sprite back, with itemName checked before refID.
        if (usedSpriteNameList.ContainsKey(itemName))
        {
            spriteName = spriteNameList[usedSpriteNameList[itemName]];
            return spriteName;
        }
        else if (usedSpriteNameList.ContainsKey(refID))
        {
            spriteName = spriteNameList[usedSpriteNameList[refID]];
            return spriteName;
        }

        // Random pool entries are drawn until one's key is not yet used. Once the used count
        // reaches the pool size, the last draw is kept, so sprites start repeating. With 5 bottles
        // and 5 used, the first draw is taken. An empty pool skips the loop and the default pair
        // leaves spriteName unchanged.
        while (!bSearchFinished && spriteNameList.Count > 0)
        {
            spriteNamePair = spriteNameList.ElementAt(UnityEngine.Random.Range(0, spriteNameList.Count));
            if (usedSpriteNameList.Count >= spriteNameList.Count)
            {
                //All sprites have been used. 
                bSearchFinished = true;
                break;
            }

            if (!usedSpriteNameList.ContainsValue(spriteNamePair.Key))
            {
                bSearchFinished = true;
                break;
            }
        }

        if (!string.IsNullOrEmpty(spriteNamePair.Key) && !string.IsNullOrEmpty(spriteNamePair.Value))
        {
            // unrevealedNameKey keeps the pool key of the chosen sprite.
            unrevealedNameKey = spriteNamePair.Key;
            spriteName = spriteNamePair.Value;
            // The refID lookup above returns whenever refID is already recorded, so this Add never
            // meets a duplicate key.
            usedSpriteNameList.Add(refID, spriteNamePair.Key);
        }
        return spriteName;
    }

    /// <summary>
    /// A hook for subclasses; the base does nothing.
    /// </summary>
    public virtual void ApplyRevealedTargetMask()
    {
        return;
    }
}
